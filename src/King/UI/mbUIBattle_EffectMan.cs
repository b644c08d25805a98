/*
 * Keeps one hidden template per effect prefab name, loaded from an asset bundle in _Start and
 * indexed by eEffKind's integer value. CreateEff clones a template under m_Parent on the Effect
 * layer, and by default destroys the clone after one second. CalculationEffPos and
 * CalculationObjPos map points between the main camera and the effect camera through m_Canvas.
 * PlayBeam and PlayMeteor keep a shot object pinned to an effect's inner child until the shot is
 * destroyed, then remove the effect. End destroys the templates and every child of m_Parent except
 * Floor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TallaVio.AUSTIN.AssetBundle;
using UnityEngine.UI;
namespace King.UI
{
	public class mbUIBattle_EffectMan : MonoBehaviour 
	{
		//戦闘演出マネージャー
		private bool m_isStartDone=false;
		/// <summary>
		/// The position of each name must match the integer value of its eEffKind member, because
		/// both _Start and CreateEff use that value as the index.
		/// </summary>
		private static readonly string[] m_PrefabNames = new string[] 
        {
            "eff_Hit_01"
            ,"eff_Lose_01"//攻撃後、残基ダメージなら撤退
            ,"eff_Beam_01"//魔王への攻撃後（撃破）
            ,"eff_Call_01"
            ,"eff_Satan_Aura_01"

			,"eff_BossLose_01"//トドメを刺した時
			,"eff_Meteor_01"
			,"eff_Meteor_02"
			,"eff_Meteor_03"
			,"eff_Attack_01"
			,"eff_Attack_02"

			,"eff_Attack_03"
			,"eff_EnemyAttack_01"//敵の攻撃（小）
			,"eff_EnemyAttack_02"//敵の攻撃（中）
			,"eff_Heal_01"//HP回復1
			,"eff_Heal_02"//HP回復2
		
			,"eff_Heal_03"//HP回復3
			,"eff_GodBeam_01"//残基撃破時
			,"eff_Barrier_blue"//バフ　青
			,"eff_Barrier_yellow"//バフ　黄
			,"eff_Barrier_green"//バフ　緑

			,"eff_Barrier_red"//デバフ　赤
		};
		public GameObject m_Parent;
		public Camera m_MainCam;
		public Camera m_EffCam;
		public Canvas m_Canvas;
        /// <summary>
        /// Slot i holds the template for the eEffKind value i. A slot stays null if no enum member
        /// has that value, and CreateEff returns null for it.
        /// </summary>
        private GameObject[] m_Eff = new GameObject[m_PrefabNames.Length];
		public static string[] PrefabNames{
			get{return m_PrefabNames;}
		}

		public void _Start(cAssetBundle ab)
		{
			foreach(eEffKind eff in System.Enum.GetValues (typeof(eEffKind)))
			{
				// Enum members whose value is past the name list get no template, so a longer enum
				// does not throw here.
				if((int)eff >= m_PrefabNames.Length){
					continue;
				}

				string objName = m_PrefabNames[(int)eff];
				GameObject obj = Instantiate(ab.getObjectFromName(objName)) as GameObject;
				obj.SetActive(false);

				m_Eff[(int)eff] = obj;
			}
			m_isStartDone = true;
		}
		void Update () 
		{
			if(!m_isStartDone)
				return;
		}
		public void End()
		{
			m_isStartDone = false;
			foreach(GameObject obj in m_Eff)
			{
				Destroy(obj);
			}

			foreach(Transform child in m_Parent.transform)
			{
				// The child named Floor is kept so the battle area survives End.
				if(child.name == "Floor")continue;
				Destroy (child.gameObject);
			}
		}
		//エフェクトの生成
		// 使用後の削除は使うほうでやってください
        public GameObject CreateEff(eEffKind kind,bool isDestory = true)
		{
			// kind must be below the name count, or the index throws before the null check.
			GameObject original = m_Eff[(int)kind];
			if(original == null){
				return null;
			}
			GameObject created = GameObject.Instantiate(original);
			// worldPositionStays false keeps the prefab's local position, rotation and scale
			// relative to m_Parent.
			created.transform.SetParent(m_Parent.transform,false);
			Transform[] children = created.GetComponentsInChildren<Transform>();
			foreach(Transform t in children){
				t.gameObject.layer = LayerMask.NameToLayer("Effect");
			}
			created.SetActive(true);
			//自己削除
			if(kind != eEffKind.BossAura && isDestory)
				StartCoroutine(Alive(created));
			return created;
		}
		//エフェクトを持ってくる
		public Vector3 CalculationEffPos(Vector2 pos)
		{
			Vector2 effPos;
			// Main-camera world point to screen pixels, then to a local point in the canvas rect
			// as seen by the effect camera; z is set to 0.
			Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(m_MainCam, pos);
			RectTransformUtility.ScreenPointToLocalPointInRectangle(
                  m_Canvas.gameObject.GetComponent<RectTransform>(), screenPos,
                  m_EffCam, out effPos);
			return new Vector3(effPos.x, effPos.y,0);
		}
		//オブジェクトを持ってくる
		public Vector3 CalculationObjPos(Vector2 effPos)
		{
			Vector2 objPos;
			// The reverse of CalculationEffPos: effect-camera world point to screen, then to a
			// canvas local point as seen by the main camera.
			Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(m_EffCam, effPos);
			RectTransformUtility.ScreenPointToLocalPointInRectangle(
                  m_Canvas.gameObject.GetComponent<RectTransform>(), screenPos,
                  m_MainCam, out objPos);
			return new Vector3(objPos.x,objPos.y,0);
		}
		IEnumerator Alive(GameObject obj)
		{
			// The one-second lifetime given to every auto-destroyed clone.
			yield return new WaitForSeconds(1.0f);
			Destroy (obj);
		}
		//ビーム演出用
		public void PlayBeam(GameObject eff,GameObject shot)
		{
			StartCoroutine(BeamEff(eff,shot));
		}
		IEnumerator BeamEff(GameObject eff,GameObject shot)
		{
			// The first follow step runs one frame later. The effect must have a child with its
			// own child, whose position is tracked.
			yield return null;
			while(shot != null)
			{
				Vector3 effPos = eff.transform.GetChild(0).GetChild(0).transform.position;
				shot.transform.position = CalculationObjPos(new Vector2(effPos.x, effPos.y));

				shot.transform.localPosition = 
					new Vector3(shot.transform.localPosition.x - 60, shot.transform.localPosition.y, 0);
				yield return null;
			}
			DestroyObject(eff);
		}
		//隕石演出用
		public void PlayMeteor(GameObject eff,GameObject shot)
		{
			StartCoroutine(MeteorEff(eff,shot));
		}
		IEnumerator MeteorEff(GameObject eff,GameObject shot)
		{
			yield return null;
			while(shot != null)
			{
				Vector3 effPos = eff.transform.GetChild(0).GetChild(0).transform.position;
				shot.transform.position = CalculationObjPos(new Vector2(effPos.x, effPos.y));

				shot.transform.localPosition = 
					new Vector3(shot.transform.localPosition.x , shot.transform.localPosition.y, 0);
				yield return null;
			}
			DestroyObject(eff);
		}

		//破棄用のメソッド
		public void DestroyEff(GameObject obj)
		{
			Destroy(obj);
		}
	}
}
