/*
 * Evaluates arithmetic formula text to a decimal. convertRPN turns the infix text into a cRPN
 * token list with a shunting-yard pass over an operator stack. _Evaluate then runs that list on a
 * value stack, using the operator table for symbols and the function table for named calls with a
 * fixed argument count. Leading signs never become operators in the output; they are stored as a
 * per-token code and applied by multiplying that token's result by -1. Evaluate and
 * EvaluateInteger first try a plain number parse, then process-wide caches keyed by the formula
 * text, and only then a full evaluation; EvaluateInteger floors intermediate values. Optional
 * callbacks can mark direct identifiers while parsing, rewrite tokens before evaluation, or
 * receive debug RPN and infix strings, and any of them turns caching off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TallaVio.MechanicsBuilder
{
	public class cEvaluateCalculator
	{
		// 最小項目に対して特殊文字をセットして以下のトークンの挙動をする
        private const byte TokenType_None = 0;
		/// <summary>
		/// Token kinds, set by cToken.setType from the class of the last character appended. Digits
		/// and '.' give Ident, operator characters give Operator, and letters, '_' and '#' give
		/// Function. DirectIdent is set only through setIdentDirect and means the value is held in
		/// directIdent rather than in the text.
		/// </summary>
		private const byte TokenType_Ident = 1;	/*リテラル＝半角整数*/
		private const byte TokenType_Operator = 2;/*特殊文字*/
		private const byte TokenType_Function = 3; /*半角英字*/
		private const byte TokenType_DirectIdent = 4; /*直接設定*/

		/// <summary>
		/// Sign codes stored on each token. Plus and Minus double as indexes into c_code, which
		/// cRPN.ToString relies on. At evaluation only Code_Minus changes a value (the result is
		/// multiplied by -1), so Code_None and Code_Plus both act as +1.
		/// </summary>
		private const byte Code_None = 255;
		private const byte Code_Plus = 0;
		private const byte Code_Minus = 1;

		/// <summary>
		/// Capacity of a token's char buffer and of the function-name buffer in convertRPN; a token
		/// throws once its length reaches 32, so at most 31 characters fit.
		/// </summary>
		private const int BUFF_SIZE = 32;
		/// <summary>
		/// Most tokens one cRPN can hold; cRPN.next throws when it would move past this.
		/// </summary>
		private const int TOKEN_SIZE = 256;
		/// <summary>
		/// Capacity of the operator stack in convertRPN; a push throws when the count reaches it.
		/// </summary>
		private const int STACK_SIZE = 128;
		private static readonly char[] c_code = new char[] { '+', '-' };


		/// <summary>
		/// One entry of the c_operator table. '^', '!', '&gt;' and '&lt;' have precedence 3, '*'
		/// and '/' have 2, and '+' and '-' have 1, so comparisons bind tighter than sums: 1+2&gt;1
		/// is 1+(2&gt;1) = 2. Division by zero returns the left operand, so 5/0 gives 5. '&gt;' and
		/// '&lt;' floor both sides and give 1 or 0.
		/// </summary>
		private class cOperator
		{
			/// <summary>
			/// Higher binds tighter. On equal precedence the stacked operator is popped first, so
			/// operators are left-associative: 2^3^2 is (2^3)^2 = 64.
			/// </summary>
			public int preced;
			/// <summary>
			/// True for a postfix operator with one operand ('!'). operateSolo passes 0 as the
			/// unused second argument, and a '+' or '-' right after it is read as binary.
			/// </summary>
			public bool solo;
			public Func<decimal, decimal, decimal> proc;
		}

		//吸い込まれない演算子のテーブル
		private static readonly Dictionary<char, cOperator> c_operator
			= new Dictionary<char, cOperator>
		{
			{'*', new cOperator {preced = 2, solo = false, proc = (a, b) => a * b} },
			{'/', new cOperator {preced = 2, solo = false, proc = (a, b) => b != 0 ? a / b : a} },
			{'+', new cOperator {preced = 1, solo = false, proc = (a, b) => a + b} },
			{'-', new cOperator {preced = 1, solo = false, proc = (a, b) => a - b} },
			{'^', new cOperator {preced = 3, solo = false, proc = (a, b) => (decimal)Math.Pow((double)a , (double)b)} },
			{'!', new cOperator {preced = 3, solo = true,  proc = (a, b) => _factorial(a)} },
			{'>', new cOperator {preced = 3, solo = false, proc = (a, b) => _gt(2, new decimal[]{a, b}, null)} },
			{'<', new cOperator {preced = 3, solo = false, proc = (a, b) => _lt(2, new decimal[]{a, b}, null)} }
		};
		/// <summary>
		/// Entry of the named-function table. A call pops exactly dimension values, which is the
		/// only thing that differs between the choose variants.
		/// </summary>
		private class cFunction
		{
			/// <summary>
			/// Number of arguments popped off the value stack; randn uses 0.
			/// </summary>
			public int dimension;
			/// <summary>
			/// Set where the result can differ between calls with the same text (rand, randn).
			/// cache_enabled then keeps any formula containing the name out of the caches.
			/// </summary>
			public bool cache_disabled;
			/// <summary>
			/// Receives the dimension, the arguments with param[0] as the leftmost, and the floor
			/// callback.
			/// </summary>
			public Func<int, decimal[], Func<decimal, decimal>, decimal> proc;
		}
		/// <summary>
		/// Named functions. Every argument is computed before the call, so if evaluates both
		/// branches and then picks one.
		/// </summary>
		private static readonly Dictionary<string, cFunction> c_function
			= new Dictionary<string, cFunction>
		{
			{"if", new cFunction {dimension = 3, cache_disabled = false 
				,proc = _if
			} },
			{"chooseIII", new cFunction {dimension = 4, cache_disabled = false
				,proc = _choose
			} },
			{"chooseIV", new cFunction {dimension = 5, cache_disabled = false
				,proc = _choose
			} },
			{"chooseV", new cFunction {dimension = 6, cache_disabled = false
				,proc = _choose
			} },
			{"chooseVI", new cFunction {dimension = 7, cache_disabled = false
				,proc = _choose
			} },
			{"chooseVII", new cFunction {dimension = 8, cache_disabled = false
				,proc = _choose
			} },
			{"chooseVIII", new cFunction {dimension = 9, cache_disabled = false
				,proc = _choose
			} },
			{"chooseIX", new cFunction {dimension = 10, cache_disabled = false
				,proc = _choose
			} },
			{"chooseX", new cFunction {dimension = 11, cache_disabled = false
				,proc = _choose
			} },
			{"min", new cFunction {dimension = 2, cache_disabled = false
				,proc = _min
			} },
			{"max", new cFunction {dimension = 2, cache_disabled = false
				,proc = _max
			} },
			{"minmax", new cFunction {dimension = 3, cache_disabled = false
				,proc = _minmax
			} },
			{"gt", new cFunction {dimension = 2, cache_disabled = false,
				proc = _gt
			} },
			{"ge", new cFunction {dimension = 2, cache_disabled = false
				,proc = _ge
			} },
			{"lt", new cFunction {dimension = 2, cache_disabled = false
				,proc = _lt
			} },
			{"le", new cFunction {dimension = 2, cache_disabled = false
				,proc = _le
			} },
			{"eq", new cFunction {dimension = 2, cache_disabled = false
				,proc = _eq
			} },
			{"ne", new cFunction {dimension = 2, cache_disabled = false
				,proc = _ne
			} },

			{"rand", new cFunction {dimension = 2, cache_disabled = true
				,proc = _rand
			} },
			{"randn", new cFunction {dimension = 0, cache_disabled = true
				,proc = (d, p, f) => _rand(2, new decimal[]{0, 1}, f)
			} },
			{"abs", new cFunction {dimension = 1, cache_disabled = false
				,proc = _abs
			} },
			{"sqrt", new cFunction {dimension = 1, cache_disabled = false
				,proc = _sqrt
			} },
			{"round", new cFunction {dimension = 1, cache_disabled = false
				,proc = _round
			} },
			{"floor", new cFunction {dimension = 1, cache_disabled = false
				,proc = _floor
			} },
			{"ceiling", new cFunction {dimension = 1, cache_disabled = false
				,proc = _ceiling
			} },
			{"percentage", new cFunction {dimension = 2, cache_disabled = false
				,proc = _percentage
			} },
			{"pow", new cFunction {dimension = 2, cache_disabled = false
				, proc = _pow
			} },
			{"linear_range", new cFunction {dimension = 4
				, proc = _linear_range
			} }
		};

		/// <summary>
		/// Infix text for each value on the stack, kept only while InfixFormulaCallback is set.
		/// operate and function pop their operands' texts and push a parenthesized combination.
		/// </summary>
		private System.Collections.Generic.Stack<string> m_infix_stack;
		/// <summary>
		/// When true, failures are not written with Debug.LogError; exception is still set.
		/// </summary>
		public bool isNoErrorOut {get;set;}
		/// <summary>
		/// Null after a successful _Evaluate, otherwise a wrapper of the failure. Evaluation then
		/// returns 0, so this property is what tells a failure from a real zero.
		/// </summary>
		public Exception exception { get; set; }

		/// <summary>
		/// Called for each token before it is evaluated, with the token, its text and its chars.
		/// Returning true means the token was changed (for example through replace or
		/// setIdentDirect); its chars are then read again and it is handled as a value.
		/// </summary>
		public Func<cToken, string, char[], bool> AfterRPNCallback { get; set; }
		/// <summary>
		/// Called before each character is read, with a view whose index 0 is that character.
		/// Returning true starts a direct identifier, and the following characters join the same
		/// token until a space, ',', an operator or ')'.
		/// </summary>
		public Func<cReadonlyStream, bool> IsIdentParamaterCallback { get; set; }

		//計算過程のデバッグ用
		public Action<string> RPNFormulaCallback { get; set; }
		/// <summary>
		/// Receives the infix reading of the result with every binary step parenthesized, such as
		/// (1+(2*3)).
		/// </summary>
		public Action<string> InfixFormulaCallback { get; set; }

		/// <summary>
		/// Compiled regexes for cache-disabling function names, stored only once one has matched a
		/// formula.
		/// </summary>
		private static Dictionary<string, System.Text.RegularExpressions.Regex> g_EvalCacheDisableRegex
			= new Dictionary<string, System.Text.RegularExpressions.Regex>();
		private static Dictionary<string, Regex> EvalCacheDisableRegex
		{
			get { lock(g_EvalCacheDisableRegex) return g_EvalCacheDisableRegex; }
		}

		/// <summary>
		/// Decides whether a formula's result may be read from or written to EvalCache or
		/// EvalIntCache. Any debug or rewrite callback turns caching off, since a cached answer
		/// would skip the callbacks and a rewrite can change the value.
		/// </summary>
		private bool cache_enabled(string fomula)
		{
			if(AfterRPNCallback != null) return false;
			if(RPNFormulaCallback != null) return false;
			if(InfixFormulaCallback != null) return false;

			foreach(var kv in c_function)
			{
				// The function name serves as a regex pattern matched anywhere in the text. So
				// every formula containing the substring rand, randn included, stays out of the
				// cache.
				var regex_str = kv.Key;
				var function_info = kv.Value;
				if(function_info.cache_disabled)
				{
					var is_cached = EvalCacheDisableRegex.ContainsKey(regex_str);
					var regex = is_cached ? EvalCacheDisableRegex[regex_str] : new Regex(regex_str);
					if(regex.Matches(fomula).Count > 0)
					{
						if(!is_cached)
							EvalCacheDisableRegex[regex_str] = regex;

						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Decimal results of Evaluate keyed by formula text, shared by all instances.
		/// </summary>
		private static Dictionary<string, sAnswer<decimal>> g_EvalCache = new Dictionary<string, sAnswer<decimal>>();
		public static Dictionary<string, sAnswer<decimal>> EvalCache
		{
			get{ lock(g_EvalCache) return g_EvalCache; }
		}

		/// <summary>
		/// A cached answer plus a count; ToString gives the value followed by the count in
		/// parentheses, e.g. 3(1).
		/// </summary>
		public struct sAnswer<T>
		{
			public T awnser;
			/// <summary>
			/// Set to 1 each time an entry is written here.
			/// </summary>
			public int count;
			public override string ToString()
			{
				return string.Empty + awnser.ToString() + "(" + count + ")";
			}
		}
		/// <summary>
		/// Integer results of EvaluateInteger, kept apart from EvalCache because flooring every
		/// step can give another value for the same text.
		/// </summary>
		private static Dictionary<string, sAnswer<int>> g_EvalIntCache = new Dictionary<string, sAnswer<int>>();
		public static Dictionary<string, sAnswer<int>> EvalIntCache
		{
			get{ lock(g_EvalIntCache) return g_EvalIntCache; }
		}

		//--------------------------------------------------------

		private static bool isCode(char c)
		{
			// True for '+' or '-', the only characters that can act as a sign.
			return (c_code[0] == c) || (c_code[1] == c);
		}

		/// <summary>
		/// Maps '+' to Code_Plus, '-' to Code_Minus and anything else to Code_None. prev_code is
		/// not read and reverse is always cleared, so a caller that copies reverse into
		/// token_logic_continue gets false.
		/// </summary>
		private static byte getCode(char c, byte prev_code, ref bool reverse)
		{
			var code = 
				(c_code[0] == c) ? Code_Plus :
				(c_code[1] == c) ? Code_Minus :
				Code_None;

			reverse = false;

			return code;
		}

		private static bool isOperator(char c) 
		{
			return c_operator.ContainsKey(c); 
		}
		private static bool isFunction(char c) 
		{
			// Letters, '_' and '#' make up function names; each is pushed to the operator stack on
			// its own.
			return
				(c >= 'a' && c <= 'z') ||
				(c >= 'A' && c <= 'Z') ||
				(c == '_' || c == '#');
		}

		private static bool isIdent(char c)
		{
			// Digits and '.' build literal text, which is parsed later with decimal.Parse.
			return
				(c >= '0' && c <= '9' || c == '.');
		}

		//高いほど演算兵が上位

		private int getOpPreced(char c)
		{
			// Characters not in the table, including '(' and name letters, get 0. The popping loop
			// in convertRPN therefore never moves them to the output.
			return
				c_operator.ContainsKey(c) ?
					c_operator[c].preced :
					0;
		}

		private bool getOpSolo(char c)
		{
			return
				c_operator.ContainsKey(c) ?
					c_operator[c].solo :
					false;
		}

				
		public cEvaluateCalculator()
		{
		}
		/// <summary>
		/// Forward-only reader over the formula text.
		/// </summary>
		public class cInputStream
		{
			private string m_str;
			private int m_strindex;

			public cInputStream(string str)
			{
				m_str = str;
			}
			public char read()
			{
				var c = m_str[m_strindex];
				m_strindex++;
				return c;
			}
			public char peek(int ofs)
			{
				// Returns the char ofs places after the next unread one, or '\0' past the end;
				// peek(0) is the char read() returns next.
				return m_str.Length > m_strindex + ofs ? m_str[m_strindex + ofs] : '\0';
			}

			public bool end
			{
				get { return m_strindex >= m_str.Length; }
			}
		}
		/// <summary>
		/// Read-only view handed to IsIdentParamaterCallback so it can look ahead without moving
		/// the reader.
		/// </summary>
		public class cReadonlyStream
		{
			private cInputStream m_inputstream;
			public cReadonlyStream(cInputStream stream)
			{
				m_inputstream = stream;
			}
			public char this[int value]
			{
				get
				{
					return m_inputstream.peek(value);
				}
			}
		}

		/// <summary>
		/// One RPN item (a literal, an operator, a function name or a direct value) plus the sign
		/// code to apply to its result.
		/// </summary>
		public class cToken
		{
			private char[] m_arr;

			public cToken()
			{
				// A fresh array is all '\0', which ToCharArray treats as the end of the text.
				m_arr = new char[BUFF_SIZE];

				len = 0;
				code = Code_None;
				directIdent = (0);
				inner_rpn = string.Empty;
				inner_infix = string.Empty;
			}
			public cToken(cToken obj) : this()
			{
				// Copies the whole buffer, so edits on the copy never reach the original.
				Array.Copy(obj.m_arr, m_arr, BUFF_SIZE);

				len = obj.len;
				type = obj.type;
				code = obj.code;
				directIdent = obj.directIdent;
				inner_rpn = obj.inner_rpn;
				inner_infix = obj.inner_infix;
			}


			public int len { get; private set; }

			public byte type { get; set; }

			public byte code { get; set; }

			public decimal directIdent { get; private set; }

			//デバッグ情報（フォーミュラー経由で、トークンに埋めておく）
			public string inner_rpn { get; set; }

			//デバッグ情報（フォーミュラー経由で、トークンに埋めておく）
			public string inner_infix { get; set; }

			private void setType(char c)
			{
				if(isIdent(c))
					type = TokenType_Ident;
				else if(isOperator(c))
					type = TokenType_Operator;
				else if(isFunction(c))
					type = TokenType_Function;
			}

			/// <summary>
			/// The char is written before the length check, so the 32nd append throws. The type
			/// follows the latest char, so a token gathered as id.width ends as Function because of
			/// its final 'h'.
			/// </summary>
			public void append(char c)
			{
				m_arr[len] = c;
				len++;

				if(len >= m_arr.Length)
					throw new System.ArgumentOutOfRangeException("cEvaluateCalculator.cToken ... array range over! sizemax=" + m_arr.Length);

				setType(c);
			}
			public void append(char[] _arr)
			{
				// Copies the whole array first, then checks the length; the type comes from the
				// last char of the array.
				Array.ConstrainedCopy(_arr, 0, m_arr, len, _arr.Length);

				len += (_arr.Length);

				if(len >= m_arr.Length)
					throw new System.ArgumentOutOfRangeException("cEvaluateCalculator.cToken ... array range over! sizemax=" + m_arr.Length);

				setType(_arr[_arr.Length - 1]);
			}

			/// <summary>
			/// Stops at the first '\0' rather than at len, which is what lets replace with a
			/// shorter string take effect.
			/// </summary>
			public char[] ToCharArray()
			{
				int length = 0;
				for (int i = 0; i < m_arr.Length; i++)
				{
					char c = m_arr[i];
					if (c == 0) break;
					length++;
				}

				var replace_arr = new char[length];
				for(int i = 0; i < length; i++)
				{
					replace_arr[i] = m_arr[i];
				}

				return replace_arr;
			}

			/// <summary>
			/// Overwrites the text with _str, cut to 32 chars. It ends the text with '\0' when
			/// there is room, so ToCharArray ignores the tail of a longer old text.
			/// </summary>
			public void replace(string _str)
			{
				len = Math.Min(_str.Length, m_arr.Length);

				for(int i = 0; i < len; i++)
				{
					m_arr[i] = _str[i];
				}
				if(len < m_arr.Length)
					m_arr[len] = '\0';
			}

			/// <summary>
			/// Makes the token evaluate to ident whatever its text is.
			/// </summary>
			public void setIdentDirect(decimal ident)
			{
				this.directIdent = ident;
				type = TokenType_DirectIdent;
			}
		}
		/// <summary>
		/// Ordered token list built by convertRPN. m_token_position is the token being filled, and
		/// the slots after it are null.
		/// </summary>
		public class cRPN
		{
			private int m_token_position;
			public cEvaluateCalculator.cToken[] tokens { get; private set; }

			public cRPN()
			{
				m_token_position = 0;
				tokens = new cToken[TOKEN_SIZE];
			}

			/// <summary>
			/// Deep copy, so callbacks that change tokens during one evaluation leave the source
			/// list as it was.
			/// </summary>
			public cRPN(cRPN obj) : this()
			{
				for(int i = 0; i < tokens.Length; i++)
				{
					if(obj.tokens[i] != null)
						tokens[i] = new cToken(obj.tokens[i]);
				}

				m_token_position = obj.m_token_position;
			}

			/// <summary>
			/// Upper bound on how many values can be on the stack at once; _Evaluate sizes its
			/// stack with it.
			/// </summary>
			public int activeTokenCount
			{
				get
				{
					var x = (m_token_position + 1);
					return x >= tokens.Length ? tokens.Length : x;
				}
			}

			/// <summary>
			/// Space-separated RPN for debug output. A token carrying a sign gets '+' or '-' in
			/// front, and inner_rpn replaces the text when set, so -(1+2) shows as 1 2 -+.
			/// </summary>
			public string ToString () {
				StringBuilder sb = new StringBuilder();

				foreach(var cc in tokens)
				{
					if(cc == null)
						continue;

					string _c = string.Empty;
					switch(cc.code)
					{
						case Code_Plus:
						case Code_Minus:
							_c = ""+ cEvaluateCalculator.c_code[cc.code];
							break;
						default:
							break;
					}

					//代替え・挿入位置
					if(string.IsNullOrEmpty(cc.inner_rpn))
					sb.Append(_c + new string(cc.ToCharArray()) + " ");
					else
					sb.Append(_c + cc.inner_rpn + " ");
				}

				return sb.ToString();
			}

			/// <summary>
			/// Changes and returns the left operand itself; `rpn += c` adds the character to
			/// the current token.
			/// </summary>
			public static cRPN operator + (cRPN a, char b)
			{
				if(a.tokens[a.m_token_position] == null)
					a.tokens[a.m_token_position] = new cToken();

				a.tokens[a.m_token_position].append(b);

				return a;
			}

			/// <summary>
			/// Appends b[length-1] down to b[0]. convertRPN fills b by popping a name off its stack
			/// last letter first, so this restores reading order: a buffer n,i,m becomes min.
			/// </summary>
			public cRPN append_array (char[] b, int length)
			{
				var a = this;
				if(a.tokens[a.m_token_position] == null)
					a.tokens[a.m_token_position] = new cToken();

				for(int i = length - 1; i >= 0; i--)
				{
					a.tokens[a.m_token_position].append(b[i]);
				}

				return a;
			}

			/// <summary>
			/// Starts a new token only when the current one has text, so back-to-back calls never
			/// leave empty tokens in between. The new token takes code; a false return means
			/// nothing moved and the caller keeps its pending sign.
			/// </summary>
			public bool next(byte code = Code_None)
			{
				if(tokens[m_token_position] == null)
					tokens[m_token_position] = new cToken();

				if(tokens[m_token_position].len > 0)
				{
					m_token_position++;
					if(m_token_position >= tokens.Length)
						throw new System.ArgumentOutOfRangeException("cEvaluateCalculator.cRPN ... array range over! sizemax=" + tokens.Length);

					tokens[m_token_position] = new cToken();
					tokens[m_token_position].code = code;
					return true;
				}

				return false;
			}

			/// <summary>
			/// Stores the sign for c on the current token, creating the token if needed.
			/// </summary>
			public void setCode(char c)
			{
				if(tokens[m_token_position] == null)
					tokens[m_token_position] = new cEvaluateCalculator.cToken();

				bool reverse = false;
				byte prev_code = tokens[m_token_position].code;
				byte code = cEvaluateCalculator.getCode(c, prev_code, ref reverse);

				tokens[m_token_position].code = code;
			}
			/// <summary>
			/// Expects the current token to exist already.
			/// </summary>
			public void setCodeDirect(byte code)
			{
				tokens[m_token_position].code = code;
			}
			/// <summary>
			/// Puts a sign on the last finished token, the one that yields a closed group's value,
			/// so -(1+2) gives -3 and -(-2) gives 2.
			/// </summary>
			public void setCodeLast(byte code)
			{
				if(code == Code_Minus)
				{
					var last = tokens[m_token_position - 1];
					last.code = last.code == Code_Minus ? Code_Plus : Code_Minus;
				}
			}
		}

		static decimal[] _allay_floor(decimal[] param)
		{
			Array.ForEach(param, x=>{ Math.Floor(x); });
			return param;
		}

		/// <summary>
		/// Floors n first, so 3.7! is 3! = 6; a negative input throws, and the recursion depth
		/// grows with n.
		/// </summary>
		static decimal _factorial(decimal n)
		{
			if(n < 0)
				throw new System.ArgumentException ("cEvaluateCalculator._ne is argument Exception! n < 0  is failed!");

			n = Math.Floor(n);

			if(n == 0)
				return 1;
			else
				return n * _factorial(n - 1);
		}
		/// <summary>
		/// A nonzero condition after flooring picks the second argument, so if(0.9, 1, 2) gives 2.
		/// </summary>
		static decimal _if(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			Func<decimal, decimal> floor_callback = Math.Floor;

			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._if() is argument Exception!");

			return floor_callback(param[0]) != 0 ? fc(param[1]) : fc(param[2]);
		}
		/// <summary>
		/// The floored first argument picks among the rest, counting from 0: chooseIII(1, 10, 20,
		/// 30) gives 20.
		/// </summary>
		static decimal _choose(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			Func<decimal, decimal> floor_callback = Math.Floor;

			if(param.Length != dimension)
				throw new System.ArgumentException (string.Format ("cEvaluateCalculator._choose{0}() is argument Exception!", dimension));

			int index = (int)floor_callback(param[0]);

			if(param.Length - 1 >= index && index < 0)
				throw new System.ArgumentOutOfRangeException ("cEvaluateCalculator._choose() is argument Exception!:index out of range!");

			
			return param[index + 1];
		}
		/// <summary>
		/// Both arguments and the result go through fc, so EvaluateInteger gets a floored value.
		/// </summary>
		static decimal _min(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._min() is argument Exception!");
				
			return fc(Math.Min(fc(param[0]), fc(param[1])));
		}
		/// <summary>
		/// Clamps the first argument into the range from the second to the third: minmax(15, 0, 10)
		/// gives 10 and minmax(-3, 0, 10) gives 0.
		/// </summary>
		static decimal _minmax(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._minmax() is argument Exception!");

			return fc(Math.Min (Math.Max (fc(param[0]), fc(param[1])), fc(param[2])));
		}
		static decimal _max(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._max() is argument Exception!");

			return fc(Math.Max(fc(param[0]), fc(param[1])));
		}
		/// <summary>
		/// The comparisons floor both sides and return 1 or 0, so gt(2.9, 2) is 0 and eq(2.5, 2) is
		/// 1. fc is not used, which lets the '&gt;' and '&lt;' operators pass null.
		/// </summary>
		static decimal _gt(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			Func<decimal, decimal> floor_callback = Math.Floor;

			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._gt() is argument Exception!");

			return floor_callback(param[0]) > floor_callback(param[1]) ? 1 : 0;
		}
		static decimal _ge(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			Func<decimal, decimal> floor_callback = Math.Floor;

			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._ge() is argument Exception!");

			return floor_callback(param[0]) >= floor_callback(param[1]) ? 1 : 0;
		}
		static decimal _lt(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			Func<decimal, decimal> floor_callback = Math.Floor;

			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._lt() is argument Exception!");

			return floor_callback(param[0]) < floor_callback(param[1]) ? 1 : 0;
		}
		static decimal _le(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			Func<decimal, decimal> floor_callback = Math.Floor;

			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._le() is argument Exception!");

			return floor_callback(param[0]) <= floor_callback(param[1]) ? 1 : 0;
		}
		static decimal _eq(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			Func<decimal, decimal> floor_callback = Math.Floor;

			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._eq() is argument Exception!");

			return floor_callback(param[0]) == floor_callback(param[1]) ? 1 : 0;
		}
		static decimal _ne(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			Func<decimal, decimal> floor_callback = Math.Floor;

			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._ne() is argument Exception!");

			return floor_callback(param[0]) != floor_callback(param[1]) ? 1 : 0;
		}
		/// <summary>
		/// The arguments go through float and Unity's Random.Range, so the result has float
		/// precision; the varying result is why rand is marked cache_disabled.
		/// </summary>
		static decimal _rand(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._rand() is argument Exception!");

			return (decimal)UnityEngine.Random.Range((float)param[0], (float)param[1]);
		}
		static decimal _abs(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._abs() is argument Exception!");

			return Math.Abs(fc(param[0]));
		}
		static decimal _sqrt(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._sqrt() is argument Exception!");

			// Works in double. A negative argument gives NaN, and converting NaN to decimal throws
			// OverflowException, which _Evaluate turns into a 0 result with exception set.
			return (decimal)Math.Sqrt((double)fc(param[0]));
		}
		static decimal _round(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._round() is argument Exception!");

			// Math.Round on a decimal rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
			return Math.Round(fc(param[0]));
		}
		static decimal _floor(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._floor() is argument Exception!");

			return Math.Floor(fc(param[0]));
		}
		static decimal _ceiling(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._ceiling() is argument Exception!");

			return Math.Ceiling(fc(param[0]));
		}
		/// <summary>
		/// percentage(200, 15) = 200*15/100 = 30.
		/// </summary>
		static decimal _percentage(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._percentage() is argument Exception!");

			return fc(fc(param[0]) * fc(param[1]) / 100);
		}
		static decimal _pow(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._pow() is argument Exception!");

			return (decimal)Math.Pow((double)fc(param[0]), (double)fc(param[1]));
		}

		/// <summary>
		/// Computes x*(n-y)/d + y in double, moving from y at x = 0 to n at x = d. With x=5, y=10,
		/// n=20, d=10 the result is 15.
		/// </summary>
		static decimal _linear_range(int dimension, decimal[] param, Func<decimal, decimal> fc)
		{
			if(param.Length != dimension)
				throw new System.ArgumentException ("cEvaluateCalculator._linear_range() is argument Exception!");

			var x = (double)fc(param[0]);
			var y = (double)fc(param[1]);
			var n = (double)fc(param[2]);
			var d = (double)fc(param[3]);

			return (decimal)(x * (n - y) / d + y);
		}


		/// <summary>
		/// Pops the right operand, then the left, and floors both with floor_callback. It applies
		/// the table entry and pushes code times the floored result. A missing operand surfaces as
		/// a wrapped exception naming the operator. In EvaluateInteger, 7/2*2 gives floor(3.5) = 3
		/// and then 6; Evaluate gives 7.
		/// </summary>
		private void operate(decimal code, char _c, Func<decimal, decimal> floor_callback, object[] stack, ref int st)
		{
			decimal a, b;

			try {
				st--;
				b = floor_callback((decimal)stack[st]);
			}catch(Exception) {
				throw new Exception ("cEvaluateCalculator.operate ... a" + _c + "b -> 第１引数 b 不正");
			}
			try{
				st--;
				a = floor_callback((decimal)stack[st]);
			}catch(Exception) {
				throw new Exception ("cEvaluateCalculator.operate ... a" + _c + "b -> 第１引数 a 不正");
			}

			decimal ans;
			try {
				// A character missing from the table yields 0 instead of an error.
				ans = c_operator.ContainsKey(_c) ? c_operator[_c].proc(a, b) : 0;
			}
			catch(Exception) {
				throw new Exception ("cEvaluateCalculator.operate ... a" + _c + "b -> 計算手続き不正");
			}

			try {
				stack[st] = code * floor_callback(ans);
				st++;
			}catch(Exception) {
				throw new Exception ("cEvaluateCalculator.operate ... a" + _c + "b -> 符sb号判定手続き不正");
			}

			// The infix texts are popped in the same right-then-left order as the values.
			if(InfixFormulaCallback != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(""+'(');
				var v_right = m_infix_stack.Pop();
				var v_left = m_infix_stack.Pop();
				sb.Append(v_left);
				sb.Append(_c);
				sb.Append(v_right);
				sb.Append(""+')');
				m_infix_stack.Push(sb.ToString());
			}
		}
		/// <summary>
		/// Same steps as operate for a one-operand postfix operator: 3! carrying Code_Minus pushes
		/// -6.
		/// </summary>
		private void operateSolo(decimal code, char _c, Func<decimal, decimal> floor_callback, object[] stack, ref int st)
		{
			decimal a;

			try {
				st--;
				a = floor_callback((decimal)stack[st]);
			}catch(Exception) {
				throw new Exception ("cEvaluateCalculator.operateSolo ... a" + _c + " -> 第１引数 a 不正");
			}

			decimal ans;
			try {
				ans = c_operator.ContainsKey(_c) ? c_operator[_c].proc (a, 0) : 0; 
			}
			catch(Exception) {
				throw new Exception ("cEvaluateCalculator.operateSolo ... a" + _c + " -> 計算手続き不正");
			}

			try {
				stack[st] = code * floor_callback(ans);
				st++;
			}catch(Exception) {
				throw new Exception ("cEvaluateCalculator.operateSolo ... a" + _c + " -> 符号判定手続き不正");
			}
			
			if(InfixFormulaCallback != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(""+'(');
				var v = m_infix_stack.Pop();
				sb.Append(v);
				sb.Append(_c);
				sb.Append(""+')');
				m_infix_stack.Push(sb.ToString());
			}
		}

		/// <summary>
		/// Runs a named function from the RPN. It pops dimension values so that param[0] is the
		/// leftmost argument, calls proc, and pushes code times the result. The result itself is
		/// not passed through floor_callback; functions that floor do it inside. An unknown name
		/// returns false, which _Evaluate reports as an error.
		/// </summary>
		private bool function(decimal code, string token, Func<decimal, decimal> floor_callback, object[] stack, ref int st)
		{
			if(c_function.ContainsKey(token))
			{
				var func = c_function[token];
				decimal[] param = null;

				if(func.dimension < 0)
					throw new NotImplementedException("未実装：cEvaluateCalculator.function ... " + token + " ... dimension = " + func.dimension);

				//まずストックから引数を取りだす
				try {
					param = new decimal[func.dimension];

					int p = func.dimension;
					while(p > 0)
					{
						st--;
						p--;
						param[p] = (decimal)stack[st];
					}
				}catch(Exception e) {
					throw new Exception ("cEvaluateCalculator.function ... 引数解析失敗", e);
				}

				//ここで呼出し
				var ret = func.proc(func.dimension, param, floor_callback);
				
				try {
					stack[st] = code * ret;
					st++;
				}catch(Exception) {
					throw new Exception ("cEvaluateCalculator.function ... 不合判定手続き失敗");
				}

				// Rebuilds the call text, e.g. max(1,2), from the same number of popped infix
				// entries.
				if(InfixFormulaCallback != null)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(token);
					sb.Append(""+'(');
					int pp = func.dimension;
					var args = new string[pp];
					while (pp > 0) {
						pp--;
						args[pp] = m_infix_stack.Pop();
					}

					for(int i = 0; i < args.Length; i++)
					{
						sb.Append(args[i]);
						if(i < args.Length - 1)
							sb.Append(",");
					}

					sb.Append(""+')');
					m_infix_stack.Push(sb.ToString());
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Moves to a new token carrying the pending sign. The sign is cleared only when a token
		/// was actually started, so it is never used twice.
		/// </summary>
		private void Next(cRPN outpos, ref byte next_code)
		{
			if(outpos.next(next_code))
				next_code = Code_None;
		}

		//メインの逆ポーランド変換
		private bool convertRPN(string input, out cRPN output)
		{
			// Shunting-yard conversion. Literals build up in the current token, while operators,
			// '(' and function-name letters wait on op_stack, one char per slot. They move to the
			// output by precedence, at ',' or at ')'. now_code holds a sign for the next literal,
			// next_code holds one for a function call, and op_codes keeps the sign for each group
			// at the index of its '('. Either returns true or throws.
			output = null;
			cInputStream reader = new cInputStream(input);
			cRPN rpn = new cRPN();

			//作業用機能
			char[] op_stack = new char[STACK_SIZE];
			// Read only at the index of a '('.
			byte[] op_codes = new byte[STACK_SIZE];
			uint op_count = 0;
			char[] buff = new char[BUFF_SIZE];
			
			char _c;
			char stack_c;

			byte next_code = Code_None;
			byte now_code = Code_None;

			// True where a value is expected: at the start, after '(', after ',' and after a
			// binary operator. A '+' or '-' there is a sign, not an operator.
			bool token_logic_continue = true;
			bool func_logic_rev = false;

			// True while a direct identifier started by IsIdentParamaterCallback is being read.
			// Every character up to a terminator joins its token, so a(120.1) stays one token.
			bool unsafe_func_lookahead = false;

			cReadonlyStream stream = IsIdentParamaterCallback != null ? new cReadonlyStream(reader) : null;

			while(reader.end == false)
			{
				// The flag as it was before this character, which the operator branch needs after
				// other steps may have changed it.
				bool token_logic_countinue_lock = token_logic_continue ? true : false;

				var isDirectIdent = 
					IsIdentParamaterCallback != null ? 
						IsIdentParamaterCallback(stream) :
						false;

				_c = reader.read();
				
				// Cleared before branching, so the terminating character is still handled by its
				// normal branch.
				if(unsafe_func_lookahead)
				{
					//a(120.1) / a (120.1)の書き方には対応したが
					//a(120.1+ id.width)には対応していなくて、
					//括弧のシーケンスが想定できないので注意が必要
					if(_c == ' ' || _c == ',' || isOperator(_c) || _c == ')')
						unsafe_func_lookahead = false;
				}

				if(_c == ' ')
				{//空白トークン（リテラルの切断を便宜上表記）
				
					unsafe_func_lookahead = false;
					continue;
				}
				else if( isIdent(_c) || unsafe_func_lookahead || isDirectIdent)
				{//数値か

					if(isDirectIdent)
					{
						unsafe_func_lookahead = true;
					}

					token_logic_continue = false;

					// A pending sign goes onto this literal's token; for 2*-3 the token 3 gets
					// Code_Minus.
					if(now_code != Code_None)
					{//（数字もしくはドットと符号が隣接していて、
						//代替的に符号演算している場合を記録しておく

						func_logic_rev = false;
						rpn.setCodeDirect(now_code);
						now_code = Code_None;
					}

					//（実際のＲＰＮはこちらです）
					rpn += _c;
				}
				else if(isFunction(_c))
				{//アルファベット＝関数として解釈できるか

					// A sign in front of a name waits in next_code until the call's '(' stores it.
					// The letters have precedence 0, so later operators never pop them.
					token_logic_continue = false;

					if(now_code != Code_None)
					{
						next_code = now_code;
						now_code = Code_None;
					}

					//何はともあれスタックに突っ込み
					op_stack[op_count++] = _c;

					if(op_count >= op_stack.Length)
						throw new ArgumentOutOfRangeException("cEvaluateCalculator.convertRPN ... stack over flow ! sizemax=" + op_stack.Length);
				}
				else if(_c == ',')
				{//関数パラメータロードを意味するトークン
				
					token_logic_continue = true;
					
					// Closes the token of the finished argument.
					Next(rpn, ref now_code);
					
					bool left_bracket_exists = false;
					// Moves the finished argument's operators to the output and stops at the
					// call's '(', which stays for the ')'.
					while(op_count > 0)
					{
						_c = op_stack[op_count - 1];
						//左括弧リテラルを発見した場合は、それを超える必要はないのでそのまま帰着
						if(_c == '(')
						{
							left_bracket_exists = true;
							break;
						}

						//そうでなければスタックに積まれた演算記号を突っ込み、スタックを縮める
						Next(rpn, ref now_code);
							rpn += _c;
						Next(rpn, ref now_code);

						--op_count;
						if(op_count < 0)
							throw new ArgumentOutOfRangeException("cEvaluateCalculator.convertRPN ... stack over run! sl=" + op_count);
					}

					// A ',' outside any parentheses is rejected.
					if(left_bracket_exists == false)
						throw new ArgumentException("cEvaluateCalculator[error]:セパレータか括弧の不一致");
				}
				else if(isOperator(_c))
				{//演算記号かを解釈できるか

					Next(rpn, ref now_code);
				
					// Unary case: for -2 the sign goes to now_code and the token of 2 takes it.
					if(isCode(_c) && token_logic_countinue_lock)
					{
						now_code = getCode(_c, now_code, ref func_logic_rev);

						token_logic_continue 
							= func_logic_rev;
					}
					else
					{
						// After a postfix '!' a value is already complete, so the next '+' or '-'
						// is binary; after any other operator it is a sign.
						token_logic_continue 
							= !getOpSolo(_c);

						// Pops stacked operators of equal or higher precedence before pushing the
						// new one.
						while(op_count > 0)
						{
							stack_c = op_stack[op_count - 1];
							if
								(  isOperator(stack_c) && getOpPreced(_c) <= getOpPreced(stack_c)
								|| getOpPreced(_c) < getOpPreced(stack_c))
							{
								Next(rpn, ref now_code);
									rpn += stack_c;
								Next(rpn, ref now_code);

								//取り出し
								--op_count;
								if(op_count < 0)
									throw new ArgumentOutOfRangeException("cEvaluateCalculator.convertRPN ... stack over run! sl=" + op_count);
							}
							else
								break;
						}
						

						op_stack[op_count++] = _c;

						if(op_count >= op_stack.Length)
							throw new ArgumentOutOfRangeException("cEvaluateCalculator.convertRPN ... stack over flow ! sizemax=" + op_stack.Length);
					}
				}
				else if(_c == '(')
				{//左括弧が来たら、括弧はスタックに積まれる

					// A value is expected right after '(', so a following sign is unary.
					token_logic_continue = true;

					Next(rpn, ref now_code);

					// A sign held for a function name, or written right before a bare '(', waits
					// beside the '(' until its ')' puts it on the whole call or group.
					op_codes[op_count] = now_code != Code_None ? now_code : next_code;
					now_code = next_code = Code_None;
					op_stack[op_count++] = _c;
					
					if(op_count >= op_stack.Length)
						throw new ArgumentOutOfRangeException("cEvaluateCalculator.convertRPN ... stack over flow ! sizemax=" + op_stack.Length);
				}
				else if(_c == ')') 
				{//右括弧（ある種のセパレータ）が来たら、報告

					token_logic_continue = false;

					// Closes the last token inside the group.
					Next(rpn, ref now_code);

					//右括弧には色々付着しているので、展開対象を番地取り出しして
					bool left_bracket_exists = false;
					while(op_count > 0)
					{
						_c = op_stack[--op_count];
						if(_c == '(')
						{
							left_bracket_exists = true;
							break;
						}
						Next(rpn, ref now_code);
							rpn += _c;
						Next(rpn, ref now_code);
					}
					if(left_bracket_exists == false)
						throw new ArgumentException("cEvaluateCalculator[error]:括弧の不一致");
					// op_count now indexes the matching '(', so this is the sign stored with it.
					// With no function name before the '(', the sign goes on the group's last
					// token: -(1+2) yields 1 2 + with Code_Minus on the '+', which evaluates to
					// -3.
					byte group_code = op_codes[op_count];
					if(op_count == 0 || !isFunction(op_stack[op_count - 1]))
						rpn.setCodeLast(group_code);

					if(op_count > 0)
					{
						_c = op_stack[op_count - 1];
						if(isFunction(_c))
						{
							// Letters sit on the stack last letter first, so buff receives the
							// name reversed, and append_array restores it.
							int index = 0;
							while(isFunction(_c))
							{
								buff[index++] = _c;
								--op_count;
								if(op_count <= 0)
									break;

								_c = op_stack[op_count - 1];
							}

							// Makes sure the name starts a token of its own.
							Next(rpn, ref now_code);

							//カッコ前の項目はコードを直接与える
							rpn.setCodeDirect(group_code);
							// The call's sign arrived through group_code, so the held one is
							// dropped.
							next_code = Code_None;

							rpn.append_array(buff, index);
							
							Next(rpn, ref now_code);
						}
					}
				}
				else
				{
					throw new ArgumentException ("cEvaluateCalculator[error]:不明なトークン：" + _c);
				}
			}

			// The remaining operators go out in stack order; a leftover '(' means a group was
			// never closed.
			while(op_count > 0)
			{
				_c = op_stack[--op_count];
				if(_c == '(' || _c == ')')
					throw new ArgumentException("cEvaluateCalculator[error]:括弧の不一致");

				Next(rpn, ref now_code);
					rpn += _c;
				Next(rpn, ref now_code);
			}

			output = rpn;
			return true;
		}

		//最終計算プロセス
		private decimal _Evaluate(cFormula formula, Func<decimal, decimal> floor_callback)
		{
			// Runs the RPN on a stack of boxed decimals. Literals are parsed with the invariant
			// culture and pushed as code times floor_callback(value); operators and functions take
			// stack entries and push their result. The last value is returned. Any exception,
			// including those from parsing, callbacks or table procs, is logged unless
			// isNoErrorOut, stored in exception, and turned into 0.
			exception = null;

			if(InfixFormulaCallback != null)
				m_infix_stack = new Stack<string>();

			cRPN output_rpn = null;

			// No callback means no flooring.
			if(floor_callback == null)
				floor_callback = x=>x;

			try{

				bool rpn_ready = false;
				// In RPN_Recycle mode the RPN is converted once and a copy is kept on the formula for
				// reuse. In RPN_NoneRecycle mode it is converted again on every call.
				if(formula.rpn == null || (formula.mode == eFormulaMode.RPN_NoneRecycle))
				{
					// Converted from the formula text every time in RPN_NoneRecycle mode, or the
					// first time in RPN_Recycle mode.
					rpn_ready = convertRPN(formula.ToString(), out output_rpn);

					//cache = none でないとき（＝RPNリサイクル使用時）
					if(rpn_ready && formula.mode == eFormulaMode.RPN_Recycle)
					{
						//現在のＲＰＮをフォーミュラに記録しておく
						formula.rpn = new cEvaluateCalculator.cRPN(output_rpn);
					}
				}
				else
				{
					rpn_ready = true;
					// Works on a copy, so AfterRPNCallback changes never reach the list stored on
					// the formula.
					output_rpn = new cRPN(formula.rpn);
				}

				if(rpn_ready && output_rpn.tokens.Length > 0)
				{
					int count = output_rpn.activeTokenCount;

					// Sized by activeTokenCount, since the stack never holds more values than
					// there are tokens.
					object[] stack_tmp = new object[count];
					int st = 0;
					for(int i = 0; i < output_rpn.tokens.Length; i++)
					{
						var cc = output_rpn.tokens[i];
						// Slots after the list are null, so the first null ends it; the trailing
						// token left empty by the last Next is skipped below.
						if(cc == null)
							break;

						if(cc.len <= 0)
							continue;

						char[] tmp = cc.ToCharArray();

						if(AfterRPNCallback != null)
						if(AfterRPNCallback(cc, new string(tmp), tmp))
						{
							tmp = cc.ToCharArray();
							// After a rewrite the text is handled as a literal, not as a function
							// or operator.
							if(cc.type != cEvaluateCalculator.TokenType_DirectIdent)
								cc.type = cEvaluateCalculator.TokenType_Ident;
						}

						// Only Code_Minus negates; every other code multiplies by 1.
						decimal code = cc.code == Code_Minus ? -1 : 1;

						if(cc.type == TokenType_Function)
						{
							var func_name = new string(tmp);
							if(function(code, func_name, floor_callback, stack_tmp, ref st) == false)
								throw new ArgumentException ("cEvaluateCalculator[error]:関数計算の不備 = " + func_name);
						}
						else if(cc.type == TokenType_Operator)
						{
							if(getOpSolo(tmp[0]))
								operateSolo(code, tmp[0], floor_callback, stack_tmp, ref st);
							else
								operate(code, tmp[0], floor_callback, stack_tmp, ref st);
						}
						else
						{
							try
							{
								if(cc.type == TokenType_DirectIdent)
								{
									//指示系説明構文
									stack_tmp[st] = code * floor_callback(cc.directIdent);
									st++;
								}
								else
								{
									stack_tmp[st] = code * floor_callback(decimal.Parse(new string(tmp).Trim(), CultureInfo.InvariantCulture));
									st++;
								}

								if(InfixFormulaCallback != null)
								{
									// Values are shown with up to 8 decimals, so 2.50 appears as
									// 2.5.
									if(string.IsNullOrEmpty(cc.inner_infix))
										m_infix_stack.Push(((decimal)stack_tmp[st - 1]).ToString("0.########"));
									else
										m_infix_stack.Push(cc.inner_infix);
								}
							}
							catch(Exception e) {
								throw new Exception ("cEvaluateCalculator[error]:標準PARSEエラー ... " + e.Message);
							}
						}
					}

					// st points one past the top, so this is the final value; for a well-formed
					// formula it is the only value left.
					st--;

					if(RPNFormulaCallback != null)
						RPNFormulaCallback(output_rpn.ToString());
					
					if(InfixFormulaCallback != null)
						InfixFormulaCallback(m_infix_stack.Count > 0 ? m_infix_stack.Peek().ToString() : string.Empty);

					return ((decimal)stack_tmp[st]);
				}
			}
			catch(Exception e)
			{
				var msg = 
					formula +  
						" is failed! ... " + 
						e.Message + 
						", " + e.Source +
						", " + e.StackTrace;

				if(!isNoErrorOut)
				Debug.LogError(msg);

				exception = new Exception(
					formula +
						" is failed! ..." +
						e.Message +
						", " + e.Source +
						", " + e.StackTrace);
			}

			// Reached after a failure, or when conversion produced nothing to run.
			return 0;
		}

		/// <summary>
		/// Returns the decimal value of a formula. It first tries a plain parse, then EvalCache,
		/// then _Evaluate without flooring, and stores a new result in the cache when caching is
		/// allowed. The work runs inside a profiling block, so the returns inside the lambda only
		/// leave the lambda.
		/// </summary>
		public decimal Evaluate(cFormula formula)
		{
			decimal result = 0;

			TallaVio.AUSTIN.Utility.cUtility.profileBlock("cEvalCalculator.Evaluate() ... " + formula, ()=>{

				if(formula.Length >= 1)
				{
					// A plain parse is tried only on text starting with a digit or a sign.
					// NumberStyles.Number with the invariant culture accepts 1,000 as 1000 but
					// rejects 1-2, which then takes the full route. A parsed number is returned
					// without touching the cache.
					if((formula[0] >= '0' && formula[0] <= '9') || (formula[0] == '-' || formula[0] == '+'))
					if(decimal.TryParse(formula.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out result))
						return;
				}

				// Whether caching applies is decided from the text and the callbacks alone.
				bool can_enable_cache = cache_enabled(formula.ToString());
				if(can_enable_cache && EvalCache.ContainsKey(formula.ToString()))
				{
					var obj = EvalCache[formula.ToString()];
					result = obj.awnser;
					return;
				}

				result = _Evaluate(formula, x=>x);

				if(can_enable_cache)
				EvalCache[formula.ToString()] 
					= new sAnswer<decimal>{awnser = result, count = 1};

				return;
			});
			
			return result;
		}
		/// <summary>
		/// Same route as Evaluate, but with EvalIntCache and Math.Floor as floor_callback, so every
		/// literal and operator result is floored. The fast path floors the parsed number as well,
		/// so -2.5 gives -3. This method has no profiling block.
		/// </summary>
		public int EvaluateInteger(cFormula formula)
		{
			decimal result = 0;

			if(formula.Length >= 1)
			{
				// A plain-number text is floored directly, with no cache lookup.
				if((formula[0] >= '0' && formula[0] <= '9') || (formula[0] == '-' || formula[0] == '+'))
				if(decimal.TryParse(formula.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out result))
					return (int)Math.Floor(result);
			}

			bool can_enable_cache = cache_enabled(formula.ToString());
			if(can_enable_cache && EvalIntCache.ContainsKey(formula.ToString()))
			{
				return EvalIntCache[formula.ToString()].awnser;
			}

			// The cast truncates toward zero. This matters only for a function result that was not
			// floored, such as sqrt(2), which casts to 1.
			int int_result = (int)_Evaluate(formula, Math.Floor);

			if(can_enable_cache)
			EvalIntCache[formula.ToString()] 
				= new sAnswer<int>{awnser = int_result, count = 1};

			return int_result;
		}
	}
}
