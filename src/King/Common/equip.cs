/*
 * Holds equipment master data and its runtime form. cEquipData reads one weapon or armor row from
 * binary, and loadArray builds the table from a count followed by that many rows. cEquip then
 * copies a row's values into read-only properties and builds its localized name from the item ID.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.


using System;
using TallaVio.AUSTIN.Binary;

namespace King.Common
{
	// 武器と防具

	// 武器,防具のデータ
	public class cEquip
	{
		/// <summary>
		/// The item ID from the master row, used both as ID and in the name key.
		/// </summary>
		protected uint m_ItemID;
		protected int m_Level;
		protected int m_HP;
		protected int m_ATK;
		protected int m_INT;
		protected int m_SPD;
		protected int m_AGL;
		protected int m_Range;
		protected int m_Interval;
		protected int m_Price;
		protected eUnitJob m_Job;
		protected eEquipType m_EquipType;

		// モジュール.
		protected uint m_Form;

		// コンストラクタ
		public cEquip( cEquipData data )
		{
			// データ設定.
			m_ItemID	= data._itemid;
			// The type decides later which name key Name uses.
			m_EquipType	= data._type;
			m_Job		= data._job;
			m_Level		= data._level;
			m_Price		= data._price;

			// Only these values are copied; the row's array position ID is not kept.
			m_ATK		= data._atk;
			m_INT		= data._int;
			m_HP		= data._hp;
			m_SPD		= data._spd;
			m_AGL		= data._agl;
			m_Interval	= data._interval;
			m_Range		= data._range;
			m_Form		= data._form;
		}

		/// <summary>
		/// Name is looked up through the global parameter manager on every read, not cached.
		/// </summary>
		public string Name
		{
			get
			{
				mbParamManager paramManager = mbGameManager.getInstance().ParamManager;

				// Weapon picks the weapon key and every other type picks the armor key, with no
				// padding, so item 105 of type Weapon gives WeaponName_105.
				string szIndex	= m_EquipType == eEquipType.Weapon ? "WeaponName_{0}" : "ArmorName_{0}";
				return paramManager.GetLocalizeText( string.Format( szIndex, m_ItemID ) );
			}
		}

		public uint ID
		{
			get { return m_ItemID; }
		}
		public int Level
		{
			get { return m_Level; }
		}
		public int HP
		{
			get { return m_HP; }
		}
		public int ATK
		{
			get { return m_ATK; }
		}
		public int INT
		{
			get { return m_INT; }
		}
		public int SPD
		{
			get { return m_SPD; }
		}
		public int AGL
		{
			get { return m_AGL; }
		}
		public int Range
		{
			get { return m_Range; }
		}
		public int Interval
		{
			get { return m_Interval; }
		}
		public int Price
		{
			get { return m_Price; }
		}
		public eUnitJob Job
		{
			get { return m_Job; }
		}
		public eEquipType EquipType
		{
			get { return m_EquipType; }
		}
	}


	/// <summary>
	/// データ読み込み用
	/// </summary>
	public class cEquipData
	{
		public cEquipData( int id, cBinaryReader reader )
		{
			// ID is the row's array position; the equipment's own ID is _itemid.
			ID = id;
			// Reads follow the binary layout: a uint, type and job as ints cast to enums without
			// range checks, nine more ints, then the uint form. Changing the order shifts every
			// later field.
			_itemid = reader.getUInt ();
			_type = (eEquipType)reader.getInt ();
			_job = (eUnitJob)reader.getInt ();
			_level = reader.getInt ();
			_price = reader.getInt ();
			_atk = reader.getInt ();
			_int = reader.getInt ();
			_hp = reader.getInt ();
			_spd = reader.getInt ();
			_agl = reader.getInt ();
			_interval = reader.getInt ();
			_range = reader.getInt ();
			_form = reader.getUInt ();
		}

		/* =====================================================
		 * プロパティ.
		 =======================================================*/

		/// <summary>
		/// Iｄ.
		/// </summary>
		public int ID { get; private set; }
		/// <summary>
		/// 武器種ＩＤ.
		/// </summary>
		public uint _itemid { get; private set; }
		/// <summary>
		/// Weapon,Armor.
		/// </summary>
		public eEquipType _type { get; private set; }
		/// <summary>
		/// どの職種向け.
		/// </summary>
		public eUnitJob _job { get; private set; }
		/// <summary>
		/// 装備レベル.
		/// </summary>
		public int _level { get; private set; }
		/// <summary>
		/// 武器種の値段.
		/// </summary>
		public int _price { get; private set; }
		/// <summary>
		/// 物理攻撃.
		/// </summary>
		public int _atk { get; private set; }
		/// <summary>
		/// 魔法攻撃.
		/// </summary>
		public int _int { get; private set; }
		/// <summary>
		/// Ｈｐ.
		/// </summary>
		public int _hp { get; private set; }
		/// <summary>
		/// Ｓｐｄ.
		/// </summary>
		public int _spd { get; private set; }
		/// <summary>
		/// 回避率.
		/// </summary>
		public int _agl { get; private set; }
		/// <summary>
		/// 武器のインターバル.
		/// </summary>
		public int _interval { get; private set; }
		/// <summary>
		/// 武器の射程（攻撃範囲）.
		/// </summary>
		public int _range { get; private set; }
		/// <summary>
		/// 武器と防具の見た目.
		/// </summary>
		public uint _form { get; private set; }

		/* =====================================================
		 * メソッド.
		 =======================================================*/
		/// <summary>
		/// データ表記のための文字列表示.
		/// </summary>
		public override string ToString ()
		{
			// Placeholders run from 0 to 13, and string.Format ignores the extra trailing
			// argument.
			return string.Format ("[cSample: ID={0},  _itemid={1},  _type={2},  _job={3},  _level={4},  _price={5},  _atk={6},  _int={7},  _hp={8},  _spd={9},  _agl={10},  _interval={11},  _range={12},  _form={13},  ]", ID
			, _itemid
			, _type
			, _job
			, _level
			, _price
			, _atk
			, _int
			, _hp
			, _spd
			, _agl
			, _interval
			, _range
			, _form
			, 0		// コンマを付けるためのダミー.
			);
		}

		/// <summary>
		/// 配列をバイナリから生成.
		/// </summary>
		public static cEquipData[] loadArray( cBinaryReader reader )
		{
			// The reader must be at the row count. Zero returns an empty array, and a negative
			// value throws OverflowException.
			cEquipData[] instance = new cEquipData [reader.getInt ()];

			for( int i = 0; i < instance.Length; i++ )
			{
				instance [i] = new cEquipData( i, reader );
			}

			return instance;
		}

	}
}
