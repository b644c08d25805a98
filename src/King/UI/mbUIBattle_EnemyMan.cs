/*
 * Spawns and tracks the enemy side of a battle. InitSet expands an entry list into one
 * cEnemyInfomation per enemy, and _Start instantiates those with no entry condition and holds them
 * waiting. StartBattle releases them and starts the Update clock, and from then on EnemyEntry
 * spawns the rest as their time or kill-count condition is met, using kills reported through
 * AddKillCount. InstantiateEnemy is shared by both spawn paths and lends non-Zako enemies one of
 * four sorting layers, which ClearSorting gives back. IsWin, Result and End close the battle, and
 * getTalk picks dialogue from the same info array.
 */
using UnityEngine;
using System.Collections.Generic;

using TallaVio.AUSTIN.AssetBundle;
using Anima2D;

using King.Common;
using King.Battle;

namespace King.UI
{
////////////////////////////////////////
// 戦闘UI エネミーマン
////////////////////////////////////////
public class mbUIBattle_EnemyMan : MonoBehaviour
{
	/// <summary>
	/// Zako enemies are placed by index into this list, so it needs a point for every index passed
	/// to InstantiateEnemy; its largest x also becomes FrontLine.
	/// </summary>
	[SerializeField][Tooltip("ザコ出撃ポイント")] public Vector3[] m_EnemyStartPointList;
	[SerializeField][Tooltip("戦士出撃ポイント")] public Vector3 m_WarriorStartPoint;
	[SerializeField][Tooltip("魔術師出撃ポイント")] public Vector3 m_MagicianStartPoint;
	[SerializeField][Tooltip("魔王出撃ポイント")] public Vector3 m_BossStartPoint;
	/// <summary>
	/// Filled by InitSet with one element per enemy; _Start, EnemyEntry, IsWin, getPrefabList,
	/// getTalk and the HP gauge manager all read it.
	/// </summary>
	[SerializeField][Tooltip("エネミーの情報")] public cEnemyInfomation[] m_EnemyInfo;
	public Transform m_EnemyParent;

	private bool m_isStartDone;
	private float m_TimeSecond = 0;
	/// <summary>
	/// NaN marks the FrontLine cache as not yet computed.
	/// </summary>
	private float m_FrontLine = float.NaN;

	private cAssetBundle m_Ab;
	private cAssetBundle m_AbE1;
	private cAssetBundle m_AbE2;
	private cAssetBundle m_AbE3;
	private cAssetBundle m_AbEnemy;
	/// <summary>
	/// Sorting layer IDs held by non-Zako enemies, oldest first; InstantiateEnemy keeps it at four
	/// or fewer.
	/// </summary>
	private List<int> m_SortingNum;

	/// <summary>
	/// Parallel to m_EnemyInfo: slot i holds the input of enemy i once it has spawned and stays
	/// null until then.
	/// </summary>
	private mbEnemyInput[] m_EnemyInput;

	/// <summary>
	/// Kills reported through AddKillCount since _Start; kill-count entries and IsWin both compare
	/// against it.
	/// </summary>
	private int m_KillCount;

