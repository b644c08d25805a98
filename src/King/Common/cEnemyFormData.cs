/*
 * Holds one enemy appearance row from a binary master table, a form ID and a prefab name.
 * loadArray reads a count and then that many rows in sequence from one reader, numbering each by
 * its array position.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.
using TallaVio.AUSTIN.Binary;


namespace King.Common
{
	public class cEnemyFormData
	{
		public cEnemyFormData( int id, cBinaryReader reader )
		{
			ID = id;
			// The uint form ID is read before the prefab string, matching the binary layout.
			_formid = reader.getUInt ();
			_prefab = reader.getString ();
		}

		/* =====================================================
		 * プロパティ.
		 =======================================================*/

		/// <summary>
		/// ＩＤ.
		/// </summary>
		public int ID { get; private set; }
		/// <summary>
		/// 見た目のＩＤ.
		/// </summary>
		public uint _formid { get; private set; }
		/// <summary>
		/// Resource にある画像.
		/// </summary>
		public string _prefab { get; private set; }

		/* =====================================================
		 * メソッド.
		 =======================================================*/
		/// <summary>
		/// データ表記のための文字列表示.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("[cSample: ID={0},  _formid={1},  _prefab={2},  ]", ID
			, _formid
			, _prefab
			, 0		// コンマを付けるためのダミー.
			);
		}

		/// <summary>
		/// 配列をバイナリから生成.
		/// </summary>
		public static cEnemyFormData[] loadArray( cBinaryReader reader )
		{
			// Zero rows give an empty array, and a negative count throws OverflowException.
			cEnemyFormData[] instance = new cEnemyFormData [reader.getInt ()];

			for( int i = 0; i < instance.Length; i++ )
			{
				instance [i] = new cEnemyFormData( i, reader );
			}

			return instance;
		}

	}
}
