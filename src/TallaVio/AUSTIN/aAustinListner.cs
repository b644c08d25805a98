/*
 * Callbacks the loaders use: abort when the user cancels, and dlcServerConnecting around each
 * download and file write.
 */
using System;
using System.Collections;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.Network;

namespace TallaVio.AUSTIN
{
	public abstract class aAustinListner
	{
		public abstract void abort();

		public abstract IEnumerator showDialog( eDialogMode mode, Action<bool> retryCallback );

		public abstract void dlcServerConnecting( bool connect );

		public virtual string cdnUrl { get; set; }

		public virtual string dlcVersion { get; set; }
	}
}
