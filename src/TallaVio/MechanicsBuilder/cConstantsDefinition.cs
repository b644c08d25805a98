/*
 * Stores named integer constants as an editable asset and resolves an identifier to its list
 * position through a dictionary built on first lookup. The dictionary is not rebuilt when the list
 * or an identifier changes, so clearDictConst must be called after edits for lookups to see them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TallaVio.MechanicsBuilder{
	[Serializable]
	public class cConstantsDefinition : ScriptableObject{
		[Serializable]
		public class cConst{
			[SerializeField]
			private string m_Label		= "Const" ; 
			[SerializeField]
			private string m_Identifier	= "Const" ; 
			[SerializeField]
			private int    m_Value	= 100 ; 

			/// <summary>
			/// Only the label is set here; identifier and value keep their defaults until assigned.
			/// </summary>
			public cConst( string label ){
				m_Label	= label ;
			}
			public string Label{
				get{ return m_Label; }
				set{ m_Label = value; }
			}
			public string Identifier{
				get{ return m_Identifier; }
				set{ m_Identifier = value; }
			}
			public int Value{
				get{ return m_Value; }
				set{ m_Value = value; }
			}
			public override string ToString ( ){
				return string.Format( "{0}({2}) :{1}", Label, Value, Identifier ) ;
			}
			
		}
		
		
		[SerializeField]
		private List<cConst>	m_ConstList	= new List<cConst>( ) ;
		private Dictionary<string,int> m_DictConst = null ;
		
		public void scanConstList( Action<cConst, int> callback ){
			if(callback == null ){ return ; }
			int index = 0 ;
			foreach(cConst item in m_ConstList ){
				callback( item, index );
				index ++ ;
			}
		}
		public cConst getConst(int index ){
			if(index < 0               ){ return null ; }
			if(m_ConstList.Count <= index ){ return null ; }
			return m_ConstList[ index ]  ;
		}
		public cConst getConst(string identifier ){
			return getConst( getIndex( identifier ) ) ;
		}
		/// <summary>
		/// Unknown identifiers give -1, which getConst turns into null; when two constants share an
		/// identifier the later one wins.
		/// </summary>
		public int getIndex(string identifier ){
			if(m_DictConst == null ){ createDictConst( ) ; }
			if(m_DictConst.ContainsKey( identifier ) ){
				return m_DictConst[ identifier ] ;
			}
			return -1 ;
		}
		private void createDictConst( ){
			m_DictConst = new Dictionary<string, int>( m_ConstList.Count ) ;
			for(int index = 0 ; index < m_ConstList.Count ; index ++ ){
				cConst constant = m_ConstList[index] ;
				m_DictConst[ constant.Identifier ] = index ;
			}
		}
		public void clearDictConst( ){
			m_DictConst = null;
		}
		public int getSizeConstList( ){
			return m_ConstList.Count ;
		}
		/// <summary>
		/// Entries read as label, identifier in parentheses, then value, so the defaults give
		/// "Const(Const) :100".
		/// </summary>
		public string[] getConstLabels( ){
			string[] ret = new string[ m_ConstList.Count ] ;
			scanConstList( (item,index)=>{ ret[index] = item.ToString() ; } ) ;
			return ret;
		}
	}
}
