using System;
using System.Collections.Generic;
using TallaVio.AUSTIN.Binary;
using TallaVio.AUSTIN.Security;

using TallaVio.AUSTIN.Development;
using System.Text;

namespace TallaVio.AUSTIN.AssetBundle
{
	/// <summary>
	/// ＡＢＴ管理情報クラス.
	/// </summary>
	public sealed class cABTManifest
	{
		//! 名称備考: 連動ツール側(BuildDataListMaker.cs)にも存在しているので適合する項目は必ず一致させる事.
		/// <summary> ファイル名称のバッファ長 </summary>
		private const int NameColumnLength = 32;
		/// <summary> ベース名称のバッファ長 </summary>
		private const int BaseNameColumnLength = 64;
		/// <summary> ＭＤ５ハッシュのバッファ長 </summary>
		private const int HashColumnLength = 32;
		/// <summary> Dlcバージョンのバッファ長 </summary>
		private const int DlcVersionLength = 64;

		// フィールド.
		/// <summary> ファイル名称 </summary>
		private string m_name;
		/// <summary> ベース文字列 </summary>
		private string m_basename;
		/// <summary> ＭＤ５ハッシュ </summary>
		private string m_hash;
		/// <summary> Unityファイルハッシュ </summary>
		private string m_unityHash;
		/// <summary> Dlcバージョン </summary>
		private string m_DlcVersion;
        /// <summary> ロードハンドラの種類 </summary>
        private eLoadHandlerType m_loadhandertype;
		/// <summary> バイナリ内に付与するオプション、ユーザ定義のエクストラデータ </summary>
		private byte[] m_extraData;
        /// <summary> ファイルサイズ。最新ファイルサイズ </summary>
        private long m_filesize;
        /// <summary> ファイルサイズ。ベースDLCファイルサイズ </summary>
        private long m_baseFilesize;
		/// <summary>更新状態フラグ</summary>
		public bool update;

		/// <summary>
		/// 初期化パラメータを設定し初期化を行うコンストラクタです。
		/// </summary>
		/// <param name="_name">ファイル名称</param>
		/// <param name="_hash">ＭＤ５ハッシュ</param>
		/// <param name="_unityHash">Unityファイルハッシュ</param>
		/// <param name="_dlcVersion">Serverバージョン</param>
        /// <param name="_loadhandlertype">ロードハンドラの種類</param>
		/// <param name="_basename">ベース名称</param>
		/// <param name="_extraData">拡張データ</param>
		public cABTManifest(string _name, string _hash, string _unityHash, string _dlcVersion, eLoadHandlerType _loadhandlertype, string _basename, byte[] _extraData)
		{
			m_name = _name;
			// The "Assets/Fixdata/" prefix is stripped here and again in copy(), so m_basename
			// never keeps it; basename and baseDlcName still strip it again on read.
			m_basename = _basename.Replace("Assets/Fixdata/", string.Empty);
			m_hash = _hash;
			m_unityHash = _unityHash;
			m_DlcVersion = _dlcVersion;
            m_loadhandertype = _loadhandlertype;
			m_extraData = _extraData;
		}
        /// <summary>
        /// コピーコンストラクタです。
        /// </summary>
        /// <param name="baseData">コピー元データ</param>
        public cABTManifest(cABTManifest baseData)
        {
            // copy() writes into this new instance. Because m_extraData starts as null here, a
            // fresh array sized to the source is allocated; a null source array throws.
            baseData.copy(this);
		}
		/// <summary>
		/// バイナリからデータを取得し初期化を行うコンストラクタです。
		/// </summary>
		/// <param name="bytes">バイナリ</param>
		public cABTManifest(byte[] bytes)
		{
			// The record must be exactly decodeDataSize bytes of XOR-encrypted data. A shorter
			// array runs the stream past its end while reading.
			decode(bytes);
		}
		/// <summary> ファイル名称を取得 </summary>
		public string name { get { return m_name; } }
		/// <summary> ベース文字列を取得 </summary>
		public string basename { get { return m_basename.Replace("\\", "/"); } }
		/// <summary> ベースのDLCディレクトリ構造を抜いたファイル名数を取得 </summary>
		public string baseDlcName { get { return basename.Replace("Assets/Fixdata/", string.Empty); } }
		/// <summary> 名称＋ＭＤ５ハッシュからファイル名称を取得 </summary>
		public string fileName { get { return m_name + "_" + m_hash; } }
		/// <summary> 名称＋Unityファイルハッシュからファイル名称を取得 </summary>
		public string fileNameWithUnityHash { get { return m_name + "_" + m_unityHash; } }
		/// <summary> ＭＤ５ハッシュを取得、設定 </summary>
		public string hash
		{
			get { return m_hash; }
			set { m_hash = value; }
		}
		/// <summary> Unityファイルハッシュを取得、設定 </summary>
		public string unityHash
		{
			get { return m_unityHash; }
			set { m_unityHash = value; }
		}
		/// <summary> バージョンを取得、設定 </summary>
		public string dlcVersion
		{
			get { return m_DlcVersion; }
			set { m_DlcVersion = value; }
		}
        /// <summary> ロードハンドラの種類を取得、設定 </summary>
        public eLoadHandlerType loadhandlerType
        {
            get { return m_loadhandertype; }
            set { m_loadhandertype = value; }
        }
		/// <summary> ファイルサイズ(byte単位)を取得 </summary>
		public long fileSize { get { return m_filesize; } }
        /// <summary> ファイルサイズ(byte単位)を取得 </summary>
        public long baseFileSize { get { return m_baseFilesize; } }

