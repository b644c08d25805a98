using System;
using System.IO;
using System.Text;
using TallaVio.AUSTIN.Binary;
using TallaVio.AUSTIN.Security;
using Xunit;

namespace King.Tests
{
	public class BinaryTests
	{
		[Fact]
		public void StreamerReadsIntFloatAndZeroEndedUtf16String()
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(-12345);
			w.Write(2.5f);
			w.Write(Encoding.Unicode.GetBytes("王様 King"));
			w.Write((short)0);
			w.Write(7);

			var bs = new cBinaryStreamer(ms.ToArray());
			Assert.Equal(-12345, bs.getInt());
			Assert.Equal(2.5f, bs.getFloat());
			Assert.Equal("王様 King", bs.getString());
			Assert.Equal(7, bs.getInt());
			Assert.True(bs.isEndOfFile);
		}

		[Fact]
		public void XorEncodeThenDecodeGivesTheBytesBackWithANonZeroKey()
		{
			var key = new uint[16];
			for (int i = 0; i < key.Length; i++) key[i] = 0x9E3779B9u * (uint)(i + 1);
			var xor = new cXor(key);
			byte[] data = Encoding.UTF8.GetBytes("{\"FPS\":60,\"NETWORK_TIMEOUT\":10}");

			byte[] encoded = xor.encode(data);

			Assert.NotEqual(data, encoded[4..(4 + data.Length)]);
			Assert.Equal(data, new cXor(key).decode(encoded));
		}
	}
}
