/*
 * Reads primitives and UTF-16 strings from binary data held in asset bundles. loadAndOpen loads
 * one file through the asset bundle manager and opens its bytes at once as a MemoryStream. loadAll
 * loads a directory package, after which open(name) picks one entry's bytes. Both loaders run as
 * coroutines and clear isLoading when they finish, so callers wait for isLoading to become false
 * and then check isOpen. A read past the end returns zero or an empty string and sets the
 * end-of-file flag, which stays set until close or open.
 */
using System;
using System.IO;
using System.Text;
using TallaVio.AUSTIN.AssetBundle;
using TallaVio.AUSTIN.Coroutine;
using TallaVio.AUSTIN.Development;

namespace TallaVio.AUSTIN.Binary
{
	/// <summary>
	/// バイナリリーダクラス.
	/// </summary>
	public class cBinaryReader : iBinaryReader, IDisposable
	{
		#region public define

		/// <summary>
		/// Chunk size in bytes for getString(), which is 128 two-byte characters.
		/// </summary>
		public const int ReadBufSize = 256;

		#endregion

		/// <summary>
		/// The package held between a load call and unload. Entries are read from it, and it is
		/// released in unload.
		/// </summary>
		protected cAssetBundle m_assetBundle;
		protected bool m_endOfFile;

		#region public properties

		public cBinaryReader()
		{
			// The default decoder is UTF-16 little-endian. Every string getter passes its raw
			// bytes through this callback, so replacing it changes how all strings are decoded.
			this.stringEncodeCallback = ( buf ) => { return Encoding.GetEncoding( "UNICODE" ).GetString( buf ); };
		}

		/// <summary>
		/// 現在読み込んでいる対象.
		/// </summary>
		public BinaryReader reader { get; protected set; }

		public bool isLoading { get; protected set; }

		public bool isOpen { get; protected set; }

		public Stream baseStream { get; protected set; }

		public Func<byte[], string> stringEncodeCallback { get; set; }

		/// <summary>
		/// ファイル終端に到達しているかどうか.
		/// </summary>
		public bool isEndOfFile
		{
			get
			{
				if ( m_endOfFile )
				{
					return true;
				}

				// The stream position is compared, as the data is not text; once end is seen the
				// flag sticks until close or open resets it.
				if ( this.reader != null && this.reader.BaseStream.Position >= this.reader.BaseStream.Length )
				{
					m_endOfFile = true;
					return true;
				}

				return false;
			}
		}

		#endregion

		#region ~

		//解放漏れが無いようにデストラクタを記述
		// It runs on the finalizer thread, so it only closes the stream; the package is released
		// by Dispose or unload on the main thread, as the manager's lists are not thread-safe.
		~cBinaryReader()
		{
			this.close();
		}

		/// <summary>
		/// 解放処理.
		/// </summary>
		public void Dispose()
		{
			this.unload();
		}

		#endregion

		#region instance methodss

		/// <summary>
		/// バイナリファイルの読み込みと取り出し準備.
		/// </summary>
		/// <param name="filename"></param>
		private System.Collections.IEnumerator loadAndOpenAsync( string filename )
		{
			// バイナリファイルの読み込み
			this.m_assetBundle = cAssetBundleManager.getInstance().load( filename, false );
			this.m_assetBundle.permanently = true;
			yield return this.m_assetBundle;

			// If the package or its text asset is missing, isOpen stays false and the failure is
			// only logged.
			if ( this.m_assetBundle != null && this.m_assetBundle.loadTextAsset != null )
			{
				this.baseStream = new MemoryStream( this.m_assetBundle.loadTextAsset.bytes );
				if ( this.baseStream != null )
				{
					this.reader = new BinaryReader( this.baseStream );
					this.isOpen = true;
				}
				else
				{
					cDebug.Log( "Binary data is stream error! name=" + filename );
				}
			}
			else
			{
				cDebug.Log( "Binary data is not found! name=" + filename );
			}

			// Cleared on both success and failure, so isOpen is what tells the two apart.
			this.isLoading = false;
		}

