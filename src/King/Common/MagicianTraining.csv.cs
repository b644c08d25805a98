/*
 * Reads the magician training facility table from a binary reader: a row count, then five integers
 * per row for level, investment cost, experience and the minimum and maximum unit level, with each
 * row's ID set to its position in the array.
 */
using UnityEngine;
/**
 * cMagicianTrainingData - 魔術師トレーニング施設のパラメータ
 */

namespace King.Common
{
	public class cMagicianTrainingData
	{
		/// <summary>
		/// The read order must match the stored column order. cPlayer.SetMagicianTraining copies
		/// these values into a cMagicianTraining.
		/// </summary>
		public cMagicianTrainingData( int id, TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
			ID = id;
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

		public static cMagicianTrainingData[] loadArray( TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
			cMagicianTrainingData[] array = new cMagicianTrainingData[ reader.getInt() ];
			for( int i = 0; i < array.Length; ++ i ) { array[ i ] = new cMagicianTrainingData( i, reader ); }
			return array;
		}// * method end.
	}// * class end.
}// * namespace end.
