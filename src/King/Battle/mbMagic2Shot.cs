/*
 * Single-target magic shot. initialize clones the owner's range collider object beside the shot.
 * On the first Update after an opposing actor enters the shot's trigger, it calls MagicAtk2Damage
 * on that actor and ends the shot. If the clone leaves the shot's trigger first, the shot dies
 * without firing, and OnDestroy removes the clone with it.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.

using UnityEngine;

using TallaVio.AUSTIN;
using TallaVio.AUSTIN.AssetBundle;
using TallaVio.AUSTIN.Binary;

using TallaVio.MechanicsBuilder;

namespace King.Battle
{
	// 魔法2を撃つオブジェクト
	public class mbMagic2Shot : aMbShot
	{
		cMbActor m_HitTarget	= null;		// 1体のみ.
		GameObject m_RangeObject= null;		// 攻撃範囲.
		bool m_IsAway			= false;	// 退避されたか.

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

			// 判定用作成.
			mbUnitInput ui = p.Actor.gameObject.GetComponent<mbUnitInput>();
			if( ui != null )
			{
				// 攻撃範囲生成.
				m_RangeObject = Instantiate( ui.m_RangeCollider.gameObject );
				// Passing false keeps the clone's local transform, so its world position is copied
				// from the original just after.
				m_RangeObject.transform.SetParent( transform.parent, false );

				// 位置設定.
				m_RangeObject.transform.position = ui.m_RangeCollider.transform.position;
			}
		}

		private void OnDestroy()
		{
			if( m_RangeObject != null )
			{
				Destroy( m_RangeObject );
			}
		}

		// 発射できるか判定
		protected override bool isFire()
		{

			return (m_HitTarget != null);
		}
		
		// 発射する
		protected override void Fire()
		{
			ActorParams.MagicAtk2Damage( m_HitTarget.Params );
		}

		// 寿命
		protected override bool isDead()
		{
			if( IsFired == true )
			{
				return true;
			}

			return m_IsAway;
		}
		
		void OnTriggerEnter2D( Collider2D coll )
		{
			mbColliderEvent	ce = coll.gameObject.GetComponent<mbColliderEvent>();

			if( ce != null )
			{
				bool isHit = false;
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
					// A later qualifying enter overwrites the target, so the most recent one
					// before firing is hit. If that object has no cMbActor, the field becomes null
					// and the shot keeps waiting.
					m_HitTarget= ce.GetComponent<cMbActor>();
				}
			}
		}

		void OnTriggerExit2D( Collider2D coll )
		{
			if( coll.gameObject == m_RangeObject )
			{
				m_IsAway = true;
			}
		}
	}
}