		public void loadAndOpen( string filename )
		{
			// Releases any previous package and stream before loading the new one.
			this.unload();

			this.isLoading = true;
			this.isOpen = false;
			cCoroutineManager.startCoroutine( this.loadAndOpenAsync( filename ) );
		}

		private System.Collections.IEnumerator loadAllAsync( string directory )
		{
			this.m_assetBundle = cAssetBundleManager.getInstance().loadDirectory( directory, new string[0] );
			yield return this.m_assetBundle;

			// Loads the package's assets and prepares its per-name bytes, which open(name) then
			// reads through getBytesFromName.
			this.m_assetBundle.loadAssetAsync( null );
			yield return this.m_assetBundle;

			this.m_assetBundle.loadBytesDeployment();

			// No entry is open yet, so open(name) must be called before reading.
			this.isLoading = false;
		}

		public void loadAll( string filename )
		{
			this.unload();

			this.isLoading = true;
			this.isOpen = false;
			cCoroutineManager.startCoroutine( this.loadAllAsync( filename ) );
		}

		/// <summary>
		/// バイナリタグを解析して該当データを取り出す準備.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool open( string name )
		{
			// Closes only the current stream and keeps the package, so several entries can be
			// opened in turn.
			this.close();
			this.m_endOfFile = false;

			this.isOpen = false;
			if ( this.m_assetBundle == null )
			{
				cDebug.Log( "Binary data is not loaded!" );
				return false;
			}

			byte[] data = this.m_assetBundle.getBytesFromName( name );
			if ( data != null )
			{
				this.baseStream = new MemoryStream( data );
				if ( this.baseStream != null )
				{
					this.reader = new BinaryReader( this.baseStream );
					this.isOpen = true;
				}
				else
				{
					cDebug.LogWarning( "Binary data is stream error! name=" + this.m_assetBundle.determineName + "/" + name );
				}
			}
			else
			{
				cDebug.LogWarning( "Binary data is not found! name=" + this.m_assetBundle.determineName + "/" + name );
			}

			return this.isOpen;
		}

		/// <summary>
		/// Closes the stream and releases the package; Dispose ends here.
		/// </summary>
		public void unload()
		{
			this.close();

			if ( this.m_assetBundle != null )
			{
				this.m_assetBundle.release();
				this.m_assetBundle = null;
			}
		}

