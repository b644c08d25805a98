/*
 * Implements the same reader interface over a byte array already in memory, with a cursor that
 * each getter advances. Characters are multiByteCount bytes wide, 2 by default, and strings are
 * decoded through stringEncodeCallback, which defaults to UTF-16. Numbers are decoded with
 * BitConverter, so their byte order follows the machine's endianness. A failed read is caught,
 * sets the end-of-file flag and returns zero or an empty string. open(data) resets the cursor, so
 * one instance can be reused for several arrays.
 */
using System;
using System.Text;
using TallaVio.AUSTIN.Development;

namespace TallaVio.AUSTIN.Binary
{
	/// <summary>
	/// バイナリリーダクラス.
	/// </summary>
	public class cBinaryStreamer : iBinaryReader, IDisposable
	{
		private byte[] m_Data;
		/// <summary>
		/// Cursor into m_Data. open sets it to 0, and close leaves it unchanged.
		/// </summary>
		private int m_DataIndex;
		private bool m_endOfFile;

		#region public define

		public cBinaryStreamer( byte[] data )
		{
			this.stringEncodeCallback = ( buf ) => { return Encoding.GetEncoding( "UNICODE" ).GetString( buf ); };
			this.multiByteCount = 2;
			// The constructor opens the array at once, so the instance is ready to read.
			this.open( data );
		}

		public Func<byte[], string> stringEncodeCallback { get; set; }

		/// <summary>
		/// Bytes per character for getString and getChar. It must match the byte width that
		/// stringEncodeCallback expects.
		/// </summary>
		public int multiByteCount { get; set; }

		public bool isOpen { get; private set; }

		/// <summary>
		/// ファイル終端に到達しているかどうか.
		/// </summary>
		public bool isEndOfFile
		{
			get
			{
				if ( this.m_endOfFile )
				{
					return true;
				}

				// A closed streamer has no data and, like cBinaryReader, is not at end of file.
				if ( this.m_Data != null && this.m_DataIndex >= this.m_Data.Length )
				{
					this.m_endOfFile = true;
					return true;
				}

				return false;
			}
		}

		#endregion

		#region public define

		public const int ReadBufSize = 256;

		#endregion

		#region ~

		//解放漏れが無いようにデストラクタを記述
		~cBinaryStreamer()
		{
			// Dispose only calls close, which drops the array reference.
			this.Dispose();
		}

		#endregion

		#region instance methodss

		/// <summary>
		/// バイナリデータを設定して取り出し準備.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public bool open( byte[] data )
		{
			this.isOpen = true;
			this.m_endOfFile = false;
			this.m_Data = data;
			this.m_DataIndex = 0;
			return this.isOpen;
		}


		/// <summary>
		/// 終了処理（ストリームのクローズ）.
		/// ※本当に使用しなくなったら必ず呼ぶ事！
		/// </summary>
		public void close()
		{
			this.isOpen = false;
			this.m_endOfFile = false;
			// The cursor is not reset here; the next open resets it.
			this.m_Data = null;
		}

		public void Dispose()
		{
			this.close();
		}

		/// <summary>
		/// 文字列の取り出し（文字列長分）.
		/// </summary>
		/// <param name="count"></param>
		/// <returns></returns>
		public string getString( int count )
		{
			string ret;
			try
			{
				if ( this.m_Data == null )
				{
					ret = string.Empty;
				}
				else
				{
					// count is in characters of multiByteCount bytes each.
					count *= this.multiByteCount;
					byte[] buf = new byte[count];
					for ( int cnt = 0; cnt < count; cnt++ )
					{
						// If the array ends partway through, the catch below returns an empty
						// string, and the bytes already taken are not restored.
						buf[ cnt ] = this.m_Data[ this.m_DataIndex++ ];
					}

					ret = this.stringEncodeCallback( buf );
					ret = ret.TrimEnd( new char[1] );
				}
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				ret = string.Empty;
			}

			return ret;
		}

		/// <summary>
		/// 文字列の取り出し（初期化終端文字 繰り返しあり）.
		/// </summary>
		/// <returns></returns>
		public string getString()
		{
			string ret;
			try
			{
				if ( this.m_Data == null )
				{
					ret = string.Empty;
				}
				else
				{
					string str = null;

					byte[] strBuf = new byte[ ReadBufSize ];
					while ( true )
					{
						// Each step copies one character of multiByteCount bytes; a character of
						// zero bytes only is the terminator.
						for ( int cnt = 0; cnt <= ReadBufSize - this.multiByteCount; cnt += this.multiByteCount )
						{
							bool terminator = true;
							for ( int b = 0; b < this.multiByteCount; b++ )
							{
								strBuf[ cnt + b ] = this.m_Data[ this.m_DataIndex++ ];
								terminator &= strBuf[ cnt + b ] == 0;
							}
							if ( terminator )
							{
								string o = this.stringEncodeCallback( strBuf );
								str = str == null ? o : str + o;
								str = str.TrimEnd( new char[1] );
								return str;
							}
						}
						// A full buffer without a terminator is decoded, appended to the result
						// and cleared before the next chunk.
						string m = this.stringEncodeCallback( strBuf );
						str = str == null ? m : str + m;
						str = str.TrimEnd( new char[1] );
						Array.Clear( strBuf, 0, ReadBufSize );
					}
				}
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				ret = string.Empty;
			}

			return ret;
		}


