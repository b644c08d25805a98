/*
 * Records which battle talks have been played in a static table keyed by talk name, reads a talk's
 * lines from localized text, and packs the flags of the talks listed in eSaveFeld into a uint for
 * saving and back.
 */
using System;
using System.Collections.Generic;
using TallaVio.AUSTIN.Binary;
using UnityEngine;

namespace King.Battle
{
	public class cBattleTalkMan
	{
	
		/// <summary>
		/// Each member's ordinal is its bit in the save value, so reordering or inserting members
		/// changes what saved values mean.
		/// </summary>
		private enum eSaveFeld
		{
			BattleTalk_01_,
			BattleTalk_03_,
			BattleTalk_05_,
			BattleTalk_11_,
		}

		static Dictionary<string, bool> m_Flag = new	Dictionary<string, bool>();
	
		public static bool isTalked( string talk )
		{

			if( m_Flag.ContainsKey( talk ) == false )
			{
				return false;
			}
			return m_Flag[talk];
		}
	
		public static void setTalked( string talk )
		{
			m_Flag[talk] = true;
		}
	
		public static void resetTalked( string talk)
		{
			m_Flag[talk] = false;
		}
	
		public static void resetTalkedAll()
		{
			m_Flag.Clear();
		}
	
		public static string[] getTalk( string talk )
		{
	
			List<string> list = new List<string>();
	
			mbGameManager gm = mbGameManager.getInstance();
			for( int i = 0; i < 999; i++) 
			{
				// Keys are the talk name plus a three-digit index, e.g. BattleTalk_03_000,
				// BattleTalk_03_001; reading stops at the first key with no text.
				string s = gm.ParamManager.GetLocalizeText (string.Format("{0}{1:000}", talk, i ));
				if( s == null )
				{
					break;
				}
				list.Add( s );
			}
	
			return list.ToArray();
		}
	
	
	
		public static uint getSaveValue()
		{
			uint value = 0;
			foreach( System.Object o in Enum.GetValues( typeof( eSaveFeld ) ))
			{
				if ( m_Flag.ContainsKey( o.ToString() )  && m_Flag[o.ToString()] )
				{
					// BattleTalk_05_ has ordinal 2, so when set it adds 1<<2 = 4 to the value.
					value |= ((uint)1<<(int)o);
				}
			}
			
			return value;
		}
	
		
		public static void setSaveValue( uint value )
		{
			// Clearing first drops every flag, including keys not listed in eSaveFeld, so only the
			// enum-listed talks survive a load.
			m_Flag.Clear();
			
			foreach( System.Object o in Enum.GetValues( typeof( eSaveFeld ) ))
			{
				
				if( (value & ( (uint) 1 << (int)o ) ) != 0 )
				{
					m_Flag[o.ToString()] = true;
				}
			}
		}
	
	
	}
}
