/*
 * Heal effect built on aMbShot. It is ready to fire on its first Update and calls HealDamage on
 * the owner's parameters once. It is destroyed in that same Update, because its lifetime ends as
 * soon as it has fired.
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
	// ヒールを撃つオブジェクト
	public class mbHealShot : aMbShot
	{
		// Use this for initialization
		new private void Start () {
		}
		
		// Update is called once per frame
		new private void Update () {
			base.Update ();
		}

		public override void initialize( cMyActorParams p, bool is_enemy )
		{
			base.initialize( p, is_enemy );

			// 位置設定.
			transform.position = p.Actor.gameObject.transform.position;
		}

		// 発射できるか判定
		protected override bool isFire()
		{
			return true;
		}
		
		// 発射する
		protected override void Fire()
		{
			ActorParams.HealDamage();
		}

		// 寿命
		protected override bool isDead()
		{
			return IsFired;
		}
	}
}
