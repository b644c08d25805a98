/*
 * Holds one entry of a boss bomb table read from binary data: an id, a hit-point value and an
 * action string. loadArray reads an int count and then that many entries, one after another, from
 * the same reader.
 */
using UnityEngine;
using TallaVio.AUSTIN.Binary;

namespace King
{
	namespace Common
	{
		public class cThinkBossBomb
		{
			/// <summary>
			/// Reads the uint id, int hp and string action in that fixed order, moving the reader
			/// forward; ID is the position in the array, not a value read from the data.
			/// </summary>
			public cThinkBossBomb(int id, cBinaryReader reader)
			{
				//インデックス
				ID = id;

				_id = reader.getUInt();

				_hp = reader.getInt();

				_action = reader.getString();
			}

			//==============================================================================
			//インデックス
			public int ID { get; private set; }


			public uint _id { get; private set; }

			public int _hp { get; private set; }

			public string _action { get; private set; }

			//================================================================================
			//文字列変換
			public override string ToString()
			{
				string param = "[cSample: ID=" + ID + ", ";
				
				param += " _id=" + _id +", ";
				param += " _hp=" + _hp + ", ";
				param += " _action=" + _action + ", ";
				
				param += " ]";
				
				return param;
			}

			//================================================================================
			//配列読込
			public static cThinkBossBomb[] loadArray(cBinaryReader reader)
			{
				// A count of 0 gives an empty array; the reader must be positioned on the count.
				int size = reader.getInt();

				cThinkBossBomb[] list = new cThinkBossBomb[size];
				for (int i = 0; i < size; i++)
				{				
					list[i] = new cThinkBossBomb(i, reader);
				}

				return list;
			}
		}
	}
}
