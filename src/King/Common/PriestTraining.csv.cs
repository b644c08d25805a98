/*
 * Reads the priest training facility table from a binary reader: a row count, then five integers
 * per row for level, investment cost, experience and the minimum and maximum unit level, with ID
 * set to the row's array index.
 */
using UnityEngine;
/**
 * cPriestTrainingData - 神聖術トレーニング施設のパラメータ
 */

namespace King.Common
{
	public class cPriestTrainingData
	{
		public cPriestTrainingData( int id, TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
			ID = id;
			// The read order must match the stored columns. cPlayer.SetPriestTraining feeds these
			// values into a cPriestTraining.
			_level = reader.getInt();
			_investcost = reader.getInt();
			_exp = reader.getInt();
			_level_min = reader.getInt();
			_level_max = reader.getInt();
		}

		public int ID { get; private set; }

		public int _level { get; private set; }
		public int _investcost { get; private set; }
		public int _exp { get; private set; }
		public int _level_min { get; private set; }
		public int _level_max { get; private set; }

		public override string ToString ()
		{
			return string.Format ("[cSample: ID={0},  _level={1},  _investcost={2},  _exp={3},  _level_min={4},  _level_max={5},  ]", ID, _level, _investcost, _exp, _level_min, _level_max );
		}// * method end.

		public static cPriestTrainingData[] loadArray( TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
			cPriestTrainingData[] array = new cPriestTrainingData[ reader.getInt() ];
			for( int i = 0; i < array.Length; ++ i ) { array[ i ] = new cPriestTrainingData( i, reader ); }
			return array;
		}// * method end.
	}// * class end.
}// * namespace end.
