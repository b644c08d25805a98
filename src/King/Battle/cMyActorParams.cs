/*
 * Wraps the cActorParams of the cMbActor found on a GameObject and exposes its named base params
 * as int stats, together with action cooldowns and target lists for battle logic. An initialize
 * overload copies stats from a cUnitInfomation or cEnemyInfomation and must run before the stats
 * mean anything; until then, or when the object has no actor or params, every stat reads 0 and
 * most methods return early or false. Collision callbacks feed two lists: actors inside the attack
 * range, whose count is mirrored into TargetCount, and objects inside the interval, which gate
 * attacking and moving. updateWaitTime subtracts frame time, so it needs one call per frame.
 */
namespace King.Battle
{
	using System.Collections.Generic;
	using TallaVio.MechanicsBuilder;
	using King.UI;
	using UnityEngine;

	public class cMyActorParams
	{
		/// <summary>
		/// Null when the object has no cMbActor component.
		/// </summary>
		private cMbActor m_Actor = null;
		/// <summary>
		/// Stays null when there is no actor or its Params is null, which turns nearly every method
		/// below into a no-op or false.
		/// </summary>
		private cActorParams m_ActorParams = null;

		private cMbActor m_HealTarget = null;
		public cMbActor HealTarget { get { return m_HealTarget; } set { m_HealTarget = value; } }
		/// <summary>
		/// Actors inside the range collider that have params, each held once; PhysicalAtkDamage
		/// damages exactly these.
		/// </summary>
		List<cMbActor> m_RangeTargetList = new List<cMbActor> ();
		/// <summary>
		/// GameObjects inside the interval collider; a non-empty list lets attacks fire and blocks
		/// movement in checkMove.
		/// </summary>
		List<GameObject> m_IntervalTargetList = new List<GameObject>();
		/// <summary>
		/// Fractional remainder of each timer, keyed by param name, because the params are written
		/// back as ints.
		/// </summary>
		Dictionary<string, float> m_WaitFraction = new Dictionary<string, float>();
		public cMbActor Actor { get { return m_Actor; } }

		/// <summary>
		/// Each stat reads the base param of the same name and falls back to 0 when no params were
		/// found.
		/// </summary>
		public int MaxHP { get { return m_ActorParams != null ? m_ActorParams.getBaseParam ("MaxHP") : 0; } }
		public int Atk { get { return m_ActorParams != null ? m_ActorParams.getBaseParam("Atk") : 0; } }
		public int Int { get { return m_ActorParams != null ? m_ActorParams.getBaseParam("Int") : 0; } }
		public int Spd { get { return m_ActorParams != null ? m_ActorParams.getBaseParam("Spd") : 0; } }
		public int Agl { get { return m_ActorParams != null ? m_ActorParams.getBaseParam("Agl") : 0; } }
		public int Range { get { return m_ActorParams != null ? m_ActorParams.getBaseParam("Range") : 0; } }
		public int Interval { get { return m_ActorParams != null ? m_ActorParams.getBaseParam ("Interval") : 0; } }
		public int DownRate { get { return m_ActorParams != null ? m_ActorParams.getBaseParam("DownRate") : 0; } }
		public int HP { get { return m_ActorParams != null ? m_ActorParams.getBaseParam("HP") : 0; } }
		public int AccDmg { get { return m_ActorParams != null ? m_ActorParams.getBaseParam("AccDmg") : 0; } }

		public cMyActorParams(GameObject obj)
		{
			m_Actor = obj.GetComponent<cMbActor>();
			if( m_Actor != null ){
				cActorParams p = m_Actor.Params;
				if( p != null ){
					m_ActorParams = p;
				}
			}
		}

		/// <summary>
		/// Overwrites the base stats from unit info, resets AccDmg to 0 and copies the player's
		/// StageDiff into Difficulty.
		/// </summary>
		public void initialize( cUnitInfomation info )
		{
			if( m_ActorParams == null ){ return; }

			m_ActorParams.setBaseParam( "MaxHP", info.m_MaxHP );
			m_ActorParams.setBaseParam( "Atk", info.m_ATK );
			m_ActorParams.setBaseParam( "Int", info.m_INT );
			m_ActorParams.setBaseParam( "Spd", info.m_SPD );
			m_ActorParams.setBaseParam( "Agl", info.m_AGL );
			m_ActorParams.setBaseParam( "Range", info.m_Range );
			m_ActorParams.setBaseParam( "Interval", info.m_Interval );
			m_ActorParams.setBaseParam( "DownRate", info.m_DownRate );
			m_ActorParams.setBaseParam( "HP", info.m_HP );
			m_ActorParams.setBaseParam( "AccDmg", 0 );

			mbParamManager param = mbGameManager.getInstance().ParamManager;
			m_ActorParams.setBaseParam( "Difficulty", param.Player.StageDiff );
		}

