/*
 * Wraps an IEnumerator so callers can queue work in their own ArrayList and have it started later,
 * with a cap on how many run at once. pool stamps a new wrapper with the manager's current
 * coroutineGenerateCount and adds it to the caller's list. run is called repeatedly on that list:
 * it moves idle entries into cCoroutineManager.coroutineList and starts their process routine on
 * the manager's MonoBehaviour. When the routine ends, process calls release, so an entry normally
 * sits in the manager's list from start until its routine finishes. The static isLoading helpers
 * are small routines that wait on asset bundle load flags.
 */
using UnityEngine;
using System.Collections;
using TallaVio.AUSTIN.Development;
using System.Collections.Generic;
using TallaVio.AUSTIN.AssetBundle;


namespace TallaVio.AUSTIN.Coroutine
{
    public class cCoroutine : CustomYieldInstruction
    {
        public readonly long generateCount;
        public readonly IEnumerator routine;

        public cCoroutine(long _generateCount, IEnumerator _routine)
        {
            routine = _routine;
            generateCount = _generateCount;
            // isActive starts true and only release sets it back to false; run skips inactive
            // entries and later drops them from the pool.
            isActive = true;
        }

        public override bool keepWaiting
        {
            get
            {
                // Each time Unity polls this, the wrapped routine advances one step. A cCoroutine
                // yielded directly therefore steps its routine once per poll until MoveNext
                // returns false, and a null routine never waits.
                return ((routine != null) && (routine.MoveNext()));
            }
        }

        /// <summary>
        /// 有効中
        /// </summary>
        public bool isActive { get; private set; }

        /// <summary>
        /// コルーチン実行中
        /// </summary>
        public bool isRunning { get; private set; }

        /// <summary>
        /// 名前
        /// </summary>
        public string name { get; private set; }

        /// <summary>
        /// 処理本体
        /// </summary>
        /// <returns></returns>
        public IEnumerator process()
        {
            if (routine != null)
            {
                name = routine.ToString();
                // isRunning stays true while Unity runs the nested routine, which stops run from
                // starting the same entry twice.
                isRunning = true;
                yield return routine;
                isRunning = false;
            }
            // Runs whether or not the routine is null. StartCoroutine executes synchronously up to
            // the first yield, so an entry with a null routine is released before startCoroutine
            // returns.
            release();
        }

        /// <summary>
        /// 解放
        /// </summary>
        public void release()
        {
            isActive = false;
            // Removing the entry from the manager's list frees a slot under run's coroutineLimit.
            cCoroutineManager.getInstance().coroutineList.Remove(this);
        }

        /// <summary>
        /// プール
        /// </summary>
        /// <param name="routine"></param>
        /// <param name="coroutineList"></param>
        public static void pool(IEnumerator routine, System.Collections.ArrayList coroutineList, bool reverse = false)
        {
            cCoroutineManager manager = cCoroutineManager.getInstance();
            if (manager != null)
            {
                cCoroutine coroutine = new cCoroutine(manager.coroutineGenerateCount, routine);
                if (reverse)
                {
                    // reverse puts the entry at the front of the list. Because run scans from the
                    // end backwards, front entries are started last.
                    coroutineList.Insert(0, coroutine);
                }
                else
                {
                    coroutineList.Add(coroutine);
                }
            }
            else
            {
                cDebug.LogError("not found game manager!");
            }
        }

        /// <summary>
        /// Returns true only for a live entry. An inactive entry is removed from the pool, and a
        /// null one is left in place. Removal shifts only indices that run's backward loops have
        /// already visited.
        /// </summary>
        private static bool checkActiveAndRemoveList(int i, System.Collections.ArrayList CoroutineList)
        {
            cCoroutine coroutine = (cCoroutine)CoroutineList[i];
            if (coroutine == null)
            {
                return false;
            }
            if (coroutine.isActive)
            {
                return true;
            }
            CoroutineList.Remove(coroutine);
            return false;
        }

        /// <summary>
        /// プールの直列処理を実行する
        /// </summary>
        /// <param name="CoroutineList"></param>
        public static bool run(System.Collections.ArrayList CoroutineList, int coroutineLimit = 50)
        {
            cCoroutineManager manager = cCoroutineManager.getInstance();
            if ((CoroutineList != null))
            {
                bool anyActive = false;
                if (manager != null)
                {
                    // No new entry starts while the manager already holds coroutineLimit entries;
                    // the default limit is 50.
                    if (manager.coroutineList.Count < coroutineLimit)
                    {
                        // Walks from the end so that removals made by checkActiveAndRemoveList do
                        // not skip entries.
                        for (int i = CoroutineList.Count - 1; i >= 0; i--)
                        {
                            cCoroutine coroutine = (cCoroutine)CoroutineList[i];
                            //プールが空の場合
                            if ((coroutine == null) || (!coroutine.isActive) || (coroutine.isRunning))
                            {
                                continue;
                            }
                            manager.coroutineList.Add(coroutine);
                            cCoroutineManager.startCoroutine(coroutine.process());
                            // An entry whose routine ended inside StartCoroutine is already
                            // inactive and is dropped here. One still running stays in the pool,
                            // marked isRunning, and counts as active.
                            if (checkActiveAndRemoveList(i, CoroutineList))
                            {
                                anyActive = true;
                            }
                            // Example: with a limit of 50 and 48 running, at most two more entries
                            // start in this call.
                            if (manager.coroutineList.Count >= coroutineLimit)
                            {
                                break;
                            }
                        }
                    }

                    // When nothing was started, this pass purges finished entries from the end and
                    // stops at the first live one. A false result means the pool holds no live
                    // entry.
                    if (!anyActive)
                    {
                        for (int i = CoroutineList.Count - 1; i >= 0; i--)
                        {
                            if (checkActiveAndRemoveList(i, CoroutineList))
                            {
                                anyActive = true;
                                break;
                            }
                        }
                    }
                    
                }
                return anyActive;
            }
            // A null pool returns false; with no manager the method also returns false without
            // starting anything.
            return false;
        }

        /// <summary>
        /// ロード完了まで待機
        /// </summary>
        /// <param name="abb"></param>
        /// <returns></returns>
        public static IEnumerator isLoading(cAssetBundleBinder abb,bool isPermanently=false)
        {
            // Polls once per frame until the binder's load finishes, and only then sets
            // permanently if asked.
            while (abb.isLoading)
            {
                yield return null;
            }

            if (isPermanently)
            {
                abb.permanently = true;
            }
        }

        /// <summary>
        /// ロード完了まで待機
        /// </summary>
        /// <param name="ab"></param>
        /// <returns></returns>
        public static IEnumerator isLoading(cAssetBundle ab,bool isPermanently=false)
        {
            while (ab.isLoading)
            {
                yield return null;
            }

            if (isPermanently)
            {
                ab.permanently = true;
            }
        }

        /// <summary>
        /// ロード完了後アンロード
        /// </summary>
        /// <param name="ab"></param>
        /// <returns></returns>
        public static IEnumerator isLoadingAndUnload(cAssetBundle ab)
        {
            while (ab.isLoading)
            {
                yield return null;
            }
            // The bundle is unloaded only after its load has finished, with false passed to
            // unload.
            ab.unload(false);
        }

        public static IEnumerator isLoadingAssets(cAssetBundle ab)
        {
            // Unlike isLoading, this waits on the isLoadingAssets flag and changes nothing
            // afterwards.
            while(ab.isLoadingAssets)
            {
                yield return null;
            }
        }
    }
}
