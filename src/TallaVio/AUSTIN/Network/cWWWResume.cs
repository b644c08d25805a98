/*
 * Downloads one file to local storage with resume support, using cHttpRequest in place of the WWW
 * that cWWW wraps. The constructor takes the resume offset from the size of an existing
 * ".download" file. getResponse writes the body into that file through a thread-pool request that
 * it polls once per frame. It maps the request's ErrorState to timeout, storage or generic errors,
 * and on success renames the file to ".compress". Accessors report the fields that getResponse
 * sets, and bytes and text stay null because the data lives only on disk.
 */
using System;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using System.Net.Security;
using System.Collections.Generic;
using UnityEngine;
using TallaVio.AUSTIN.AssetBundle;
using TallaVio.AUSTIN.Coroutine;
using System.Collections;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.Utility;

namespace TallaVio.AUSTIN.Network
{
    public class cWWWResume : cWWW
    {

        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes.
        /// </summary>
        public const int ResumeDownloadUsedSize = 1024 * 1024 * 10; //10MB

        private readonly string m_url;
        private readonly string m_file;
        private readonly long m_fileSize;   //ファイルサイズ
        private readonly string m_downloadFile;         //一時ダウンロードストレージパス
        private readonly string m_compressFile;         //ダウンロードストレージパス
        /// <summary>
        /// Bytes already in the .download file; sent as the Range start, and reset to 0 when the
        /// server cannot serve a range.
        /// </summary>
        private long m_startPos;                        //再開ポジション
        private Dictionary<string, string> m_responseHeaders;        //レスポンス
        private string m_error;  
        private bool m_isDone;
        private bool m_isByteDataExists;
        /// <summary>
        /// The current transfer, replaced on each attempt; progress reads from it once it exists.
        /// </summary>
        private cHttpRequest m_httpRequest;


        /// <summary>
        /// The (WWW)null cast selects the WWW base constructor, since a bare null would also fit
        /// the byte[] overload. With no WWW, the base accessors would report a finished, empty
        /// request, which is why this class overrides them.
        /// </summary>
        public cWWWResume(string _url, string _file, long fileSize, bool resume) : base((WWW)null)
        {
            m_url = _url;
            m_file = _file;
            m_fileSize = fileSize;
            m_downloadFile = cAssetBundleUtility.getDownloadDataPath(m_file, ".download");  //ダウンロードストレージ一時パス
            m_compressFile = cAssetBundleUtility.getDownloadDataPath(m_file, ".compress");  //ダウンロードストレージパス
            m_startPos = 0;

            //resume
            if (resume)
            {
                //ファイルの情報
                var fileInfo = new System.IO.FileInfo(m_downloadFile);
                // Without resume, or with no partial file on disk, the download starts at offset
                // 0.
                if (fileInfo != null && fileInfo.Exists)
                {
                    //ファイルサイズ
                    m_startPos = fileInfo.Length;
                }
            }
        }

        public override string error { get { return m_error; } }

		public override byte[] bytes { get { return null; } }

        public override string text { get { return null; } }

		public override bool isDone { get { return m_isDone; } }

		public override Texture2D texture { get { return null; } }
		public override Dictionary<string,string> responseHeaders { get { return m_responseHeaders; } }

		public override float progress 
		{ 
			get 
			{ 
				if( m_httpRequest != null ) 
				{ 
					return m_httpRequest.progress; 
				} 
				// Before the first request exists this is 0, or 1 once the download has finished.
				return m_isDone ? 1.0f : 0.0f; 
			} 
		}

		public override float uploadProgress { get { return 1.0f; } }

        /// <summary>
        /// True only after the file has been moved into place, which tells a finished download
        /// apart from one that ended in an error.
        /// </summary>
        public override bool isBiteDataExist { get { return m_isByteDataExists; } }

		//---------------------------------------------------

		private void closeResponseForException(Exception e)
		{
			// Each close method sets m_isDone with its own error text; the timeout and
			// strageCapacityLack flags let callers tell the cases apart without parsing that text.
			m_error = e.ToString();
			m_isDone = true;
		}

