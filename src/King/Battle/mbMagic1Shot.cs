/*
 * Area magic shot that waits to touch a collider tagged Floor before firing. While it is alive,
 * trigger enter and exit events keep a list of opposing actors inside its collider. After landing,
 * the next Update passes all their parameters to MagicAtk1Damage in one call. It is destroyed
 * right after firing, or after three seconds if it never lands.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.

using UnityEngine;
using System.Collections.Generic;

using TallaVio.AUSTIN;
using TallaVio.AUSTIN.AssetBundle;
using TallaVio.AUSTIN.Binary;

using TallaVio.MechanicsBuilder;

namespace King.Battle
{
	// 魔法1を撃つオブジェクト
	public class mbMagic1Shot : aMbShot
	{
		bool m_IsLanded = false;
		List<cMbActor> m_ShotTargetList = new List<cMbActor>();

		// Use this for initialization
		new private void Start ()
		{
		}
		
		// Update is called once per frame
		new private void Update ()
		{
			base.Update ();
		}

		public override void initialize( cMyActorParams p, bool is_enemy )
		{
			base.initialize( p, is_enemy );
		}

		// 発射できるか判定
		protected override bool isFire()
		{
			return m_IsLanded;
		}
		
		// 発射する
		protected override void Fire()
		{
			// With no targets inside at landing nothing is damaged, yet the base still marks the
			// shot as fired and removes it.
			if( m_ShotTargetList.Count > 0 )
			{
				cActorParams[] targets = new cActorParams[ m_ShotTargetList.Count ];
				for( int i = 0; i < targets.Length; i++ )
				{
					targets[ i ] = m_ShotTargetList[ i ].Params;
				}

				ActorParams.MagicAtk1Damage( targets );
			}
		}

		// 寿命
		protected override bool isDead()
		{
			if( IsFired == true )
			{
				return true;
			}

			// Example: a shot born at Time.time 10.0 is removed on the first frame after 13.0,
			// unless it fired earlier.
			const float DEAD_TIME = 3.0f;
			return BirthTime + DEAD_TIME < Time.time;
		}
		
		void OnTriggerEnter2D( Collider2D coll )
		{
			mbColliderEvent	ce = coll.gameObject.GetComponent<mbColliderEvent>();

			// 地面に当たったかの判定.
			if( coll.gameObject.tag == "Floor" )
			{
				m_IsLanded = true;
				return;
			}

			if( ce != null )
			{
				bool isHit = false;
				// A player shot hits only Enemy colliders and an enemy shot hits only Unit
				// colliders; any other kind leaves isHit false.
				switch( ce.m_Chara )
				{
				case mbColliderEvent.eChara.Enemy:	// 敵.
					isHit = ( IsEnemy == false );
					break;
				case mbColliderEvent.eChara.Unit:	// 味方.
					isHit = ( IsEnemy == true );
					break;
				}

				if( isHit == true )
				{
					addTarget( coll.gameObject );
				}
			}
		}

		void OnTriggerExit2D( Collider2D coll )
		{
			// キャラ座標.
			mbColliderEvent	ce = coll.gameObject.GetComponent<mbColliderEvent>();

			if( ce != null )
			{
				removeTarget( coll.gameObject );
			}
		}

		// ターゲット追加.
		public void addTarget( GameObject obj )
		{
			// Actor 取得.
			var actor = obj.GetComponent<cMbActor>();

			if( actor != null )
			{
				// パラメータ取得.
				cActorParams	ap = actor.Params;

				if( ap != null )
				{
					if( m_ShotTargetList.Contains( actor ) == false )
					{
						m_ShotTargetList.Add( actor );	// 攻撃対象.
					}
				}
			}
		}

		// ターゲット削除.
		public void removeTarget( GameObject obj )
		{
			var actor = obj.GetComponent<cMbActor>();
			// List.Remove on an actor not in the list, or on null, just returns false.
			m_ShotTargetList.Remove( actor );
		}
	}
}
