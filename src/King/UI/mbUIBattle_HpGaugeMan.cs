/*
 * Shows an HP bar for each player unit and for the boss, keeps each bar at its owner's local
 * position, and fills its slider with HP over MaxHP. _Start runs a coroutine that waits for units
 * under m_UnitParent, builds one bar per unit, and then appends a hidden bar labeled 魔王 for each
 * enemy with the ID checked in InitBossHpGauge. EntryBoss records the boss input and shows that
 * last bar. Update moves and fills the bars only after the unit bars exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using TallaVio.AUSTIN.AssetBundle;

using King.Battle;

namespace King.UI
{
////////////////////////////////////////
// ユニットHPゲージマン
////////////////////////////////////////
public class mbUIBattle_HpGaugeMan : MonoBehaviour
{
	public Transform m_UnitParent;
	public Transform m_HpGaugeParent;

	/// <summary>
	/// Unit i pairs with bar i; bars past this array's length follow the boss.
	/// </summary>
	private mbUnitInput[] m_UnitInputs;
	mbEnemyInput m_BossInput;
	
	private List<GameObject> m_HpGaugeList;

	public void _Start(cAssetBundle abUI)
	{
		m_HpGaugeList = new List<GameObject>();
		StartCoroutine(InitHpGauge(abUI));
	}

	public void End()
	{
		foreach (Transform obj in m_HpGaugeParent.transform)
		{
			Destroy(obj.gameObject);
		}
	}

	IEnumerator InitHpGauge(cAssetBundle abUI)
	{
		// Units are spawned elsewhere, so this waits frame by frame for the first child; the child
		// count is read once after that.
		while (m_UnitParent.childCount == 0)
		{
			yield return null;
		}
		m_UnitInputs = new mbUnitInput[m_UnitParent.childCount];
		for (int i = 0; i < m_UnitParent.childCount; i++)
		{
			m_HpGaugeList.Add(SetObj(Instantiate(abUI.getObjectFromName("UIBattle_UnitHpBar.prefab")) as GameObject, m_HpGaugeParent));
			m_UnitInputs[i] = m_UnitParent.GetComponentsInChildren<mbUnitInput>()[i];
			m_HpGaugeList[i].GetComponentInChildren<Text>().text = m_UnitInputs[i].GetUnitName();
		}
		// Draw-order table with four entries, one per possible unit bar. It is the same order the
		// unit manager uses for unit sorting layers.
		int[] drowNum = new int[4]{4,1,3,2};
		for (int i = 0; i < m_HpGaugeList.Count; i++)
		{
			m_HpGaugeList[i].transform.SetSiblingIndex(drowNum[i] - 1);
		}
		InitBossHpGauge(abUI);

		UpdatePos();
	}

	void InitBossHpGauge(cAssetBundle abUI)
	{
		// Reads the enemy manager's info array, which must already be filled when the units
		// appear.
		mbUIBattle_EnemyMan em = FindObjectOfType(typeof(mbUIBattle_EnemyMan)) as mbUIBattle_EnemyMan;
		foreach(cEnemyInfomation info in em.m_EnemyInfo)
		{
			if(info.m_ID != 40001)
			{
				continue;
			}
			m_HpGaugeList.Add(SetObj(Instantiate(abUI.getObjectFromName("UIBattle_UnitHpBar.prefab")) as GameObject, m_HpGaugeParent));
			m_HpGaugeList[m_HpGaugeList.Count - 1].GetComponentInChildren<Text>().text = "魔王";
			m_HpGaugeList[m_HpGaugeList.Count - 1].SetActive(false);
		}
	}
	
	public void EntryBoss(mbEnemyInput bossInput)
	{
		m_BossInput = bossInput;
		StartCoroutine(InitBossHp());
	}
	
	IEnumerator InitBossHp()
	{
		// An empty list means the gauges are not made yet, so it waits as for a missing list.
		while (m_HpGaugeList == null || m_HpGaugeList.Count == 0 || m_HpGaugeList[m_HpGaugeList.Count - 1] == null)
		{
			yield return null;
		}
		// The boss bar is the last one added, so showing the last bar shows it.
		m_HpGaugeList[m_HpGaugeList.Count - 1].SetActive(true);
	}
	
	private GameObject SetObj(GameObject obj, Transform parent)
	{
		obj.transform.SetParent(parent);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.SetActive(true);
		return obj;
	}

	void UpdatePos()
	{
		for (int i = 0; i < m_HpGaugeList.Count; i++)
		{
			// Bars past the unit count follow the boss, and stay where they are until EntryBoss
			// sets it.
			if(i < m_UnitInputs.Length)
			{
				if (m_UnitInputs[i] == null)
				{
					continue;
				}
				// ずれが発生するので一時的に
				Vector3 pos = m_UnitInputs[i].transform.localPosition;
				// ユニットの座標へ
				m_HpGaugeList[i].transform.localPosition = new Vector3(pos.x,pos.y,0f);
			}
			else if (m_BossInput != null)
			{
				Vector3 pos = m_BossInput.transform.localPosition;
				m_HpGaugeList[i].transform.localPosition = new Vector3(pos.x,pos.y,0f);
			}
		}
	}

	void UpdateGauge()
	{
		for (int i = 0; i < m_HpGaugeList.Count; i++)
		{
			if (i < m_UnitInputs.Length)
			{
				if (m_UnitInputs[i] == null)
				{
					// A destroyed unit compares equal to null, so its bar is hidden instead of
					// updated.
					if (m_HpGaugeList[i] != null)
					{
						if (m_HpGaugeList[i].activeSelf)
							m_HpGaugeList[i].SetActive(false);
					}
					continue;
				}
				Slider slider = m_HpGaugeList[i].GetComponentInChildren<Slider>();
				// The cast to float makes a unit at 30 of 120 HP give 0.25, where integer division
				// would give 0.
				float value = (float)m_UnitInputs[i].HP / (float)m_UnitInputs[i].MaxHP;
				slider.value = value;
			}
			else if (m_BossInput != null)
			{
				m_HpGaugeList[i].GetComponentInChildren<Slider>().value = (float)m_BossInput.HP / (float)m_BossInput.MaxHP;
			}
		}
	}

	private void Update()
	{
		// m_UnitInputs stays null until the coroutine has found units and built their bars.
		if (m_UnitInputs == null)
		{
			return;
		}
		if (m_HpGaugeList == null)
		{
			return;
		}

		UpdatePos();
		UpdateGauge();
	}
}
}
