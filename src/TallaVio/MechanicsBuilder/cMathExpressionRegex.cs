/*
 * Recognises and strips formula parameter prefixes by comparing characters directly; no regular
 * expression engine is used. The is* methods test whether a label begins with a given prefix, and
 * the trim* methods return the text after that prefix. isBattleFormulaParamater checks only the
 * general shape of a token, so any one- or three-character name followed by '#' passes. The prefix
 * tests then decide what the token refers to.
 */
using System.Text;

namespace TallaVio.MechanicsBuilder {
	public class cMathExpressionRegex {
		/// <summary>
		/// The shortest passing shapes are, for example, "P#0" with three characters and "ACT#H"
		/// with five.
		/// </summary>
		const int FormulaMinLength  = 3;    // ["F#","P#","C#","S#"]は、最低３文字
		const int LongFormulaMinLength = 5;     // [ACT#,TGT#]は、最低５文字

		public const string RegexFormula = "F#";
		public const string RegexSupervisor = "S#";
		public const string RegexParam = "P#";
		public const string RegexConst = "C#";
		public const string RegexActor = "ACT#";
		public const string RegexTarget = "TGT#";

		public cMathExpressionRegex() {
		}

		/// <summary>
		/// Compares only the first regex.Length characters of str, so "P#12" matches "P#".
		/// </summary>
		private bool _is(string str,string regex) {
			for(int i = 0; i< regex.Length; i++) {
				if( str[i] != regex[i]) {
					return false;
				}
			}
			return true;
		}

		public bool isFormula( string str) {
			return _is(str, RegexFormula);
		}
		public bool isSupervisor(string str) {
			return _is(str, RegexSupervisor);
		}
		public bool isParam(string str) {
			return _is(str, RegexParam);
		}
		public bool isConst(string str) {
			return _is(str, RegexConst);
		}
		public bool isActor(string str) {
			return _is(str, RegexActor);
		}
		public bool isTarget(string str) {
			return _is(str, RegexTarget);
		}
		/// <summary>
		/// Copies the characters after the prefix, so "ACT#HP" becomes "HP". The result is empty
		/// when str is no longer than the prefix.
		/// </summary>
		private string trim(string str,string _base) {
			StringBuilder b = new StringBuilder();
			for (int i = _base.Length; i < str.Length; i++) {
				b.Append(str[i]);
			}
			return b.ToString();
		}
		public string trimFormula(string str) {
			return str.Substring(RegexFormula.Length);
		}
		public string trimConst(string str) {
			return str.Substring(RegexConst.Length);
		}

		public string trimSupervisor(string str) {
			return str.Substring(RegexSupervisor.Length);
		}
		public string trimParam(string str) {
			return trim(str,RegexParam);
		}
		public string trimActor(string str) {
			return trim(str,RegexActor);
		}
		public string trimTarget(string str) {
			return trim(str,RegexTarget);
		}

		private bool isAlphabet(char c) {
			return (c >= 'a' && c <= 'z')||
				   (c >= 'A' && c <= 'Z');
		}

		private bool isNum(char c) {
			return (c >= '0' && c <= '9');
		}

		private bool isUnderscore(char c) {
			return (c == '_');
		}

		private bool isSharp(char c) {
			return (c == '#');
		}

		/// <summary>
		/// Shape: a letter or underscore, then '#', then a letter, underscore or digit. "C#MAX" and
		/// "P#0" pass; "1#A" fails.
		/// </summary>
		private bool isOneRegex(char[] str) {
			if (str.Length < FormulaMinLength) {
				return false;
			}
			if ( isSharp(str[1]) &&
				(isAlphabet(str[0]) || isUnderscore(str[0])) &&
				(isAlphabet(str[2]) || isUnderscore(str[2]) || isNum(str[2])) &&
				true) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shape: three letters or underscores, then '#', then a letter, underscore or digit.
		/// "TGT#HP" passes, but "AC1#X" fails because its third character is a digit.
		/// </summary>
		private bool isThreeRegex(char[] str) {
			if (str.Length < LongFormulaMinLength) {
				return false;
			}
			if ( isSharp(str[3]) &&
				(isAlphabet(str[0]) || isUnderscore(str[0])) &&
				(isAlphabet(str[1]) || isUnderscore(str[1])) &&
				(isAlphabet(str[2]) || isUnderscore(str[2])) &&
				(isAlphabet(str[4]) || isUnderscore(str[4]) || isNum(str[4])) &&
				true) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only the leading characters are checked, so "S#HP+1" also passes.
		/// </summary>
		public bool isBattleFormulaParamater(char[] str) {

			return isOneRegex(str) || isThreeRegex(str);
		}

		//-----
		private bool isOneRegex(cEvaluateCalculator.cReadonlyStream str) {
			// Same shape test as the array version, read through the stream's indexer, without
			// checking the length.
			if (isSharp(str[1]) &&
				(isAlphabet(str[0]) || isUnderscore(str[0])) &&
				(isAlphabet(str[2]) || isUnderscore(str[2]) || isNum(str[2])) &&
				true) {
				return true;
			}
			return false;
		}

		private bool isThreeRegex(cEvaluateCalculator.cReadonlyStream str) {
			if (isSharp(str[3]) &&
				(isAlphabet(str[0]) || isUnderscore(str[0])) &&
				(isAlphabet(str[1]) || isUnderscore(str[1])) &&
				(isAlphabet(str[2]) || isUnderscore(str[2])) &&
				(isAlphabet(str[4]) || isUnderscore(str[4]) || isNum(str[4])) &&
				true) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Used by the tokenizer callback in cMathExpressionCalculator, while the char[] overload
		/// is used on finished tokens.
		/// </summary>
		public bool isBattleFormulaParamater(cEvaluateCalculator.cReadonlyStream str) {

			return isOneRegex(str) || isThreeRegex(str);
		}
	}
}
