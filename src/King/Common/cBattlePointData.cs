/*
 * Holds one battle point row from a binary master table: point ID, type, tax, experience, reward,
 * owner, rob rate, ten neighbour IDs, and BGM and background IDs. loadArray reads a count and then
 * that many rows in order from one reader, and each row's array index becomes its ID.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.
using TallaVio.AUSTIN.Binary;


namespace King.Common
{
	public class cBattlePointData
	{
		public cBattlePointData( int id, cBinaryReader reader )
		{
			// ID is the position in the loaded array; the point's own ID is _pointid.
			ID = id;
			// Reads follow the binary layout: a uint, six ints (with type and team cast to enums
			// unchecked), ten uints, then two strings. Reordering any line shifts every later
			// field.
			_pointid = reader.getUInt ();
			_type = (eBattlePointType)reader.getInt ();
			_taxrevenue = reader.getInt ();
			_exp = reader.getInt ();
			_reward = reader.getInt ();
			_team = (eTeam)reader.getInt ();
			// The rob rate is a plain int that cBattlePoint.RandomRobbed compares against a roll
			// from 0 to 99.
			_robbedrate = reader.getInt ();
			// The ten neighbours are kept as separate fields in fixed slots 0 to 9, matching
			// ADJOIN_POINT_MAX in cBattlePoint.
			_adjoin0 = reader.getUInt ();
			_adjoin1 = reader.getUInt ();
			_adjoin2 = reader.getUInt ();
			_adjoin3 = reader.getUInt ();
			_adjoin4 = reader.getUInt ();
			_adjoin5 = reader.getUInt ();
			_adjoin6 = reader.getUInt ();
			_adjoin7 = reader.getUInt ();
			_adjoin8 = reader.getUInt ();
			_adjoin9 = reader.getUInt ();
			_bgm_id = reader.getString ();
			_bg_id = reader.getString ();
		}

		/* =====================================================
		 * プロパティ.
		 =======================================================*/

		/// <summary>
		/// IＤ.
		/// </summary>
		public int ID { get; private set; }
		/// <summary>
		/// 地点のID.
		/// </summary>
		public uint _pointid { get; private set; }
		/// <summary>
		/// 地点のタイプ.
		/// </summary>
		public eBattlePointType _type { get; private set; }
		/// <summary>
		/// 税収.
		/// </summary>
		public int _taxrevenue { get; private set; }
		/// <summary>
		/// 敵兵士の基本経験値.
		/// </summary>
		public int _exp { get; private set; }
		/// <summary>
		/// 敵を倒したときのお金.
		/// </summary>
		public int _reward { get; private set; }
		/// <summary>
		/// バトルポイントの地点.
		/// </summary>
		public eTeam _team { get; private set; }
		/// <summary>
		/// ランダムで敵に略奪される確率.
		/// </summary>
		public int _robbedrate { get; private set; }
		/// <summary>
		/// 隣接地点.
		/// </summary>
		public uint _adjoin0 { get; private set; }
		/// <summary>
		/// 隣接地点.
		/// </summary>
		public uint _adjoin1 { get; private set; }
		/// <summary>
		/// 隣接地点.
		/// </summary>
		public uint _adjoin2 { get; private set; }
		/// <summary>
		/// 隣接地点.
		/// </summary>
		public uint _adjoin3 { get; private set; }
		/// <summary>
		/// 隣接地点.
		/// </summary>
		public uint _adjoin4 { get; private set; }
		/// <summary>
		/// 隣接地点.
		/// </summary>
		public uint _adjoin5 { get; private set; }
		/// <summary>
		/// 隣接地点.
		/// </summary>
		public uint _adjoin6 { get; private set; }
		/// <summary>
		/// 隣接地点.
		/// </summary>
		public uint _adjoin7 { get; private set; }
		/// <summary>
		/// 隣接地点.
		/// </summary>
		public uint _adjoin8 { get; private set; }
		/// <summary>
		/// 隣接地点.
		/// </summary>
		public uint _adjoin9 { get; private set; }
		/// <summary>
		/// バトルで流れるBGMID.
		/// </summary>
		public string _bgm_id { get; private set; }
		/// <summary>
		/// バトルの背景ID.
		/// </summary>
		public string _bg_id { get; private set; }

		/* =====================================================
		 * メソッド.
		 =======================================================*/
		/// <summary>
		/// データ表記のための文字列表示.
		/// </summary>
		public override string ToString ()
		{
			// The format uses placeholders 0 to 19, and string.Format ignores the twenty-first
			// argument.
			return string.Format ("[cSample: ID={0},  _pointid={1},  _type={2},  _taxrevenue={3},  _exp={4},  _reward={5},  _team={6},  _robbedrate={7},  _adjoin0={8},  _adjoin1={9},  _adjoin2={10},  _adjoin3={11},  _adjoin4={12},  _adjoin5={13},  _adjoin6={14},  _adjoin7={15},  _adjoin8={16},  _adjoin9={17},  _bgm_id={18},  _bg_id={19},  ]", ID
			, _pointid
			, _type
			, _taxrevenue
			, _exp
			, _reward
			, _team
			, _robbedrate
			, _adjoin0
			, _adjoin1
			, _adjoin2
			, _adjoin3
			, _adjoin4
			, _adjoin5
			, _adjoin6
			, _adjoin7
			, _adjoin8
			, _adjoin9
			, _bgm_id
			, _bg_id
			, 0		// コンマを付けるためのダミー.
			);
		}

		/// <summary>
		/// 配列をバイナリから生成.
		/// </summary>
		public static cBattlePointData[] loadArray( cBinaryReader reader )
		{
			// The reader must be positioned at the row count. Zero yields an empty array, and a
			// negative count throws OverflowException before any row is read.
			cBattlePointData[] instance = new cBattlePointData [reader.getInt ()];

			for( int i = 0; i < instance.Length; i++ )
			{
				instance [i] = new cBattlePointData( i, reader );
			}

			return instance;
		}

	}
}
