/*
 * Holds the MonoBehaviour that hosts every coroutine started through this module, plus the list of
 * cCoroutine entries currently running, and exposes itself as a process-wide instance. The
 * constructor registers itself as g_instance, so the newest manager replaces any earlier one.
 * dispose stops all coroutines on the host, empties the list and clears g_instance. After that,
 * startCoroutine has no manager to use and getInstance returns null.
 */
using System.Collections;
using TallaVio.AUSTIN.Development;
using System.Collections.Generic;
using UnityEngine;

namespace TallaVio.AUSTIN.Coroutine
{
    /// <summary>
    /// コルーチンの制御
    /// </summary>
    public class cCoroutineManager : iDisposable
    {
        /// <summary>
        /// シングルトン用インスタンス
        /// </summary>
        public static cCoroutineManager g_instance = null;

        /// <summary>
        /// このクラスを所持して居るオブジェクト
        /// </summary>
        private MonoBehaviour m_monoBehaviour = null;
        
        /// <summary>
        /// コルーチンのリスト
        /// </summary>
        private List<cCoroutine> m_coroutineList = new List<cCoroutine>();

        /// <summary>
        /// コルーチンの制御
        /// </summary>
        /// <param name="monoBehaviour"></param>
        public cCoroutineManager(MonoBehaviour monoBehaviour)
        {
            m_monoBehaviour = monoBehaviour;

            g_instance = this;
        }

        /// <summary>
        /// コルーチン再生成回数
        /// </summary>
        public long coroutineGenerateCount { get; private set; }

        public static UnityEngine.Coroutine startCoroutine(IEnumerator routine)
        {
            // Needs a constructed, undisposed manager, because g_instance is read here without a
            // null check.
            return g_instance.m_monoBehaviour.StartCoroutine(routine);
        }

        public static cCoroutineManager getInstance()
        {
            return g_instance;
        }

        /// <summary>
        /// cCoroutineで生成されたコルーチンのリスト
        /// </summary>
        public List<cCoroutine> coroutineList
        {
            get
            {
                return m_coroutineList;
            }
        }

        /// <summary>
        /// 再生済みのコルーチンの数
        /// </summary>
        /// <param name="generateCount"></param>
        /// <returns></returns>
        public int checkCoroutineSameGenerateCount(long generateCount)
        {
            // Reads the static instance's list, not this object's.
            if (g_instance == null)
            {
                return 0;
            }
            int count = 0;
            // Counts only the trailing run of entries with this generateCount, walking back from
            // the newest and stopping at the first mismatch. Example: for generate counts [1, 2,
            // 2] it returns 2 when asked for 2 and 0 when asked for 1.
            for (int i = g_instance.m_coroutineList.Count - 1; i >= 0; i--)
            {
                cCoroutine routine = g_instance.m_coroutineList[i];
                if (generateCount == routine.generateCount)
                {
                    count++;
                }
                else
                {
                    break;
                }
            }
            return count;
        }

        public int nowCoroutineSameGenerateCount()
        {
            return checkCoroutineSameGenerateCount(coroutineGenerateCount);
        }

        /// <summary>
        /// 削除済み？
        /// </summary>
        public bool disposed { get; private set; }

        /// <summary>
        /// 削除
        /// </summary>
        public void dispose()
        {
            //===========================================================
            // 既に削除済みの場合は何もしない
            //===========================================================
            if (disposed)
            {
                return;
            }

            m_coroutineList.Clear();
            // Stops every coroutine on the host, including ones started on it directly rather than
            // through the list.
            m_monoBehaviour.StopAllCoroutines();

            g_instance = null;
            
            disposed = true;
        }

    }
}
