/*
 * Builds the player party for a battle and hands its results back. InitSet copies the party's
 * non-empty slots into m_UnitInfo. _Start spawns a unit with a job- and gender-specific model for
 * each one with HP above zero, and StartBattle releases the units and enables the bomb button. End
 * writes each unit's dead flag and the summed damage and recovery into the home scene's battle
 * data, then destroys the units; IsGameOver checks whether any unit object remains.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using TallaVio.AUSTIN.AssetBundle;
using Anima2D;

using King.Common;
using King.Battle;
using King.Home;

namespace King.UI
{
////////////////////////////////////////
// 戦闘UI ユニットマン
////////////////////////////////////////
public class mbUIBattle_UnitMan : MonoBehaviour
{
	public const float WIDTH = 852f;
	public const float WIDTH_DISTANCE = 100f;

	/// <summary>
	/// Indexed by the unit's position in m_UnitInfo, so it needs one point per party unit.
	/// </summary>
	[SerializeField][Tooltip("勇者出撃ポイント")] public Vector3[] m_UnitStartPointList;
	[SerializeField][Tooltip("勇者の情報")] public cUnitInfomation[] m_UnitInfo;
	public Transform m_UnitParent;

	private bool m_isStartDone;

	/// <summary>
	/// ユニットAIの情報を初期化
	/// </summary>
	/// <param name="unitParty"></param>
	public void InitSet(cUnitParty unitParty)
	{
		// A null party returns at once and keeps the existing m_UnitInfo.
		if(unitParty == null)
		{
			return;
		}

		int unitTotalCount = 0;
		// Only non-null units are counted; the loop below skips the empty slots, so info i is the
		// i-th unit of the list.
		foreach (cUnit unit in unitParty.m_UnitList)
		{
			if (unit != null)
				unitTotalCount++;
		}

		m_UnitInfo = new cUnitInfomation[unitTotalCount];
		// n walks the party list and skips empty slots. For [A, null, B], i 0 takes A at n 0; then
		// n becomes 1, hits null and moves to 2, so i 1 takes B.
		for (int i = 0, n = 0; i < m_UnitInfo.Length; i ++, n ++)
		{
			while (unitParty.m_UnitList[n] == null)
				n++;
			m_UnitInfo[i] = new cUnitInfomation();
			m_UnitInfo[i].m_Name = unitParty.m_UnitList[n].Name;
			m_UnitInfo[i].m_ID = unitParty.m_UnitList[n].Serial;
			m_UnitInfo[i].m_Level = unitParty.m_UnitList[n].Level;
			m_UnitInfo[i].m_Job = unitParty.m_UnitList[n].Job;
			m_UnitInfo[i].m_MaxHP = unitParty.m_UnitList[n].FixdHP;
			// Dead units keep their full MaxHP but start at 0 HP, so _Start skips them and End
			// marks them dead again.
			m_UnitInfo[i].m_HP = unitParty.m_UnitList[n].isDead ? 0 : unitParty.m_UnitList[n].FixdHP;
			m_UnitInfo[i].m_ATK = unitParty.m_UnitList[n].FixdATK;
			m_UnitInfo[i].m_INT = unitParty.m_UnitList[n].FixdINT;
			m_UnitInfo[i].m_SPD = unitParty.m_UnitList[n].FixdSPD;
			m_UnitInfo[i].m_AGL = unitParty.m_UnitList[n].FixdAGL;
			m_UnitInfo[i].m_Range = unitParty.m_UnitList[n].FixdRange;
			m_UnitInfo[i].m_Interval = unitParty.m_UnitList[n].FixdInterval;
			m_UnitInfo[i].m_DownRate = unitParty.m_UnitList[n].DownRate;
			m_UnitInfo[i].isMan = unitParty.m_UnitList[n].isMan;
			m_UnitInfo[i].m_Weapon = unitParty.m_UnitList[n].WeaponID;
			m_UnitInfo[i].m_Armor = unitParty.m_UnitList[n].ArmorID;
		}
	}

	public void _Start(cAssetBundle abP, cAssetBundle abU1, cAssetBundle abU2, cAssetBundle abU3, cAssetBundle abWeapon)
	{
		// Sorting-layer suffix per unit index: unit 0 draws on Unit4, 1 on Unit1, 2 on Unit3 and 3
		// on Unit2. The table has four entries, so it covers up to four units.
		int[] order = new int[4] { 4, 1, 3, 2 };
		
		for (int i = 0; i < m_UnitInfo.Length; i++)
		{
			if (m_UnitInfo[i].m_HP <= 0)
			{
				// Dead units are skipped but keep their index, so the other units keep their own
				// start point and layer.
				continue;
			}
			GameObject unit = Instantiate(abP.getObjectFromName(string.Format("Unit{0:D4}.prefab", (int)m_UnitInfo[i].m_Job))) as GameObject;
			unit.transform.SetParent(m_UnitParent);
			unit.transform.localPosition = m_UnitStartPointList[i];
			unit.transform.localScale = Vector3.one;
			unit.transform.localRotation = Quaternion.identity;
			
			GameObject model;
			// Jobs other than Warrior and Magician use the priest model from abU3.
			switch (m_UnitInfo[i].m_Job)
			{
			case eUnitJob.Warrior:
				model = Instantiate(abU1.getObjectFromName(m_UnitInfo[i].isMan ? "Sword_m.prefab" : "Sword_w.prefab")) as GameObject;
				break;
			case eUnitJob.Magician:
				model = Instantiate(abU2.getObjectFromName(m_UnitInfo[i].isMan ? "Magic_m.prefab" : "Magic_w.prefab")) as GameObject;
				break;
			case eUnitJob.Priest:
			default:
				model = Instantiate(abU3.getObjectFromName(m_UnitInfo[i].isMan ? "priest_m.prefab" : "priest_w.prefab")) as GameObject;
				break;
			}
			model.transform.SetParent(unit.transform.GetChild(0));
			model.transform.localPosition = Vector3.zero;
			model.transform.localScale = new Vector3(27f, 27f, 27f);
			model.transform.localRotation = Quaternion.identity;
			
			changeWeapon(model, m_UnitInfo[i], abWeapon);
			
			SpriteMeshInstance[] meshes = model.GetComponentsInChildren<SpriteMeshInstance>();
			foreach (SpriteMeshInstance mesh in meshes)
			{
				mesh.sortingLayerID = SortingLayer.NameToID(string.Format("Unit{0}", order[i]));
			}

			// The input gets this unit's info and starts walking; StartBattle later clears
			// m_IsStartWait.
			mbUnitInput input = unit.GetComponent<mbUnitInput>();
			input.SetUnitInfo(m_UnitInfo[i], eMoveState.Walk);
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

	public void StartBattle()
	{
		mbUnitInput[] inputs = m_UnitParent.GetComponentsInChildren<mbUnitInput>();
		foreach(mbUnitInput input in inputs)
		{
			input.m_IsStartWait = false;
		}

		// 爆弾ボタンを有効に
		mbBombButton btn = (FindObjectOfType(typeof(mbBombButton)) as mbBombButton);
		// The bomb button is optional; with none in the scene, only the units are released.
		if(btn != null)
		{
			btn.setEnableButton();
		}
	}
	
	public void Result()
	{
		mbUnitInput[] inputs = m_UnitParent.GetComponentsInChildren<mbUnitInput>();
		
		foreach (mbUnitInput input in inputs)
		{
			input.ResultMotion();
		}

		RemoveBombBtn();
	}

	public void RemoveBombBtn()
	{
		// 爆弾ボタンを消す
		mbBombButton btn = (FindObjectOfType(typeof(mbBombButton)) as mbBombButton);
		if(btn != null)
		{
			// Only disables interaction; the button object stays.
			btn.GetComponent<Button>().interactable = false;
		}
	}

	/// <summary>
	/// partyNum selects the entry party in the home scene's battle data. It must be the party
	/// passed to InitSet, since slots are matched to m_UnitInfo by order.
	/// </summary>
	public void End(int partyNum)
	{
		m_isStartDone = false;
		// UnitMan削除の前に死亡フラグを格納
		if(mbSceneControllerHome.BattleData != null)
		{
			for (int i = 0, n = 0; i < mbSceneControllerHome.BattleData.m_EntryParty[partyNum].m_UnitList.Length; i++)
			{
				// Empty slots are skipped without advancing n.
				if (mbSceneControllerHome.BattleData.m_EntryParty[partyNum].m_UnitList[i] == null)
				{
					continue;
				}
				// m_UnitInfo holds the party's units in order without the empty slots, as InitSet
				// copied them, so n counts the units passed.
				mbSceneControllerHome.BattleData.m_EntryParty[partyNum].m_UnitList[i].SetDead(m_UnitInfo[n++].m_HP == 0);
			}
		}
		// Totals come only from unit objects still under m_UnitParent when End runs.
		int totalDamage = 0;
		int totalRecavary = 0;
		foreach (Transform obj in m_UnitParent)
		{
			totalDamage += obj.GetComponent<mbUnitInput>().TotalDamage;
			totalRecavary += obj.GetComponent<mbUnitInput>().TotalRecavary;
			// Destroy is deferred to the end of the frame, so IsGameOver still sees these children
			// until then.
			Destroy(obj.gameObject);
		}
		if(mbSceneControllerHome.BattleData != null)
		{
			mbSceneControllerHome.BattleData.AddTotalDamage(totalDamage);
			mbSceneControllerHome.BattleData.AddTotalRecovery(totalRecavary);
		}

	}

	public bool IsGameOver()
	{
		// True when no unit object is left under m_UnitParent, which includes a party whose units
		// all started dead.
		return m_UnitParent.childCount == 0;
	}

	/// <summary>
	/// 武器の差し替え
	/// </summary>
	/// <param name="model">変更するモデル</param>
	/// <param name="info">着せかえる武器</param>
	void changeWeapon(GameObject model , cUnitInfomation info , cAssetBundle abWeapon)
	{
		// Models without an mbWeaponInfo keep the weapon built into their prefab.
		mbWeaponInfo item = model.GetComponent<mbWeaponInfo>();

		if(item == null)
		{
			return;
		}

		item.changeWeapon(info, abWeapon);
	}


	// 武器メッシュを取得
	public string[] getWeaponMeshList()
	{
		// Lists each distinct weapon mesh named by the units' weapon form data, in first-seen
		// order; returns null when there is no parameter manager.
		mbParamManager param_man = mbGameManager.getInstance().ParamManager;
		if(param_man == null){ return null; }
		
		List<string> mesh_list = new List<string>();
		foreach(cUnitInfomation info in m_UnitInfo)
		{
			if(info == null){ continue; }
			cEquipData equip = param_man.GetEquipData(info.m_Weapon);
			cWeaponFormData form = param_man.GetWeaponFormData(equip);
			if(form != null && !mesh_list.Contains(form._mesh))
			{
				mesh_list.Add(form._mesh);
			}
		}
		return mesh_list.ToArray();
	}
}
}