        /// <summary>
        /// エクストラデータを取得する.
        /// </summary>
        /// <param name="label">汎用設定項目の名称ラベル</param>
		/// <returns>data</returns>
		public Byte getExtraData(String label)
		{
			Int32 i = 0;
			// The position of the label among cDefine.ABTManifestExtraFlags keys selects the byte.
			// The flag table order must match the order the bytes were written in. Only 7 bytes
			// exist, so an eighth key or later would index past m_extraData.
			foreach (KeyValuePair<string, String[]> item in cDefine.ABTManifestExtraFlags)
			{
				if (item.Key == label)
				{
					return m_extraData[i];
				}
				++i;
			}
			// An unknown label reads as 0 rather than an error.
			return 0x00;
		}

        /// <summary>
        /// コピー処理を行う.
        /// </summary>
        /// <param name="distData">コピー先クラスインスタンス</param>
        public void copy(cABTManifest distData)
        {
            distData.m_name = m_name;
            distData.m_basename = m_basename.Replace("Assets/Fixdata/", string.Empty);
            distData.m_hash = m_hash;
            distData.m_unityHash = m_unityHash;
            distData.m_DlcVersion = m_DlcVersion;
            distData.m_filesize = m_filesize;
            distData.m_baseFilesize = m_baseFilesize;
            distData.m_loadhandertype = m_loadhandertype;
            // The target array is reused when it is already large enough. Bytes past the source
            // length keep their old values.
            if (distData.m_extraData == null || distData.m_extraData.Length < m_extraData.Length)
            {
                distData.m_extraData = new Byte[m_extraData.Length];
            }
            Array.Copy(m_extraData, distData.m_extraData, m_extraData.Length);
        }
		/// <summary>
		/// このクラスの固定バイナリデータサイズを取得.
		/// </summary>
		/// <returns>サイズ</returns>
		public static Int32 decodeDataSize
		{
			get
			{
				// This must match the writer's layout byte for byte. With these column sizes it is
				// 32+64+32+32+64 strings, 8+8 sizes, 1 handler byte and 7 extra bytes, 248 in all.
				return NameColumnLength + BaseNameColumnLength + HashColumnLength + HashColumnLength + DlcVersionLength
					+ sizeof(Int64) + sizeof(Int64) + sizeof(Byte) + 7;
			}
        }
        private void decode(Byte[] bytes)
		{
			// The whole buffer is decoded before parsing. Reading fields from undecoded bytes
			// would give garbage.
			cXor xor = new cXor(cDefine.ABTManifestKeys);
			// 復号化させておく、停止でバイナリはぐっちゃぐっちゃになる
			using (cBinaryStreamer stream = new cBinaryStreamer(xor.process(bytes, bytes.Length)))
			{
				stream.stringEncodeCallback = (cb) =>
				{
					// Each column is fixed-width and padded. Trimming whitespace, CRLF and
					// trailing NULs restores the stored text, so "abc\0\0" becomes "abc".
					return Encoding.UTF8.GetString(cb).Trim().Replace("\r\n",string.Empty).TrimEnd('\0');
				};
				// Each string column length is counted in bytes, one per unit, so the column
				// widths above are byte counts.
				stream.multiByteCount = 1;
				// 名称
				m_name = stream.getString(NameColumnLength);
				// The fields below are read in the same order as the writer emits them. Reordering
				// any read shifts every later field.
				m_basename = stream.getString(BaseNameColumnLength);

				// ＭＤ５
				m_hash = stream.getString(HashColumnLength);
				m_unityHash = stream.getString(HashColumnLength);

				// DLCバージョン
				m_DlcVersion = stream.getString(DlcVersionLength);

                // ファイルサイズ
                m_filesize = stream.getLong();
                // ファイルサイズ
                m_baseFilesize = stream.getLong();

                // ロードハンドラの種類
                m_loadhandertype = (eLoadHandlerType)stream.getByte();

				// 拡張データ
				m_extraData = new Byte[7];
				// 拡張データを取得する
				for (Int32 i = 0; i < m_extraData.Length; ++i)
				{
					// The extra data is always 7 bytes, the same 7 counted in decodeDataSize.
					m_extraData[i] = stream.getByte();
				}
			}
		}
	}
}