		/// <summary>
		/// 終了処理（ストリームのクローズ）.
		/// ※本当に使用しなくなったら必ず呼ぶ事！
		/// </summary>
		public void close()
		{
			this.isOpen = false;
			// Resets the end-of-file flag, so a later open starts without it.
			this.m_endOfFile = false;
			if ( this.reader != null )
			{
				this.reader.Close();
				this.reader = null;
			}

			if ( this.baseStream != null )
			{
				this.baseStream.Close();
				this.baseStream = null;
			}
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
				if ( this.reader == null )
				{
					return string.Empty;
				}

				// count is in characters of 2 bytes each; for example, count 5 reads 10 bytes. A
				// short read still decodes the bytes it got and sets the end-of-file flag.
				count *= 2;
				byte[] buf = this.reader.ReadBytes( count );

				if ( buf.Length < count )
				{
					//---ファイル終端に到達
					this.m_endOfFile = true;
					if ( buf.Length == 0 )
					{
						//---指定文字数分を読み込めなかった場合は空文字列を返す
						return string.Empty;
					}
				}

				ret = this.stringEncodeCallback( buf );
				// Strips trailing '\0' padding; for example, "AB\0\0" becomes "AB".
				ret = ret.TrimEnd( new char[1] );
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
				if ( this.reader == null )
					return string.Empty;

				string str = null;

				byte[] strBuf = new byte[ ReadBufSize ];
				while ( true )
				{
					// Reads 2 bytes per character until it finds a 00 00 pair. For example, 41 00
					// 42 00 00 00 decodes to "AB\0…" and is trimmed to "AB". A full 256-byte chunk
					// is decoded, appended to the result, and cleared before the next chunk.
					for ( int cnt = 0; cnt < ReadBufSize; cnt += 2 )
					{
						strBuf[ cnt ] = this.reader.ReadByte();
						strBuf[ cnt + 1 ] = this.reader.ReadByte();
						if ( strBuf[ cnt ] == 0 && strBuf[ cnt + 1 ] == 0 )
						{
							string o = this.stringEncodeCallback( strBuf );
							str = str == null ? o : str + o;
							str = str.TrimEnd( new char[1] );
							return str;
						}
					}
					string m = this.stringEncodeCallback( strBuf );
					str = str == null ? m : str + m;
					str = str.TrimEnd( new char[1] );
					Array.Clear( strBuf, 0, ReadBufSize );
				}
			}
			catch ( EndOfStreamException e )
			{
				//---ファイル終端に到達
				if ( e != null )
				{
					this.m_endOfFile = true;
				}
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
				if ( this.reader == null )
					return '\0';

				byte[] buf = this.reader.ReadBytes( 2 );

				if ( buf.Length < 2 )
				{
					//---ファイル終端に到達
					this.m_endOfFile = true;
					if ( buf.Length == 0 )
					{
						//---指定文字数分を読み込めなかった場合は空文字列を返す
						return '\0';
					}
				}

				string retstr = this.stringEncodeCallback( buf );
				// Returns the first decoded character of the 2 bytes read.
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
			// A missing reader returns 0 without setting the end-of-file flag, and so does each
			// numeric getter below. Because 0 is also a valid value, callers check isEndOfFile to
			// tell them apart.
			try
			{
				return this.reader != null ? this.reader.ReadSByte() : (SByte)0;
			}
			catch ( EndOfStreamException e )
			{
				//---ファイル終端に到達
				if ( e != null )
				{
					this.m_endOfFile = true;
				}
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
				return this.reader != null ? this.reader.ReadInt16() : (short)0;
			}
			catch ( EndOfStreamException e )
			{
				//---ファイル終端に到達
				if ( e != null )
				{
					this.m_endOfFile = true;
				}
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
				// BinaryReader reads 4 bytes in little-endian order.
				return this.reader != null ? this.reader.ReadInt32() : 0;
			}
			catch ( EndOfStreamException e )
			{
				//---ファイル終端に到達
				if ( e != null )
				{
					this.m_endOfFile = true;
				}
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
				return this.reader != null ? this.reader.ReadByte() : (Byte)0;
			}
			catch ( EndOfStreamException e )
			{
				//---ファイル終端に到達
				if ( e != null )
				{
					this.m_endOfFile = true;
				}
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
				return this.reader != null ? this.reader.ReadUInt16() : (UInt16)0;
			}
			catch ( EndOfStreamException e )
			{
				//---ファイル終端に到達
				if ( e != null )
				{
					this.m_endOfFile = true;
				}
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
				return this.reader != null ? this.reader.ReadUInt32() : 0;
			}
			catch ( EndOfStreamException e )
			{
				//---ファイル終端に到達
				if ( e != null )
				{
					this.m_endOfFile = true;
				}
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
				return this.reader != null ? this.reader.ReadSingle() : 0;
			}
			catch ( EndOfStreamException e )
			{
				//---ファイル終端に到達
				if ( e != null )
				{
					this.m_endOfFile = true;
				}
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
				return this.reader != null ? this.reader.ReadInt64() : 0;
			}
			catch ( EndOfStreamException e )
			{
				//---ファイル終端に到達
				if ( e != null )
				{
					this.m_endOfFile = true;
				}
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
				return this.reader != null ? this.reader.ReadUInt64() : 0;
			}
			catch ( EndOfStreamException e )
			{
				//---ファイル終端に到達
				if ( e != null )
				{
					this.m_endOfFile = true;
				}
				return 0;
			}
		}

		#endregion
	}
}
