/*
 * Evaluates formula text to a float by replacing parameter tokens with values and handing the rest
 * to cEvaluateCalculator. calculate first checks a static cache of earlier results, then calls
 * calculateRecursive. calculateRecursive resolves each parameter token through getWorkValue.
 * Tokens that name another formula are evaluated by a nested calculateRecursive call. Actor,
 * target and supervisor tokens go through getWorkValue_ACT, and a token that resolves to nothing
 * becomes 0. Evaluation errors are added to ErrorLog instead of being thrown.
 */
using TallaVio.MechanicsBuilder;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


namespace TallaVio.MechanicsBuilder {
	/*
	 *     数式計算を行うクラス
	 *  
	 *      [param]
	 *      F#[Label]       → 計算式定義の式
	 *      S#[Param]       → Supervisor の値
	 *      P#[Index]       → cMathExpressionCalculatorParams の値
	 *      C#[Label]       → 定数定義の値
	 *  
	 *      ACT#[Param]     → Actor
	 *      TGT#[Param]     → Target
	 *  
	 *   のいずれかに合致した部分を値に置き換えて計算する。
	 *   該当する値が無い場合は０になる。
	 *  
	 */
	public class cMathExpressionCalculator {
		/// <summary>
		/// One shared prefix matcher serves every instance, since it holds no state.
		/// </summary>
		private static readonly cMathExpressionRegex MyRegex = new cMathExpressionRegex();
		/// <summary>
		/// Static cache from a full P# label to its parsed index, shared by all instances; it is
		/// created by the first constructor call.
		/// </summary>
		private static Dictionary<string, int> m_ParamDict = null;

		/// <summary>
		/// Every argument is optional, and the matching properties can set them later. Without
		/// constants, formulas or a supervisor, C#, F# and S# tokens resolve to the default value.
		/// </summary>
		public cMathExpressionCalculator(cConstantsDefinition constants_definition = null, cFormulasDefinition formulas_definition = null, cActorParams supervisor = null) {
			m_ConstantsDefinition = constants_definition;
			m_FormulasDefinition = formulas_definition;
			m_Supervisor = supervisor;
			if (m_ParamDict == null) {
				m_ParamDict = new Dictionary<string, int>();
			}
		}

		private cConstantsDefinition m_ConstantsDefinition = null;
		public cConstantsDefinition ConstantsDefinition {
			set { m_ConstantsDefinition = value; }
			get { return m_ConstantsDefinition; }
		}

		private cFormulasDefinition m_FormulasDefinition = null;
		public cFormulasDefinition FormulasDefinition {
			set { m_FormulasDefinition = value; }
			get { return m_FormulasDefinition; }
		}

		private cActorParams m_Supervisor = null;
		public cActorParams Supervisor {
			set { m_Supervisor = value; }
			get { return m_Supervisor; }
		}

		/// <summary>
		/// Copied onto each cEvaluateCalculator this instance creates.
		/// </summary>
		private bool m_isNoErrorOut = false;
		public bool isNoErrorOut {
			get { return m_isNoErrorOut; }
			set { m_isNoErrorOut = value; }
		}

		/// <summary>
		/// Evaluation exceptions are appended to this text, so it grows over successive calculate
		/// calls on the same instance.
		/// </summary>
		private string m_ErrorLog = string.Empty;
		public string ErrorLog {
			get { return m_ErrorLog; }
		}

		// Recycle //

		private static Dictionary<cFormula, sMathExpressionCalculatorBuffer> g_Recycle = new Dictionary<cFormula, sMathExpressionCalculatorBuffer>();