		private void closeResponseForTimeout()
		{
			m_error = "timeout";
			m_isDone = true;
			timeout = true;
		}

        private void closeResponseForStrageCapacityLack()
        {
            m_error = "stragecapacitylack";
            m_isDone = true;
            strageCapacityLack = true;
        }

        //---------------------------------------------------

        protected override IEnumerator requestCheck(float timeout_limit, System.Action<bool> responseCallback)
        {
            // There is no WWW to check here, so requestDone is always allowed to continue; the
            // catch only covers a callback that throws.
            try
            {
                responseCallback(false);
            }
            catch (Exception e)
            {
                cDebug.LogError("cWWWResume.requestCheck() ... " + e.Message + ", " + e.Source);
                responseCallback(true);
            }
            yield break;
        }

        protected override IEnumerator getResponse(float timeout_limit)
        {
            // State is reset so the accessors show a fresh attempt. Each pass of the loop opens
            // .download without truncating it.
            timeout = false;
            m_error = null;
            m_isDone = false;
            m_isByteDataExists = false;
            while (true)
            {
                // RequestHeadを出力して 該当のサーバに接続し、GETを要求する
                using( var fs = new FileStream(m_downloadFile, FileMode.OpenOrCreate))
                {
                    if ( m_startPos > 0 )
                    {
                        // Seeking to the end places the new bytes after those already saved; at
                        // offset 0, writing starts at the beginning of the file.
                        fs.Seek(0, SeekOrigin.End);
                    }


                    // timeout_limit is in seconds, so 30 gives 30000 ms, the stall budget passed
                    // to cHttpRequest.
                    var timeoutMillseconds = (int)(1000.0f * timeout_limit);
                    m_httpRequest = cHttpRequest.Start(m_url, fs, timeoutMillseconds, m_startPos, m_fileSize);

                    // cHttpRequest works on the thread pool, so the coroutine checks Done each
                    // frame instead of blocking the main thread.
                    while (m_httpRequest.Done == false)
                    {
                        yield return null;
                    }

                    if (m_httpRequest.Error != null)
                    {
                        switch (m_httpRequest.ErrorState)
                        {
                            case cHttpRequest.eErrorState.NotSupportedPartialContent:
                                //ファイルは一旦初期化
                                m_startPos = 0;
                                fs.Dispose();
                                continue;//再実行

                            case cHttpRequest.eErrorState.Timeout:
                                closeResponseForTimeout();
                                break;

                            case cHttpRequest.eErrorState.WriteStreamIOException:
                                closeResponseForStrageCapacityLack();
                                break;

                            default:
                                closeResponseForException(m_httpRequest.Error);
                                break;
                        }
                        cDebug.LogError("cWWWResume.getResponse() ... " + m_httpRequest.Error.Message + ", " + m_httpRequest.Error.Source);

                        try
                        { 
                            // Leaving the using block would dispose fs anyway; the explicit call
                            // is wrapped so that a failure while closing the partial file is only
                            // logged.
                            fs.Dispose();
                        }
                        catch (Exception e)
                        { 
                            cDebug.LogError("cWWWResume.getResponse() ... " + e.Message + ", " + e.Source);
                        }
                        yield break;
                    }

                    // Headers are kept only from the successful attempt.
                    m_responseHeaders = m_httpRequest.responseHeaders;
                }

                //ファイルの移動
                yield return Utility.cThread.start(() =>
                {
                    // The rename runs after the using block has closed the FileStream. The old
                    // .compress is deleted first because File.Move fails when the target exists,
                    // and File.Delete does nothing when the file is missing.
                    File.Delete(m_compressFile);
                    File.Move(m_downloadFile, m_compressFile);
                });

                //ここにたどり着けばストレージへのファイル書き込みは完了
                m_isDone = true;
                m_isByteDataExists = true;
                yield break; //ファイルの書き込みが終了したのでBreak
            }
         }

    }
}
