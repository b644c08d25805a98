/** 
 * @file   cSys.cs
 * @brief  開発補助として使用される各種ユーティリティをまとめたファイルです．
 */

using System;
using Object = UnityEngine.Object;
using Color = UnityEngine.Color;
using Vector3 = UnityEngine.Vector3;
using GameObject = UnityEngine.GameObject;


namespace TallaVio.AUSM
{
    public static class cSys
    {
		#region Public Static Variables /** 公開スタティック変数 **/
		/// <summary>
		/// Each hook defaults to a no-op, so warnings, exceptions and failed assertions are dropped
		/// unless a handler is assigned.
		/// </summary>
		public static Action<object> LogWarning = (m) => { };
		
		public static Action<Exception> LogException = (e) => { };
		
		/** デバッグ用フォーマット付きアサーション。*/
		public static Action<bool, string, object> AssertFormat = (cond, m, o) => { };

		/** デバッグ用アサーション。*/
		public static Action<bool> Assert = (cond) => { };
		
		/** デバッグ用アサーション。*/
		public static Action<bool, string> AssertWithMessage = (cond, m) => { };
		#endregion
        
        public static T EnumParse<T>(string str, T def)
        {
            // Null or empty input returns def without logging.
            if( string.IsNullOrEmpty(str) )
            {
                return def;
            }
            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings, so "3"
                // yields the value 3. An unknown name throws and is passed to LogException before
                // def is returned.
                return (T)Enum.Parse(typeof(T), str);
            }
            catch (Exception e)
            {
                LogException(e);
                return def;
            }
        }

        /// <summary>
        /// These typed overloads let callers pass an enum default without naming the type argument.
        /// </summary>
        public static eBgmId EnumParse(string str, eBgmId def)
        {
            return EnumParse<eBgmId>(str, def);
        }
        public static eJingleId EnumParse(string str, eJingleId def)
        {
            return EnumParse<eJingleId>(str, def);
        }
        public static eSeId EnumParse(string str, eSeId def)
        {
            return EnumParse<eSeId>(str, def );
        }

        public static GameObject instantiate(GameObject prefab, GameObject parent = null, bool active = true)
        {
            AssertWithMessage(prefab != null, "prefab must not be null");
			GameObject go = GameObject.Instantiate(prefab);
			// Naming the clone after its prefab drops Unity's "(Clone)" suffix.
			go.name = prefab.name;
			if (parent != null)
			{
				// Assigning transform.parent keeps the object's world position.
				go.transform.parent = parent.transform;
			}
            go.SetActive(active);
            return go;
        }
    }
}