		/// <summary>
		/// 簡易版 計算式処理呼び出し [ネストしない最もシンプルな計算式]
		/// </summary>
		public float calculateSimple(string formula, params float[] p) {
			// The values in p become P#0, P#1 and so on. For example, calculateSimple("P#0*2", 3)
			// resolves P#0 to 3 and returns 6.
			return calculate(
				new cFormula(formula, eFormulaMode.RPN_NoneRecycle),
				new cMathExpressionCalculatorParams(null, null, p)
			);
		}
		/// <summary>
		/// Same as above, with ACT# tokens read from act.
		/// </summary>
		public float calculateSimple(string formula, cActorParams act, params float[] p) {
			return calculate(
				new cFormula(formula, eFormulaMode.RPN_NoneRecycle),
				new cMathExpressionCalculatorParams(act, null, p)
			);
		}
		/// <summary>
		/// Same as above, with ACT# tokens read from act and TGT# tokens read from tgt.
		/// </summary>
		public float calculateSimple(string formula, cActorParams act, cActorParams tgt, params float[] p) {
			return calculate(										
				new cFormula(formula, eFormulaMode.RPN_NoneRecycle),
				new cMathExpressionCalculatorParams(act, tgt, p)
			);
		}
		/// <summary>
		/// 計算式処理呼び出し
		/// </summary>
		public float calculate(cFormula formula, cMathExpressionCalculatorParams param, Action<string> InfixFormulaCallback = null) {

			// The cache is static and keyed by the formula, then matched on parameters and on the
			// calculator that stored it, so its constants, formulas and supervisor are this one's.
			bool exist_in_recycle = false;
			var recycle_value = new sMathExpressionCalculatorBuffer();
			lock (g_Recycle) {
				exist_in_recycle = g_Recycle.TryGetValue(formula, out recycle_value) &&
							   recycle_value.param.Equals(param) && recycle_value.calculator == this;
			}
			// On a hit, the stored value and infix text are returned without evaluating again.
			if (exist_in_recycle) {
				if (InfixFormulaCallback != null) {
					InfixFormulaCallback(recycle_value.infix_formula);
				}
				return recycle_value.value;
			}
			string infix = string.Empty;
			// Captures the infix text of the top-level evaluation so it can be stored with the
			// result.
			Action<string> c = s => infix = s;
			float ret = (float)calculateRecursive(formula,
									param,
					c);
			lock (g_Recycle) {
				// Overwrites any earlier entry, so each formula keeps only its latest parameters
				// and result.
				g_Recycle[formula] = new sMathExpressionCalculatorBuffer() {
					value = ret,
					param = param,
					infix_formula = infix,
					calculator = this
				};
			}
			if (InfixFormulaCallback != null) {
				InfixFormulaCallback(infix);
			}


			return ret;
		}

		/// <summary>
		/// 計算式処理
		/// </summary>
		private decimal calculateRecursive(cFormula formula,
			cMathExpressionCalculatorParams param,
			Action<string> InfixFormulaCallback) {

			decimal ret = (decimal)0;

			// A formula that is just a number, read with invariant culture, is returned directly.
			// For example, "1.5" returns 1.5 and reports "1.5" as its infix text.
			if (decimal.TryParse(formula.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out ret)) {
				if (InfixFormulaCallback != null) {
					InfixFormulaCallback(ret.ToString("0.########"));
				}

				return ret;
			}
			// The evaluation runs inside a profiling block labelled with the formula text, and it
			// assigns ret from inside the lambda.
			TallaVio.AUSTIN.Utility.cUtility.profileBlock("cBattleFormulaCalculator.calculateRecursive() " + formula, () => {



				var evaluate = new cEvaluateCalculator();
				evaluate.isNoErrorOut = isNoErrorOut;
				evaluate.InfixFormulaCallback = InfixFormulaCallback;

				// Lets the tokenizer treat a parameter-shaped run of characters as one identifier
				// instead of splitting it at '#'.
				evaluate.IsIdentParamaterCallback = (
					cEvaluateCalculator.cReadonlyStream input
				) => {
					return MyRegex.isBattleFormulaParamater(input);

				};


				// Runs for each token after RPN conversion. It returns true when the token was a
				// parameter and its value has been set, and false when the evaluator should handle
				// the token itself.
				evaluate.AfterRPNCallback = (
					cEvaluateCalculator.cToken token,
					string token_str,
					char[] token_ch
				) => {
					if (MyRegex.isBattleFormulaParamater(token_ch)) {
						var work_val = getWorkValue(token_str, param);
						if (work_val.is_ident) {

							token.setIdentDirect((decimal)work_val.value_float);
						} else {
							// A referenced formula with empty text counts as 0.
							if (work_val.value_str.ToString() != string.Empty) {
								Action<string> BypassCall = null;
								// A null callback means the infix text of the inner formula is not
								// reported; the outer infix only shows the token.
								var token_num = calculateRecursive(work_val.value_str, param, BypassCall);

								token.setIdentDirect(token_num);
							} else {
								token.setIdentDirect((decimal)0);
							}
						}
						return true;
					} else {
						return false;
					}
				};


				ret = evaluate.Evaluate(formula);
				if (evaluate.exception != null) {
					m_ErrorLog += evaluate.exception.ToString();
				}



				return;
			});
			return ret;
		}


