/*
 * Static entry points that choose how a cWWW is backed: a plain WWW GET, a WWW POST with body and
 * headers, a resumable file download, raw bytes, an empty holder for a later AssetBundle, or
 * Unity's cached bundle loader. Each one returns an instance that the cWWW constructor has already
 * registered with cAssetBundleManager.
 */
using UnityEngine;
using System.Collections.Generic;
using TallaVio.AUSTIN.Utility;
using TallaVio.AUSTIN.Referencer;
using TallaVio.AUSTIN.AssetBundle;

namespace TallaVio.AUSTIN.Network 
{
	public static class cWWWFactory 
	{
		public static cWWW create(string url)
		{
			var www = new WWW (url);
			return new cWWW (www);
		}

		public static cWWW create(string url, byte[] body, Dictionary<string,string> headers)
		{
			var www = new WWW (url,body, headers);
			return new cWWW(www);
		}

		public static cWWW createForDLCDownload(string url, string stragePath, long filesize, bool resume)
        {
            // Only resume selects cWWWResume, which streams to storage and can continue a partial
            // file; without it the download is an ordinary WWW held in memory.
            if (resume)
            {
                return new cWWWResume(url, stragePath,filesize, resume);
            }
            else
            {
                var www = new WWW(url);
                return new cWWW(www);
            }
		}

        public static cWWW createForNoneAssetBundle(byte[] bytes)
        {
            return new cWWW(bytes);
        }

        public static cWWW createForLoadAssetBundle()
        {
            return new cWWW();
        }

		public static cWWW createForDLCCacheOrDownload(string url, int version)
		{
#pragma warning disable 618
            var www = WWW.LoadFromCacheOrDownload(url, version);
#pragma warning restore 618
            return new cWWW(www);
		}
	}
}