		/// <summary>
		/// Same copy as the unit overload but from enemy info, so both sides use identical param
		/// names.
		/// </summary>
		public void initialize( cEnemyInfomation info )
		{
			if( m_ActorParams == null ){ return; }

			m_ActorParams.setBaseParam( "MaxHP", info.m_MaxHP );
			m_ActorParams.setBaseParam( "Atk", info.m_ATK );
			m_ActorParams.setBaseParam( "Int", info.m_INT );
			m_ActorParams.setBaseParam( "Spd", info.m_SPD );
			m_ActorParams.setBaseParam( "Agl", info.m_AGL );
			m_ActorParams.setBaseParam( "Range", info.m_Range );
			m_ActorParams.setBaseParam( "Interval", info.m_Interval );
			m_ActorParams.setBaseParam( "DownRate", info.m_DownRate );
			m_ActorParams.setBaseParam( "HP", info.m_HP );
			m_ActorParams.setBaseParam( "AccDmg", 0 );

			mbParamManager param = mbGameManager.getInstance().ParamManager;
			m_ActorParams.setBaseParam( "Difficulty", param.Player.StageDiff );
		}

		/// <summary>
		/// Ticks the three action cooldowns and the KnockBack timer in the same frame.
		/// </summary>
		public void updateWaitTime()
		{
			updateWaitTime( "WaitAttack" );
			updateWaitTime( "WaitMagic" );
			updateWaitTime( "WaitHeal" );

			updateWaitTime( "KnockBack" );
		}

		/// <summary>
		/// Wait timers tick down at 100 per second and clamp at 0, so a stored value of 150 expires
		/// after 1.5 seconds; the param holds the int part and the fraction is kept here.
		/// </summary>
		private void updateWaitTime( string param )
		{
			if( m_ActorParams == null ){ return; }
			float f = m_ActorParams.getBaseParam( param );
			float fraction;
			if( m_WaitFraction.TryGetValue( param, out fraction ) ){ f += fraction; }
			f -= Time.deltaTime * 100.0f; //1秒で100減っていく
			if( f < 0.0f ){ f = 0.0f; }
			// Example at 60 fps with a stored 150 and no fraction: 150 - 1.667 = 148.333, so 148
			// is written back and 0.333 kept, and the next frame starts from 148.333 rather than
			// 148.
			m_WaitFraction[ param ] = f - (int)(f);
			m_ActorParams.setBaseParam( param, (int)(f) );
		}

		/// <summary>
		/// Only objects whose cMbActor has non-null Params are recorded, and never twice;
		/// TargetCount is refreshed even when nothing was added.
		/// </summary>
		public void addTarget( GameObject obj )
		{
			cMbActor actor = obj.GetComponent<cMbActor>();
			if( actor != null ){
				cActorParams p = actor.Params;
				if( p != null && !m_RangeTargetList.Contains( actor ) ){ m_RangeTargetList.Add( actor ); }
			}
			updateTargetCount();
		}

		public void removeTarget( GameObject obj )
		{
			cMbActor actor = obj.GetComponent<cMbActor>();
			// Remove does nothing when the actor is not listed.
			m_RangeTargetList.Remove( actor );
			updateTargetCount();
		}

		private void updateTargetCount()
		{
			if( m_ActorParams == null ){ return; }
			m_ActorParams.setBaseParam( "TargetCount", m_RangeTargetList.Count );
		}

		/// <summary>
		/// Ready only when something is inside the interval and WaitAttack has run down to 0.
		/// </summary>
		public bool checkAtkPhysical()
		{
			if( m_ActorParams == null ){ return false; }
			if( m_IntervalTargetList.Count <= 0 ){ return false; }
			return m_ActorParams.getBaseParam( "WaitAttack" ) <= 0;
		}

		public void PhysicalAtk()
		{
			if( m_ActorParams == null ){ return; }
			// Runs the PhysicalAttack action on the actor's own params; damage is applied
			// separately by PhysicalAtkDamage against the range list.
			m_ActorParams.executeAction( "PhysicalAttack", m_ActorParams );
		}

		public void PhysicalAtkDamage()
		{
			if( m_ActorParams == null ){ return; }
			if( m_RangeTargetList.Count > 0 ){
				// Snapshot of the range list, e.g. two enemies in range give a two-element array
				// for PhysicalAttackDamage; nothing runs when the list is empty.
				cActorParams[] paramList = new cActorParams[m_RangeTargetList.Count];
				for( int i = 0; i < paramList.Length; i ++ ){
					paramList[i] = m_RangeTargetList[i].Params;
				}
				m_ActorParams.executeAction( "PhysicalAttackDamage", paramList );
			}
		}

		public bool checkAtkMagic()
		{
			if( m_ActorParams == null ){ return false; }
			if( m_IntervalTargetList.Count <= 0 ){ return false; }
			return m_ActorParams.getBaseParam( "WaitMagic" ) <= 0;
		}

