/*
 * Downloads one HTTP or HTTPS resource on a thread-pool thread over a raw TcpClient and writes the
 * body, starting at a given byte offset, into a stream the caller supplies. Start builds the
 * request and queues get. get runs internalGet and records any failure in Error and ErrorState
 * before it sets Done, so a caller polls Done and then reads those fields, statusCode,
 * responseHeaders and progress. internalGet connects, wraps the socket in SslStream for https, and
 * sends the prebuilt GET with its Range header. It then parses the header lines through
 * ConvertHeader and copies the body with GetBody. MyTimer keeps an inactivity budget: each read
 * gets only the time left, and the budget restarts after data arrives.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;

namespace TallaVio.AUSTIN.Network
{
    public class cHttpRequest
    {
        private readonly Uri m_uri;
        /// <summary>
        /// Not disposed here: the caller opens and closes it, and body bytes land at the stream's
        /// current position.
        /// </summary>
        private readonly Stream m_writeStream;
        /// <summary>
        /// Limit in milliseconds for each stretch without data, not for the whole transfer; MyTimer
        /// applies it.
        /// </summary>
        private readonly int m_timeoutMillseconds;
        private readonly int m_bufferSize;
        /// <summary>
        /// The whole request, encoded once in the constructor and sent unchanged, so the range
        /// start cannot change after construction.
        /// </summary>
        private readonly byte[] m_requestHeader;

        private cHttpRequest(string uri, Stream writeStream, int timeoutMillseconds, long _startPos, long _fileSize, int bufferSize)
        {
			m_uri = new System.Uri(uri);
			m_writeStream = writeStream;
			this.m_timeoutMillseconds = timeoutMillseconds;
			this.m_bufferSize = bufferSize;
            // The absolute URI fills the request line, the host fills Host, and startPos fills the
            // Range start; a startPos of 0 still sends "Range: bytes=0-".
            this.m_requestHeader = Encoding.UTF8.GetBytes(string.Format(requestHeaderFormat, m_uri.AbsoluteUri, m_uri.Host, _startPos));
			responseHeaders = new Dictionary<string, string> ();
			startPos = _startPos;
            fileSize = _fileSize;
            ErrorState = eErrorState.None;
		}

        // ディバック用：エラーチェック
        private void DebugExceptionCheck(string label)
        {
        }

        // ディバック用：エラーチェック
        private void DebugIOExceptionCheck(string label)
        {
        }

        // ディバック用：StatusCode.206テスト
        private int DebugStatusCodeErrorCheck(int statusCode)
        {
            return statusCode;
        }

        //ディバック用：タイムアウトテスト
        public static bool DebugTimeoutCheck()
        {
            return false;
        }

		/// <summary>
		/// Returns at once, before any connection exists; the transfer runs later on the thread
		/// pool, so Error, statusCode and the written stream mean nothing until Done is true.
		/// bufferSize is the size of each body read.
		/// </summary>
		public static cHttpRequest Start(string uri, Stream writeStream, int timeoutMillseconds, long startPos, long fileSize, int bufferSize = 2048)
		{
            var request = new cHttpRequest(uri, writeStream, timeoutMillseconds, startPos, fileSize, bufferSize);
			ThreadPool.QueueUserWorkItem (detach, request);
            return request;
		}

		private static void detach(object o)
		{
			cHttpRequest request = (cHttpRequest)o;
			request.get ();
		}

		public Exception Error 
		{ 
			get;
			private set;
		}

        public eErrorState ErrorState
        {
			get;
			private set;
		}

		public bool Done 
		{ 
			get;
			private set;
		}

		public Dictionary<string,string> responseHeaders 
		{ 
			get;
			private set;
		}

		public int statusCode 
		{ 
			get;
			private set;
		}

        public long fileSize
        {
            get;
            private set;
        }

        public long startPos
        {
            get;
            private set;
        }

		static private readonly string requestHeaderFormat = string.Join("\r\n", new[] {
			"GET {0} HTTP/1.1",
			"Host: {1}",
			"Connection: close",
			"User-Agent: austin",
			"Accept: gzip, deflate, sdch",
			"Accept-Language: ja,en;q=0.8,en-US;q=0.6",
            "Range: bytes={2}-",
        }) + "\r\n\r\n";

        /// <summary>
        /// Written by the download thread through Interlocked.Exchange and read through progress
        /// from the polling thread; volatile keeps each read current.
        /// </summary>
        private volatile float m_progress;
        public float progress { get { return m_progress; } }

		private void get()
		{
            // Error is cleared before the attempt, and the finally runs last, so Done turns true
            // only after Error and ErrorState hold their final values.
            Error = null;
            try
            {
                internalGet();
            }
            catch (TimeoutException e)
            {
                ErrorState = eErrorState.Timeout;
                Error = e;
            }
            catch(SocketException e)
            {
                // A SocketException, such as a failed connect, is reported under the Timeout state
                // as well.
                ErrorState = eErrorState.Timeout;
                Error = e;
            }
            catch (Exception e)
            {
                // Other failures keep whatever ErrorState was set before the throw:
                // NotSupportedPartialContent or WriteStreamIOException, otherwise None.
                Error = e;
            }
            finally
			{
				Done = true;
			}
		}

        static public bool IsHttps(string url)
        {
            // internalGet passes only the scheme, which Uri reports in lower case, so "https"
            // matches and "http" does not.
            return url.StartsWith("https");
        }

        private void internalGetProcess(Stream stream, MyTimer timer)
        {
            //リクエストヘッダ送信
            stream.Write(m_requestHeader, 0, m_requestHeader.Length);

            //レスポンスヘッダ獲得
            if (GetHttpResponseHeader(stream, timer))
            {
                //レスポンスボディ獲得
                GetBody(stream, timer);
            }
            else
            {
                // A false result means the stream ended before the blank line that closes the
                // headers.
                throw new ApplicationException("can't skip HTTP header");
            }
        }

		private void internalGet()
		{
            //タイムアウト設定の初期化
            var timer = MyTimer.Start(m_timeoutMillseconds);

            //TCPクライアント作成
            using (var client = new TcpClient())
            {
                // The port comes from the URI, so a URL without one uses the scheme default, 80 or
                // 443.
                client.Connect(m_uri.Host, m_uri.Port);

                //通信ストリーム作成
                using (var rns = client.GetStream())
                {
                    if (IsHttps(m_uri.Scheme))
                    {
                        //Httpsの場合

                        using (var stream = new SslStream(rns, false, new RemoteCertificateValidationCallback((System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; })))
                        {
                            // The callback above accepts the certificate only when SslStream
                            // reports no policy errors, and AuthenticateAsClient checks it against
                            // the URI host. A name mismatch or an untrusted chain therefore makes
                            // the handshake throw before any request is sent.
                            stream.AuthenticateAsClient(m_uri.Host);
                            //ストリームを使う
                            internalGetProcess(stream, timer);
                        }
                    }
                    else
                    {
                        //Httpの場合
                        //通信ストリームを使う
                        internalGetProcess(rns, timer);
                    }
                }
            }
        }

        private void ConvertHeader(string line)
        {
		    // Lines arrive in order, and an empty dictionary marks the status line; adding STATUS
		    // there makes every later line a name-value header.
		    if (responseHeaders.Count == 0) // top line
		    {
                var elements = line.Split(' ');

                // For "HTTP/1.1 206 Partial Content" the split gives four parts, the message
                // becomes "206 Partial Content", and elements[1] parses to 206.
                var statusMessage = string.Join(" ", elements, 1, elements.Length - 1);
                int code;

                if (elements == null || elements.Length <= 0 || !int.TryParse(elements[1], out code))
                {
                    throw new Exception("Bad Status Code.");
                }

                statusCode = DebugStatusCodeErrorCheck(code);

				responseHeaders.Add("STATUS", statusMessage);
				// Only 200 and 206 continue; any other code throws with its status text, and get
				// records the exception with ErrorState unchanged.
				if (statusCode  != (int)HttpStatusCode.OK && statusCode != (int)HttpStatusCode.PartialContent) 
				{
					throw new HttpListenerException(statusCode, responseHeaders["STATUS"]); // ダウンロードエラー
				}

                // PartialContentがサポートされていない
                if (startPos > 0L && statusCode != (int)HttpStatusCode.PartialContent)
                {
                    // A 200 reply to a request from a nonzero offset sends the whole file, which
                    // must not be appended after the part already saved. ErrorState is set before
                    // the throw so that a caller such as cWWWResume can restart from zero.
                    ErrorState = eErrorState.NotSupportedPartialContent;
                    throw new NotSupportedException("Not supported this server : Partial Cotntent");
                }

                DebugExceptionCheck("response Header Processing(top).");

            }
			else
            {
                // The line is split at the first colon only, so a value that contains colons keeps
                // them. Both sides are trimmed, and a line with no colon is dropped.
                var splitIndex = line.IndexOf(':');
                if (splitIndex != -1)
                {
					var split = new[] { line.Substring(0, splitIndex).Trim(), line.Substring(splitIndex + 1).Trim() };
					// A repeated header name (several Set-Cookie lines) keeps its last value.
					responseHeaders[split[0]] = split[1];
                }

                DebugExceptionCheck("response Header Processing.");
            }
        }

        /// <summary>
        /// The header is read one byte at a time so that no body bytes are consumed past the blank
        /// line; each line gets a fresh ReadTimeout set to the time left.
        /// </summary>
        private bool GetHttpResponseHeader(Stream s, MyTimer timer)
        {
            for (; ; )
            {
                s.ReadTimeout = timer.LeftMillseconds(); //残りのタイムアウト時間を指定する
                var sb = new StringBuilder();
                for (; ; )
                {
                    var b = s.ReadByte();
                    // Each byte becomes one char, so non-ASCII header bytes come through as
                    // Latin-1 chars. A zero byte is skipped, CR is dropped and LF ends the line.
                    if (b > 0)
                    {
                        var c = (char)b;
                        if (c != '\r' && c != '\n') sb.Append(c);
                        if (c == '\n') break;
                    }
                    else if (b < 0) // EOF, timeout
                    {
                        timer.initTime(); //タイムアウト計測インスタンスの初期化
                        return false; //繰り返し終了
                    }
                }

                var lineContent = sb.ToString();
                // A line that was only CR LF ends the headers.
                if (lineContent.Length == 0)
                {
                    timer.initTime(); //タイムアウト計測インスタンスの初期化
                    return true;　//繰り返し終了
                }

                ConvertHeader(lineContent);
            }
        }


        /// <summary>
        /// An IOException from the target stream, such as a full disk, is tagged
        /// WriteStreamIOException before it is rethrown, which cWWWResume turns into its storage
        /// error.
        /// </summary>
        private void WriteBody(byte[] buf, int readed)
        {
            try
            {
                m_writeStream.Write(buf, 0, readed);
                DebugIOExceptionCheck("Get Body Processing.");
            }
            catch (IOException ex)
            {
                ErrorState = eErrorState.WriteStreamIOException;
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// The body is copied until the server closes the connection, which Connection: close asks
        /// for. A Read of 0 marks the end; the Content-Length header is not read here.
        /// </summary>
        private void GetBody(Stream s, MyTimer timer)
        {
            var buf = new byte[m_bufferSize];
            // This is the part still to come: for a fileSize of 1000 and a startPos of 400 it is
            // 600.
            var totalFileSize = fileSize - startPos;
            var leftFileSize = totalFileSize;
            for (; ; )
            {
                DebugExceptionCheck("Get Body Processing.");


                //Read で返ってきた文字数をチェックして、逐次や継続かを分ける
                s.ReadTimeout = timer.LeftMillseconds(); //残りのタイムアウト時間を指定する
                var readed = s.Read(buf, 0, buf.Length);
                if (readed > 0)
                {
                    WriteBody(buf, readed);
                    if (fileSize > 0L)
                    {
                        leftFileSize -= readed;
                        // Progress counts the bytes already on disk as well. After 300 of those
                        // 600 bytes arrive, (600 - 300 + 400) / 1000 = 0.7. When fileSize is 0 or
                        // less, progress stays unchanged until the end sets it to 1.
                        var progress = (float)(totalFileSize - leftFileSize + startPos) / (float)fileSize;
                        Interlocked.Exchange(ref m_progress, progress);
                    }
                    // The timer restarts after every chunk, so the timeout limits a stall rather
                    // than the whole download.
                    timer.initTime();
                }
                else
                {
                    // The connection closed before the expected size arrived: the download failed.
                    if (leftFileSize > 0L)
                    {
                        // leftFileSize can be positive only when fileSize is above 0, so a
                        // download of unknown size never fails here.
                        throw new EndOfStreamException("connection closed with " + leftFileSize + " bytes left");
                    }
					Interlocked.Exchange(ref m_progress, 1.0f);
                    break;
                }

            }
        }

		/// <summary>
		/// Timeout covers both TimeoutException and SocketException. The next two states are set
		/// just before their throws, and None remains for every other error.
		/// </summary>
		public enum eErrorState
        {
            None,
            Timeout,
            WriteStreamIOException,
            NotSupportedPartialContent,
        }
	}

	/// <summary>
	/// Measures the time since the last initTime against a fixed budget. It is restarted after each
	/// read that returns data and again when the header ends.
	/// </summary>
	internal class MyTimer
	{
        private readonly int timeoutMillseconds;
        private Stopwatch timer;

		private MyTimer(int timeoutMillseconds)
		{
            this.timeoutMillseconds = timeoutMillseconds;

            initTime();
		}

		public static MyTimer Start(int timeoutMillseconds)
		{
			return new MyTimer (timeoutMillseconds);
		}

        public void initTime()
        {
            timer = Stopwatch.StartNew();
        }

        public int LeftMillseconds()
        {
            // With a budget of 5000 ms and 3200 ms gone, the next read may wait 1800 ms. Once
            // nothing is left it throws TimeoutException rather than returning 0 or less.
            var left = this.timeoutMillseconds - timer.ElapsedMilliseconds;
            if (left <= 0)
            {
                throw new TimeoutException();
            }

            return (int)left;
        }
	}
}
