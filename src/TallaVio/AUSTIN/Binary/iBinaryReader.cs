using System;

namespace TallaVio.AUSTIN.Binary
{
	// バイナリ・リーダー・インターフェース
	internal interface iBinaryReader
	{
		// クローズ
		void close();
		// ファイルがオープン済か？
		bool isOpen { get; }
		// ファイルの終端まで読み込んでいるか？
		bool isEndOfFile { get; }
	
		// 文字列エンコード・コールバックの取得及びに設定
		Func<byte[], string>	stringEncodeCallback { get; set; }


		// メソッド
		string	getString( int count );		// 文字列の取得( "文字列長さ + 指示文字数"の文字を取得する )
		/// <summary>
		/// This overload takes no extra character count, unlike getString(int) above.
		/// </summary>
		string	getString();				// 文字列の取得
		char	getChar();					// 文字１文字
		sbyte	getSByte();					// 符号付き１バイト整数
		short	getShort();					// 符号付き２バイト整数
		int		getInt();					// 符号付き４バイト整数
		byte	getByte();					// 符号なし１バイト整数
		ushort	getUShort();				// 符号なし２バイト整数
		uint	getUInt();					// 符号なし４バイト整数
		float	getFloat();					// 単精度浮動小数点数
		/// <summary>
		/// The widths in these comments match the C# types; long and ulong are eight bytes.
		/// </summary>
		long	getLong();					// 符号付き８バイト整数
		ulong	getULong();					// 符号なし８バイト整数
	}
}
