/*
 * Runs an action on a thread-pool thread and wraps it as a Unity yield instruction. A coroutine
 * can either yield the object or yield wait(thread). The worker stores any exception and then sets
 * done. When done is seen on the coroutine side, the exception callback runs there rather than on
 * the worker thread.
 */
using System;
using System.Collections;
using System.Threading;

using UnityEngine;

namespace TallaVio.AUSTIN.Utility
{
	public class cThread : CustomYieldInstruction
	{
		private readonly System.Action process;
		private readonly System.Action<System.Exception> exceptionCallback;

		private cThread( System.Action _process, System.Action<System.Exception> _exceptionCallback )
		{
			this.process           = _process;
			this.exceptionCallback = _exceptionCallback;
		}

		public Exception error { get; private set; }
		// Volatile, so a thread that sees done also sees the error written before it.
		private volatile bool m_done;
		public bool      done  { get { return m_done; } private set { m_done = value; } }

		/// <summary>
		/// Each read that sees done runs the callback again, so using this and wait on the same
		/// thread reports an error twice.
		/// </summary>
		public override bool keepWaiting {
			get {
				if( done ) {
					callExceptionCallback();
				}
				return !done;
			}
		}


		public void callExceptionCallback()
		{
			if( error != null ) {
				exceptionCallback( error );
			}
		}

		public static cThread start( System.Action _process, System.Action<System.Exception> _exceptionCallback = null )
		{
			// The default callback logs the exception's message and source.
			if( _exceptionCallback == null ) {
				_exceptionCallback = ( e ) => {
				    TallaVio.AUSTIN.Development.cDebug.LogError( e.Message + ", " + e.Source );
				};
			}

			var thread = new cThread(_process, _exceptionCallback);

			// detach has the WaitCallback shape, and the cThread is passed through as its state.
			ThreadPool.QueueUserWorkItem(detach, thread);

			return thread;
		}

		private void proc()
		{
			try {
				process();
			}
			catch( System.Exception e ) {
				error = e;
			}
			finally {
				// Set in finally, so waiters stop waiting even when the action throws.
				done = true;
			}
		}

		private static void detach( object o )
		{
			var thread = (cThread)o;
			thread.proc();
		}

		public static IEnumerator wait( cThread thread )
		{
			while( thread.done == false ) {
				yield return null;
			}
			thread.callExceptionCallback();
		}
	}
}
