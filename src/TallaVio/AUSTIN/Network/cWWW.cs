/*
 * Wraps one Unity WWW request, or raw bytes, or an AssetBundle supplied later, in a single
 * reference-counted object that cAssetBundleManager lists from construction until the last
 * release. Accessors forward to the WWW when there is one; otherwise they report a finished
 * request built from the bytes. requestDone drives the request as coroutines: requestCheck decides
 * whether there is anything to wait for, then getResponse waits with an inactivity timeout.
 * cWWWResume overrides those two coroutines and the accessors to supply its own transfer.
 */
using UnityEngine;
using System.Collections;
using TallaVio.AUSTIN.Referencer;
using System.Collections.Generic;
using System;
using TallaVio.AUSTIN.AssetBundle;
using System.Text;
using TallaVio.AUSTIN.Utility;
using TallaVio.AUSTIN.Development;

namespace TallaVio.AUSTIN.Network
{
    public class cWWW : aReferenceObject
    {
        protected bool m_permanently; // true にすると このデータは固定 になる

        protected WWW m_WWW;
        protected byte[] m_bytes;

        protected UnityEngine.AssetBundle m_AssetBundle;

        protected string m_baseName;
        protected string m_MaintenanceMessage;

        /// <summary>
        /// Every constructor registers the instance with cAssetBundleManager, and unload is where
        /// it is removed again.
        /// </summary>
        public cWWW( WWW www )
		{
			m_WWW = www;
			m_bytes = null;

            cAssetBundleManager.getInstance().addWWWList(this);
        }

        public cWWW(byte[] bytes)
        {
            m_bytes = bytes;
            m_WWW = null;
            cAssetBundleManager.getInstance().addWWWList(this);
        }

        /// <summary>
        /// Used when the AssetBundle is handed in later through setAssetbundle. It is the only
        /// constructor that sets isLoadAssetBundle to true, and setAssetbundle clears it again.
        /// </summary>
        public cWWW()
        {
            m_AssetBundle = null;
            m_bytes = null;
            m_WWW = null;
            cAssetBundleManager.getInstance().addWWWList(this);
            isLoadAssetBundle = true;
        }

        public bool isDownload { get; set; }

        public bool isLoadAssetBundle { get; private set; }       // AssetBundle を扱うリクエスト時は true, 扱わないリクエストの時は false

        public bool timeout { get; set; }
        public bool strageCapacityLack { get; protected set; }  // ストレージ容量不足エラー
        public eDialogMode errorDialogMode { get; set; }        // ストレージ容量不足エラー時、ならない時。共通でモード制御する。

        public UnityEngine.AssetBundle assetBundle
        {
            get
            {
                // The bundle is loaded on first access and cached, from the WWW if there is one
                // and otherwise from m_bytes. The bytes are then released, so bytes returns null
                // and isBiteDataExist turns false.
                if ( m_AssetBundle == null )
                {
                    if ( m_WWW != null)
                    {
                        m_AssetBundle = m_WWW.assetBundle;
                    }
                    else
                    {
                        m_AssetBundle = UnityEngine.AssetBundle.LoadFromMemory(m_bytes);
                        m_bytes = null;
                    }
                }
                return m_AssetBundle;
            }
        }

        public bool permanently
        {
            get { return m_permanently; }
            set { m_permanently = value; }
        }

        public string baseName // 主にアセットバンドルが依存している対象のアセットバンドル の名前
        {
            get { return m_baseName; }
            set { m_baseName = value; }
        }

        public virtual string error
        {
            get
            {
                if (m_WWW != null)
                {
                    return m_WWW.error;
                }
                // An instance without a WWW reports string.Empty here rather than null.
                return string.Empty;
            }
        }


        public virtual byte[] bytes
        {
            get
            {
                if(m_WWW != null)
                {
                    return m_WWW.bytes;
                }
                return m_bytes;
            }
        }

        public void setAssetbundle(UnityEngine.AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            isLoadAssetBundle = false;
        }

        public virtual bool isBiteDataExist{
            get
            {
                return (this.bytes == null) ? false : true;
            }
        }

		public virtual string text
        {
            get
            {
                if (m_WWW != null)
                {
                    return m_WWW.text;
                }

                if (m_bytes == null)
                {
                    return null;
                }

                // The "UNICODE" encoding name is UTF-16 little-endian in .NET, so bytes holding
                // UTF-8 text would not read back as written.
                return Encoding.GetEncoding("UNICODE").GetString(m_bytes);
            }
        }

        public virtual bool isDone
        {
            get
            {
                // With no WWW there is nothing to wait for, so a bytes-only or empty instance
                // counts as finished, and progress and uploadProgress both report 1.
                if (m_WWW == null)
                {
                    return true;
                }
                return m_WWW.isDone;
            }
        }

        public virtual Texture2D texture
        {
            get
            {
                if( m_WWW != null )
                {
                    return m_WWW.texture;
                }
                return null;
            }
        }

