/*
 * Stores named formula strings as an editable asset, looks them up by identifier through a lazily
 * built identifier-to-index dictionary, and hands out parsed cMathExpressionFormulaData created on
 * first request for each formula. Changing a formula's text or identifier discards its parsed
 * data, while the lookup dictionary persists until clearDictFormula is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TallaVio.MechanicsBuilder{
	[Serializable]
	public class cFormulasDefinition : ScriptableObject{

		[Serializable]
		public class cFormula{
			
			/// <summary>
			/// Not serialized, so it is null after loading and rebuilt on first FormulaData access.
			/// </summary>
			private cMathExpressionFormulaData	m_FormulaData	= null ;

			[SerializeField]
			private string m_Label		= "Formula" ; 
			[SerializeField]
			private string m_Identifier	= "Formula" ; 
			[SerializeField]
			private string m_Formula	= string.Empty; 

			public cFormula( string label ){
				m_Label	= label ;
			}
			public string Label{
				get{ return m_Label; }
				set{ m_Label = value; }
			}
			public string Identifier{
				get{ return m_Identifier; }
				set{
					m_Identifier	= value ;
					m_FormulaData	= null ;
				}
			}
			public string Formula{
				get{ return m_Formula; }
				set{
					m_Formula	= value ;
					m_FormulaData	= null ;
				}
			}
			/// <summary>
			/// Built from the current identifier and text, and reused until either changes.
			/// </summary>
			public cMathExpressionFormulaData FormulaData{
				get{
					if(m_FormulaData == null ){
						m_FormulaData = new cMathExpressionFormulaData( Identifier, Formula ) ;
					}
					return m_FormulaData ;
				}
			}
			public override string ToString ( ){
				return string.Format( "{0}({1})", Label, Identifier ) ;
			}
			
		}
		
		
		[SerializeField]
		private List<cFormula>	m_FormulaList	= new List<cFormula>( ) ;
		private Dictionary<string,int> m_DictFormula = null ;
		
		public void scanFormulaList( Action<cFormula, int> callback ){
			if(callback == null ){ return ; }
			int index = 0 ;
			foreach(cFormula item in m_FormulaList ){
				callback( item, index );
				index ++ ;
			}
		}
		public cFormula getFormula(int index ){
			if(index < 0               ){ return null ; }
			if(m_FormulaList.Count <= index ){ return null ; }
			return m_FormulaList[ index ]  ;
		}
		public cFormula getFormula(string identifier ){
			return getFormula( getIndex( identifier ) ) ;
		}
		/// <summary>
		/// Returns -1 for unknown identifiers; with duplicate identifiers the later entry wins.
		/// </summary>
		public int getIndex(string identifier ){
			if(m_DictFormula == null ){ createDictFormula( ) ; }
			if(m_DictFormula.ContainsKey( identifier ) ){
				return m_DictFormula[ identifier ] ;
			}
			return -1 ;
		}
		private void createDictFormula( ){
			m_DictFormula = new Dictionary<string, int>( m_FormulaList.Count ) ;
			for(int index = 0 ; index < m_FormulaList.Count ; index ++ ){
				cFormula formula = m_FormulaList[index] ;
				m_DictFormula[ formula.Identifier ] = index ;
			}
		}
		public void clearDictFormula( ){
			m_DictFormula = null;
		}
		public int getSizeFormulaList( ){
			return m_FormulaList.Count ;
		}
		/// <summary>
		/// Entries read as label followed by identifier in parentheses.
		/// </summary>
		public string[] getFormulaLabels( ){
			string[] ret = new string[ m_FormulaList.Count ] ;
			scanFormulaList( (item,index)=>{ ret[index] = item.ToString() ; } ) ;
			return ret;
		}
	}
}