	/// <summary>
	/// Largest x among the Zako start points, computed on first read and then cached; points at x
	/// -3, 2 and 5 give 5. An empty list leaves float.MinValue, and edits to the list after the
	/// first read are not picked up.
	/// </summary>
	public float FrontLine
	{
		get
		{
			if (!float.IsNaN(m_FrontLine))
			{
				return m_FrontLine;
			}
			m_FrontLine = float.MinValue;
			foreach (Vector3 pos in m_EnemyStartPointList)
			{
				m_FrontLine = Mathf.Max(m_FrontLine, pos.x);
			}
			return m_FrontLine;
		}
	}
	/// <summary>
	/// Each entry is copied m_EntryCount times with the same stats and entry conditions: entries
	/// with counts 3 and 2 give five infos, indices 0-2 from the first and 3-4 from the second. A
	/// null list returns at once and keeps whatever m_EnemyInfo already holds.
	/// </summary>
	public void InitSet(cEnemyEntryList list)
	{
		if(list == null)
		{
			return;
		}
		int entryTotalCount = 0;
		for(int i = 0;i < list.m_EnemyEntry.Count;i++)
		{
			entryTotalCount += list.m_EnemyEntry[i].m_EntryCount;
		}

		mbParamManager param_man = mbGameManager.getInstance().ParamManager;

		m_EnemyInfo = new cEnemyInfomation[entryTotalCount];
		int index = 0;
		for(int i = 0;i < list.m_EnemyEntry.Count;i++)
		{
			for(int j = 0;j < list.m_EnemyEntry[i].m_EntryCount;j++)
			{
				m_EnemyInfo[index] = new cEnemyInfomation();
				m_EnemyInfo[index].m_ID = list.m_EnemyEntry[i].m_EnemyBase.Serial;
				m_EnemyInfo[index].m_Job = list.m_EnemyEntry[i].m_EnemyBase.EnemyType;
				m_EnemyInfo[index].m_MaxHP = list.m_EnemyEntry[i].m_EnemyBase.HP;
				m_EnemyInfo[index].m_HP =list.m_EnemyEntry[i].m_EnemyBase.HP;
				m_EnemyInfo[index].m_ATK = list.m_EnemyEntry[i].m_EnemyBase.ATK;
				m_EnemyInfo[index].m_INT = list.m_EnemyEntry[i].m_EnemyBase.INT;
				m_EnemyInfo[index].m_SPD = list.m_EnemyEntry[i].m_EnemyBase.SPD;
				m_EnemyInfo[index].m_AGL = list.m_EnemyEntry[i].m_EnemyBase.AGL;
				m_EnemyInfo[index].m_Range = list.m_EnemyEntry[i].m_EnemyBase.Range;
				m_EnemyInfo[index].m_Interval = list.m_EnemyEntry[i].m_EnemyBase.Interval;
				m_EnemyInfo[index].m_DownRate = list.m_EnemyEntry[i].m_EnemyBase.DownRate;
				m_EnemyInfo[index].m_EntryTime = list.m_EnemyEntry[i].m_EntryTime;
				m_EnemyInfo[index].m_EntryKillCount = list.m_EnemyEntry[i].m_EntryKillCount;
				// 会話
				uint serial = m_EnemyInfo[index].m_ID;
				// The talk table is looked up by serial, so every copy made from one entry gets
				// the table for the same serial.
				m_EnemyInfo[index].BattleTalkTable = param_man.GetBattleTalkDataTable(serial);
				index++;
			}
		}
	}

	/// <summary>
	/// Needs m_EnemyInfo set, by InitSet or the inspector. Only enemies whose entry time and kill
	/// count are both zero spawn here; the rest keep a null input slot until EnemyEntry spawns
	/// them. A Zako spawned here takes start point i, its own index in m_EnemyInfo.
	/// </summary>
	public void _Start(cAssetBundle ab, cAssetBundle abEnemy)
	{
		m_KillCount = 0;
		// Resetting these lets a new battle begin with no kills and all four enemy sorting layers
		// free.
		m_SortingNum = new List<int>();
		{
			m_Ab = ab;
			m_AbEnemy = abEnemy;
		}

		m_EnemyInput = new mbEnemyInput[m_EnemyInfo.Length];
		for (int i = 0; i < m_EnemyInfo.Length;i++)
		{
			// 出撃タイミングにならなければ出現しない
			if(m_EnemyInfo[i].m_EntryTime != 0 || m_EnemyInfo[i].m_EntryKillCount != 0)
			{
				continue;
			}
			GameObject enemy = InstantiateEnemy(string.Format("Enemy{0:D4}.prefab", (int)m_EnemyInfo[i].m_Job), m_EnemyInfo[i], i);
			m_EnemyInfo[i].isEntry = true;
			mbEnemyInput input = enemy.GetComponent<mbEnemyInput>();
			input.SetEnemyInfo(m_EnemyInfo[i], eMoveState.Walk);
			// Held in place until StartBattle clears the flag.
			input.m_IsStartWait = true;
			m_EnemyInput[i] = input;
		}
		// Update runs the clock only after StartBattle, so entry times count from the start of
		// battle.
		m_TimeSecond = 0f;
	}

