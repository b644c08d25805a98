/*
 * Wraps UnityEngine.Debug with per-tag console output, debug-build gating and a hand-off for calls
 * made off the main thread. initialize decodes the Development resource into a tag-to-color map,
 * records the calling thread as the main thread, and caches which tags PlayerPrefs enables. Most
 * logging methods run initialize lazily if it has not run yet. Calls on the recorded thread go
 * straight to UnityEngine.Debug, while calls from other threads go to cThreadSafeDebugLog with a
 * captured stack trace. Most methods lock on the main thread's Thread object, and the tagged
 * overloads format "[tag]message" in the tag's color before delegating to the plain ones.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.IO;
using System.Text;
using TallaVio.AUSTIN.Security;
using TallaVio.AUSTIN.ExtensionMethod.MiniJSON;
namespace TallaVio.AUSTIN.Development
{
    public static class cDebug
    {
        /// <summary>
        /// Cached copy of UnityEngine.Debug.isDebugBuild, refreshed on each initialize.
        /// </summary>
        private static bool m_isDebugBuild;

        /// <summary>
        /// Thread that last ran initialize. It also serves as the lock object, and null means
        /// initialize has not run.
        /// </summary>
        private static System.Threading.Thread mainThread=null;

        /// <summary>
        /// Maps each tag name to its enabled flag. Each initialize rebuilds it; the keys are the
        /// tags from the TTY data plus Austin.
        /// </summary>
        private static Dictionary<string, bool> playerPlefsHasKey = new Dictionary<string, bool>();

        /// <summary>
        /// OnGUI表示ONOFF
        /// </summary>
        public static bool Flag_OnGUI_Display = false;

        public static void initialize()
        {
            // The Development resource is decoded with cXor using cDefine.XorKey, the same key
            // cDefine uses for its own resource, and then read as UTF-8 JSON.
            var f = Resources.Load("Austin/Development") as TextAsset;
            var c = new cXor(cDefine.XorKey);
            var b = c.decode(f.bytes);
            var str = Encoding.UTF8.GetString(b);
            var res = MiniJSON.Json.Deserialize(str) as Dictionary<string, object>;
            // セットアップ
            g_ttyLabels = CSObject.castJsonToDict(res["TTY"]);
            // The TTY data must not already contain Austin, since Dictionary.Add throws on a
            // duplicate key. Austin is the tag that cDefine logs under.
            g_ttyLabels.Add("Austin", "magenta");
            // Whichever thread first triggers initialize becomes the main thread, so the first
            // call should come from Unity's main thread, as cAustin.Awake does. setTTY re-runs
            // this and re-records its own caller.
            mainThread = System.Threading.Thread.CurrentThread;

            lock (mainThread)
            {
                m_isDebugBuild = UnityEngine.Debug.isDebugBuild;
                playerPlefsHasKey.Clear();
                // 各タグのメンバ (stack, none など)
                foreach (var keyValuePair in g_ttyLabels)
                {
                    // A tag is enabled only when PlayerPrefs holds TTYPRINTF_ followed by the tag
                    // name; setTTY writes and deletes these keys.
                    playerPlefsHasKey.Add(keyValuePair.Key, PlayerPrefs.HasKey("TTYPRINTF_" + keyValuePair.Key));
                }
                // Austin is enabled regardless of PlayerPrefs.
                playerPlefsHasKey["Austin"] = true;
            }
        }

        /// <summary>
        /// Null until initialize runs. The tagged overloads index it only after hasTTY has made
        /// sure initialize ran.
        /// </summary>
        private static Dictionary<string, string> g_ttyLabels = null;

        /// <summary>
        /// デバッグビルド・否を返す。
        /// </summary>
        /// <returns>true:デバッグビルド false:リリースビルド</returns>
        public static bool isDebugBuild
        {
            get
            {
                if (mainThread == null)
                {
                    initialize();
                }

                // Monitor locks are reentrant, so callers that already hold this lock, such as
                // Log, can read the property without deadlock.
                lock (mainThread)
                {
                    return m_isDebugBuild;
                }
            }
        }

        /// <summary>
        /// ログをコンソールに記録する
        /// </summary>
        /// <param name="message"></param>
        public static void Log(object message)
        {
            if (mainThread == null)
            {
                initialize();
            }

            lock (mainThread)
            {
                // Plain Log is dropped in release builds, while the single-argument LogError,
                // LogWarning and LogException log in any build.
                if (isDebugBuild)
                {
                    var threadIns = System.Threading.Thread.CurrentThread;
                    if (mainThread == threadIns)
                    {
                        UnityEngine.Debug.Log(message);
                    }
                    else
                    {
                        // The stack trace is captured with file information on the calling thread,
                        // so the handed-off message keeps its origin.
                        var st = new System.Diagnostics.StackTrace(true);
                        cThreadSafeDebugLog.GetInstance().Log(message, st.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// 指定された UnityEngine.Object に紐づけられたコンテキスト情報とともにログを記録します。
        /// </summary>
        /// <param name="message"></param>
        /// <param name="context"></param>
        public static void Log(object message, UnityEngine.Object context)
        {
            // The context overloads skip the thread check and call UnityEngine.Debug directly.
            if (isDebugBuild)
            {
                UnityEngine.Debug.Log(message, context);
            }
        }

        /// <summary>
        /// エラーをコンソールに記録する
        /// </summary>
        /// <param name="message"></param>
        public static void LogError(object message)
        {
            if (mainThread == null)
            {
                initialize();
            }

            lock (mainThread)
            {
                var threadIns = System.Threading.Thread.CurrentThread;
                if (mainThread == threadIns)
                {
                    UnityEngine.Debug.LogError(message);
                }
                else
                {
                    var st = new System.Diagnostics.StackTrace(true);
                    cThreadSafeDebugLog.GetInstance().LogError(message, st.ToString());
                }
            }
        }

        /// <summary>
        /// 指定された UnityEngine.Object に紐づけられたコンテキスト情報を含むエラー メッセージをログに記録します。
        /// </summary>
        /// <param name="message"></param>
        /// <param name="context"></param>
        public static void LogError(object message, UnityEngine.Object context)
        {
            // Logs in every build, unlike the context overloads of Log and LogWarning.
            UnityEngine.Debug.LogError(message, context);
        }

        /// <summary>
        /// 例外をコンソールに記録する
        /// </summary>
        /// <param name="exception"></param>
        public static void LogException(System.Exception exception)
        {
            if (mainThread == null)
            {
                initialize();
            }

            lock (mainThread)
            {
                var threadIns = System.Threading.Thread.CurrentThread;
                if (mainThread == threadIns)
                {
                    UnityEngine.Debug.LogException(exception);
                }
                else
                {
                    var st = new System.Diagnostics.StackTrace(true);
                    cThreadSafeDebugLog.GetInstance().LogException(exception, st.ToString());
                }
            }
        }

        /// <summary>
        /// 警告をコンソールに記録する
        /// </summary>
        /// <param name="message"></param>
        public static void LogWarning(object message)
        {
            if (mainThread == null)
            {
                initialize();
            }

            lock (mainThread)
            {
                var threadIns = System.Threading.Thread.CurrentThread;
                if (mainThread == threadIns)
                {
                    UnityEngine.Debug.LogWarning(message);
                }
                else
                {
                    var st = new System.Diagnostics.StackTrace(true);
                    cThreadSafeDebugLog.GetInstance().LogWarning(message, st.ToString());
                }
            }

        }

        /// <summary>
        /// 指定された UnityEngine.Object に紐づけられたコンテキスト情報とともに、警告メッセージをログに記録します。
        /// </summary>
        /// <param name="message"></param>
        /// <param name="context"></param>
        public static void LogWarning(object message, UnityEngine.Object context)
        {
            if (isDebugBuild)
            {
                UnityEngine.Debug.LogWarning(message, context);
            }
        }

        /// <summary>
        /// 情報をコンソールに記録する
        /// </summary>
        /// <param name="message"></param>
        public static void LogInfo(object message)
        {
            if (mainThread == null)
            {
                initialize();
            }

            lock (mainThread)
            {
                if (isDebugBuild)
                {
                    var threadIns = System.Threading.Thread.CurrentThread;
                    if (mainThread == threadIns)
                    {
                        // Example: message ok becomes [disp]<color=yellow>ok</color>.
                        UnityEngine.Debug.Log("[disp]" + "<color=yellow>" + message + "</color>");
                    }
                    else
                    {
                        var st = new System.Diagnostics.StackTrace(true);
                        cThreadSafeDebugLog.GetInstance().Log("[disp]" + "<color=yellow>" + message + "</color>", st.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 指定された UnityEngine.Object に紐づけられたコンテキスト情報とともに、情報をログに記録します。
        /// </summary>
        /// <param name="message"></param>
        /// <param name="context"></param>
        public static void LogInfo(object message, UnityEngine.Object context)
        {
            if (isDebugBuild)
            {
                // Unlike the overload without context, this adds no yellow color tag.
                UnityEngine.Debug.Log("[disp]" + message, context);
            }
        }

        /// <summary>
        /// 指定されたカテゴリ名を付与した情報をコンソールに記録する。
        /// </summary>
        /// <param name="tty"></param>
        /// <param name="message"></param>
        public static void LogInfo(string tty, object message)
        {
            // A tag missing from the TTY data is not enabled, so its message is skipped.
            if (hasTTY(tty))
            {
                // Example: tag Net mapped to cyan with message ok gives
                // [disp]<color=cyan>[Net]ok</color>, which Log then gates on the debug build.
                Log("[disp]" + WrapColorTag(g_ttyLabels[tty], "[" + tty + "]" + message));
            }
        }

        /// <summary>
        /// 指定されたカテゴリ名を付与した情報を、対応する情報とともにコンソールに記録する。
        /// </summary>
        /// <param name="tty"></param>
        /// <param name="message"></param>
        /// <param name="context"></param>
        public static void LogInfo(string tty, object message, UnityEngine.Object context)
        {
            if (hasTTY(tty))
            {
                Log("[disp]" + WrapColorTag(g_ttyLabels[tty], "[" + tty + "]" + message), context: context);
            }
        }

        /// <summary> (not use currently) </summary>
        public static void LogScreen(string message, int line_no = 0)
        {
            if (mainThread == null)
            {
                initialize();
            }

            lock (mainThread)
            {
                if (isDebugBuild)
                {
                    cDebugOut.getInstance().writelnScreen(message, line_no);
                }
            }
        }

        /// <summary>
        /// エディタで Unity を一時停止する
        /// </summary>
        public static void Break()
        {
            if (isDebugBuild)
                UnityEngine.Debug.Break();
        }

        public static void Assert(bool cond)
        {
            if (mainThread == null)
            {
                initialize();
            }

            lock (mainThread)
            {
                if (isDebugBuild)
                {
                    var threadIns = System.Threading.Thread.CurrentThread;
                    // Other threads queue the condition; the main thread reports a false one here.
                    if (mainThread != threadIns)
                    {
                        var st = new System.Diagnostics.StackTrace(true);
                        cThreadSafeDebugLog.GetInstance().Assert(cond, st.ToString());
                    }
                    else if (!cond)
                    {
                        UnityEngine.Debug.LogError("Assertion failed");
                    }
                }
            }
        }

        public static void Assert(bool cond, object message)
        {
            if (mainThread == null)
            {
                initialize();
            }

            lock (mainThread)
            {
                if (isDebugBuild)
                {
                    var threadIns = System.Threading.Thread.CurrentThread;
                    if (mainThread != threadIns)
                    {
                        var st = new System.Diagnostics.StackTrace(true);
                        // The message and stack trace are joined with a comma, so message must not
                        // be null on this path.
                        cThreadSafeDebugLog.GetInstance().Assert(cond, message.ToString() + ", " + st.ToString());
                    }
                    else if (!cond)
                    {
                        UnityEngine.Debug.LogError(message);
                    }
                }
            }
        }

        public static void AssertFormat(bool cond, string format, params object[] args)
        {
            if (mainThread == null)
            {
                initialize();
            }

            lock (mainThread)
            {
                if (isDebugBuild)
                {
                    var threadIns = System.Threading.Thread.CurrentThread;
                    if (mainThread != threadIns)
                    {
                        var st = new System.Diagnostics.StackTrace(true);
                        // On other threads String.Format runs even when cond is true, so format
                        // and args must match. On the main thread, formatting happens only on
                        // failure.
                        cThreadSafeDebugLog.GetInstance().Assert(cond, System.String.Format(format, args) + ", " + st.ToString());
                    }
                    else if (!cond)
                    {
                        UnityEngine.Debug.LogError(System.String.Format(format, args));
                    }
                }
            }
        }

        /// <summary>
        /// 指定したタグが有効かどうか調べる。
        /// </summary>
        /// <param name="tty"></param>
        /// <returns>指定したタグが有効かどうか</returns>
        public static bool hasTTY(string tty)
        {
            if (mainThread == null)
            {
                initialize();
            }
            lock (mainThread)
            {
                lock (playerPlefsHasKey)
                {
                    // A tag that is not in the TTY data or "Austin" is not enabled.
                    return playerPlefsHasKey.ContainsKey(tty) && playerPlefsHasKey[tty];
                }
            }
        }
        /// <summary>
        /// タグの有効/無効を設定する
        /// </summary>
        /// <param name="tty"></param>
        /// <param name="enable"></param>
        public static void setTTY(string tty, bool enable)
        {
            // Example: setTTY("Net", true) stores TTYPRINTF_Net with the value enable, and false
            // deletes the key. Only the key's presence is checked, not its value.
            var key = "TTYPRINTF_" + tty;
            if (enable)
                PlayerPrefs.SetString(key, "enable");
            else
                PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
            // Re-running initialize refreshes the cached flags, so the change takes effect at
            // once. It also reloads the tag colors and re-records the calling thread as the main
            // thread.
            initialize();
        }

        /// <summary>
        /// color タグをかぶせる
        /// </summary>
        /// <param name="color"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static object WrapColorTag(string color, object message)
        {
            // Returns Unity rich-text markup; for example, red and hi give <color=red>hi</color>.
            return "<color=" + color + ">" + message + "</color>";
        }

        /// <summary>
        /// 指定したタグ tty を指定した色で色付けして表示する
        /// </summary>
        /// <param name="tty"></param>
        /// <param name="message"></param>
        public static void Log(string tty, object message)
        {
            if (hasTTY(tty))
            {
                Log(WrapColorTag(g_ttyLabels[tty], "[" + tty + "]" + message));
            }
        }
        /// <summary>
        /// 指定したタグ tty を指定した色で色付けして表示する
        /// </summary>
        /// <param name="tty"></param>
        /// <param name="message"></param>
        /// <param name="context"></param>
        public static void Log(string tty, object message, UnityEngine.Object context)
        {
            if (hasTTY(tty))
            {
                Log(WrapColorTag(g_ttyLabels[tty], "[" + tty + "]" + message), context);
            }
        }

        /// <summary>
        /// 指定したタグ tty を付けて警告を表示する
        /// </summary>
        /// <param name="tty"></param>
        /// <param name="message"></param>
        public static void LogWarning(string tty, object message)
        {
            if (hasTTY(tty))
            {
                // Warnings get the tag prefix but no color, unlike Log.
                LogWarning("[" + tty + "]" + message);
            }
        }
        /// <summary>
        /// 指定したタグ tty を付けて警告を表示する
        /// </summary>
        /// <param name="tty"></param>
        /// <param name="message"></param>
        /// <param name="context"></param>
        public static void LogWarning(string tty, object message, UnityEngine.Object context)
        {
            if (hasTTY(tty))
            {
                LogWarning("[" + tty + "]" + message, context: context);
            }
        }

        /// <summary>
        /// デバッグ用のレイを表示させる
        /// </summary>
        /// <param name="start"></param>
        /// <param name="dir"></param>
        public static void DrawRay(Vector3 start, Vector3 dir)
        {
            if (isDebugBuild)
            {
                UnityEngine.Debug.DrawRay(start, dir);
            }
        }

        /// <summary>
        /// コンソールに記録されたエントリを消去
        /// </summary>
        public static void clearDeveloperConsole()
        {
            if (isDebugBuild)
            {
                UnityEngine.Debug.ClearDeveloperConsole();
            }
        }

        public static string getLastBuildDateString()
        {
            var textAsset = Resources.Load<TextAsset>("build_time");
            if (textAsset != null)
            {
                // \r\n is removed before \n, so Windows line endings leave no stray carriage
                // return.
                return textAsset.text.Replace("\r\n", string.Empty).Replace("\n", string.Empty);
            }
            return string.Empty;
        }

        public static string getRevisionString()
        {
            var textAsset = Resources.Load<TextAsset>("revision");
            if (textAsset != null)
            {
                // Swaps the Japanese word for revision into English, drops the two sentence
                // endings and the line breaks, and prefixes a space to the result.
                return " " + textAsset.text.Replace("リビジョン", "revision").Replace("に更新しました。", string.Empty).Replace("です。", string.Empty).Replace("\r\n", string.Empty).Replace("\n", string.Empty);
            }
            return string.Empty;
        }

        public static bool isMainThread()
        {
            if (mainThread == null)
            {
                // Returns false before initialize has run, without triggering it.
                return false;
            }

            lock (mainThread)
            {
                return mainThread == System.Threading.Thread.CurrentThread;
            }
        }

        public static long getUsedMemorySize()
        {
            int pid = Process.GetCurrentProcess().Id;
            // Reads this process's Linux /proc status file, so it works only where /proc exists.
            // If the file is missing, the FileStream constructor throws.
            string paths = string.Format("/proc/{0}/status", pid);
            using (FileStream fs = new FileStream(paths, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader rd = new StreamReader(fs))
                {
                    string str;
                    while ((str = rd.ReadLine()) != null)
                    {
                        if (str.IndexOf("VmRSS:") != -1)
                        {
                            var replacedata = str.Replace("VmRSS:", string.Empty).Replace("kB", string.Empty).Trim();
                            long result = 0;
                            long.TryParse(replacedata, out result);
                            // VmRSS is the resident set size in kB. Example: VmRSS:   20480 kB
                            // gives 20480 * 1024 = 20971520 bytes, and an unparsable value gives
                            // 0.
                            return result * 1024;
                        }
                    }
                    rd.Close();
                }
                fs.Close();
            }

            // Also returns 0 when no VmRSS line is found.
            return 0;
        }
    }
}
