/*
 * Keeps one actor's numeric parameters for a rule set described by a cParamsDefinition. It holds a
 * serialized list of base integers, a derived overlap list built from each parameter's init
 * expression plus the buff effects of active statuses, and a per-identifier cache of final values
 * clamped to each parameter's effect range. Statuses are added directly or through executeAction
 * and tick down in updateStatus; their addition and update effects overwrite base values. Every
 * change calls reserveUpdate, which drops cached state so the next getParam or getOverlapParam
 * recomputes. Expressions run through a calculator built lazily from the constants, formulas and
 * supervisor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TallaVio.MechanicsBuilder{
	[Serializable]
	public class cActorParams{
		[SerializeField]
		private cParamsDefinition	m_ParamsDefinition	= null;
		[SerializeField]
		private cConstantsDefinition	m_ConstantsDefinition	= null;
		[SerializeField]
		private cFormulasDefinition	m_FormulasDefinition	= null;
		[SerializeField]
		private cActorParams		m_Supervisor		= null;

		[SerializeField]
		private string			m_Identifier		= string.Empty;

		[SerializeField]
		private string			m_Label			= string.Empty;

		[SerializeField]
		private List<int>		m_BaseParamList		= new List<int>();
		/// <summary>
		/// Not serialized; updateParams derives it from init expressions and status buffs,
		/// index-aligned with m_BaseParamList.
		/// </summary>
		private List<int>		m_OverlapParamList	= new List<int>();

		/// <summary>
		/// Final values keyed by parameter identifier, filled on demand by getParam and replaced
		/// wholesale by reserveUpdate.
		/// </summary>
		private Dictionary<string, float> m_Param		= new Dictionary<string, float>();

		private List<cStatus>		m_StatusList		= new List<cStatus>();

		/// <summary>
		/// Set once m_OverlapParamList matches the current base values and statuses; updateParams
		/// skips all work while it is set.
		/// </summary>
		private bool			m_Updated		= false;

		/// <summary>
		/// Built on first use of Calculator; each setter of an input it depends on nulls it so the
		/// next use rebuilds it.
		/// </summary>
		private cMathExpressionCalculator	m_Calculator		= null;



		public cActorParams(){
		}




		public cParamsDefinition ParamsDefinition{
			get{ return m_ParamsDefinition; }
			// A different definition keeps base values by position and pads with zeros, so old
			// [5,7] with a three-parameter definition becomes [5,7,0] and a shorter definition
			// drops the tail. Null empties the list, and reassigning the same definition only
			// grows the list through adjustParamList.
			set{
				if(value == null ){
					m_ParamsDefinition	= value;
					m_BaseParamList		= new List<int>( ) ;
				}else if( m_ParamsDefinition != value ){
					m_ParamsDefinition	= value;
					List<int> tmp = new List<int>( value.getSizeParamList( ) ) ;
					value.scanParamList( (item,index)=>{
						if(index < m_BaseParamList.Count ){
							tmp.Add( m_BaseParamList[index] ) ;
						}else{
							tmp.Add( 0 ) ;
						}
					});
					m_BaseParamList	= tmp ;
				}else{
					adjustParamList( );
				}
				// Cleared in every branch, together with the flag below, so updateParams rebuilds
				// overlaps against the current definition.
				m_OverlapParamList	= new List<int>( );
				m_Updated		= false ;
				m_Calculator		= null ;
			}
		}
		public cConstantsDefinition ConstantsDefinition{
			get{ return m_ConstantsDefinition;	}
			set{
				m_ConstantsDefinition = value;
				m_Calculator           = null;
			}
		}
		public cFormulasDefinition FormulasDefinition{
			get{ return m_FormulasDefinition;	}
			set{
				m_FormulasDefinition = value;
				m_Calculator           = null;
			}
		}
		public cActorParams Supervisor{
			get{ return m_Supervisor;	}
			set{
				m_Supervisor	= value;
				m_Calculator	= null;
			}
		}
		public string Identifier{
			get{ return m_Identifier; }
			set{ m_Identifier = value; }
		}
		public string Label{
			get{ return m_Label; }
			set{ m_Label = value; }
		}
		public List<cStatus> StatusList{
			get{ return m_StatusList; }
		}
		public cMathExpressionCalculator Calculator{
			get{
				if(m_Calculator == null ){
					m_Calculator = new cMathExpressionCalculator( m_ConstantsDefinition, m_FormulasDefinition, m_Supervisor ) ;
				}
				return m_Calculator;
			}
		}

		private Action<cCallbackParamsAddStatus>		m_AddStatusCallback		= null; 
		public Action<cCallbackParamsAddStatus> AddStatusCallback{
			get{ return m_AddStatusCallback; }
			set{ m_AddStatusCallback = value; }
		}
		private Action<cCallbackParamsAddStatusFB>	m_AddStatusFBCallback	= null; 
		public Action<cCallbackParamsAddStatusFB> AddStatusFBCallback {
			get{ return m_AddStatusFBCallback; }
			set{ m_AddStatusFBCallback = value; }
		}

		/// <summary>
		/// Unknown effect identifiers are ignored without adding a status. Each addition effect
		/// evaluates its expression with the status value as the single argument and overwrites,
		/// rather than adds to, the target base value, truncated to int; targets the definition
		/// lacks are skipped. A lifespan of 0 makes the status instantaneous: its additions apply
		/// and it is removed at once, firing the remove callback.
		/// </summary>
		public void addStatus( string identifier, int value, int lifespan ){
			cParamsDefinition.cEffect effect = m_ParamsDefinition.getEffect( identifier ) ;
			if(effect == null ){ return ; }

			cStatus newStatus = new cStatus( identifier, value , lifespan ) ;
			
			// Position is taken before Add so the zero-lifespan removal below finds this status at
			// the end of the list.
			int index	= m_StatusList.Count;
			m_StatusList.Add( newStatus ) ; 
			reserveUpdate( );

			cCallbackParamsAddStatus	callbackParams	= new cCallbackParamsAddStatus( ) ;
			callbackParams.effect	= effect ;
			callbackParams.status	= newStatus ;
			callbackParams.target	= this ;
			if(m_AddStatusCallback != null ){
				m_AddStatusCallback( callbackParams ) ;
			}

			foreach(cParamsDefinition.cAdditionEffect param in effect.Addition ){
				int addParamIndex = m_ParamsDefinition.getParamIndex( param.TargetIdentifier ) ;
				if( addParamIndex < 0 ){ continue ; }
				float val = Calculator.calculateSimple( param.ExpressionValue, this, new float[]{ newStatus.Value } ) ;
				m_BaseParamList[ addParamIndex ]	= (int)val ;
				reserveUpdate( ) ;

				cCallbackParamsAddStatusFB callbackParamsFB	= new cCallbackParamsAddStatusFB( ) ;
				callbackParamsFB.effect	= effect ;
				callbackParamsFB.status	= newStatus ;
				callbackParamsFB.target	= this ;
				callbackParamsFB.param	= m_ParamsDefinition.getParam( param.TargetIdentifier ) ;
				callbackParamsFB.value	= (int)val ;
				if( m_AddStatusFBCallback != null ){
					m_AddStatusFBCallback( callbackParamsFB ) ;
				}
			}

			if(newStatus.Lifespan == 0 ){
				removeStatus( index ) ;
			}
		}

		private		Action<cCallbackParamsRemoveStatus>	m_RemoveStatusCallback	= null; 
		public Action<cCallbackParamsRemoveStatus> RemoveStatusCallback{
			get{ return m_RemoveStatusCallback; }
			set{ m_RemoveStatusCallback = value; }
		}

		/// <summary>
		/// Out-of-range indices do nothing. The effect is looked up before removal so the callback
		/// still receives it, and the callback runs after the status has left the list and cached
		/// values were dropped.
		/// </summary>
		public void removeStatus( int index ){
			if( index < 0               ){ return ; }
			if( m_StatusList.Count <= index ){ return ; }
			cStatus status 			= m_StatusList[index] ;
			cParamsDefinition.cEffect effect	= m_ParamsDefinition.getEffect( status.Identifier ) ;
			m_StatusList.RemoveAt( index ) ; 
			reserveUpdate( ) ;

			cCallbackParamsRemoveStatus	callbackParams	= new cCallbackParamsRemoveStatus( ) ;
			callbackParams.effect	= effect ;
			callbackParams.status	= status ;
			callbackParams.target	= this ;
			if(m_RemoveStatusCallback != null ){
				m_RemoveStatusCallback( callbackParams ) ;
			}
		}

		private Action<cCallbackParamsUpdateStatus>	m_UpdateStatusCallback	= null; 
		public Action<cCallbackParamsUpdateStatus> UpdateStatusCallback {
			get{ return m_UpdateStatusCallback; }
			set{ m_UpdateStatusCallback = value; }
		}

		/// <summary>
		/// One tick per status: apply its update effects, which overwrite base values like addition
		/// effects, then decrement its lifespan. A status reaching 0 is removed and the index is
		/// not advanced, because RemoveAt shifts the next status into that slot. A status with
		/// lifespan 1 applies once and is removed this tick; negative lifespans are never
		/// decremented, so such statuses stay until removed by index.
		/// </summary>
		public void updateStatus( ){
			int index = 0 ;
			while( index < m_StatusList.Count ){
				cStatus status = m_StatusList[index] ;
				cParamsDefinition.cEffect effect = m_ParamsDefinition.getEffect( status.Identifier ) ;
				if(effect != null && 0 < effect.Update.Count ){
					foreach(cParamsDefinition.cUpdateEffect param in effect.Update ){
						int addParamIndex = m_ParamsDefinition.getParamIndex( param.TargetIdentifier ) ;
						if( addParamIndex < 0 ){ continue ; }
						float val = Calculator.calculateSimple( param.ExpressionValue, this, new float[]{ status.Value } ) ;
						m_BaseParamList[ addParamIndex ]	= (int)val ;
						reserveUpdate( ) ;

						cCallbackParamsUpdateStatus	callbackParams	= new cCallbackParamsUpdateStatus( ) ;
						callbackParams.effect	= effect ;
						callbackParams.status	= status ;
						callbackParams.target	= this ;
						callbackParams.param	= m_ParamsDefinition.getParam( param.TargetIdentifier ) ;
						callbackParams.value	= (int)val ;
						if( m_UpdateStatusCallback != null ){
							m_UpdateStatusCallback( callbackParams ) ;
						}
					}
				}
				status.reduceLifespan( ) ;
				if(status.Lifespan == 0 ){
					removeStatus( index ) ;
				}else{
					index ++ ;
				}
			}
			reserveUpdate( ) ;
		}


		private Action<cCallbackParamsExecuteAction>	m_BeforeExecuteActionCallback	= null; 
		public Action<cCallbackParamsExecuteAction> BeforeExecuteActionCallback{
			get{ return m_BeforeExecuteActionCallback; }
			set{ m_BeforeExecuteActionCallback = value; }
		}

		private Action<cCallbackParamsExecuteAction>	m_AfterExecuteActionCallback	= null; 
		public Action<cCallbackParamsExecuteAction> AfterExecuteActionCallback{
			get{ return m_AfterExecuteActionCallback; }
			set{ m_AfterExecuteActionCallback = value; }
		}

		/// <summary>
		/// For each target, the action's P expressions are evaluated against this actor and that
		/// target, then passed as arguments to every effect's value, lifespan and hit-rate
		/// expressions. ACT effects land on this actor, any other target value on the current
		/// target. A hit is Random.value &lt;= hit rate, so a rate of 1 or more always hits and a
		/// negative rate never does.
		/// </summary>
		public void executeAction( string identifier, params cActorParams[] targets ){
			cParamsDefinition.cAction action = m_ParamsDefinition.getAction( identifier ) ;
			if(action == null ){ return ; }

			int index = 0 ;
			foreach( var target in targets ){
				//Expressionの内容を算出し、代入用変数に変換
				float[] p	= new float[ action.ExpressionP.Count ];
				for(int i = 0 ; i < action.ExpressionP.Count ; i ++ ){
					string expression = action.ExpressionP[i];
					p[i]		= Calculator.calculateSimple( expression, this, target ) ;
				}

				//Effectの内容を算出し、効果を適用する
				foreach(cParamsDefinition.cEffectAction param in action.Effect ){
					int value	= (int)Calculator.calculateSimple( param.ExpressionValue   , this, target, p ) ;
					int lifespan	= (int)Calculator.calculateSimple( param.ExpressionLifespan, this, target, p ) ;
					float hitrate	= Calculator.calculateSimple( param.ExpressionHitRate , this, target, p ) ;

					bool isHit = false ;

					cActorParams targetParams = null ;
					// Once effects apply only for the first target, so with several targets a Once
					// effect aimed at ACT reaches this actor a single time instead of once per
					// target.
					if(index == 0 || !param.Once ){
						switch(param.EffectTarget){
							case	cParamsDefinition.eEffectTarget.ACT :	targetParams = this ;	break ;
							case	cParamsDefinition.eEffectTarget.TGT :
							default :	targetParams = target ;	break ;
						}
					}
					if(targetParams == null ){ continue ; }
					float raw_rate = UnityEngine.Random.value ;
					isHit = (raw_rate <= hitrate ) ;

					// The same object goes to both callbacks, but addStatus uses the local isHit,
					// value and lifespan, so edits a before-callback makes to it do not change the
					// outcome. Its effect is looked up in the receiving actor's definition.
					cCallbackParamsExecuteAction callbackParams	= new cCallbackParamsExecuteAction( ) ;
					callbackParams.effect		= targetParams.ParamsDefinition.getEffect( param.TargetIdentifier ) ;
					callbackParams.action		= param ;
					callbackParams.target		= targetParams ;
					callbackParams.isHit		= isHit ;
					callbackParams.value		= value ;
					callbackParams.lifespan		= lifespan ;
					if(m_BeforeExecuteActionCallback != null ){
						m_BeforeExecuteActionCallback( callbackParams ) ;
					}

					if( isHit ){
						targetParams.addStatus( param.TargetIdentifier, value, lifespan ) ;
					}

					if(m_AfterExecuteActionCallback != null ){
						m_AfterExecuteActionCallback( callbackParams ) ;
					}

				}
				target.reserveUpdate( ) ;
				index ++ ;
			}
			reserveUpdate( ) ;
		}

		/// <summary>
		/// Only grows the base list to the definition's size, padding with zeros; a longer list is
		/// left as is. Overlap state is dropped only when something changed.
		/// </summary>
		public void adjustParamList( ){
			int paramCount = ( m_ParamsDefinition != null ? m_ParamsDefinition.getSizeParamList( ) : 0 ) ;
			bool isAdjusted	= false ;
			if(m_ParamsDefinition == null ){
				m_BaseParamList	= new List<int>( ) ;
				isAdjusted	= true ;
			}else if( paramCount > m_BaseParamList.Count ){
				for( int index = m_BaseParamList.Count ; index < paramCount ; index ++ ){
					m_BaseParamList.Add( 0 ) ; 
				}
				isAdjusted	= true ;
			}
			if( isAdjusted ){
				m_OverlapParamList.Clear( ) ;
				m_Updated = false ;
			}
		}

		public bool containsParam( string identifier ){
			cParamsDefinition.cParam param = m_ParamsDefinition.getParam( identifier ) ;
			return ! ( param == null ) ;
		}
		/// <summary>
		/// Negative or too-large indices read as 0, so an identifier lookup yielding a negative
		/// index also reads as 0.
		/// </summary>
		public int getBaseParam( int index ){
			if(index < 0               ){ return 0 ; }
			if(m_BaseParamList.Count <= index ){ return 0 ; }
			return m_BaseParamList[ index ] ;
		}
		public int getBaseParam( string identifier ){
			int index = m_ParamsDefinition.getParamIndex( identifier ) ;
			return getBaseParam( index ) ;
		}
		/// <summary>
		/// Out-of-range writes are ignored; a successful write drops cached values.
		/// </summary>
		public void setBaseParam( int index, int value ){
			if(index < 0               ){ return ; }
			if(m_BaseParamList.Count <= index ){ return ; }
			m_BaseParamList[index] = value ;
			reserveUpdate( ) ;
		}
		public void setBaseParam( string identifier, int value ){
			int index = m_ParamsDefinition.getParamIndex( identifier ) ;
			setBaseParam( index, value ) ;
		}
		/// <summary>
		/// Refreshes the overlap list if stale before reading it.
		/// </summary>
		public int getOverlapParam( int index ){
			updateParams( ) ;
			return m_OverlapParamList[ index ] ;
		}
		/// <summary>
		/// The effect expression receives [base, overlap] for this parameter and the result is
		/// clamped to [EffectMin, EffectMax], so a result of 120 with range 0..100 is stored as
		/// 100. The value stays cached under the identifier until reserveUpdate; parameters without
		/// an identifier read as 0.
		/// </summary>
		public float getParam( int index ){
			cParamsDefinition.cParam param = m_ParamsDefinition.getParam( index ) ;
			if(param == null ){ return 0f ; }
			if( string.IsNullOrEmpty( param.Identifier ) ){ return 0f ; }
			if( !m_Param.ContainsKey( param.Identifier ) ){
				updateParams( ) ;
				cMathExpressionCalculatorParams calculatorParams = new cMathExpressionCalculatorParams( this, null, new float[]{ m_BaseParamList[index ], m_OverlapParamList[index] } ) ;
				float calc = Calculator.calculate( new cFormula( param.ExpressionEffect, eFormulaMode.RPN_NoneRecycle ), calculatorParams ) ;
				float min = param.EffectMin ;
				float max = param.EffectMax ;
				m_Param[ param.Identifier ] = Mathf.Max( min, Mathf.Min( max, calc ) ) ;
			}
			return m_Param[ param.Identifier ] ;
		}
		public float getParam( string identifier ){
			int index = m_ParamsDefinition.getParamIndex( identifier ) ;
			return getParam( index ) ;
		}
		/// <summary>
		/// Does not recompute anything; it only marks the overlap list stale and discards cached
		/// final values, so the next read rebuilds them.
		/// </summary>
		public void reserveUpdate( ){
			m_Updated	= false ;
			m_Param		= new Dictionary<string, float>( ) ;
		}
		/// <summary>
		/// Overlap values start from each parameter's init expression, then every status's buff
		/// effects fold in one at a time: the buff value, computed from the status value, and the
		/// running overlap go through the target parameter's overlap expression and are clamped to
		/// OverlapMin..OverlapMax. Order matters; if the overlap expression adds its inputs, init 0
		/// with buffs 3 and 4 under a max of 5 gives 3, then 5.
		/// </summary>
		public void updateParams( ){
			TallaVio.AUSTIN.Utility.cUtility.profileBlock( "cActorParams.updateBuffValue()", ( )=>{
				if(m_BaseParamList == null ){ return ; }
				if( m_Updated ){ return ; }
				if(m_OverlapParamList == null ){
					m_OverlapParamList = new List<int>( m_BaseParamList.Count ) ;
				}
				m_OverlapParamList.Clear();

				for( int paramIndex = 0 ; paramIndex < m_BaseParamList.Count ; paramIndex ++ ){
					int initValue = 0 ; 
					cParamsDefinition.cParam param = m_ParamsDefinition.getParam( paramIndex ) ;
					if( param != null ){
						initValue = (int)( Calculator.calculateSimple( param.ExpressionInit, this ) ) ;
					}
					m_OverlapParamList.Add( initValue ) ;
				}

				foreach(cStatus status in m_StatusList ){
					if(status == null ){ continue ; }
					cParamsDefinition.cEffect effect = m_ParamsDefinition.getEffect( status.Identifier ) ;
					if(effect == null ){ continue ; }

					foreach(cParamsDefinition.cBuffEffect param in effect.Buff ){
						cParamsDefinition.cParam targetParam = m_ParamsDefinition.getParam( param.TargetIdentifier ) ;
						if(targetParam == null ){ continue ; }
						int		targetParamIndex	= m_ParamsDefinition.getParamIndex( param.TargetIdentifier ) ;
						float		value			= Calculator.calculateSimple( param.ExpressionValue, new float[]{ status.Value } ) ;
						float		calc			= Calculator.calculateSimple( targetParam.ExpressionOverlap, new float[]{ m_OverlapParamList[targetParamIndex], value } ) ;
						float		min			= targetParam.OverlapMin ;
						float		max			= targetParam.OverlapMax ;
						
						m_OverlapParamList[targetParamIndex]	= (int)Mathf.Max( min, Mathf.Min(max, calc ) ) ;
					}
				}
				m_Updated = true;
			});
		}
		public float calculate( string expression, cActorParams target = null, params float[] p ){
			return Calculator.calculateSimple( expression, this, target, p ) ;
		}
		public float calculate( string expression, params float[] p ){
			return Calculator.calculateSimple( expression, this, null, p ) ;
		}
		#region------[SetPropertyGetProperty]------
		/// <summary>
		/// Only public instance properties count, and a property whose setter is not public reports
		/// false.
		/// </summary>
		public bool ContainsSetProperty( string prop_name ){
			PropertyInfo prop = this.GetType( ).GetProperty( prop_name, BindingFlags.Instance|BindingFlags.Public ) ;
			if( prop == null ){ return false ; }
			MethodInfo setter	= prop.GetSetMethod( ) ;
			return ! ( setter == null ) ;
		}
		public bool ContainsGetProperty( string prop_name ){
			PropertyInfo prop = this.GetType( ).GetProperty( prop_name, BindingFlags.Instance|BindingFlags.Public ) ;
			if( prop == null ){ return false ; }
			MethodInfo getter	= prop.GetGetMethod( ) ;
			return ! ( getter == null ) ;
		}
		/// <summary>
		/// Only int, string and float properties are supported, and value must box exactly that
		/// type for the cast to succeed. An unknown name, another type or a failed cast is logged
		/// instead of thrown, and nothing is set.
		/// </summary>
		public void SetProperty( string prop_name, object value ){
			try{
				PropertyInfo prop = this.GetType( ).GetProperty( prop_name, BindingFlags.Instance|BindingFlags.Public ) ;
				if(prop.PropertyType == typeof(int) ){
					prop.SetValue( this, (int)value, null ) ;
				}else if(prop.PropertyType == typeof(string) ){
					prop.SetValue( this, (string)value, null ) ;
				}else if(prop.PropertyType == typeof(float) ){
					prop.SetValue( this, (float)value, null ) ;
				}else{
					throw new NotImplementedException("value type is not supported! type=" + prop.PropertyType ) ;
				}
			}catch(Exception ex){
				Debug.LogError( "cActorParams.SetProperty(\"" + prop_name + "\"," + value + ") is failed! ... " + ex.Message ) ;
			}
		}
		public float GetProperty( string prop_name ){
			try{
				PropertyInfo prop = this.GetType( ).GetProperty( prop_name, BindingFlags.Instance|BindingFlags.Public ) ;
				object value = prop.GetValue( this, null ) ;
				return (float)Convert.ToDouble( value ) ;
			}catch(Exception ex){
				Debug.LogError( "cActorParams.GetProperty(\"" + prop_name + "\") is failed! ... " + ex.Message ) ;
			}
			return 0f;
		}
		#endregion------[SetPropertyGetProperty]------

		#region------[CallbackParams]------
		/// <summary>
		/// Shared payload for the status callbacks: the effect definition, the status concerned and
		/// the actor it belongs to.
		/// </summary>
		public class cCallbackParamsStatus{
			public cParamsDefinition.cEffect	effect ;
			public cStatus				status ;
			public cActorParams			target ;
		}
		public class cCallbackParamsAddStatus : cCallbackParamsStatus{
		}
		/// <summary>
		/// Sent once per applied addition effect, carrying the target parameter and the value
		/// written to the base list.
		/// </summary>
		public class cCallbackParamsAddStatusFB : cCallbackParamsStatus{
			public cParamsDefinition.cParam	param ;
			public int				value ;
		}
		public class cCallbackParamsRemoveStatus : cCallbackParamsStatus{
		}
		public class cCallbackParamsUpdateStatus : cCallbackParamsStatus{
			public cParamsDefinition.cParam	param ;
			public int				value ;
		}
		/// <summary>
		/// Sent before and after each effect of executeAction, whether or not it hit.
		/// </summary>
		public class cCallbackParamsExecuteAction{
			public cParamsDefinition.cEffect		effect ;
			public cParamsDefinition.cEffectAction	action ;
			public cActorParams				target ;
			public int					value ;
			public int					lifespan ;
			public bool					isHit ;
		}
		#endregion------[CallbackParams]------

	}
}
