using System.Collections;
using System.Collections.Generic;
using TallaVio.AUSTIN.Coroutine;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.Utility;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace King.Tests
{
	public class AustinTests
	{
		enum eSection { A, B, C }

		[Fact]
		public void ALockWaitsAgainForASectionTakenWhileItWaited()
		{
			Game.Boot();
			var taken = new List<eSection>();
			IEnumerator take(eSection s)
			{
				yield return cCriticalSectionManager.lockSection(s);
				taken.Add(s);
			}
			// A is taken and then released before B and C ask.
			cCoroutineManager.startCoroutine(take(eSection.A));
			cCriticalSectionManager.unlockSection(eSection.A);
			cCoroutineManager.startCoroutine(take(eSection.B));
			// Both wait for B; C is checked against A before A is taken again.
			cCoroutineManager.startCoroutine(take(eSection.C));
			cCoroutineManager.startCoroutine(take(eSection.A));
			Host.Frames(2);
			Assert.Equal(new[] { eSection.A, eSection.B }, taken);

			// Releasing B lets C through, while the second lock on A keeps waiting.
			cCriticalSectionManager.unlockSection(eSection.B);
			Host.Frames(2);
			Assert.Equal(new[] { eSection.A, eSection.B, eSection.C }, taken);

			// The second lock on A goes through only once C is free.
			cCriticalSectionManager.unlockSection(eSection.C);
			Host.Frames(2);
			Assert.Equal(new[] { eSection.A, eSection.B, eSection.C, eSection.A }, taken);
		}

		[Fact]
		public void ALogWithATagMissingFromTheSettingsIsSkipped()
		{
			Game.Boot();
			cDebug.Log("NoSuchTag", "message");
			cDebug.LogWarning("NoSuchTag", "message");
			// Neither call may open a TTY for a tag the settings do not list.
			Assert.False(cDebug.hasTTY("NoSuchTag"));
		}

		[Fact]
		public void AFalseAssertQueuedByAnotherThreadIsReported()
		{
			var errors = new List<string>();
			Application.LogCallback onLog = (message, stackTrace, type) => { if (type == LogType.Error) errors.Add(message); };
			Application.logMessageReceived += onLog;
			try
			{
				// A true assert queues nothing. The false one is logged only when Update runs.
				cThreadSafeDebugLog.GetInstance().Assert(true, "holds");
				cThreadSafeDebugLog.GetInstance().Assert(false, "broken");
				cThreadSafeDebugLog.GetInstance().Update();
			}
			finally
			{
				Application.logMessageReceived -= onLog;
			}
			// A queued assert is logged with the "[anotherthread]" prefix under "Assertion
			// failed".
			Assert.Equal(new[] { "Assertion failed\n[anotherthread]broken" }, errors);
		}
	}
}
