/*
 * Holds one battle talk record read from a binary master table, and loadArray builds the whole
 * table. It reads a record count, then constructs that many records in sequence from the same
 * reader, each taking its fields in a fixed order. Records cannot change after construction.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.
using TallaVio.AUSTIN.Binary;


namespace King.Battle
{
	public class cBattleTalkData
	{
		public cBattleTalkData( int id, cBinaryReader reader )
		{
			// ID is the record's position in the loaded array, not the stored _id read next.
			ID = id;
			// The reads must follow the binary layout exactly: a uint, three ints, then a string.
			// The enum casts keep any integer, even one with no named member.
			_id = reader.getUInt ();
			_timing = (eTalkTiming)reader.getInt ();
			_hp = reader.getInt ();
			_state = (eMoveState)reader.getInt ();
			_talk = reader.getString ();
		}

		/* =====================================================
		 * プロパティ.
		 =======================================================*/

		/// <summary>
		/// ＩＤ.
		/// </summary>
		public int ID { get; private set; }
		/// <summary>
		/// キャラクターが識別できる団体ＩＤ.
		/// </summary>
		public uint _id { get; private set; }
		/// <summary>
		/// 発動タイプ.
		/// </summary>
		public eTalkTiming _timing { get; private set; }
		/// <summary>
		/// hpが指定する値以下のとき.
		/// </summary>
		public int _hp { get; private set; }
		/// <summary>
		/// 状態. 
		/// </summary>
		public eMoveState _state { get; private set; }
		/// <summary>
		/// 発言内容.キーファイル名.
		/// </summary>
		public string _talk { get; private set; }

		/* =====================================================
		 * メソッド.
		 =======================================================*/
		/// <summary>
		/// データ表記のための文字列表示.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("[cSample: ID={0},  _id={1},  _timing={2},  _hp={3},  _state={4},  _talk={5},  ]", ID
			, _id
			, _timing
			, _hp
			, _state
			, _talk
			, 0		// コンマを付けるためのダミー.
			);
		}

		/// <summary>
		/// 配列をバイナリから生成.
		/// </summary>
		public static cBattleTalkData[] loadArray( cBinaryReader reader )
		{
			// A count of zero yields an empty array, and a negative count makes the array
			// allocation throw OverflowException.
			cBattleTalkData[] instance = new cBattleTalkData [reader.getInt ()];

			for( int i = 0; i < instance.Length; i++ )
			{
				instance [i] = new cBattleTalkData( i, reader );
			}

			return instance;
		}

	}
}
