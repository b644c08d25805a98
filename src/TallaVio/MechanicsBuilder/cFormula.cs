/*
 * Wraps an infix expression string with read-only character access, a formula mode and a slot
 * where callers store and reuse its reverse Polish form. Comparing against a string goes by the
 * infix text, while comparing against any object stays reference-based.
 */
using UnityEngine;
using Expression = System.String;
using Identifier = System.String;

namespace TallaVio.MechanicsBuilder { 
	// Formula Class
	public class cFormula {

		#region private fields
		private string m_infix;
		#endregion private fields

		/// <summary>
		/// The rpn slot starts null and stays so until a caller assigns a converted form.
		/// </summary>
		public cFormula( Expression _infix, eFormulaMode _mode = eFormulaMode.RPN_Recycle ) {
			m_infix = _infix;
			rpn = null;
			mode = _mode;
		}

		#region public Property
		public eFormulaMode mode {
			get; private set;
		}

		// 역 폴란드 표기법으로 변환한 것을 보관 재활용 목적
		public cEvaluateCalculator.cRPN rpn {
			get;
			set;
		}
		#endregion public Property

		public override string ToString() {
			return m_infix;
		}

		#region public indexer 
        // 식의 한문자를 반환
		public char this[ int  value ] {
			get {
				return m_infix[ value ];
			}
		}

		// 식의 문자수를 반환
		public int Length {
			get { return m_infix.Length; }
		}
		#endregion public indexer

		#region public operators
        // 비교 연산자 오버로딩
		public static bool operator == (cFormula a, string b) {
			// Because b is a string, a.Equals(b) binds to the Equals(string) overload and compares
			// the infix text; a null formula equals only a null string.
			return ( (object)a == null ) ? ( b == null ) : a.Equals( b );
		}

		public static bool operator != (cFormula a, string b) {
			return !( a == b );
		}

		public override bool Equals(object obj) {
            return base.Equals(obj);
		}

		public bool Equals( string str ) {
			return ( m_infix == str );
		}

		public override int GetHashCode() {
            return base.GetHashCode();
		}
        #endregion public operator
	}
}
