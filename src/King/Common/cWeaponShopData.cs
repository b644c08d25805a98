/*
 * Reads one weapon shop master row per record, holding a level and its investment cost.
 */
namespace King.Common
{
	// マスターデータ　武器屋
	public class cWeaponShopData
	{
		public cWeaponShopData(int id, TallaVio.AUSTIN.Binary.cBinaryReader reader)
		{
			this.ID					= id;

			// Two ints in this order; the stream layout must match.
			this._level				= reader.getInt();
			this._investcost		= reader.getInt();
		}

		public int ID { get; private set; }

		public int     _level		{ get; private set; }
		public int     _investcost	{ get; private set; }

		public override string ToString()
		{
			return string.Format("[cSample: ID={0},  _level={1},  _investcost={2},  ]", ID,  _level,  _investcost,  0);
		}

		public static cWeaponShopData[] loadArray(TallaVio.AUSTIN.Binary.cBinaryReader reader)
		{
			// Count first, then the rows; each ID is the array index.
			cWeaponShopData[] array = new cWeaponShopData[reader.getInt()];
			for (int i=0; i<array.Length; ++i) {
				array[i] = new cWeaponShopData(i, reader);
			}

			return array;
		}
	} //cWeaponShopData
} //King.Common
