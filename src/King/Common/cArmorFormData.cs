/*
 * Holds one armor appearance row from a binary master table: a form ID, an aura value and a scale.
 * loadArray reads a count and then builds that many rows in order, each taking the next fields
 * from the shared reader.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.
using TallaVio.AUSTIN.Binary;


namespace King.Common
{
	public class cArmorFormData
	{
		public cArmorFormData( int id, cBinaryReader reader )
		{
			ID = id;
			_formid = reader.getUInt ();
			// The aura is stored as a uint and cast to eAura without any range check.
			_aura = (eAura)reader.getUInt ();
			_scale = reader.getFloat ();
		}

		/* =====================================================
		 * プロパティ.
		 =======================================================*/

		/// <summary>
		/// IＤ.
		/// </summary>
		public int ID { get; private set; }
		/// <summary>
		/// 見た目のID.
		/// </summary>
		public uint _formid { get; private set; }
		/// <summary>
		/// オーラのつけあわせ用.
		/// </summary>
		public eAura _aura { get; private set; }
		/// <summary>
		/// 縦横比率.
		/// </summary>
		public float _scale { get; private set; }

		/* =====================================================
		 * メソッド.
		 =======================================================*/
		/// <summary>
		/// データ表記のための文字列表示.
		/// </summary>
		public override string ToString ()
		{
			// The {3:0.00} format shows the scale with two decimals, so 1.5 prints as 1.50.
			return string.Format ("[cSample: ID={0},  _formid={1},  _aura={2},  _scale={3:0.00},  ]", ID
			, _formid
			, _aura
			, _scale
			, 0		// コンマを付けるためのダミー.
			);
		}

		/// <summary>
		/// 配列をバイナリから生成.
		/// </summary>
		public static cArmorFormData[] loadArray( cBinaryReader reader )
		{
			cArmorFormData[] instance = new cArmorFormData [reader.getInt ()];

			for( int i = 0; i < instance.Length; i++ )
			{
				instance [i] = new cArmorFormData( i, reader );
			}

			return instance;
		}

	}
}
