using System.Linq;

namespace TallaVio.MechanicsBuilder {
	/// <summary>
	/// The actor (ACT#), target (TGT#) and numbers (P#) one calculation reads. Two params are equal
	/// when they hold the same actor and target objects and equal numbers, so the recycle cache of
	/// cMathExpressionCalculator can hit.
	/// </summary>
	public class cMathExpressionCalculatorParams {
		private cActorParams m_Actor;
		private cActorParams m_Target;
		private float[] m_Numbers;

		public cMathExpressionCalculatorParams(cActorParams actor, cActorParams target, params float[] numbers) {
			m_Actor = actor;
			m_Target = target;
			// Copied, so a caller reusing its array cannot change params already in the cache.
			m_Numbers = numbers == null ? null : (float[])numbers.Clone();
		}
		public cActorParams Actor {
			get {
				return m_Actor;
			}
		}
		public cActorParams Target {
			get {
				return m_Target;
			}
		}
		public float[] Numbers {
			get {
				return m_Numbers;
			}
		}

		public override bool Equals(object obj) {
			var other = obj as cMathExpressionCalculatorParams;
			if (other == null) {
				return false;
			}
			if (m_Actor != other.m_Actor || m_Target != other.m_Target) {
				return false;
			}
			if (m_Numbers == null || other.m_Numbers == null) {
				return m_Numbers == other.m_Numbers;
			}
			return m_Numbers.SequenceEqual(other.m_Numbers);
		}

		public override int GetHashCode() {
			int hash = (m_Actor == null ? 0 : m_Actor.GetHashCode()) * 31 + (m_Target == null ? 0 : m_Target.GetHashCode());
			if (m_Numbers != null) {
				foreach (float number in m_Numbers) {
					hash = hash * 31 + number.GetHashCode();
				}
			}
			return hash;
		}
	}
}
