/*
 * Reads the market table from a binary reader: a row count, then three integers per row for level,
 * investment cost and tax revenue, with ID set to the row's array position.
 */
using UnityEngine;
/**
 * cMarketData - 市場のパラメータ
 */

namespace King.Common
{
	public class cMarketData
	{
		public cMarketData( int id, TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
			ID = id;
			// The read order must match the stored layout. cPlayer.SetMarket passes the cost and
			// tax into a cMarket.
			_level = reader.getInt();
			_investcost = reader.getInt();
			_taxrevenue = reader.getInt();
		}

		public int ID { get; private set; }

		public int _level { get; private set; }
		public int _investcost { get; private set; }
		public int _taxrevenue { get; private set; }

		public override string ToString ()
		{
			return string.Format ("[cSample: ID={0},  _level={1},  _investcost={2},  _taxrevenue={3},  ]", ID, _level, _investcost, _taxrevenue );
		}// * method end.

		public static cMarketData[] loadArray( TallaVio.AUSTIN.Binary.cBinaryReader reader )
		{
			cMarketData[] array = new cMarketData[ reader.getInt() ];
			for( int i = 0; i < array.Length; ++ i ) { array[ i ] = new cMarketData( i, reader ); }
			return array;
		}// * method end.
	}// * class end.
}// * namespace end.