		/// <summary>
		/// 正規のバトル式の変数から情報を参照して返す
		/// </summary>
		private sMathExpressionCalculatorWork getWorkValue(string label, cMathExpressionCalculatorParams param) {
			// Checks the prefixes in this order: F#, S#, C#, P#, then ACT# or TGT#. A label that
			// matches none of them, or whose source is missing, returns the default work value.
			var ret = new sMathExpressionCalculatorWork();


			if (MyRegex.isFormula(label)) {
				if (m_FormulasDefinition != null) {
					var data = m_FormulasDefinition.getFormula(MyRegex.trimFormula(label));
					if (data != null) {
						ret.value_str = data.FormulaData.Formula;
					}
				}
			} else
			if (MyRegex.isSupervisor(label)) {
				if (m_Supervisor != null) {
					// Supervisor tokens use the same actor lookup as ACT# and TGT#, with S#
					// removed.
					ret = getWorkValue_ACT(m_Supervisor, MyRegex.trimSupervisor(label), param);
				}
			} else
			if (MyRegex.isConst(label)) {

				if (m_ConstantsDefinition) {
					var data = m_ConstantsDefinition.getConst(MyRegex.trimConst(label));
					if (data != null) {
						ret.value_float = data.Value;
					}
				}
			} else
			if (MyRegex.isParam(label)) {
				int param_no;

				// The lock is needed because the index cache is static and shared by all
				// instances.
				lock (m_ParamDict) {
					if (m_ParamDict.ContainsKey(label)) {
						param_no = m_ParamDict[label];
					} else {
						String trim_label = MyRegex.trimParam(label);
						// If the suffix is not a number, TryParse leaves param_no at 0, so the
						// label reads P#0.
						int.TryParse(trim_label, out param_no);
						m_ParamDict[label] = param_no;
					}
				}
				// An index past the end of Numbers, or a null Numbers array, leaves the value at
				// its default.
				if (param.Numbers != null && param_no < param.Numbers.Length) {
					ret.value_float = param.Numbers[param_no];
				}
			} else {

				// ACT# reads from param.Actor and TGT# reads from param.Target; if that actor is
				// null, the default is returned.
				cActorParams ACT = null;
				bool is_actor = false;

				if (MyRegex.isActor(label)) {
					ACT = param.Actor;
					is_actor = true;
				} else if (MyRegex.isTarget(label)) {
					ACT = param.Target;
				}

				if (ACT != null) {
					String trim_label;
					if (is_actor) {
						trim_label = MyRegex.trimActor(label);
					} else {
						trim_label = MyRegex.trimTarget(label);
					}
					ret = getWorkValue_ACT(ACT, trim_label, param);
				}
			}

			return ret;
		}

		/// <summary>
		/// Tries, in order, a named parameter, an underscore-prefixed base parameter, a property,
		/// and finally a numeric parameter index. The first one that matches gives the value.
		/// </summary>
		private sMathExpressionCalculatorWork getWorkValue_ACT(cActorParams actor, string label, cMathExpressionCalculatorParams param = null) {
			var ret = new sMathExpressionCalculatorWork();

			// ACTOR ==================
			if (actor != null) {
				int key;

				// TrimStart removes every leading underscore, so "__HP" becomes "HP".
				var bare_label = label.TrimStart('_');

				if (actor.containsParam(label)) {
					ret.value_float = actor.getParam(label);
				} else if (label.StartsWith("_") && actor.containsParam(bare_label)) {
					ret.value_float = actor.getBaseParam(bare_label);
				} else if (actor.ContainsGetProperty(label)) {
					ret.value_float = actor.GetProperty(label);
				} else if (int.TryParse(label, out key)) {
					ret.value_float = actor.getParam(key);
				}
			}

			return ret;
		}


		/// <summary>
		/// NaN is formatted as "0"; other values get up to nine decimal places and no trailing
		/// zeros.
		/// </summary>
		private string formatFloat(float f) {
			if (float.IsNaN(f)) {
				return "0";
			}
			return f.ToString("0.#########");
		}
		/// <summary>再利用リストをクリアする</summary>
		public static void ClearRecycle() {
			// The cache is static, so clearing it drops the cached results of every calculator
			// instance.
			lock (g_Recycle) {
				g_Recycle.Clear();
			}
		}
		/// <summary>再利用リスト件数をカウントする</summary>
		public static int CountRecycle() {
			lock (g_Recycle) {
				return g_Recycle.Count;
			}
		}
	}
}
