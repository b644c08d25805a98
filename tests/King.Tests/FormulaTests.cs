/*
 * Builds MechanicsBuilder definitions in memory and checks how cMathExpressionCalculator evaluates
 * formulas: actor and target params, constants, named formulas and P# numbers, the static recycle
 * cache, signs, culture and null comparison. Definitions are ScriptableObjects whose private list
 * fields are filled through reflection, and each cache case starts by emptying the shared cache.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TallaVio.MechanicsBuilder;
using UnityEngine;
using Xunit;

namespace King.Tests
{
	/// <summary>MechanicsBuilder formulas over two actors made as the battle makes them: a cMbActor on a GameObject.</summary>
	public class FormulaTests
	{
		// Atk*Rate - Guard + P#0 with Guard = Def/2: 30*3 - 12/2 + 5 = 89.
		const string Damage = "ACT#Atk * C#Rate - F#Guard + P#0";

		/// <summary>
		/// Creates the definition with new T() and writes the list into its private instance field;
		/// a wrong field name makes GetField return null, and SetValue then throws.
		/// </summary>
		static T Definition<T>(string listField, object list) where T : ScriptableObject, new()
		{
			var def = new T();
			typeof(T).GetField(listField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(def, list);
			return def;
		}

		static cConstantsDefinition Constants(int rate)
		{
			return Definition<cConstantsDefinition>("m_ConstList", new List<cConstantsDefinition.cConst> {
				new cConstantsDefinition.cConst("Rate") { Identifier = "Rate", Value = rate },
			});
		}

		/// <summary>
		/// Each actor gets its own params, constants with Rate 3 and a Guard formula that reads
		/// TGT#Def, so Guard halves the Def of whichever actor is passed as the target.
		/// </summary>
		static cActorParams Actor(string name, int atk, int def)
		{
			var paramsDef = Definition<cParamsDefinition>("m_ParamList", new List<cParamsDefinition.cParam> {
				new cParamsDefinition.cParam("Atk") { Identifier = "Atk" },
				new cParamsDefinition.cParam("Def") { Identifier = "Def" },
			});
			var constants = Constants(3);
			var formulas = Definition<cFormulasDefinition>("m_FormulaList", new List<cFormulasDefinition.cFormula> {
				new cFormulasDefinition.cFormula("Guard") { Identifier = "Guard", Formula = "TGT#Def / 2" },
			});
			var actor = new GameObject(name).AddComponent<cMbActor>();
			actor.Definition = paramsDef;
			actor.Params.ConstantsDefinition = constants;
			actor.Params.FormulasDefinition = formulas;
			actor.Params.setBaseParam("Atk", atk);
			actor.Params.setBaseParam("Def", def);
			return actor.Params;
		}

		[Fact]
		public void FormulaReadsActorTargetNumbersConstantsAndNamedFormulas()
		{
			// The recycle cache is static, so it is emptied first to keep entries left by earlier
			// cases out of the result.
			cMathExpressionCalculator.ClearRecycle();
			cActorParams act = Actor("Unit", 30, 4), tgt = Actor("Enemy", 7, 12);
			var calc = act.Calculator;

			// Read from the wrong side it would be 7*3 - 4/2 + 5 = 24.
			Assert.Equal(89f, calc.calculate(new cFormula(Damage), new cMathExpressionCalculatorParams(act, tgt, 5f)));
			// An empty ErrorLog shows that every token resolved without a recorded error.
			Assert.Equal(string.Empty, calc.ErrorLog);
		}

		[Fact]
		public void SameFormulaAgainComesFromTheRecycleCache()
		{
			cMathExpressionCalculator.ClearRecycle();
			cActorParams act = Actor("Unit", 30, 4), tgt = Actor("Enemy", 7, 12);
			var calc = act.Calculator;
			var formula = new cFormula(Damage);

			Assert.Equal(89f, calc.calculate(formula, new cMathExpressionCalculatorParams(act, tgt, 5f)));
			// Evaluated afresh the formula would now give 40*3 - 6 + 5 = 119.
			act.setBaseParam("Atk", 40);
			// The count is taken before the repeat call, so an unchanged count afterwards proves
			// no entry was added.
			int entries = cMathExpressionCalculator.CountRecycle();
			// Equal params (other objects, same actors and numbers) hit the cached 89.
			Assert.Equal(89f, calc.calculate(formula, new cMathExpressionCalculatorParams(act, tgt, 5f)));
			Assert.Equal(entries, cMathExpressionCalculator.CountRecycle());
			// Other numbers or another cFormula miss and evaluate: 40*3 - 6 + 6 = 120.
			Assert.Equal(120f, calc.calculate(formula, new cMathExpressionCalculatorParams(act, tgt, 6f)));
			Assert.Equal(119f, calc.calculate(new cFormula(Damage), new cMathExpressionCalculatorParams(act, tgt, 5f)));
		}

		[Fact]
		public void TheCacheKeepsEachCalculatorsConstantsAndGivesTheInfixEachTime()
		{
			cMathExpressionCalculator.ClearRecycle();
			var formula = new cFormula("C#Rate * 2 + P#0");
			// Null actors are enough here because the formula reads only a constant and P#0.
			var p = new cMathExpressionCalculatorParams(null, null, 1f);
			string infix = null;

			Assert.Equal(7f, new cMathExpressionCalculator(Constants(3)).calculate(formula, p, s => infix = s));
			Assert.Equal("((3*2)+1)", infix);
			infix = null;
			// Getting 9 here rather than 7 shows that an entry made under Rate 3 is not returned
			// for a calculator with Rate 4.
			var calc = new cMathExpressionCalculator(Constants(4));
			Assert.Equal(9f, calc.calculate(formula, p));
			// These params equal those of the call above, so this call is a cache hit, and the
			// infix callback still receives ((4*2)+1).
			Assert.Equal(9f, calc.calculate(formula, new cMathExpressionCalculatorParams(null, null, 1f), s => infix = s));
			Assert.Equal("((4*2)+1)", infix);
		}

		[Fact]
		public void ASignBeforeAGroupOrACallNegatesAllOfIt()
		{
			var calc = new cMathExpressionCalculator();
			// The sign covers the whole group or call: -(1 + 2) is -3, -(-2) is 2, and
			// -max(abs(-3), 1) is -max(3, 1), which is -3.
			Assert.Equal(-3f, calc.calculateSimple("-(1 + 2)"));
			Assert.Equal(2f, calc.calculateSimple("-(-2)"));
			Assert.Equal(-3f, calc.calculateSimple("-max(abs(-3), 1)"));
			Assert.Equal(string.Empty, calc.ErrorLog);
		}

		[Fact]
		public void DotsAreDecimalPointsWhateverTheCulture()
		{
			// Comma decimals and dot grouping make a culture-dependent parse of "2.5" differ from
			// 2.5.
			var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			culture.NumberFormat.NumberDecimalSeparator = ",";
			culture.NumberFormat.NumberGroupSeparator = ".";
			CultureInfo before = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = culture;
			try
			{
				var calc = new cMathExpressionCalculator();
				Assert.Equal(2.5f, calc.calculateSimple("2.5"));
				// 1.5 times a P#0 of 2 gives 3.
				Assert.Equal(3f, calc.calculateSimple("1.5 * P#0", 2f));
			}
			finally
			{
				// CurrentCulture belongs to the thread, so it is restored even when an assert
				// fails, leaving later cases on this thread unaffected.
				CultureInfo.CurrentCulture = before;
			}
		}

		[Fact]
		public void ANullFormulaComparesWithStrings()
		{
			cFormula none = null;
			// The comparison operators must accept a null cFormula on the left without throwing.
			Assert.True(none == (string)null);
			Assert.True(none != "1");
			Assert.False(new cFormula("1") == (string)null);
		}
	}
}
