/*
 * Attaches a cActorParams to a scene object and, on Start, points those parameters at the
 * supervisor object's parameters so the calculator built for them receives the supervisor.
 */
using UnityEngine;

namespace TallaVio.MechanicsBuilder{
	public class cMbActor : MonoBehaviour{
		[SerializeField]
		private cMbActor m_Supervisor	= null;
		public cMbActor Supervisor{
			get{ return m_Supervisor; }
			set{ m_Supervisor = value; }
		}

		[SerializeField]
		private cActorParams m_Params	= new cActorParams() ;
		public cActorParams Params{
			get{ return m_Params; }
			set{ m_Params = value; }
		}

		/// <summary>
		/// Creates the parameter holder on demand so the definition can be read or assigned before
		/// one exists.
		/// </summary>
		public cParamsDefinition Definition{
			get{
				if(m_Params == null ){
					m_Params = new cActorParams( ) ;
				}
				return m_Params.ParamsDefinition;
			}
			set{
				if(m_Params == null ){
					m_Params = new cActorParams( ) ;
				}
				m_Params.ParamsDefinition = value;
			}
		}
		void Start(){
			reflectSupervisor( ) ;
		}
		void Update(){
		}
		/// <summary>
		/// Does nothing when either side is missing, so an earlier supervisor link is kept;
		/// assigning resets the params' calculator.
		/// </summary>
		public void reflectSupervisor( ){
			if( m_Params != null && m_Supervisor != null ){
				m_Params.Supervisor	= m_Supervisor.Params ;
			}
		}
	}
}
