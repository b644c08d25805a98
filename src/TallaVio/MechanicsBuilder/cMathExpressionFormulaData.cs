/*
 * Pairs a label with its formula text, which is wrapped once as an RPN_Recycle-mode cFormula when
 * the object is built.
 */
using UnityEngine;

namespace TallaVio.MechanicsBuilder {
	public class cMathExpressionFormulaData {
		private string m_Label;
		private cFormula m_Formula;

		public cMathExpressionFormulaData(string label,string formula) {
			m_Label = label;
			m_Formula = new cFormula(formula, eFormulaMode.RPN_Recycle);
		}
		public string Label {
			get {
				return m_Label;
			}
		}
		public cFormula Formula {
			get {
				return m_Formula;
			}
		}
	}
}
