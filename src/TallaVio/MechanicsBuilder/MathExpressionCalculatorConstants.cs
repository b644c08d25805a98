namespace TallaVio.MechanicsBuilder
{
	// 数式の計算モード
	public enum eFormulaMode : int
	{
		/// <summary>
		/// RPN_Recycle is 0, so a default mode selects it.
		/// </summary>
		RPN_Recycle = 0,                // 逆ポーランド記法(再利用)
		RPN_NoneRecycle,                // 逆ポーランド記法(再利用なし)
	}

	// 数式計算バッファ
	public struct sMathExpressionCalculatorBuffer
	{
		/// <summary>
		/// A default struct holds null in param, infix_formula and calculator, and 0 in value.
		/// </summary>
		public cMathExpressionCalculatorParams	param;          // パラメータ
		public float							value;          // 値
		public string							infix_formula;  // 中置記法の数式
		public cMathExpressionCalculator		calculator;     // 計算した計算機
	}

	// 数式計算ワーク
	public struct sMathExpressionCalculatorWork
	{
		/// <summary>
		/// is_ident turns true once value_float is set. A default struct reads an empty formula
		/// from value_str, never null.
		/// </summary>
		private float		m_value_float;
		private cFormula	m_value_str;

		public bool is_ident { get; private set; }	// 値が確定したか
		public float value_float	// 値
		{
			get { return m_value_float; }
			set { m_value_float = value; is_ident = true; }
		}
		public cFormula value_str	// 参照する数式
		{
			get { return m_value_str ?? new cFormula(string.Empty); }
			set { m_value_str = value; }
		}
	}
}
