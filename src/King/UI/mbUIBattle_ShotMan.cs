/*
 * Keeps one hidden template per shot kind, loaded from the asset bundle under the kind's name, and
 * clones it on demand. _Start must run before createShot, which returns null for a kind with no
 * template; End destroys the templates.
 */
using UnityEngine;
using System;

using TallaVio.AUSTIN.AssetBundle;

using King.Battle;

namespace King.UI
{
	////////////////////////////////////////
	// 戦闘UI ショットマン
	////////////////////////////////////////
	public class mbUIBattle_ShotMan : MonoBehaviour
	{
		public GameObject m_Parent;

		/// <summary>
		/// This is indexed by eShotKind, so it holds one slot for every kind below Max.
		/// </summary>
		private GameObject[] m_Shot = new GameObject[(int)eShotKind.Max];

		private bool m_isStartDone;
		
		public void _Start(cAssetBundle ab)
		{
			
			foreach(eShotKind kind in Enum.GetValues(typeof(eShotKind)))
			{
				// Maxはスキップ
				if((int)kind >= (int)eShotKind.Max)
				{
					continue;
				}
				
				GameObject prefab = Instantiate(ab.getObjectFromName(string.Format("{0}.prefab",kind.ToString()))) as GameObject;
				
				// 生成したら邪魔なので非表示
				prefab.SetActive(false);
				
				m_Shot[(int)kind] = prefab;
			}
			
			m_isStartDone = true;
		}
		
		private void Update()
		{
			if (!m_isStartDone)
			{
				return;
			}
		}
		
		public void End()
		{
			m_isStartDone = false;
			foreach (GameObject obj in m_Shot)
			{
				Destroy(obj);
			}
		}
		
		public GameObject createShot(eShotKind kind,cMyActorParams p,bool is_enemy)
		{
			// kind must be below Max, the length of the array.
			GameObject prefab = m_Shot[(int)kind];
			if(prefab == null){ return null; }

			// シーンに配置
			GameObject shot = Instantiate(prefab);
			
			aMbShot action = shot.GetComponent<aMbShot>();
			
			shot.transform.SetParent(m_Parent.transform,false);	// ※自分の行列を保ったまま親のオブジェクトスペースに変更し,かつ親の子になる

			// The clone is still inactive like its template, so initialize gives the shot its
			// parameters before it becomes active.
			action.initialize(p,is_enemy);
			
			shot.SetActive(true);

			return shot;
		}
	}
}
