/*
 * Reads one weapon model entry per record: a form id, a mesh name and a scale, loaded as an array
 * by loadArray.
 */
namespace King.Common
{
	// マスターデータ　武器の.objファイル
	public class cWeaponFormData
	{
		public cWeaponFormData(int id, TallaVio.AUSTIN.Binary.cBinaryReader reader)
		{
			this.ID					= id;

			// The read order is uint, string, float and must match the data file's layout.
			this._formid			= reader.getUInt();
			this._mesh				= reader.getString();
			this._scale				= reader.getFloat();
		}

		public int ID { get; private set; }

		public uint     _formid		{ get; private set; }
		public string   _mesh		{ get; private set; }
		public float    _scale		{ get; private set; }

		public override string ToString()
		{
			return string.Format("[cSample: ID={0},  _formid={1},  _mesh={2},  _scale={3:0.00},  ]", ID,  _formid,  _mesh,  _scale,  0);
		}

		public static cWeaponFormData[] loadArray(TallaVio.AUSTIN.Binary.cBinaryReader reader)
		{
			// The count is read first, and each row's ID is its array index.
			cWeaponFormData[] array = new cWeaponFormData[reader.getInt()];
			for (int i=0; i<array.Length; ++i) {
				array[i] = new cWeaponFormData(i, reader);
			}

			return array;
		}
	} //cWeaponFormData
} //King.Common