	/// <summary>
	/// Creates the enemy shell from m_Ab, places it by type, then puts the body model from
	/// m_AbEnemy under the shell's first child. num is used only for Zako and unlisted types, as
	/// the index into m_EnemyStartPointList.
	/// </summary>
	private GameObject InstantiateEnemy(string prefabName, cEnemyInfomation info, int num = 0)
	{
		eEnemyType type = info.m_Job;
		GameObject obj = Instantiate(m_Ab.getObjectFromName(prefabName)) as GameObject;
		obj.transform.SetParent(m_EnemyParent);
		switch (type)
		{
		case eEnemyType.Warrior:
			obj.transform.localPosition = m_WarriorStartPoint;
			break;
		case eEnemyType.Magician:
			obj.transform.localPosition = m_MagicianStartPoint;
			break;
		case eEnemyType.Boss:
			obj.transform.localPosition = m_BossStartPoint;
			break;
		case eEnemyType.Zako:
		default:
			obj.transform.localPosition = m_EnemyStartPointList[num];
			break;
		}
		obj.transform.localScale = Vector3.one;
		obj.transform.localRotation = Quaternion.identity;

		mbParamManager param = mbGameManager.getInstance().ParamManager;
		cEnemyData enemy_data = param.GetEnemyData(info.m_ID);
		cEnemyFormData form_data = param.GetEnemyFormData(enemy_data);
		
		// Fallback body when the enemy has no form data or its prefab name is empty.
		string bodyFile = "Enemy_m";
		
		if(form_data != null && !string.IsNullOrEmpty(form_data._prefab))
		{
			bodyFile = form_data._prefab;
		}

		GameObject model = Instantiate(m_AbEnemy.getObjectFromName(bodyFile + ".prefab")) as GameObject;
		model.transform.SetParent(obj.transform.GetChild(0));
		model.transform.localPosition = Vector3.zero;
		
		// Base model scale, multiplied by the enemy's own scale: a _scale of 1.5 gives 40.5.
		float scale = 27f;
		if(enemy_data != null)
		{
			scale *= enemy_data._scale;
		}
		
		model.transform.localScale = new Vector3(scale,scale,scale);
		model.transform.localRotation = Quaternion.identity;

		// Non-Zako enemies get one of the layers Enemy1 to Enemy4. While fewer than four are held,
		// the first one not held is taken; with four held, the oldest is moved to the end and
		// reused, so the new enemy shares a layer with the oldest holder.
		if (type != eEnemyType.Zako)
		{
			int sortingNum = 0;
			if (m_SortingNum.Count < 4)
			{
				for (int i = 0; i < 4; i++)
				{
					if (!m_SortingNum.Contains(SortingLayer.NameToID(string.Format("Enemy{0}", i + 1))))
					{
						sortingNum = SortingLayer.NameToID(string.Format("Enemy{0}", i + 1));
						break;
					}
				}
				m_SortingNum.Add(sortingNum);
			}
			else
			{
				sortingNum = m_SortingNum[0];
				m_SortingNum.RemoveAt(0);
				m_SortingNum.Add(sortingNum);
			}
			SpriteMeshInstance[] meshes = model.GetComponentsInChildren<SpriteMeshInstance>();
			foreach (SpriteMeshInstance mesh in meshes)
			{
				mesh.sortingLayerID = sortingNum;
			}
			mbEnemyInput input = obj.GetComponent<mbEnemyInput>();
			// Kept on the input so the layer can be handed back through ClearSorting.
			input.SortingNum = sortingNum;
		}
		return obj;
	}

	private void Update()
	{
		if (!m_isStartDone)
		{
			return;
		}
		// The clock stops while the game is paused with a time scale of zero.
		if(Time.timeScale > 0f)
		{
			m_TimeSecond += Time.deltaTime;
		}
		EnemyEntry();
	}

	/// <summary>
	/// Sets the flag that lets Update run the entry clock, and releases every enemy already under
	/// m_EnemyParent.
	/// </summary>
	public void StartBattle()
	{
		m_isStartDone = true;
		mbEnemyInput[] inputs = m_EnemyParent.GetComponentsInChildren<mbEnemyInput>();
		foreach (mbEnemyInput input in inputs)
		{
			input.m_IsStartWait = false;
		}
	}
	
	public void Result()
	{
		mbEnemyInput[] inputs = m_EnemyParent.GetComponentsInChildren<mbEnemyInput>();
		foreach (mbEnemyInput input in inputs)
		{
			input.ResultMotion();
		}
	}

	/// <summary>
	/// Stops the entry clock and destroys every enemy object; the info array and kill count stay
	/// until the next InitSet and _Start.
	/// </summary>
	public void End()
	{
		m_isStartDone = false;
		foreach (Transform obj in m_EnemyParent)
		{
			Destroy(obj.gameObject);
		}
	}

