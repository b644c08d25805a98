/*
 * Reads one row of warrior training ground master data per record from a binary stream. Its fields
 * line up with the cost, exp and level range parameters of the cWarriorTraining constructor.
 */
namespace King.Common
{
	// マスターデータ　戦士訓練場
	public class cWarriorTrainingData
	{
		public cWarriorTrainingData(int id, TallaVio.AUSTIN.Binary.cBinaryReader reader)
		{
			this.ID					= id;

			// Five ints are read in this fixed order, which must match the data file.
			this._level				= reader.getInt();
			this._investcost		= reader.getInt();
			this._exp				= reader.getInt();
			this._level_min			= reader.getInt();
			this._level_max			= reader.getInt();
		}

		public int ID { get; private set; }

		public int     _level		{ get; private set; }
		public int     _investcost	{ get; private set; }
		public int     _exp			{ get; private set; }
		public int     _level_min	{ get; private set; }
		public int     _level_max	{ get; private set; }

		public override string ToString()
		{
			return string.Format("[cSample: ID={0},  _level={1},  _investcost={2},  _exp={3},  _level_min={4},  _level_max={5},  ]", ID,  _level,  _investcost,  _exp,  _level_min,  _level_max,  0);
		}

		public static cWarriorTrainingData[] loadArray(TallaVio.AUSTIN.Binary.cBinaryReader reader)
		{
			// The count comes first, and each row's ID is its index in the array.
			cWarriorTrainingData[] array = new cWarriorTrainingData[reader.getInt()];
			for (int i=0; i<array.Length; ++i) {
				array[i] = new cWarriorTrainingData(i, reader);
			}

			return array;
		}
	} //cWarriorTrainingData
} //King.Common
