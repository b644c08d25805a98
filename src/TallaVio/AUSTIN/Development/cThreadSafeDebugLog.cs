/*
 * Buffers log, warning, error, exception and assert calls made on any thread, then replays them
 * through Unity's Debug when Update runs. Each of the five kinds has its own ArrayList, guarded by
 * a lock on that list's SyncRoot. A producer therefore waits only while Update is flushing the
 * same kind. Callers reach the shared object through GetInstance, while the public constructor
 * makes instances with their own queues. Update drains the queues in a fixed order, so output is
 * grouped by kind rather than by the time of each call.
 */
using UnityEngine;
using System;
using System.Collections;

namespace TallaVio.AUSTIN.Development
{
    public class cThreadSafeDebugLog
    {
        /// <summary>
        /// Created when the class is first used, so GetInstance never returns null and needs no
        /// lock of its own.
        /// </summary>
        static cThreadSafeDebugLog instance = new cThreadSafeDebugLog();
        ArrayList m_logs = new ArrayList();
        ArrayList m_logWarnings = new ArrayList();
        ArrayList m_logErrors = new ArrayList();
        ArrayList m_logExceptions = new ArrayList();
        ArrayList m_asserts = new ArrayList();

        // Constructor
        public cThreadSafeDebugLog()
        {
        }

        // インスタンスの取得
        public static cThreadSafeDebugLog GetInstance()
        {
            return instance;
        }

        // Unity Engine の Debug.Log
        public void Log(object message, string stackTrace)
        {
            // Each producer locks only its own list, so calls of different kinds on different
            // threads never wait on each other. Only an Update that is flushing this same list
            // makes them wait.
            lock (m_logs.SyncRoot)
            {
                cLog v = new cLog();
                v.message = message;
                v.stackTrace = stackTrace;
                m_logs.Add(v);
            }
        }

        // Unity Engine の Debug.LogWarning
        public void LogWarning(object message, string stackTrace)
        {
            lock (m_logWarnings.SyncRoot)
            {
                cLog v = new cLog();
                v.message = message;
                v.stackTrace = stackTrace;
                m_logWarnings.Add(v);
            }
        }

        // Unity Engine の Debug.LogError
        public void LogError(object message, string stackTrace)
        {
            lock (m_logErrors.SyncRoot)
            {
                cLog v = new cLog();
                v.message = message;
                v.stackTrace = stackTrace;
                m_logErrors.Add(v);
            }
        }

        // Unity Engine の Debug.LogException
        public void LogException(Exception exception, string stackTrace)
        {
            lock (m_logExceptions.SyncRoot)
            {
                cLog v = new cLog();
                // The exception object itself goes into the object-typed message field, and Update
                // casts it back, so this list must hold only entries made here.
                v.message = exception;
                v.stackTrace = stackTrace;
                m_logExceptions.Add(v);
            }
        }

        // Unity Engine の Debug.Assert
        public void Assert(bool condition, string message)
        {
            // Asserts are queued; Update reports the false ones.
            lock (m_asserts.SyncRoot)
            {
                cAssert v = new cAssert();
                v.condition = condition;
                v.message = message;
                m_asserts.Add(v);
            }
        }

        // Update
        public void Update()
        {
            lock (m_logs.SyncRoot)
            {
                foreach (cLog v in m_logs)
                {
                    // The stack trace the caller captured is appended after a [anotherthread]
                    // marker. The trace Unity records for this call is that of Update.
                    Debug.Log(v.message + "\n[anotherthread]" + v.stackTrace);
                }
                // Cleared while the lock is still held, so an entry added by another thread can't
                // slip in between printing and clearing and be lost.
                m_logs.Clear();
            }
            lock (m_logWarnings.SyncRoot)
            {
                foreach (cLog v in m_logWarnings)
                {
                    Debug.LogWarning(v.message + "\n[anotherthread]" + v.stackTrace);
                }
                m_logWarnings.Clear();
            }
            lock (m_logErrors.SyncRoot)
            {
                foreach (cLog v in m_logErrors)
                {
                    Debug.LogError(v.message + "\n[anotherthread]" + v.stackTrace);
                }
                m_logErrors.Clear();
            }
            lock (m_logExceptions.SyncRoot)
            {
                foreach (cLog v in m_logExceptions)
                {
                    // Wrapped in a UnityException whose message is the caller's stack trace and
                    // whose inner exception is the original exception.
                    Debug.LogException(new UnityException(v.stackTrace, (Exception)v.message));
                }
                m_logExceptions.Clear();
            }
            lock (m_asserts.SyncRoot)
            {
                foreach (cAssert v in m_asserts)
                {
                    // Assertions that held are dropped without any output.
                    if (!v.condition)
                    {
                        Debug.LogError("Assertion failed\n[anotherthread]" + v.message);
                    }
                }
                m_asserts.Clear();
            }
        }

        // Ｌｏｇ
        class cLog
        {
            public object message;
            public string stackTrace;
        }

        // Ａｓｓｅｒｔ
        class cAssert
        {
            public bool condition;
            public string message;
        }
    }
}
