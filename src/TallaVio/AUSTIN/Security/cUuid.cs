/*
 * Builds a device identifier shaped like a UUID. The platform name, the Wi-Fi MAC address read
 * through the Android Java bridge and the current tick count are joined, hashed with cMd5, and
 * laid out with dashes as 8-4-4-4-12 hex characters. Because the tick count changes, each call
 * gives a new value.
 */
using System;
using UnityEngine;

namespace TallaVio.AUSTIN.Security
{
    public static class cUUID
    {
        /// <summary>
        /// Android MACアドレス取得ロジック
        /// </summary>
        private static string GetMacAddress()
        {
            AndroidJavaObject wifiManager = null;
            string addr = String.Empty;

            if (wifiManager == null)
            {
                // Reaches the Wi-Fi service through the current Unity activity. The activity
                // reference is disposed right away, while wifiManager is kept for the next step
                // and disposed there.
                using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        wifiManager = currentActivity.Call<AndroidJavaObject>("getSystemService", "wifi");
                    }
                }
            }

            using (wifiManager)
            {
                using (AndroidJavaObject wifiInfo = wifiManager.Call<AndroidJavaObject>("getConnectionInfo"))
                {
                    addr = wifiInfo.Call<string>("getMacAddress");
                }
            }
            return addr;
        }

        public static string create()
        {
            //プラットフォーム取得
            string uuid = Application.platform.ToString();

            //MACアドレス取得
            string macAddress = GetMacAddress();

            //時刻取得
            string ticks = DateTime.Now.Ticks.ToString();

            // The ticks count 100-nanosecond intervals, so two calls made close together still
            // hash different strings.
            uuid = uuid + macAddress + ticks;

            //md5化
            var hash = new cMd5(uuid);
            uuid = hash.get();

            string tempUUID = string.Empty;
            int index = 0;
            foreach (char v in uuid.ToCharArray(0, uuid.Length))
            {
                tempUUID += new String(v, 1);
                index++;
                // Dashes follow the 8th, 12th, 16th and 20th characters, so the 32 hex characters
                // become 36, in groups of 8, 4, 4, 4 and 12.
                if (index == 8 || index == 12 || index == 16 || index == 20)
                {
                    tempUUID += "-";
                }
            }

            return tempUUID;
        }
    }
}
