/*
 * Asks Android's StatFs for the free space under the persistent data path and returns it in whole
 * megabytes.
 */
using UnityEngine;

using TallaVio.AUSTIN.AssetBundle;

namespace TallaVio.AUSTIN.Utility
{
    public static class cStorageAvailable
    {
        public static long getMB()
        {
            int blockCount;
            int blockByteSize;
            using (AndroidJavaObject currentDir =
                new AndroidJavaObject("android.os.StatFs",
                                      cAssetBundleUtility.persistentDataPath))
            {
                blockCount    = currentDir.Call<int>("getAvailableBlocks");
                blockByteSize = currentDir.Call<int>("getBlockSize");
            }
            // Widens to long before multiplying. For example, 1,000,000 blocks of 4096 bytes is
            // 4,096,000,000, which is more than an int can hold.
            long availableSize = (long)blockCount * (long)blockByteSize;
            // Integer division by 1024×1024 truncates: 4,096,000,000 bytes gives 3906.
            return availableSize / 1048576 ;            
        }
    }
}
