/*
 * Holds one armor shop row from a binary master table, a level with its investment cost. loadArray
 * reads a count and then that many rows in sequence from one reader, numbering each by its
 * position in the array.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.
using TallaVio.AUSTIN.Binary;


namespace King.Common
{
	public class cArmorShopData
	{
		public cArmorShopData( int id, cBinaryReader reader )
		{
			ID = id;
			// Both values are read as ints in this order, which must match the binary layout.
			_level = reader.getInt ();
			_investcost = reader.getInt ();
		}

		/* =====================================================
		 * プロパティ.
		 =======================================================*/

		/// <summary>
		/// 防具屋のＩＤ.
		/// </summary>
		public int ID { get; private set; }
		/// <summary>
		/// 防具道場のレベル.
		/// </summary>
		public int _level { get; private set; }
		/// <summary>
		/// 防具の投資金額.
		/// </summary>
		public int _investcost { get; private set; }

		/* =====================================================
		 * メソッド.
		 =======================================================*/
		/// <summary>
		/// データ表記のための文字列表示.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("[cSample: ID={0},  _level={1},  _investcost={2},  ]", ID
			, _level
			, _investcost
			, 0		// コンマを付けるためのダミー.
			);
		}

		/// <summary>
		/// 配列をバイナリから生成.
		/// </summary>
		public static cArmorShopData[] loadArray( cBinaryReader reader )
		{
			// A zero count returns an empty array, and a negative one throws OverflowException.
			cArmorShopData[] instance = new cArmorShopData [reader.getInt ()];

			for( int i = 0; i < instance.Length; i++ )
			{
				instance [i] = new cArmorShopData( i, reader );
			}

			return instance;
		}

	}
}