		public void MagicAtk1()
		{
			if( m_ActorParams == null ){ return; }
			m_ActorParams.executeAction( "MagicAttack1", m_ActorParams );
		}
		/// <summary>
		/// Damage goes to the params the caller passes, not to the range list; skipped on null or
		/// empty input.
		/// </summary>
		public void MagicAtk1Damage( params cActorParams[] p )
		{
			if( p == null || p.Length <= 0 ){ return; }
			m_ActorParams.executeAction( "MagicAttack1Damage", p );
		}

		public void MagicAtk2()
		{
			if( m_ActorParams == null ){ return; }
			m_ActorParams.executeAction( "MagicAttack2", m_ActorParams );
		}
		/// <summary>
		/// Single-target variant; skipped when the target is null.
		/// </summary>
		public void MagicAtk2Damage( cActorParams p )
		{
			if( p == null ){ return; }
			m_ActorParams.executeAction( "MagicAttack2Damage", p );
		}

		public void Heal()
		{
			if( m_ActorParams == null ){ return; }
			m_ActorParams.executeAction( "Heal", m_ActorParams );
		}

		/// <summary>
		/// Does nothing until a target has been set through HealTarget.
		/// </summary>
		public void HealDamage()
		{
			if( m_HealTarget == null ){ return; }
			m_ActorParams.executeAction( "HealDamage", m_HealTarget.Params );
		}

		/// <summary>
		/// Unlike the attack checks, heal readiness ignores the interval list and depends only on
		/// WaitHeal.
		/// </summary>
		public bool checkHeal()
		{
			if( m_ActorParams == null ){ return false; }
			return m_ActorParams.getBaseParam( "WaitHeal" ) <= 0;
		}

		/// <summary>
		/// DownRate 0 disables knockback; otherwise it triggers once accumulated damage exceeds
		/// DownRate, e.g. DownRate 30 with AccDmg 31 returns true and with AccDmg 30 false. These
		/// reads use getParam, not getBaseParam.
		/// </summary>
		public bool checkKnockBack()
		{
			if( m_ActorParams == null ){ return false; }
			if( m_ActorParams.getParam( "DownRate" ) == 0.0f ){ return false; }

			return m_ActorParams.getParam( "AccDmg" ) > m_ActorParams.getParam( "DownRate" );
		}

		public bool isKnockBacking()
		{
			if( m_ActorParams == null ){ return false; }
			// KnockBack is a timer counted down by updateWaitTime; any positive value means the
			// actor is still being knocked back.
			return m_ActorParams.getParam( "KnockBack" ) > 0.0f;
		}

		public void KnockBack()
		{
			if( m_ActorParams == null ){ return; }
			if( checkKnockBack() ){ m_ActorParams.executeAction( "KnockBack", m_ActorParams ); }
		}

		public void BossBomb( string action )
		{
			// Targets every mbUnitInput in the scene, regardless of the range lists, and runs the
			// given action name on all of them at once.
			Object[]			units	= GameObject.FindObjectsOfType (typeof(mbUnitInput));
			cActorParams[]		targets	= new cActorParams[ units.Length ];

			for( int i = 0; i < units.Length; i ++ ){
				GameObject		obj		= (units[i] as mbUnitInput).gameObject;
				cMbActor		cActor	= obj.GetComponent<cMbActor> ();
				if( cActor == null ){
					continue;
				}
				targets[i] = cActor.Params;
			}

			m_ActorParams.executeAction( action, targets );
		}
	
		/// <summary>
		/// Null and already-listed objects are ignored.
		/// </summary>
		public void addIntervalTarget( GameObject obj )
		{
			if( obj == null ){ return; }
			if( !m_IntervalTargetList.Contains( obj ) ){
				m_IntervalTargetList.Add( obj );
			}
		}

		public void removeIntervalTarget( GameObject obj )
		{
			if( obj == null ){ return; }
			m_IntervalTargetList.Remove( obj );
		}

		/// <summary>
		/// Movement is allowed only while nothing is inside the interval.
		/// </summary>
		public bool checkMove()
		{
			if( m_ActorParams == null ){ return false; }
			return m_IntervalTargetList.Count <= 0;
		}

		public Vector3 GetNearTargetPos(Vector3 pos)
		{
			// Only targets closer than mbUIBattle_UnitMan.WIDTH count, and distance uses x and y
			// only, ignoring z.
			float         minDistance = mbUIBattle_UnitMan.WIDTH;
			Vector3       targetPos   = pos;
			// With no target close enough the result is the input with x set to 0, e.g. pos
			// (5,2,0) with an empty list returns (0,2,0).
			targetPos.x = 0;

			for( int i = 0; i < m_IntervalTargetList.Count; i ++ )
			{
				Vector3   enemyPos      = m_IntervalTargetList[ i ].gameObject.transform.position;
				float     distance      = Mathf.Sqrt((enemyPos.x - pos.x) * (enemyPos.x - pos.x) + (enemyPos.y - pos.y) * (enemyPos.y - pos.y));

				if (minDistance > distance)
				{
					targetPos       = enemyPos;
					minDistance     = distance;
				}
			}

			return targetPos;
		}
	
	}
}
