/*
 * Holds one row of per-job, per-level character master data read from a binary stream. cUnit
 * copies its base stats from these rows and compares experience against _totalExp.
 */
namespace King.Common
{
	// マスターデータ　キャラクター
	public class cUnitData
	{
		public cUnitData(int id, TallaVio.AUSTIN.Binary.cBinaryReader reader)
		{
			this.ID					= id;

			// Thirteen ints are read in a fixed sequence, so this order must match the layout of
			// the data file.
			this._job				= (eUnitJob)reader.getInt();
			this._level				= reader.getInt();
			this._totalExp			= reader.getInt();
			this._atk				= reader.getInt();
			this._int				= reader.getInt();
			this._hp				= reader.getInt();
			this._spd				= reader.getInt();
			this._agl				= reader.getInt();
			this._interval			= reader.getInt();
			this._range				= reader.getInt();
			this._downRate			= reader.getInt();
			this._revivalCost		= reader.getInt();

			this._atkLevel			= reader.getInt();
		}

		public int ID { get; private set; }

		public eUnitJob	_job		{ get; private set; }
		public int      _level		{ get; private set; }
		/// <summary>
		/// Cumulative experience needed to reach this row's level, as AddExp compares it against
		/// the unit's running total.
		/// </summary>
		public int      _totalExp	{ get; private set; }
		public int      _atk		{ get; private set; }
		public int      _int		{ get; private set; }
		public int      _hp			{ get; private set; }
		public int      _spd		{ get; private set; }
		public int      _agl		{ get; private set; }
		public int      _interval	{ get; private set; }
		public int      _range		{ get; private set; }
		public int      _downRate	{ get; private set; }
		public int      _revivalCost{ get; private set; }

		public int      _atkLevel	{ get; private set; }

		public override string ToString()
		{
			return string.Format("[cSample: ID={0},  _job={1},  _level={2},  _totalExp={3},  _atk={4},  _int={5},  _hp={6},  _spd={7},  _agl={8},  _interval={9},  _range={10},  _downRate={11},  _revivalCost={12},  _atkLevel={13},  ]", ID,  _job,  _level,  _totalExp,  _atk,  _int,  _hp,  _spd,  _agl,  _interval,  _range,  _downRate,  _revivalCost,  _atkLevel,  0);
		}

		public static cUnitData[] loadArray(TallaVio.AUSTIN.Binary.cBinaryReader reader)
		{
			// The record count is read first, then each record; a row's ID is its array index, not
			// a value from the stream.
			cUnitData[] array = new cUnitData[reader.getInt()];
			for (int i=0; i<array.Length; ++i) {
				array[i] = new cUnitData(i, reader);
			}

			return array;
		}
	} //cUnitData
} //King.Common
