/*
 * Parses two kinds of table rows from a binary reader: cHobbySkill holds one unsigned id and five
 * integer stats, and cLocalization holds a label and its Japanese text. Each loadArray reads a
 * leading count and then builds that many rows in sequence, so every constructor consumes exactly
 * its row's fields and leaves the reader at the next row. loadDict turns the localization rows
 * into a lookup from label to Japanese text.
 */
using UnityEngine;
using System.Collections.Generic;
/**
 * cHobbySkill - 趣味スキルのパラメータ
 */

namespace King.Common
{
	public class cHobbySkill
	{
		/// <summary>
		/// Fields are read in the order they are stored, so reordering these lines shifts every
		/// later value. ID is the row index passed in, not a value read from the data.
		/// </summary>
		public cHobbySkill( int id, TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
			ID = id;
			_id = reader.getUInt();
			_atk = reader.getInt();
			_int = reader.getInt();
			_hp = reader.getInt();
			_spd = reader.getInt();
			_agl = reader.getInt();
		}

		public int ID { get; private set; }

		public uint _id { get; private set; }
		public int _atk { get; private set; }
		public int _int { get; private set; }
		public int _hp { get; private set; }
		public int _spd { get; private set; }
		public int _agl { get; private set; }

		public override string ToString ()
		{
            return string.Format ("[cSample: ID={0},  _id={1},  _atk={2},  _int={3},  _hp={4},  _spd={5},  _agl={6},  ]", ID, _id, _atk, _int, _hp, _spd, _agl );
		}// * method end.

		public static cHobbySkill[] loadArray( TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
			// The count comes first. A negative count makes the array allocation throw, and zero
			// gives an empty array.
			cHobbySkill[] array = new cHobbySkill[ reader.getInt() ];
			for( int i = 0; i < array.Length; ++ i ) { array[ i ] = new cHobbySkill( i, reader ); }
			return array;
		}// * method end.
	}// * class end.
}// * namespace end.

/**
 * cLocalization - ローカライズ情報
 */

namespace King.Common
{
	public class cLocalization
	{
        public cLocalization( int id, TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
			ID = id;
            label = reader.getString();
            japanese = reader.getString();
		}

		public int ID { get; private set; }

        public string label { get; private set; }
        public string japanese { get; private set; }

		public override string ToString ()
		{
            return string.Format ("[cSample: ID={0},  label={1},  japanese={2},  ]", ID, label, japanese );
		}// * method end.

        public static cLocalization[] loadArray( TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
            cLocalization[] array = new cLocalization[ reader.getInt() ];
            for( int i = 0; i < array.Length; ++ i ) { array[ i ] = new cLocalization( i, reader ); }
			return array;
		}// * method end.

        public static Dictionary<string, string> loadDict( TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
            cLocalization[] array = loadArray( reader );

            Dictionary<string, string> dict = new Dictionary<string, string>() ;
            foreach( cLocalization elem in array )
            {
                // Dictionary.Add throws on a repeated or null label, so each label must be unique
                // in the data.
                dict.Add( elem.label, elem.japanese );
            }
            return dict;
        }// * method end.
	}// * class end.
}// * namespace end.
