/*
 * Holds one ad reward row from a binary master table: a view count, three money amounts and a
 * caption. loadArray reads a count and then that many rows in sequence from one reader, numbering
 * each by its position.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.
using TallaVio.AUSTIN.Binary;


namespace King.Common
{
	public class cAdsRewardData
	{
		public cAdsRewardData( int id, cBinaryReader reader )
		{
			ID = id;
			// Field reads must match the binary layout: a uint, three ints, then a string.
			_count = reader.getUInt();
			_money = reader.getInt();
			_moneyVH = reader.getInt();
			_moneyEH = reader.getInt();
			_text = reader.getString();
		}

		/* =====================================================
		 * プロパティ.
		 =======================================================*/

		/// <summary>
		/// Iｄ.
		/// </summary>
		public int ID { get; private set; }
		/// <summary>
		/// 動画視聴の回数.
		/// </summary>
		public uint _count { get; private set; }
		/// <summary>
		/// 通常ステージの時支給されるお金の量.
		/// </summary>
		public int _money { get; private set; }
		/// <summary>
		/// VHステージの時支給されるお金の量.
		/// </summary>
		public int _moneyVH { get; private set; }
		/// <summary>
		/// EHステージの時支給されるお金の量.
		/// </summary>
		public int _moneyEH { get; private set; }
		/// <summary>
		/// 広告の下にでるテキスト.
		/// </summary>
		public string _text { get; private set; }

		/* =====================================================
		 * メソッド.
		 =======================================================*/
		/// <summary>
		/// データ表記のための文字列表示.
		/// </summary>
		public override string ToString ()
		{
			// The format uses placeholders 0 to 5, and string.Format ignores the trailing extra
			// argument.
			return string.Format ("[cSample: ID={0},  _count={1},  _money={2},  _moneyVH={3},  _moneyEH={4},  _text={5},  ]", ID
			, _count
			, _money
			, _moneyVH
			, _moneyEH
			, _text
			, 0		// コンマを付けるためのダミー.
			);
		}

		/// <summary>
		/// 配列をバイナリから生成.
		/// </summary>
		public static cAdsRewardData[] loadArray( cBinaryReader reader )
		{
			// The reader must sit at the count. Zero gives an empty array and a negative count
			// throws OverflowException.
			cAdsRewardData[] instance = new cAdsRewardData [reader.getInt ()];

			for( int i = 0; i < instance.Length; i++ )
			{
				instance [i] = new cAdsRewardData( i, reader );
			}

			return instance;
		}

	}
}