		public virtual Dictionary<string,string> responseHeaders 
		{ 
			get
			{
				if( m_WWW != null )
				{
					return m_WWW.responseHeaders;
				}
				return null;
			}
		}

        public virtual float progress
        {
            get
            {
                if (m_WWW == null)
                {
                    return 1f;
                }
                return m_WWW.progress;
            }
        }

        public virtual float uploadProgress
        {
            get
            {
                if ( m_WWW == null )
                {
                    return 1; 
                }
                return m_WWW.uploadProgress;
            }
        }

        /// <summary>
        /// Tells requestDone through the callback whether to stop: true after the error dialog when
        /// there is no WWW, otherwise false straight away.
        /// </summary>
        protected virtual IEnumerator requestCheck(float timeout_limit, System.Action<bool> responseCallback)
        {
            if ( m_WWW == null )
            {
                // リクエストに失敗している
                cErrorHandler errorhandler = new cErrorHandler(eDialogMode.Invalid);
                yield return errorhandler.ErrorDialog();

                responseCallback(true);
                yield break;
            }

            responseCallback(false);
        }

        protected virtual IEnumerator getResponse(float timeout_limit)
        {
            timeout = false;

            float timeout_counter = 0.0f;
            float preUploadProgress = 0.0f;
            float preProgress = 0.0f;

            // Waits one frame at a time until the WWW finishes. The timeout counts only time
            // without movement, since any change in upload or download progress below 1 resets the
            // counter.
            while ((m_WWW != null) && (!m_WWW.isDone))
            {
                // ダウンロードが進んでいる間はサーバーからレスポンスが帰ってきていると見なしてタイムアウトを更新する
                if (m_WWW.uploadProgress < 1.0f)
                {
                    if (preUploadProgress != m_WWW.uploadProgress)
                    {
                        timeout_counter = 0.0f;
                    }
                    preUploadProgress = m_WWW.uploadProgress;
                }

                if (m_WWW.progress < 1.0f)
                {
                    if (preProgress != m_WWW.progress)
                    {
                        timeout_counter = 0.0f;
                    }
                    preProgress = m_WWW.progress;
                }

                // Unscaled time keeps the count running while Time.timeScale pauses or slows the
                // game. With a limit of 10 s, a download stuck at 0.4 for just over 10 s of frames
                // is cut off.
                timeout_counter += Time.unscaledDeltaTime;
                if (timeout_counter > timeout_limit)
                {
                    // On timeout the WWW is disposed and set to null. From then on, error, bytes
                    // and isDone describe the empty case, with isDone true, and the timeout flag
                    // is the only sign of failure.
                    timeout = true;
                    cDebug.LogError("WWW Timeout");
                    disposeWWW();
                    break;
                }

                yield return null;
            }

            if (m_WWW != null )
            {
                if (m_WWW.error != null)
                {
                    cDebug.LogError(m_WWW.error);
                }
            }
        }
        //---------------------------------------------------

        public IEnumerator requestDone(float timeout_limit)
        {
            // requestCheck runs to completion first and hands back its verdict through the lambda.
            // getResponse starts only when requestCheck did not report failure; both are yielded
            // through cCoroutineManager.
            bool coroutine_break = false;
            yield return Coroutine.cCoroutineManager.startCoroutine(this.requestCheck(timeout_limit, (param) => { coroutine_break = param; }));

            if (coroutine_break)
            {
                // リクエストに失敗しているので、ここで終了
                yield break;
            }

            yield return Coroutine.cCoroutineManager.startCoroutine(this.getResponse(timeout_limit));
        }

        public override int release()
        {
            // Releasing through the base class unloads with false, so assets already loaded from
            // the bundle stay alive.
            return unload(false);
        }

        public int unload(bool unloadAllLoadedObjects)
        {
            // The count is decremented first, and cleanup runs once it is 0 or below, so an object
            // that never got addReference is torn down on its first release.
            int count = base.release();
            if (count <= 0)
            {
                unloadForcibly(unloadAllLoadedObjects);
                if (cAssetBundleManager.getInstance() != null)
                {
                    cAssetBundleManager.getInstance().removeWWWList(this);
                }
            }
            return count;
        }

        public void disposeWWW()
        {
            if (m_WWW != null)
            {
                m_WWW.Dispose();
                m_WWW = null;
            }
        }

        public void unloadForcibly(bool unloadAllLoadedObjects)
        {
            // Ignores the reference count, so a direct call frees the data even while other
            // holders still count it.
            if (m_AssetBundle != null)
            {
                m_AssetBundle.Unload(unloadAllLoadedObjects); //true の時は読み込んだアセットも破棄する
                m_AssetBundle = null;
            }

            if (m_bytes != null)
            {
                m_bytes = null;
            }

            disposeWWW();
            m_WWW = null;
        }
    }
}
