/*
 * Relays 2D trigger contacts between tagged colliders to the unit or enemy input component in the
 * parents. Each collider carries an eChara role, and on enter and exit the roles of both colliders
 * decide which list changes: Range colliders add or remove opposing bodies as attack targets,
 * Interval colliders do the same for interval targets, and a unit Interval collider meeting an
 * ally Unit body on the same layer adds or removes a heal target. Body roles react to nothing
 * themselves and only identify the character to other colliders.
 */
using UnityEngine;

namespace King.Battle
{
	public class mbColliderEvent : MonoBehaviour
	{
		/// <summary>
		/// Unit and Enemy mark a character's body; the Range and Interval roles mark detector
		/// colliders that report to the input component found with GetComponentInParent.
		/// </summary>
		public enum eChara
		{
			None,
			Unit,
			UnitRange,
			UnitInterval,
			Enemy,
			EnemyRange,
			EnemyInterval,
		};

		[SerializeField]
		public eChara  m_Chara                = eChara.None;

		#region 当たり判定処理
		void OnTriggerEnter2D(Collider2D coll)
		{
			// コリジョン取得
			mbColliderEvent col = coll.gameObject.GetComponent<mbColliderEvent>();
			// Colliders without this component are ignored.
			if( col == null ){
				return;
			}

			//味方と味方のあたり判定
			if( this.gameObject.layer == coll.gameObject.layer )
			{
				if( m_Chara == eChara.UnitInterval &&
					col.m_Chara == eChara.Unit )
				{
					//範囲キャラがユニットならば
					mbUnitInput unitIn = GetComponentInParent<mbUnitInput>();
					unitIn.AddHealTarget( col.gameObject );
				}
				return;
			}

			//敵と味方のあたり判定
			switch( m_Chara )
			{
				default:
				case eChara.None:
					break;
				case eChara.Unit:
					break;
				case eChara.UnitRange:
					if(col.m_Chara == eChara.Enemy)
					{
						mbUnitInput unitIn = GetComponentInParent<mbUnitInput>();
						if( unitIn != null ){
							unitIn.addTarget( col.gameObject );
						}
					}
					break;
				case eChara.UnitInterval:
					if(col.m_Chara == eChara.Enemy)
					{
						mbUnitInput unitIn = GetComponentInParent<mbUnitInput>();
						if( unitIn != null ){
							unitIn.addIntervalTarget( col.gameObject );
						}
					}
					break;
				case eChara.Enemy:
					break;
				case eChara.EnemyRange:
					if(col.m_Chara == eChara.Unit)
					{
						mbEnemyInput enemyIn = GetComponentInParent<mbEnemyInput>();
						if( enemyIn != null ){
							enemyIn.addTarget( col.gameObject );
						}

					}
					break;
				case eChara.EnemyInterval:
					if(col.m_Chara == eChara.Unit)
					{
						mbEnemyInput enemyIn = GetComponentInParent<mbEnemyInput>();
						if( enemyIn != null ){
							enemyIn.addIntervalTarget( col.gameObject );
						}

					}
					break;
			}
		}

		/// <summary>
		/// Mirrors OnTriggerEnter2D: each pair that added an object on enter removes the same
		/// object on exit, keeping the lists in step.
		/// </summary>
		void OnTriggerExit2D(Collider2D coll)
		{
			// コリジョン取得
			mbColliderEvent col = coll.gameObject.GetComponent<mbColliderEvent>();
			if( col == null ){
				return;
			}

			// Leaving an ally body drops it as a heal target.
			if( this.gameObject.layer == coll.gameObject.layer )
			{
				if( m_Chara == eChara.UnitInterval && col.m_Chara == eChara.Unit )
				{
					//範囲キャラがユニットならば
					mbUnitInput unitIn = GetComponentInParent<mbUnitInput>();
					unitIn.RemoveHealTarget( col.gameObject );
				}
				return;
			}

			switch( m_Chara )
			{
				default:
				case eChara.None:
					break;
				case eChara.Unit:
					break;
				case eChara.UnitRange:
					if(col.m_Chara == eChara.Enemy)
					{
						mbUnitInput unitIn = GetComponentInParent<mbUnitInput>();
						if( unitIn != null ){
							unitIn.removeTarget( col.gameObject );
						}
					}
					break;
				case eChara.UnitInterval:
					if(col.m_Chara == eChara.Enemy)
					{
						mbUnitInput unitIn = GetComponentInParent<mbUnitInput>();
						if( unitIn != null ){
							unitIn.removeIntervalTarget( col.gameObject );
						}
					}
					break;

				case eChara.Enemy:
					break;
				case eChara.EnemyRange:
					if(col.m_Chara == eChara.Unit)
					{
						mbEnemyInput enemyIn = GetComponentInParent<mbEnemyInput>();
						if( enemyIn != null ){
							enemyIn.removeTarget( col.gameObject );
						}
					}
					break;
				case eChara.EnemyInterval:
					if(col.m_Chara == eChara.Unit)
					{
						mbEnemyInput enemyIn = GetComponentInParent<mbEnemyInput>();
						if( enemyIn != null ){
							enemyIn.removeIntervalTarget( col.gameObject );
						}
					}
					break;
			}
		}
		#endregion
	}
}
