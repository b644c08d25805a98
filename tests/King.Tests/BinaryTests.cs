/*
 * Checks the byte-level readers and the XOR coder: cBinaryStreamer over a byte array, a
 * cBinaryReader subclass over a MemoryStream, and a cXor round trip. Each case builds its bytes by
 * hand, so the position after every read is known exactly.
 */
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
			// The int takes 4 bytes, the float 4, the seven UTF-16 characters 14, the zero
			// terminator 2 and the last int 4, for 28 in all. getString must consume the
			// terminator too, or the final int and the end flag would not line up.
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
		public void StreamerReadsOneByteCharactersUpToTheirZero()
		{
			byte[] text = Encoding.UTF8.GetBytes("manifest_01");
			var data = new byte[text.Length + 5];
			text.CopyTo(data, 0);
			// Index 11 stays zero as the one-byte terminator, and the int 7 starts at index 12 as
			// the little-endian bytes 7, 0, 0, 0.
			data[text.Length + 1] = 7;

			var bs = new cBinaryStreamer(data);
			bs.stringEncodeCallback = (buf) => Encoding.UTF8.GetString(buf);
			bs.multiByteCount = 1;
			Assert.Equal("manifest_01", bs.getString());
			Assert.Equal(7, bs.getInt());
		}

		class BytesReader : cBinaryReader
		{
			public BytesReader(byte[] data) { reader = new BinaryReader(baseStream = new MemoryStream(data)); }
		}

		[Fact]
		public void ReaderIsAtEndOnlyOnceEveryByteIsRead()
		{
			var r = new BytesReader(new byte[] { 0xF0, 0x9F, 0x98, 0x80, 0xE3, 0x81 });
			Assert.False(r.isEndOfFile);
			// The first four bytes read little-endian give 0x80989FF0, but two bytes remain, so
			// the end is reached only after getUShort takes them.
			Assert.Equal(0x80989FF0u, r.getUInt());
			Assert.False(r.isEndOfFile);
			Assert.Equal((ushort)0x81E3, r.getUShort());
			Assert.True(r.isEndOfFile);
		}

		[Fact]
		public void XorEncodeThenDecodeGivesTheBytesBackWithANonZeroKey()
		{
			var key = new uint[16];
			for (int i = 0; i < key.Length; i++) key[i] = 0x9E3779B9u * (uint)(i + 1);
			var xor = new cXor(key);
			byte[] data = Encoding.UTF8.GetBytes("{\"FPS\":60,\"NETWORK_TIMEOUT\":10}");

			byte[] encoded = xor.encode(data);

			// The payload is compared from offset 4, so encode puts four bytes in front of it, and
			// decode turns the whole array back into the input.
			Assert.NotEqual(data, encoded[4..(4 + data.Length)]);
			Assert.Equal(data, new cXor(key).decode(encoded));
		}
	}
}
