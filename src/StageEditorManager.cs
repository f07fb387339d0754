/*
 * Persists stage layouts as JSON strings in PlayerPrefs and keeps PVP raid state in memory across
 * scene loads. The player's dungeon lives under two keys, published and unpublished.
 * initPlayerDungeon seeds both from the starter layout only when the published key is missing,
 * then raises onNewDungeonDataCreated. Custom stages are stored one per key, plus a comma-joined
 * ID list. init must read that list before CreateNewCustomStageData or GetCustomStageDataIDList
 * rely on it. SetPVPOpponentData and SetLogID fill fields that the matching getters read back
 * later.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the stage data across scenes: the platform table, the player's published and unpublished
/// dungeon and the custom stages (all in PlayerPrefs, as JSON), and the PVP opponent being raided.
/// </summary>
public class StageEditorManager : MonoBehaviour {

	public static StageEditorManager instance;

	public delegate void OnNewDungeonDataCreated();
	public static event OnNewDungeonDataCreated onNewDungeonDataCreated;

	public delegate void LaletResetLocalPosition();
	public static event LaletResetLocalPosition OnLaletResetLocalPosition;

	/// <summary>
	/// A custom stage's key is CustomStageKey followed by its ID, for example CustomStage_Stage2.
	/// </summary>
	const string PublishedKey = "PlayerDungeonPublished";
	const string UnpublishedKey = "PlayerDungeonUnpublished";
	const string CustomStageListKey = "CustomStageIDs";
	const string CustomStageKey = "CustomStage_";

	private List<string> m_CustomStageIDs = new List<string>();

	private string m_PVPOpponentID;
	private string m_PVPOpponentName;
	private int m_PVPOpponentGold;
	private string m_PVPOpponentDungeonData;
	private int m_PVPKeySlotLvl;
	private int m_PVPKeyDigitLvl;
	private int m_PVPOpponentLevel;
	private string m_LogID;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public PlatformItem GetPlatformByIndex(int index) {
		List<PlatformItem> items = PlatformItemList.Load();
		// An out-of-range index returns null instead of throwing, so callers must check the
		// result.
		if (index < 0 || index >= items.Count) {
			return null;
		}
		return items[index];
	}

	//PLAYER DUNGEON
	public void initPlayerDungeon() {
		// Only the published key is checked, so an existing player's saved layouts, both published
		// and unpublished, are left untouched.
		if (PlayerPrefs.HasKey(PublishedKey)) {
			return;
		}
		CustomStageData starter = PlayerDungeonStarterHolder.LoadDB().m_StartDungeon.m_Data;
		SavePublishedDungeonData(starter);
		SaveUnpublishedDungeonData(starter);
		if (onNewDungeonDataCreated != null) {
			onNewDungeonDataCreated();
		}
	}

	public CustomStageData GetPlayerPublishedData() {
		return GetStageDataFromString(PlayerPrefs.GetString(PublishedKey));
	}

	public CustomStageData GetPlayerUnpublishedData() {
		return GetStageDataFromString(PlayerPrefs.GetString(UnpublishedKey));
	}

	public void SavePublishedDungeonData(CustomStageData data) {
		PlayerPrefs.SetString(PublishedKey, SaveStageDataToString(data));
		PlayerPrefs.Save();
	}

	public void SaveUnpublishedDungeonData(CustomStageData data) {
		PlayerPrefs.SetString(UnpublishedKey, SaveStageDataToString(data));
		PlayerPrefs.Save();
	}

	//CUSTOM STAGES
	public void init() {
		// The list is rebuilt on each call, so calling init again rereads PlayerPrefs instead of
		// appending duplicates.
		m_CustomStageIDs = new List<string>();
		string ids = PlayerPrefs.GetString(CustomStageListKey);
		if (!string.IsNullOrEmpty(ids)) {
			m_CustomStageIDs.AddRange(ids.Split(','));
		}
	}

	public string CreateNewCustomStageData(CustomStageData data) {
		// Starts at the count plus one and skips names already taken. With Stage1 and Stage2
		// saved, the new ID is Stage3. With only Stage3 saved, the count of 1 gives Stage2.
		int number = m_CustomStageIDs.Count + 1;
		while (m_CustomStageIDs.Contains("Stage" + number)) {
			number++;
		}
		data.m_ID = "Stage" + number;
		m_CustomStageIDs.Add(data.m_ID);
		// The ID list is written here, and the PlayerPrefs.Save call inside
		// OverwriteCustomStageData on the next line flushes it too.
		PlayerPrefs.SetString(CustomStageListKey, string.Join(",", m_CustomStageIDs.ToArray()));
		OverwriteCustomStageData(data);
		return data.m_ID;
	}

	public void OverwriteCustomStageData(CustomStageData data) {
		PlayerPrefs.SetString(CustomStageKey + data.m_ID, SaveStageDataToString(data));
		PlayerPrefs.Save();
	}

	public CustomStageData LoadCustomStage(string id) {
		return GetStageDataFromString(PlayerPrefs.GetString(CustomStageKey + id));
	}

	public string GetCustomStageNameByID(string id) {
		// Loads and parses the whole stage just to read its name.
		return LoadCustomStage(id).m_Name;
	}

	public string[] GetCustomStageDataIDList() {
		// Returns null, not an empty array, when there are no stages.
		if (m_CustomStageIDs.Count == 0) {
			return null;
		}
		return m_CustomStageIDs.ToArray();
	}

	//JSON
	public string SaveStageDataToString(CustomStageData data) {
		return JsonUtility.ToJson(data);
	}

	public CustomStageData GetStageDataFromString(string data) {
		return JsonUtility.FromJson<CustomStageData>(data);
	}

	//PVP
	public void SetPVPOpponentData(string id, string name, int gold, string dungeonData, int keySlotLvl, int keyDigitLvl, int level) {
		// These values stay until the next call; nothing here clears them after a raid.
		m_PVPOpponentID = id;
		m_PVPOpponentName = name;
		m_PVPOpponentGold = gold;
		m_PVPOpponentDungeonData = dungeonData;
		m_PVPKeySlotLvl = keySlotLvl;
		m_PVPKeyDigitLvl = keyDigitLvl;
		m_PVPOpponentLevel = level;
	}

	public string GetPVPOpponentID() { return m_PVPOpponentID; }
	public string GetPVPOpponentName() { return m_PVPOpponentName; }
	public int GetPVPOpponentGold() { return m_PVPOpponentGold; }
	public string GetPVPOpponentDungeonData() { return m_PVPOpponentDungeonData; }
	public int GetPVPKeySlotLvl() { return m_PVPKeySlotLvl; }
	public int GetPVPKeyDigitLvl() { return m_PVPKeyDigitLvl; }
	public int GetPVPOpponentLevel() { return m_PVPOpponentLevel; }

	public void SetLogID(string id) { m_LogID = id; }
	public string GetLogID() { return m_LogID; }

	public void FireOnLaletResetLocalPosition() {
		if (OnLaletResetLocalPosition != null) {
			OnLaletResetLocalPosition();
		}
	}
}
