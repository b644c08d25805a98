/*
 * Tests an HTTP download client against a one-shot loopback server. The server reads the request
 * up to its blank line, writes scripted response pieces with pauses between them, and closes. Get
 * polls until the request reports Done and returns it with the body gathered in memory. The cases
 * cover repeated headers, a body shorter than the expected size, and a slow body of unknown size.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TallaVio.AUSTIN.Network;
using Xunit;

namespace King.Tests
{
	public class HttpRequestTests
	{
		/// <summary>
		/// Set-Cookie appears twice, and the first test expects the later value, b=2, to be the one
		/// kept.
		/// </summary>
		const string Head = "HTTP/1.1 200 OK\r\nSet-Cookie: a=1\r\nSet-Cookie: b=2\r\n\r\n";

		// Serves one request on 127.0.0.1: writes the parts with gapMs between them, then closes.
		static (cHttpRequest, string) Get(long fileSize, int timeoutMs, int gapMs, params string[] parts)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Task.Run(() =>
			{
				using (var client = listener.AcceptTcpClient())
				using (var s = client.GetStream())
				{
					var request = new StringBuilder();
					var buf = new byte[1024];
					int n;
					while (!request.ToString().EndsWith("\r\n\r\n") && (n = s.Read(buf, 0, buf.Length)) > 0) request.Append(Encoding.ASCII.GetString(buf, 0, n));
					foreach (var part in parts)
					{
						s.Write(Encoding.ASCII.GetBytes(part));
						Thread.Sleep(gapMs);
					}
				}
				listener.Stop();
			});
			var body = new MemoryStream();
			// Port 0 lets the OS pick a free port, which is read back from LocalEndpoint to build
			// the URL.
			var req = cHttpRequest.Start("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/a.compress", body, timeoutMs, 0, fileSize);
			while (!req.Done) Thread.Sleep(10);
			return (req, Encoding.ASCII.GetString(body.ToArray()));
		}

		[Fact]
		public void RepeatedHeadersAreReadAndABodyCutShortIsAnError()
		{
			var (req, body) = Get(5, 5000, 0, Head, "hello");
			Assert.Null(req.Error);
			Assert.Equal("hello", body);
			Assert.Equal("b=2", req.responseHeaders["Set-Cookie"]);

			(req, body) = Get(10, 5000, 0, Head, "hello");
			Assert.IsType<EndOfStreamException>(req.Error);
			// Only 5 of the 10 expected bytes arrived, so progress is 5 / 10 = 0.5.
			Assert.Equal(0.5f, req.progress);
		}

		[Fact]
		public void ABodyOfUnknownSizeOutlastsTheTimeoutWhileItFlows()
		{
			// Five 2-byte pieces 300 ms apart take about 1.5 s, longer than the 1000 ms timeout,
			// yet no error is expected while data keeps flowing.
			var (req, body) = Get(0, 1000, 300, Head, "ab", "cd", "ef", "gh", "ij");
			Assert.Null(req.Error);
			Assert.Equal("abcdefghij", body);
		}
	}
}
