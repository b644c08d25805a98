/*
 * A Unity ScriptableObject holds three serialized lists of game-mechanics definitions: parameters,
 * actions and effects, each item carrying a label, an identifier and expression strings. Items are
 * fetched by list position, with out-of-range positions giving null, or by identifier through a
 * dictionary built lazily on the first lookup. Each dictionary is a cache of
 * identifier-to-position and is not rebuilt when a list changes, so after editing a list or an
 * identifier the matching clearDict method must run before the next identifier lookup. Action and
 * effect lists can be resized, and label arrays are produced for display.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Expression = System.String;
using Identifier = System.String;
using Label = System.String;
using Index = System.Int32;

namespace TallaVio.MechanicsBuilder { 

    /// <summary>
    /// Unity serializes only the three [SerializeField] lists; the lookup dictionaries are not
    /// marked and start null in every loaded instance, which is why each identifier lookup builds
    /// them on demand.
    /// </summary>
    [Serializable]
	public class cParamsDefinition : ScriptableObject {

		#region nested class
		// 파라메터 정의
		[Serializable]
		public class cParam {

			#region private
			/// <summary>
			/// A parameter keeps three expression strings (initial, overlap, effect) and min/max
			/// pairs for overlap and effect; nothing here checks that a min stays below its max or
			/// that an expression parses.
			/// </summary>
			[SerializeField]
			private int m_OverlapMin = 0;        
			[SerializeField]
			private int m_EffectMin = 0;
			[SerializeField]
			private string m_Label=                  "Param";
			[SerializeField]
			private string m_Identifier=             "Param";
			[SerializeField]
			private string m_ExpressionInit =        "0";
			[SerializeField]
			private string m_ExpressionOverlap =     "P#0 + P#1";
			[SerializeField]
			private int m_OverlapMax = 100;
			[SerializeField]
			private string m_ExpressionEffect =     "P#0 + P#1";
			[SerializeField]
			private int m_EffectMax = 100;

			#endregion private

			#region Constructor
			/// <summary>
			/// Only the label is set, so the identifier keeps its "Param" default; several params
			/// built this way share one identifier until renamed, and createDictParam then keeps
			/// only the last position for it.
			/// </summary>
			public cParam( Label label ) {
			    Label = label;
			}

			#endregion Constructor

			#region public Property
			public Label Label {
				get{ return m_Label; }
				set{ m_Label = value; }
			}

			public string Identifier {
				get{ return m_Identifier; }
				set{ m_Identifier = value; }
			}


			public string ExpressionInit {
				get{ return m_ExpressionInit;	}
				set{ m_ExpressionInit = value;  }
			}

			public string ExpressionOverlap {
				get{ return m_ExpressionOverlap; }
				set{ m_ExpressionOverlap = value; }
			}

			public int OverlapMax {
				get{ return m_OverlapMax; }
				set{ m_OverlapMax = value; }
			}

			public int OverlapMin {
				get{ return m_OverlapMin; }
				set{ m_OverlapMin = value; }
			}

			public string ExpressionEffect {
				get{ return m_ExpressionEffect; }
				set{ m_ExpressionEffect = value; }
			}

			public int EffectMax {
				get{ return m_EffectMax; }
				set{ m_EffectMax = value; }
			}

			public int EffectMin {
				get{ return m_EffectMin; }
				set{ m_EffectMin = value; }
			}
			#endregion public Property

			/// <summary>
			/// Returns just the label, which getParamLabels uses to fill its array.
			/// </summary>
			public override string ToString () {
				return string.Format ("{0}",Label );
			}
 
		}

      
		#region 효과 대상설정(공격측인지, 수비측인지에 대한 설정)
        public enum eEffectTarget {
			ACT,
			TGT
		}
        #endregion

		// 작용설정: EffectAction
		[Serializable]
		public class cEffectAction {
			#region private
			/// <summary>
			/// New effect actions default to an empty target identifier, value and lifespan of "0",
			/// a hit rate of "1", not once-only, and the TGT side.
			/// </summary>
			[SerializeField]
			private bool m_Once=false;
			[SerializeField]
			private string m_TargetIdentifier = string.Empty;
			[SerializeField]
			private string m_ExpressionValue  = "0";
			[SerializeField]
			private string m_ExpressionLifespan = "0";
			[SerializeField]
			private string m_ExpressionHitRate = "1";            

			[SerializeField]
			private eEffectTarget m_EffectTarget = eEffectTarget.TGT;

			#endregion private
			#region Constructor
			public cEffectAction() { }

		    #endregion Constructor

			#region public Properties
			public Identifier TargetIdentifier {
				get{ return m_TargetIdentifier; }
				set{ m_TargetIdentifier = value; }
			}

			public Expression ExpressionValue {
				get{ return m_ExpressionValue; }
				set{ m_ExpressionValue = value; }
			}

			public Expression ExpressionLifespan {
				get{ return m_ExpressionLifespan;	}
				set{ m_ExpressionLifespan = value; }
			}


			public Expression ExpressionHitRate {
				get{ return m_ExpressionHitRate; }
				set{ m_ExpressionHitRate = value;   }
			}

			public eEffectTarget EffectTarget {
				get{ return m_EffectTarget; }
				set{ m_EffectTarget = value; }
			}

			public bool Once {
				get{ return m_Once; }
				set{ m_Once = value; }
			}
			#endregion public Properties

		}

	    // 행위: Action
		[Serializable]
		public class cAction {
			#region private
			[SerializeField]
			private Label m_Label = "Action";
			[SerializeField]
			private Identifier m_Identifier = "Identifier";
			/// <summary>
			/// Both lists start empty rather than null, so callers can add to them at once unless a
			/// setter later assigns null.
			/// </summary>
			[SerializeField]
			List<cEffectAction> m_Effect = new List<cEffectAction>(); // 효과
			[SerializeField]
			List<Expression> m_ExpressionP = new List<Expression>();

			#endregion private
			#region Constructor
			/// <summary>
			/// Actions added by setSizeActionList come from here, so each gets label "Action" and
			/// identifier "Identifier" and they share that identifier until edited.
			/// </summary>
			public cAction() {}
			#endregion 

			#region public Properties
			public Label Label { 
				get{ return m_Label; 	}
				set{ m_Label = value;   }
			}

			public Identifier Identifier {
				get{ return m_Identifier; }
				set{ m_Identifier = value; }
			}

            // 효과
			public List<cEffectAction> Effect {
				get{ return m_Effect; 	}
				set{ m_Effect = value;  }
			}

			public List<Expression> ExpressionP {
				get{ return m_ExpressionP; 	}
				set{ m_ExpressionP = value;  }
			}

			#endregion public Properties        

		}

		// Buff 효과
		[Serializable]
		public class cBuffEffect {
			#region private
			/// <summary>
			/// cBuffEffect, cAdditionEffect and cUpdateEffect have the same shape: a target
			/// identifier, empty by default, and a value expression defaulting to "P#0".
			/// </summary>
			[SerializeField]
			private string m_TargetIdentifier = string.Empty;
			[SerializeField]
			private string m_ExpressionValue  = "P#0";

			#endregion private

			#region Constructor
			public cBuffEffect() { }

			#endregion Constructor

			#region public Properties
			public Identifier TargetIdentifier {
				get{ return m_TargetIdentifier; }
				set{ m_TargetIdentifier = value; }
			}

			public Expression ExpressionValue {
				get{ return m_ExpressionValue; }
				set{ m_ExpressionValue = value; }
			}
			#endregion public Properties

		}

		[Serializable]
		public class cAdditionEffect {
			#region private
			[SerializeField]
			private string m_TargetIdentifier = string.Empty;
			[SerializeField]
			private string m_ExpressionValue  = "P#0";

			#endregion private

			#region Constructor
			public cAdditionEffect() { }

			#endregion Constructor

			#region public Properties
			public Identifier TargetIdentifier {
				get{ return m_TargetIdentifier; }
				set{ m_TargetIdentifier = value; }
			}

			public Expression ExpressionValue {
				get{ return m_ExpressionValue; }
				set{ m_ExpressionValue = value; }
			}
			#endregion public Properties

		}

		[Serializable]
		public class cUpdateEffect {
			#region private
			[SerializeField]
			private string m_TargetIdentifier = string.Empty;
			[SerializeField]
			private string m_ExpressionValue  = "P#0";

			#endregion private

			#region Constructor
			public cUpdateEffect() {}
			#endregion Constructor

			#region public Properties
			public Identifier TargetIdentifier {
				get{ return m_TargetIdentifier; }
				set{ m_TargetIdentifier = value; }
			}

			public Expression ExpressionValue {
				get{ return m_ExpressionValue; }
				set{ m_ExpressionValue = value; }
			}
			#endregion public Properties
		}

		[Serializable]
		public class cEffect {
			#region private
			/// <summary>
			/// An effect groups three separate lists of buff, addition and update entries; like
			/// actions, new effects share the default identifier "Identifier".
			/// </summary>
			[SerializeField]
			private Label m_Label = "Effect";
			[SerializeField]
			private Identifier m_Identifier = "Identifier";

			[SerializeField]
			private List<cBuffEffect> m_Buff = new List<cBuffEffect>();
			[SerializeField]
			private List<cAdditionEffect> m_Addition = new List<cAdditionEffect>();
			[SerializeField]
			private List<cUpdateEffect> m_Update = new List<cUpdateEffect>();


			#endregion private

			#region Constructor
			public cEffect() { }

			#endregion Constructor

			#region public Properties
			public Label Label { 
				get{ return m_Label; 	}
				set{ m_Label = value;   }
			}

		    public Identifier Identifier {
				get{ return m_Identifier; }
				set{ m_Identifier = value; }
			}

			public List<cBuffEffect> Buff {
				get{ return m_Buff; 	}
				set{ m_Buff = value;  }
			}

			public List<cAdditionEffect> Addition {
				get{ return m_Addition; 	}
				set{ m_Addition = value;  }
			}

			public List<cUpdateEffect> Update {
				get{ return m_Update; 	}
				set{ m_Update = value;  }
			}
			#endregion public Properties        

			public override string ToString () {
				return string.Format ("{0}",Label );
			}
 		}
		#endregion nested class

		#region private fields
			/// <summary>
			/// Identifier-to-position caches for the three lists; null means not built yet.
			/// </summary>
			private Dictionary<Identifier,Index> m_DictParam;
			private Dictionary<Identifier, Index> m_DictAction;
			private Dictionary<Identifier, Index> m_DictEffect;

			#region SerializeField
			[SerializeField]
			private List<cParam> m_ParamList = new List<cParam>();
			[SerializeField]
			private List<cAction> m_ActionList = new List<cAction>();
			[SerializeField]
			private List<cEffect> m_EffectList = new List<cEffect>();
			#endregion SerializeField

		#endregion private fields

		#region Constructor
		public cParamsDefinition () { }
		#endregion Constructor

		#region public methods

        #region Action Params
        /// <summary>
        /// The index passed to the callback always equals the item's list position because it
        /// counts up once per item; a null callback does nothing, and adding or removing items
        /// inside the callback makes the foreach throw InvalidOperationException.
        /// </summary>
        public void scanParamList( Action<cParam,int> callback ) {
			if ( callback == null ) return;
			int index = 0;
            foreach ( cParam item in m_ParamList ){
				callback( item, index );
				index++;
			}
		}

		/// <summary>
		/// Negative or too-large positions, including the -1 that getParamIndex returns for unknown
		/// identifiers, give null instead of throwing.
		/// </summary>
		public cParam getParam( Index index ) {
			if ( index < 0 || m_ParamList.Count <= index ) {
				return null;
			}
			return m_ParamList[ index ];
		}

		/// <summary>
		/// Chains the identifier lookup into the position lookup, so an unknown identifier yields
		/// null.
		/// </summary>
		public cParam getParam( Identifier identifier ) {
			return getParam( getParamIndex( identifier ) );
		}

		public int getParamIndex( Identifier identifier ) {
			if ( m_DictParam == null ) createDictParam();
			// Unknown identifiers give -1; a null identifier makes ContainsKey throw
			// ArgumentNullException.
			return ( m_DictParam.ContainsKey( identifier ) ) ? m_DictParam[ identifier ] : -1;
		}

		/// <summary>
		/// Later entries overwrite earlier ones with the same identifier: for identifiers ["HP",
		/// "HP"] the map holds HP -&gt; 1, so position 0 cannot be reached by identifier.
		/// </summary>
		private void createDictParam() {
			// 파라메타 수로 초기화된 Dictionay 클래스를 생성
			m_DictParam = new Dictionary<string, int>( m_ParamList.Count );
			for ( int i=0;i < m_ParamList.Count; i++ ) {
				cParam param = m_ParamList[ i ];
				m_DictParam[ param.Identifier ] =  i;		
			}
		}

		/// <summary>
		/// Dropping the cache makes the next getParamIndex rebuild it from the current list.
		/// </summary>
		public void clearDictParam() { // 딕셔너리 객체를 삭제
			m_DictParam = null;
		}

		public int getSizeParamList() {
			return m_ParamList.Count;
		}

		/// <summary>
		/// The array is sized to the current count and filled by position through scanParamList, so
		/// an empty list gives an empty array.
		/// </summary>
		public string[] getParamLabels() {
			string[] ret = new string[ m_ParamList.Count ];
			scanParamList(
				(cParam item,int index) => { ret[ index ] = item.ToString(); }
			);
			return ret;
		}

		#endregion Action Params

        #region Action
        public void scanActionList( Action<cAction,int> callback ) {
			if ( callback == null ) return;
			int index = 0;
            foreach ( cAction item in m_ActionList ){
				callback( item, index );
				index++;
			}
		}

		public cAction getAction( Index index ) {
			if ( index < 0 || m_ActionList.Count <= index ) {
				return null;
			}
            return m_ActionList[ index ];
		}

		public cAction getAction( Identifier identifier ) {
			return getAction( getActionIndex( identifier ) );
		}

		public int getActionIndex( Identifier identifier ) {
			// Built lazily the same way as the parameter cache, with the same last-position-wins
			// rule for duplicate identifiers.
			if ( m_DictAction == null ) createDictAction();
			return ( m_DictAction.ContainsKey( identifier ) ) ? m_DictAction[ identifier ] : -1;
		}

		private void createDictAction() {
			// 행위 수로 초기화된 Dictionay 클래스를 생성
			m_DictAction = new Dictionary<string, int>( m_ActionList.Count );
			for ( int i=0;i < m_ActionList.Count; i++ ) {
				cAction action = m_ActionList[ i ];
				m_DictAction[ action.Identifier ] =  i;		
			}
		}

		public void clearDictAction() { // 딕셔너리 객체를 삭제
			m_DictAction = null;
		}

		public int getSizeActionList() {
			return m_ActionList.Count;
		}

		/// <summary>
		/// Grows or shrinks the list to exactly size: with 3 actions, size 5 appends 2 default
		/// actions, and size 1 calls RemoveRange(1, 2), dropping positions 1 and 2; a negative size
		/// makes RemoveRange throw. The identifier cache is left as is, so lookups keep the old map
		/// until clearDictAction runs.
		/// </summary>
		public void setSizeActionList( int size ) {
			if ( m_ActionList.Count < size ) {
				int add = size - m_ActionList.Count;
				for ( int i=0; i < add; i++ ) {
					m_ActionList.Add( new cAction() );
				}
			} else if ( m_ActionList.Count > size  ) {
				int remove = m_ActionList.Count - size;
				m_ActionList.RemoveRange( size, remove );
			}
		}
		#endregion Action

		#region Action Effect
        public void scanEffectList( Action<cEffect,int> callback ) {
			if ( callback == null ) return;
			int index = 0;
            foreach ( cEffect item in m_EffectList ){
				callback( item, index );
				index++;
			}
		}

		public cEffect getEffect( Index index ) {
			if ( index < 0 || m_EffectList.Count <= index ) {
				return null;
			}
            return m_EffectList[ index ];
		}

		public cEffect getEffect( Identifier identifier ) {
			return getEffect( getEffectIndex( identifier ) );
		}

		public int getEffectIndex( Identifier identifier ) {
			// Built lazily like the other caches; duplicate effect identifiers map to their last
			// position.
			if ( m_DictEffect == null ) createDictEffect();
			return ( m_DictEffect.ContainsKey( identifier ) ) ? m_DictEffect[ identifier ] : -1;
		}


		private void createDictEffect() {
			// 효과 수로 초기화된 Dictionay 클래스를 생성
			m_DictEffect = new Dictionary<string, int>( m_EffectList.Count );
			for ( int i=0;i < m_EffectList.Count; i++ ) {
				cEffect effect = m_EffectList[ i ];
				m_DictEffect[ effect.Identifier ] =  i;		
			}
		}

		public void clearDictEffect() { // 딕셔너리 객체를 삭제
			m_DictEffect = null;
		}

		public int getSizeEffectList() {
			return m_EffectList.Count;
		}

		/// <summary>
		/// Resizes the effect list by the same rules as setSizeActionList, appending default
		/// cEffect items or removing from the end.
		/// </summary>
		public void setSizeEffectList( int size ) {
			if ( m_EffectList.Count < size ) {
				int add = size - m_EffectList.Count;
				for ( int i=0; i < add; i++ ) {
					m_EffectList.Add( new cEffect() );
				}
			} else if ( m_EffectList.Count > size  ) {
				int remove = m_EffectList.Count - size;
				m_EffectList.RemoveRange( size, remove );
			}
		}

		/// <summary>
		/// Each entry is the effect's label, via cEffect.ToString, at the effect's list position.
		/// </summary>
		public string[] getEffectLabels() {
			string[] ret = new string[ m_EffectList.Count ];
			scanEffectList(
				(cEffect item,int index) => { ret[ index ] = item.ToString(); }
			);
			return ret;
		}
       #endregion Action Effect
        #endregion public methods
	}
}