		/// <summary>
		/// キャラクタデータの取り出し(UTF16対応のため多バイト系です).
		/// </summary>
		/// <returns></returns>
		public char getChar()
		{
			try
			{
				if ( m_Data == null )
				{
					return '\0';
				}

				byte[] buf = new byte[this.multiByteCount];
				for ( int cnt = 0; cnt < this.multiByteCount; cnt++ )
				{
					buf[ cnt ] = this.m_Data[ this.m_DataIndex++ ];
				}

				string retstr = this.stringEncodeCallback( buf );
				// Returns the first character decoded from the multiByteCount bytes.
				return retstr[ 0 ];
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				return '\0';
			}
		}

		/// <summary>
		/// sbyteの取り出し.
		/// </summary>
		/// <returns></returns>
		public SByte getSByte()
		{
			try
			{
				// The cast reinterprets the byte, so 0xFF becomes -1. The cursor advances even
				// when the index is out of range.
				var ret = (SByte)this.m_Data[ this.m_DataIndex++ ];
				return ret;
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				return 0;
			}
		}

		/// <summary>
		/// short.
		/// </summary>
		/// <returns></returns>
		public short getShort()
		{
			try
			{
				// When fewer than 2 bytes remain, BitConverter throws before the cursor moves. For
				// example, getInt with 3 bytes left sets the flag and leaves the cursor where it
				// was.
				short ret = BitConverter.ToInt16( this.m_Data, this.m_DataIndex );
				this.m_DataIndex += sizeof( Int16 );
				return ret;
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				return 0;
			}
		}

		/// <summary>
		/// int.
		/// </summary>
		/// <returns></returns>
		public int getInt()
		{
			try
			{
				int ret = BitConverter.ToInt32( this.m_Data, this.m_DataIndex );
				this.m_DataIndex += sizeof( Int32 );
				return ret;
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				return 0;
			}
		}

		/// <summary>
		/// INT8取得.
		/// </summary>
		/// <returns></returns>
		public Byte getByte()
		{
			try
			{
				Byte ret = this.m_Data[ this.m_DataIndex ];
				// The cursor advances only after a successful read, unlike getSByte.
				this.m_DataIndex++;
				return ret;
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				return 0;
			}
		}

		/// <summary>
		/// INT16取得
		/// </summary>
		/// <returns></returns>
		public UInt16 getUShort()
		{
			try
			{
				UInt16 ret = BitConverter.ToUInt16( this.m_Data, this.m_DataIndex );
				this.m_DataIndex += sizeof( UInt16 );
				return ret;
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				return 0;
			}
		}

		/// <summary>
		/// INT32取り出し.
		/// </summary>
		/// <returns></returns>
		public UInt32 getUInt()
		{
			try
			{
				UInt32 ret = BitConverter.ToUInt32( this.m_Data, this.m_DataIndex );
				this.m_DataIndex += sizeof( UInt32 );
				return ret;
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				return 0;
			}
		}

		/// <summary>
		/// float.
		/// </summary>
		/// <returns></returns>
		public float getFloat()
		{
			try
			{
				float ret = BitConverter.ToSingle( this.m_Data, this.m_DataIndex );
				this.m_DataIndex += sizeof( float );
				return ret;
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				return 0;
			}
		}


		/// <summary>
		/// INT64.
		/// </summary>
		/// <returns></returns>
		public long getLong()
		{
			try
			{
				long ret = BitConverter.ToInt64( this.m_Data, this.m_DataIndex );
				this.m_DataIndex += sizeof( Int64 );
				return ret;
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				return 0;
			}
		}


		/// <summary>
		/// INT64.
		/// </summary>
		/// <returns></returns>
		public UInt64 getULong()
		{
			try
			{
				UInt64 ret = BitConverter.ToUInt64( this.m_Data, this.m_DataIndex );
				this.m_DataIndex += sizeof( UInt64 );
				return ret;
			}
			catch
			{
				//---ファイル終端に到達
				this.m_endOfFile = true;
				return 0;
			}
		}

		#endregion
	}
}