	/// <summary>
	/// count advances only for enemies that have not yet entered. It therefore does not track the
	/// index in m_EnemyInfo, and the start point follows that smaller count; the m_EnemyInput slot
	/// is the enemy's own index in m_EnemyInfo.
	/// </summary>
	private void EnemyEntry()
	{
		int count = 0;
		foreach (cEnemyInfomation info in m_EnemyInfo)
		{
			if(info.isEntry)
			{
				continue;
			}
			// A nonzero entry time takes precedence over the kill count. It is in hundredths of a
			// second, so 250 spawns the enemy once 2.5 seconds have passed since StartBattle.
			if(info.m_EntryTime != 0)
			{
				float time = info.m_EntryTime / 100f;
				if (time <= m_TimeSecond)
				{
					// The modulo wraps the start point, so with three points the fourth waiting
					// enemy uses point 0.
					GameObject enemy = InstantiateEnemy(string.Format("Enemy{0:D4}.prefab", (int)info.m_Job), info, count % m_EnemyStartPointList.Length);
					info.isEntry = true;
					mbEnemyInput input = enemy.GetComponent<mbEnemyInput>();
					input.SetEnemyInfo(info, eMoveState.Walk);
					// Enemies entering mid-battle start moving at once.
					input.m_IsStartWait = false;
					m_EnemyInput[System.Array.IndexOf(m_EnemyInfo, info)] = input;
				}
			}
			else if(info.m_EntryKillCount != 0)
			{
				// Spawns once the reported kills reach the threshold; a value of 3 waits for the
				// third AddKillCount.
				if(m_KillCount >= info.m_EntryKillCount)
				{
					GameObject enemy = InstantiateEnemy(string.Format("Enemy{0:D4}.prefab", (int)info.m_Job), info, count % m_EnemyStartPointList.Length);
					info.isEntry = true;
					mbEnemyInput input = enemy.GetComponent<mbEnemyInput>();
					input.SetEnemyInfo(info, eMoveState.Walk);
					input.m_IsStartWait = false;
					m_EnemyInput[System.Array.IndexOf(m_EnemyInfo, info)] = input;
				}
			}
			// Reached by every enemy that was waiting when this pass began, whether or not it
			// spawned just now.
			count++;
		}
	}
	
	/// <summary>
	/// Called from outside for each defeated enemy.
	/// </summary>
	public void AddKillCount()
	{
		m_KillCount++;
	}

	/// <summary>
	/// Frees a layer ID taken in InstantiateEnemy; an ID not in the list leaves it unchanged.
	/// </summary>
	public void ClearSorting(int num)
	{
		m_SortingNum.Remove(num);
	}

	/// <summary>
	/// Compares against every entry in m_EnemyInfo, spawned or not, so the battle is won only when
	/// the kills cover enemies that were still waiting as well.
	/// </summary>
	public bool IsWin()
	{
		return m_KillCount == m_EnemyInfo.Length;
	}

	/// <summary>
	/// Lists each distinct body prefab named by the enemies' form data, in first-seen order.
	/// Enemies without form data add nothing, and the Enemy_m fallback is not listed. Returns null
	/// when there is no parameter manager.
	/// </summary>
	public string[] getPrefabList()
	{
		mbParamManager param_man = mbGameManager.getInstance().ParamManager;
		if(param_man == null){ return null; }
		
		List<string> prefab_list = new List<string>();
		foreach(cEnemyInfomation info in m_EnemyInfo)
		{
			if(info == null){ continue; }
			cEnemyData enemy_data = param_man.GetEnemyData(info.m_ID);
			cEnemyFormData form_data = param_man.GetEnemyFormData(enemy_data);
			if(form_data != null && !prefab_list.Contains(form_data._prefab))
			{
				prefab_list.Add(form_data._prefab);
			}
		}
		return prefab_list.ToArray();
	}

	// エネミーから会話を取得
	public string getTalk()
	{
		// First pass: Entry-timing lines of every enemy in m_EnemyInfo, spawned or not, in array
		// order. The first line cBattleTalkMan has not marked as talked is returned; nothing here
		// marks it.
		foreach(cEnemyInfomation info in m_EnemyInfo)
		{
			if(info == null){ continue; }
			if(info.BattleTalkTable == null){ continue; }

			foreach(cBattleTalkData data in info.BattleTalkTable)
			{
				if(data == null){ continue; }
				// パターン: 即座なら
				if(data._timing != eTalkTiming.Entry){ continue; }
				
				string text = data._talk;
				if(!cBattleTalkMan.isTalked(text))
				{
					return text;
				}
			}
		}

		// Second pass: spawned enemies only, taking Appear-timing lines whose state is None or
		// equals the enemy's current move state.
		foreach(mbEnemyInput input in m_EnemyInput)
		{
			if (input == null) { continue; }
			if(input.Info.BattleTalkTable == null){ continue; }
			
			foreach(cBattleTalkData data in input.Info.BattleTalkTable)
			{
				if(data == null){ continue; }
				// パターン: 出現なら
				if(data._timing != eTalkTiming.Appear){ continue; }
				// 状態判定
				if(data._state != eMoveState.None && data._state != input.moveState){ continue; }
				// HP判定
				if(((float)data._hp / 100f) < ((float)input.HP/(float)input.MaxHP)){ continue; }
				
				// Reached only when the HP ratio is at or below _hp/100: with _hp 50, an enemy at
				// 40 of 100 HP qualifies and one at 60 does not.
				string text = data._talk;
				if(!cBattleTalkMan.isTalked(text))
				{
					return text;
				}
			}
		}

		// Null when neither pass found an untalked line.
		return null;
	}
}
}
