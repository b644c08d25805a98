/*
 * Defines the shared stat fields for characters and an enemy type built on them. cEnemy is filled
 * either from explicit values or from a cEnemyData master row, and exposes its stats only through
 * read-only properties.
 */
using UnityEngine;
using TallaVio.AUSTIN.Binary;

namespace King.Common
{
	/// <summary>
	/// キャラクターの基底クラス.
	/// キャラクターの情報をまとめている.
	/// </summary>
	public class cCharaBase
	{
		protected uint m_Serial;			// IDなどあだ名はあったほうがいいかと.
		protected int m_Level;
		protected int m_HP;
		protected int m_ATK;
		protected int m_INT;
		protected int m_SPD;
		protected int m_AGL;
		protected int m_Range;
		protected int m_Interval;
		protected int m_DownRate;		// 防御率
	}


	// 敵
	public class cEnemy:cCharaBase
	{
		private eEnemyType m_EnemyType;					// 敵属性.


		/// <summary>
		/// The parameterless constructor leaves every stat at zero and the enemy type at its
		/// default value.
		/// </summary>
		public cEnemy()
		{
		}

		// コンストラクタ
		public cEnemy( int lv, int hp, int atk, int _int, int spd, int agl, int range, int interval, int downRate, eEnemyType enemyType )
		{
			// 適当なエネミーID
			m_Serial = 0;

			m_Level = lv;
			m_HP = hp;
			m_ATK = atk;
			m_INT = _int;
			m_SPD = spd;
			m_AGL = agl;
			m_Range = range;
			m_Interval = interval;
			m_DownRate = downRate;

			m_EnemyType	= enemyType;
		}

		// コンストラクタ
		public cEnemy( cEnemyData data )
		{
			// The data constructor takes the serial from _enemyid and always starts at level 1.
			// The row's _atkLevel, _form and _scale are not copied.
			m_Serial	= data._enemyid;

			m_Level		= 1;
			m_HP		= data._hp;
			m_ATK		= data._atk;
			m_INT		= data._int;
			m_SPD		= data._spd;
			m_AGL		= data._agl;
			m_Range		= data._range;
			m_Interval	= data._interval;
			m_DownRate	= data._downRate;

			m_EnemyType	= data._type;
		}

		public uint Serial
		{
			get{ return m_Serial; }
		}
		public int Level
		{
			get{ return m_Level; }
		}
		public int HP
		{
			get{ return m_HP; }
		}
		public int ATK
		{
			get{ return m_ATK; }
		}
		public int INT
		{
			get{ return m_INT; }
		}
		public int SPD
		{
			get{ return m_SPD; }
		}
		public int AGL
		{
			get{ return m_AGL; }
		}
		public int Range
		{
			get{ return m_Range; }
		}
		public int Interval
		{
			get{ return m_Interval; }
		}
		public int DownRate
		{
			get{ return m_DownRate; }
		}

		public eEnemyType EnemyType
		{
			get{ return m_EnemyType; }
		}
	}
}
