/*
 * Holds one enemy master row read from binary: ID, type, combat stats, attack level, form ID and
 * scale. loadArray reads a row count and then constructs that many rows back to back from the same
 * reader, numbering each by its array position. cEnemy copies most of these values into a runtime
 * enemy.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.
using TallaVio.AUSTIN.Binary;


namespace King.Common
{
	public class cEnemyData
	{
		public cEnemyData( int id, cBinaryReader reader )
		{
			// ID is the array position; the enemy's own ID is _enemyid.
			ID = id;
			// The read order must match the binary: a uint, the type as an int, eight int stats
			// with interval before range, the attack level, a uint form and a float scale.
			_enemyid = reader.getUInt ();
			_type = (eEnemyType)reader.getInt ();
			_atk = reader.getInt ();
			_int = reader.getInt ();
			_hp = reader.getInt ();
			_spd = reader.getInt ();
			_agl = reader.getInt ();
			_interval = reader.getInt ();
			_range = reader.getInt ();
			_downRate = reader.getInt ();
			_atkLevel = reader.getInt ();
			_form = reader.getUInt ();
			_scale = reader.getFloat ();
		}

		/* =====================================================
		 * プロパティ.
		 =======================================================*/

		/// <summary>
		/// Iｄ.
		/// </summary>
		public int ID { get; private set; }
		/// <summary>
		/// 敵のＩＤ.
		/// </summary>
		public uint _enemyid { get; private set; }
		/// <summary>
		/// 兵士のタイプ.
		/// </summary>
		public eEnemyType _type { get; private set; }
		/// <summary>
		/// 物理攻撃力.
		/// </summary>
		public int _atk { get; private set; }
		/// <summary>
		/// 魔法攻撃力.
		/// </summary>
		public int _int { get; private set; }
		/// <summary>
		/// HP.
		/// </summary>
		public int _hp { get; private set; }
		/// <summary>
		/// スピード.
		/// </summary>
		public int _spd { get; private set; }
		/// <summary>
		/// 回避率.
		/// </summary>
		public int _agl { get; private set; }
		/// <summary>
		/// インターバル
		/// </summary>
		public int _interval { get; private set; }
		/// <summary>
		/// 射程.
		/// </summary>
		public int _range { get; private set; }
		/// <summary>
		/// ダメージを受けた時の確率.
		/// </summary>
		public int _downRate { get; private set; }
		/// <summary>
		/// 攻撃レベルは何レベル.
		/// </summary>
		public int _atkLevel { get; private set; }
		/// <summary>
		/// object config のform_Enemy のformID.
		/// </summary>
		public uint _form { get; private set; }
		/// <summary>
		/// マスターで設定したゲーム内での大きさ.
		/// デフォルトが1.
		/// </summary>
		public float _scale { get; private set; }

		/* =====================================================
		 * メソッド.
		 =======================================================*/
		/// <summary>
		/// データ表記のための文字列表示.
		/// </summary>
		public override string ToString ()
		{
			// {13:0.00} prints the scale with two decimals, so 1 prints as 1.00. The trailing 0
			// argument has no placeholder and is ignored.
			return string.Format ("[cSample: ID={0},  _enemyid={1},  _type={2},  _atk={3},  _int={4},  _hp={5},  _spd={6},  _agl={7},  _interval={8},  _range={9},  _downRate={10},  _atkLevel={11},  _form={12},  _scale={13:0.00},  ]", ID
			, _enemyid
			, _type
			, _atk
			, _int
			, _hp
			, _spd
			, _agl
			, _interval
			, _range
			, _downRate
			, _atkLevel
			, _form
			, _scale
			, 0		// コンマを付けるためのダミー.
			);
		}

		/// <summary>
		/// 配列をバイナリから生成.
		/// </summary>
		public static cEnemyData[] loadArray( cBinaryReader reader )
		{
			// A zero count gives an empty array, and a negative one throws OverflowException.
			cEnemyData[] instance = new cEnemyData [reader.getInt ()];

			for( int i = 0; i < instance.Length; i++ )
			{
				instance [i] = new cEnemyData( i, reader );
			}

			return instance;
		}

	}
}
