/*
 * Holds one applied effect: its identifier, a fixed value and a remaining lifespan.
 */
namespace TallaVio.MechanicsBuilder{
	public class cStatus{

		private string m_Identifier = null ;
		private int m_Value    = 0 ;
		private int m_Lifespan = 0 ;

		public cStatus( string identifier, int value, int lifespan ){
			m_Identifier	= identifier ;
			m_Value	= value ;
			m_Lifespan	= lifespan ;
		}
		
		public string Identifier{
			get{ return m_Identifier ; }
		}
		
		public int Value{
			get{ return m_Value ; }
		}
		
		public int Lifespan{
			get{ return m_Lifespan ; }
		}

		/// <summary>
		/// Stops at 0 and leaves negative lifespans untouched, so only positive ones count down.
		/// </summary>
		public void reduceLifespan( ){
			if(0 < m_Lifespan ){
				m_Lifespan -- ;
			}
		}
	}
}
