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
		/// A default struct holds null in param and infix_formula, and 0 in value.
		/// </summary>
		public cMathExpressionCalculatorParams	param;          // パラメータ
		public float							value;          // 値
		public string							infix_formula;  // 中置記法の数式
	}
}
