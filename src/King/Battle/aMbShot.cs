/*
 * Base for one-shot battle effects. initialize records the owner's parameters, its side and its
 * spawn time, and moves the object to the owner. Each frame, Update asks the subclass isFire until
 * it first returns true, then calls Fire at most once. It destroys the object as soon as isDead
 * holds, and subclasses decide when to fire, what firing does and how long they live.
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
	// 撃つオブジェクトの継承用クラス
	public abstract class aMbShot : MonoBehaviour
	{
		cMyActorParams m_ActorParams	= null;
		float m_BirthTime 				= 0.0f;
		bool m_IsEnemy 					= false;
		bool m_IsFired 					= false;

		public cMyActorParams ActorParams
		{
			get { return m_ActorParams; }
			set { m_ActorParams = value; }
		}
		public float BirthTime
		{
			get { return m_BirthTime; }
		}
		public bool IsEnemy
		{
			get { return m_IsEnemy; }
		}
		public bool IsFired
		{
			get { return m_IsFired; }
		}

		public virtual void initialize( cMyActorParams p, bool is_enemy )
		{
			m_BirthTime  = Time.time;
			ActorParams	 = p;
			m_IsEnemy	 = is_enemy;

			// 位置設定.
			transform.position = p.Actor.gameObject.transform.position;
		}

		// Use this for initialization
		private void Start ()
		{
			m_IsFired = false;
		}
		
		// Update is called once per frame
		public void Update ()
		{
			// m_IsFired is set right after Fire, so a shot never fires twice. isDead is checked in
			// the same frame, so a subclass that returns IsFired is destroyed on the frame it
			// fires.
			if( m_IsFired == false && isFire() == true )
			{
				Fire();
				m_IsFired = true;
			}

			// 撃ち終わったら自分を削除する.
			if( isDead() == true )
			{
				Destroy( gameObject );
			}
		}

		// 発射できるか判定
		protected abstract bool isFire();
		// 発射する
		protected abstract void Fire();
		// 死亡するか
		protected abstract bool isDead();
	}
}
