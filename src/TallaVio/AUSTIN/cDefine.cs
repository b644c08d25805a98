/*
 * Loads build settings from the Define resource into a private singleton and exposes them through
 * static members. The private constructor decodes the resource with XorKey and parses it as JSON
 * into a string map. Its callback copies the typed entries into NETWORK_TIMEOUT, FPS,
 * ABTManifestKeys and ABTManifestExtraFlags, while the string properties read the map through
 * config. initialize must run before any config-backed property is read, and cAustin calls it
 * right after cDebug.initialize.
 */
using System.Collections.Generic;
using UnityEngine;
using TallaVio.AUSTIN.Security;
using System.Text;
using TallaVio.AUSTIN.Development;
using MiniJSON;
using System;
using TallaVio.AUSTIN.ExtensionMethod.MiniJSON;

namespace TallaVio.AUSTIN
{
    public class cDefine
    {
        private cDefine()
        {
            List<object> keyList = null;
            // Created anew on each construction, so a second initialize, as in cAustin.reboot,
            // does not hit duplicate keys in Add.
            ABTManifestExtraFlags = new Dictionary<string, string[]>();
            var f=Resources.Load("Austin/Define") as TextAsset;
            var c = new cXor(XorKey);
            var b=c.decode(f.bytes);
            var str = Encoding.UTF8.GetString(b);
            m_config = CSObject.castJsonToDict(Json.Deserialize(str), (k, v) => {

                // Static values are assigned only when the callback sees their key, so a missing
                // key leaves the previous value in place.
                switch (k) {
                    case "NETWORK_TIMEOUT":
                        NETWORK_TIMEOUT = (float)Convert.ToDouble(v);
                        break;
                    case "FPS":
                        FPS = Convert.ToInt32(v);
                        break;
                    case "ABT_MANIFEST_KEYS":
                        keyList = (List<object>)v;
                        var _ABTManifestKeys = new List<uint>();
                        // Each key is a hexadecimal string; for example, 1F becomes 31.
                        keyList.ForEach(x => { _ABTManifestKeys.Add(Convert.ToUInt32((string)x, 16)); });
                        ABTManifestKeys = _ABTManifestKeys.ToArray();
                        break;
                    case "ABT_MANIFEST_EXTRA_FLAGS":
                        var extraFlags = (Dictionary<string, object>)v;
                        foreach(KeyValuePair<string,object> pair in extraFlags)
                        {
                            var list = (List<object>)pair.Value;
                            var flags = CSObject.castJsonToStringArrayFromListString(list);
                            ABTManifestExtraFlags.Add(pair.Key, flags);
                        }
                        break;
                }

            });
        }

        private static cDefine g_instance = null;

        /// <summary>
        /// Shared with cDebug, which decodes the Development resource with the same key.
        /// </summary>
        public static readonly uint[] XorKey = new uint[] { 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U, 0x00000000U };
        private Dictionary<string, string> m_config;

        public static float NETWORK_TIMEOUT { get; private set; }
        public static int FPS { get; private set; }

        public const string ASSET_BUNDLE_EXECUTION = ".assetbundle";
        public const string ASSET_BUNDLE_SLASH_REPLACE = "-_-";

        public const string ASSET_BUNDLE_TARGET_DIRECTORY = "Assets/Fixdata/";

        //マニフェストファイルのファイル名
        public static string ASSET_BUNDLE_TOTAL_MANIFEST_FILE_NAME { get { return config("ASSET_BUNDLE_TOTAL_MANIFEST_FILE_NAME"); } }

        //assetbundleが置いてあるフォルダを指定
        public static string ASSET_BUNDLE_FOLDER { get { return config("ASSET_BUNDLE_FOLDER_" + PLATFORM); } }

        public static string GetAssetBundleFolder(RuntimePlatform platform)
        {
            // Looks up ASSET_BUNDLE_FOLDER_ followed by the enum name; for RuntimePlatform.Android
            // the key is ASSET_BUNDLE_FOLDER_Android.
            return config("ASSET_BUNDLE_FOLDER_" + platform.ToString());
        }

        //ダウンロード中、ダウンロードしたときに付加する文字列
        public const string DownloadExecution = ".download";

        //圧縮の最中
        public const string CompressExecution = ".compress";

        private static string config(string key)
        {
            // Throws KeyNotFoundException for a key absent from the Define data, and fails if
            // initialize has not yet created the instance.
            return g_instance.m_config[key];
        }

        public static string PLATFORM
        {
            get
            {
                // Always returns Android, whatever the running platform, so ASSET_BUNDLE_FOLDER
                // always reads ASSET_BUNDLE_FOLDER_Android.
                return(RuntimePlatform.Android).ToString();
            }
        }

        public static uint[] ABTManifestKeys
        {
            get;
            private set;
        }

        public static Dictionary<string,string[]> ABTManifestExtraFlags
        {
            get;
            private set;
        }

        public static void initialize()
        {
            g_instance = new cDefine();
            // These lines log under the Austin tag, which cDebug always enables, and they appear
            // only in debug builds.
            cDebug.Log("Austin", "NETWORK_TIMEOUT=" + NETWORK_TIMEOUT);
            cDebug.Log("Austin", "ASSET_BUNDLE_MANIFEST_FILE_NAME=" + ASSET_BUNDLE_TOTAL_MANIFEST_FILE_NAME);
            cDebug.Log("Austin", "ASSET_BUNDLE_FOLDER=" + ASSET_BUNDLE_FOLDER);
            cDebug.Log("Austin", "FPS=" + FPS);
        }
    }
}
