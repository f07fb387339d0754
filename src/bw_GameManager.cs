/*
 * Keeps the player's progress in PlayerPrefs and raises static events when gold, resources,
 * missions or the main menu change. Values are never cached except the mission list, so each
 * getter reads storage afresh. Every gold gain also feeds the CollectCoins mission counter.
 * Missions are built from the group index stored under MissionGroup and cached as JSON. Each
 * mission moves from completed to claimed, and once all are claimed, CompleteMissionGroup advances
 * the group and zeroes every counter. The PVP and revenge flags live only in memory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's data (PlayerPrefs, each read with its starting value as default), missions, key pin rules and the
/// flags that carry from the menu into a raid.
/// </summary>
public class bw_GameManager : MonoBehaviour {

	public static bw_GameManager instance;

	/// <summary>
	/// The events are static, so subscribers need no reference to the instance. Each raise checks
	/// for null because there may be no subscriber.
	/// </summary>
	public delegate void OnGameDataInitialized();
	public static event OnGameDataInitialized onGameDataInitialized;
	public delegate void OnGoldChanged();
	public static event OnGoldChanged onGoldChanged;
	public delegate void OnMissionCompleted();
	public static event OnMissionCompleted onMissionCompleted;
	public delegate void OnMissionGroupCompleted();
	public static event OnMissionGroupCompleted onMissionGroupCompleted;
	public delegate void OnResourceChanged();
	public static event OnResourceChanged onResourceChanged;
	public delegate void OnMainMenu();
	public static event OnMainMenu onMainMenu;

	public string m_Domain;
	/// <summary>
	/// Set true by init only on the run that first creates the data; nothing here sets it back to
	/// false.
	/// </summary>
	public bool isNewGame;
	public bool activatingPathMovement;

	/// <summary>
	/// These are the values Gold, Gems and KeyPicks report before they are first written.
	/// m_MaxKeyPicks is also what ResetKeyPickValue restores, and m_StartTrapStock is the count a
	/// trap id starts with.
	/// </summary>
	public const int m_StartGold = 1000;
	public const int m_StartGems = 20;
	public const int m_MaxKeyPicks = 10;
	public const int m_KeyPickResetCost = 10;
	public const int m_StartTrapStock = 3;

	/// <summary>
	/// These flags persist across scene loads because the object is not destroyed, but they are not
	/// saved, so they start false on each app launch.
	/// </summary>
	private bool m_PlayPVP;
	private bool m_Revenge;
	/// <summary>
	/// Cache of the mission list; null means GetCurrentMission must load or rebuild it.
	/// </summary>
	private MissionData m_MissionData;

	/// <summary>
	/// A second manager, for example one in a scene loaded later, destroys its own GameObject
	/// before claiming the instance. This keeps the first manager and its cached mission data
	/// alive.
	/// </summary>
	void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Each read passes its default, so a fresh install reports the start values without any save
	/// step.
	/// </summary>
	int GetInt(string key, int start) { return PlayerPrefs.GetInt(key, start); }
	void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
	/// <summary>
	/// Flags are stored as 1 or 0; any other stored integer reads as false.
	/// </summary>
	bool GetFlag(string key, bool start) { return PlayerPrefs.GetInt(key, start ? 1 : 0) == 1; }
	void SetFlag(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	public bool DataIsCreated() { return GetFlag("DataCreated", false); }

	/// <summary>
	/// Marks the data created on the first call and sets isNewGame. onGameDataInitialized fires on
	/// every call, whether the game is new or not.
	/// </summary>
	public void init() {
		if (!DataIsCreated()) {
			SetFlag("DataCreated", true);
			isNewGame = true;
		}
		if (onGameDataInitialized != null) onGameDataInitialized();
	}

	public void FireOnMainMenu() {
		if (onMainMenu != null) onMainMenu();
	}

	// User
	public void SetUserData(string id, string name) {
		PlayerPrefs.SetString("UserID", id);
		PlayerPrefs.SetString("UserName", name);
	}
	public string GetUserID() { return PlayerPrefs.GetString("UserID", ""); }
	public string GetUserName() { return PlayerPrefs.GetString("UserName", ""); }
	public void ChangeUserName(string name) { PlayerPrefs.SetString("UserName", name); }
	/// <summary>
	/// The round-trip "o" format keeps the full date, time and offset, so the string can be parsed
	/// back exactly.
	/// </summary>
	public void SetPlayerLastPlayTime(DateTime time) { PlayerPrefs.SetString("LastPlayTime", time.ToString("o")); }

	// Resources
	void RaiseGoldChanged() {
		if (onGoldChanged != null) onGoldChanged();
		RaiseResourceChanged();
	}
	void RaiseResourceChanged() {
		if (onResourceChanged != null) onResourceChanged();
	}

	public int GetGolds() { return GetInt("Gold", m_StartGold); }

	/// <summary>
	/// Counts toward CollectCoins but does not judge completion; CheckMissionCoinCollectCompleted
	/// must be called for that.
	/// </summary>
	public void AddGold(int amount) {
		SetInt("Gold", GetGolds() + amount);
		AddMissionCount(MissionType.CollectCoins, amount);
		RaiseGoldChanged();
	}

	/// <summary>
	/// Refuses and changes nothing when gold is short, so callers can use the result to gate a
	/// purchase. An exact balance is allowed: 1000 gold at a cost of 1000 leaves 0.
	/// </summary>
	public bool ReduceGold(int amount) {
		if (GetGolds() < amount) return false;
		SetInt("Gold", GetGolds() - amount);
		RaiseGoldChanged();
		return true;
	}

	public int GetGems() { return GetInt("Gems", m_StartGems); }
	/// <summary>
	/// Raises no event; the public callers that change gems raise onResourceChanged themselves.
	/// </summary>
	void AddGems(int amount) { SetInt("Gems", GetGems() + amount); }

	public int GetKeyPicks() { return GetInt("KeyPicks", m_MaxKeyPicks); }
	public void AddKeyPicks(int amount) { SetInt("KeyPicks", GetKeyPicks() + amount); }

	/// <summary>
	/// Spends one pick; at zero it refuses, so this path never stores a count below zero.
	/// </summary>
	public bool ReduceKeyPicks() {
		if (GetKeyPicks() <= 0) return false;
		SetInt("KeyPicks", GetKeyPicks() - 1);
		return true;
	}

	public int getKeyPickResetCost() { return m_KeyPickResetCost; }

	/// <summary>
	/// Costs 10 gems and refills picks to 10 rather than adding to what is left. For example, 3
	/// picks and 25 gems become 10 picks and 15 gems.
	/// </summary>
	public bool ResetKeyPickValue() {
		if (GetGems() < m_KeyPickResetCost) return false;
		AddGems(-m_KeyPickResetCost);
		SetInt("KeyPicks", m_MaxKeyPicks);
		RaiseResourceChanged();
		return true;
	}

	// Level
	public int GetPlayerDisplayLevel() { return GetInt("PlayerLevel", 1); }
	int GetPlayerExp() { return GetInt("PlayerExp", 0); }
	/// <summary>
	/// The requirement grows with level: level 1 needs 100 experience, level 4 needs 400.
	/// </summary>
	int GetExpNeeded() { return 100 * GetPlayerDisplayLevel(); }

	/// <summary>
	/// Clamp01 caps the bar at full when banked experience exceeds the need. For example, 250
	/// experience at level 2 gives 250/200, clamped to 1.
	/// </summary>
	public float GetPlayerExpBar() { return Mathf.Clamp01((float)GetPlayerExp() / GetExpNeeded()); }
	/// <summary>
	/// Only adds experience. Levelling is separate: callers check CheckPlayerLeveledUp, then call
	/// MakeThePlayerLeveledUp.
	/// </summary>
	public void AddPlayerExp(int amount) { SetInt("PlayerExp", GetPlayerExp() + amount); }
	public bool CheckPlayerLeveledUp() { return GetPlayerExp() >= GetExpNeeded(); }

	/// <summary>
	/// The reward is for the level about to be reached. At level 2 the next level is 3, giving 15
	/// gems and 1500 coins.
	/// </summary>
	public PlayerLevelReward GetNextPlayerLevelUpReward() {
		int level = GetPlayerDisplayLevel() + 1;
		PlayerLevelReward reward = new PlayerLevelReward();
		reward.m_GemsReward = 5 * level;
		reward.m_CoinsReward = 500 * level;
		return reward;
	}

	/// <summary>
	/// The reward is read and the old level's requirement subtracted before the level rises. For
	/// example, 250 experience at level 2 leaves 50 at level 3. One call raises one level even if
	/// enough experience remains for more. Coins go through AddGold, so they also count toward
	/// CollectCoins and raise the gold events.
	/// </summary>
	public void MakeThePlayerLeveledUp() {
		PlayerLevelReward reward = GetNextPlayerLevelUpReward();
		SetInt("PlayerExp", GetPlayerExp() - GetExpNeeded());
		SetInt("PlayerLevel", GetPlayerDisplayLevel() + 1);
		AddGems(reward.m_GemsReward);
		AddGold(reward.m_CoinsReward);
	}

	// Campaign dungeons
	public int GetSelectedDungeonIndex() { return GetInt("SelectedDungeon", 0); }
	public int GetDungeonRewardByIndex(int index) { return DungeonItemList.Load()[index].m_CoinReward; }
	public int GetDungeonXPRewardByIndex(int index) { return DungeonItemList.Load()[index].m_XPReward; }
	/// <summary>
	/// Per-dungeon keys are the prefix plus the index, for example DungeonPerfect3.
	/// </summary>
	public bool GetDungeonPerfectGot(int index) { return GetFlag("DungeonPerfect" + index, false); }
	public void SetDungeonPerfectGotten(int index) { SetFlag("DungeonPerfect" + index, true); }

	public void CompleteDungeon(int index, int stars) {
		// Keeps only the best result: with 3 stars stored, a replay earning 2 leaves 3.
		if (stars > GetInt("DungeonStars" + index, 0)) SetInt("DungeonStars" + index, stars);
	}

	// Key pin
	public KeyPinDigit GetPinDigitValueFromLvl(int lvl) {
		// Level 1 maps to enum value 0 and each level adds one, clamped between 0 and TenDigit.
		// Level 3 gives 2, and any level at or below 1 gives 0.
		return (KeyPinDigit)Mathf.Clamp(lvl - 1, 0, (int)KeyPinDigit.TenDigit);
	}

	public KeyPinSlot GetPinSlotValueFromLvl(int lvl) {
		// Any level at or below 1, including 0 or negative, gives one slot; every level from 3 up
		// gives ThirdSlot.
		if (lvl <= 1) return KeyPinSlot.OneSlot;
		if (lvl == 2) return KeyPinSlot.TwoSlot;
		return KeyPinSlot.ThirdSlot;
	}

	/// <summary>
	/// The code's distinct digits come first, in their order, then random distinct digits until
	/// there are (int)digits + 4. With digits 0 and code 7,7,2, the list starts 7,2 and gets two
	/// random digits. If the code already has that many distinct digits, none are added and the
	/// list can be longer than count.
	/// </summary>
	public List<int> GetPinDigitList(KeyPinDigit digits, List<int> code) {
		int count = (int)digits + 4;
		List<int> list = new List<int>();
		for (int i = 0; i < code.Count; i++) {
			if (!list.Contains(code[i])) list.Add(code[i]);
		}
		while (list.Count < count) {
			// The integer Random.Range excludes its maximum, so draws are 0 through 9; repeats are
			// simply drawn again.
			int digit = UnityEngine.Random.Range(0, 10);
			if (!list.Contains(digit)) list.Add(digit);
		}
		return list;
	}

	// PVP
	public void SetIsPlayPVP() { m_PlayPVP = true; }
	public bool PlayerIsPlayingPVP() { return m_PlayPVP; }
	public void SetIsRevenge() { m_Revenge = true; }
	public bool PlayerIsPlayRevenge() { return m_Revenge; }
	public void ResetPVPPlayer() { m_PlayPVP = false; m_Revenge = false; }

	// Tutorial flags
	public bool GetMenuTutorialComplete() { return GetFlag("MenuTutorialComplete", false); }
	public void SetMenuTutorialComplete() { SetFlag("MenuTutorialComplete", true); }
	public bool GetDragTrapTutorialComplete() { return GetFlag("DragTrapTutorialComplete", false); }
	public void SetDragTrapTutorialComplete() { SetFlag("DragTrapTutorialComplete", true); }
	public bool GetTrapBuyEnabled() { return GetFlag("TrapBuyEnabled", false); }
	public void SetTrapBuyEnabled() { SetFlag("TrapBuyEnabled", true); }
	public bool GetFromPVPTutorial() { return GetFlag("FromPVPTutorial", false); }
	public void SetFromPVPTutorial() { SetFlag("FromPVPTutorial", true); }

	// Settings
	public bool GetBGMState() { return GetFlag("BGMState", true); }
	public void SetBGMState(bool on) { SetFlag("BGMState", on); }
	public bool GetSFXState() { return GetFlag("SFXState", true); }
	public void SetSFXState(bool on) { SetFlag("SFXState", on); }

	// Traps (ids of the platform table's Trap and TrapFreeMove items)
	int GetTrapStart(string id) {
		List<PlatformItem> table = PlatformItemList.Load();
		for (int i = 0; i < table.Count; i++) {
			if (table[i].m_ID == id && (table[i].m_Group == PlatformGroup.Trap || table[i].m_Group == PlatformGroup.TrapFreeMove))
				return m_StartTrapStock;
		}
		return 0;
	}

	/// <summary>
	/// The default argument is computed before the lookup, so the platform table is scanned on
	/// every call, even once a count is saved.
	/// </summary>
	public int getAvailableTrap(string id) { return GetInt("Trap_" + id, GetTrapStart(id)); }
	public void addAvailableTrap(string id) { SetInt("Trap_" + id, getAvailableTrap(id) + 1); }
	/// <summary>
	/// Never stores below zero: removing from 0 stores 0.
	/// </summary>
	public void removeAvailableTrap(string id) { SetInt("Trap_" + id, Mathf.Max(0, getAvailableTrap(id) - 1)); }

	/// <summary>
	/// Gold is taken first; if ReduceGold refuses, no trap is added. ReduceGold also raises the
	/// gold events.
	/// </summary>
	public bool BuyTrap(string id, int cost) {
		if (!ReduceGold(cost)) return false;
		addAvailableTrap(id);
		return true;
	}

	/// <summary>
	/// Uses the same check-then-spend order as BuyTrap. onResourceChanged is raised here because
	/// AddGems raises nothing.
	/// </summary>
	public bool BuyTrapWithGems(string id, int gems) {
		if (GetGems() < gems) return false;
		AddGems(-gems);
		addAvailableTrap(id);
		RaiseResourceChanged();
		return true;
	}

	// Missions
	int GetMissionGroup() { return GetInt("MissionGroup", 0); }
	/// <summary>
	/// Each mission type has one counter, keyed by the enum name, for example
	/// MissionCount_FinishStage. All missions of that type share it.
	/// </summary>
	int GetMissionCount(MissionType type) { return GetInt("MissionCount_" + type, 0); }
	/// <summary>
	/// Only counts; CheckMissionCompleted judges completion later.
	/// </summary>
	void AddMissionCount(MissionType type, int amount) { SetInt("MissionCount_" + type, GetMissionCount(type) + amount); }

	public void AddMissionFinishStageCount(int amount) { AddMissionCount(MissionType.FinishStage, amount); }
	public void AddMissionFinishStage3StarCount(int amount) { AddMissionCount(MissionType.FinishStageWith3Star, amount); }
	public void AddMissionPlayPVPCount(int amount) { AddMissionCount(MissionType.PlayPVP, amount); }
	public void AddMissionWinPVPCount(int amount) { AddMissionCount(MissionType.WinPVP, amount); }

	/// <summary>
	/// Loads once into m_MissionData and afterwards returns the cache. If no JSON is saved, or it
	/// parses to null or to an empty list, a fresh list is built from the current group and saved
	/// at once.
	/// </summary>
	public MissionData GetCurrentMission() {
		if (m_MissionData == null) {
			string json = PlayerPrefs.GetString("MissionData", "");
			if (json != "") m_MissionData = JsonUtility.FromJson<MissionData>(json);
			if (m_MissionData == null || m_MissionData.m_Missions == null || m_MissionData.m_Missions.Count == 0) {
				// Relies on a new MissionData having a non-null m_Missions list for the Add below.
				m_MissionData = new MissionData();
				// The modulo keeps a stored group index in range: with 4 groups, a stored 5
				// selects group 1.
				int[] group = MissionItemList.m_Groups[GetMissionGroup() % MissionItemList.m_Groups.Length];
				for (int i = 0; i < group.Length; i++) {
					MissionitemData item = new MissionitemData();
					item.m_MissionIndex = group[i];
					m_MissionData.m_Missions.Add(item);
				}
				SaveMissionData();
			}
		}
		return m_MissionData;
	}

	/// <summary>
	/// Saves the whole cached list; callers change m_MissionData first, then call this.
	/// </summary>
	void SaveMissionData() { PlayerPrefs.SetString("MissionData", JsonUtility.ToJson(m_MissionData)); }

	public MissionItem GetMissionItemFromIndex(int index) { return MissionItemList.Load()[index]; }
	public string GetMissionDescriptionFromIndex(int index) { return GetMissionItemFromIndex(index).m_Description; }

	/// <summary>
	/// Progress is capped at the target, so 1500 coins toward a target of 1000 shows 1000/1000 and
	/// the bar stays at most 1.
	/// </summary>
	int GetMissionProgress(MissionItem item) { return Mathf.Min(GetMissionCount(item.m_MissionType), item.m_Target); }

	public string GetMissionProgressFromIndex(int index) {
		MissionItem item = GetMissionItemFromIndex(index);
		return GetMissionProgress(item) + "/" + item.m_Target;
	}

	public float GetMissionProgressBarFromIndex(int index) {
		MissionItem item = GetMissionItemFromIndex(index);
		return (float)GetMissionProgress(item) / item.m_Target;
	}

	/// <summary>
	/// Marks each uncompleted mission of this type whose shared counter has reached its target.
	/// Targets of 5 and 10 on the same type therefore complete at different counts. It saves and
	/// fires onMissionCompleted once per call, only if something changed. No reward is given until
	/// CompleteMission.
	/// </summary>
	void CheckMissionCompleted(MissionType type) {
		bool completed = false;
		List<MissionitemData> missions = GetCurrentMission().m_Missions;
		for (int i = 0; i < missions.Count; i++) {
			MissionItem item = GetMissionItemFromIndex(missions[i].m_MissionIndex);
			if (item.m_MissionType == type && !missions[i].m_Completed && GetMissionCount(type) >= item.m_Target) {
				missions[i].m_Completed = true;
				completed = true;
			}
		}
		if (completed) {
			SaveMissionData();
			if (onMissionCompleted != null) onMissionCompleted();
		}
	}

	/// <summary>
	/// Any reward type other than Gold, Gem or Key is treated as experience. Gold goes through
	/// AddGold and so also advances CollectCoins.
	/// </summary>
	void GiveReward(RewardType type, int amount) {
		if (type == RewardType.Gold) AddGold(amount);
		else if (type == RewardType.Gem) AddGems(amount);
		else if (type == RewardType.Key) AddKeyPicks(amount);
		else AddPlayerExp(amount);
	}

	/// <summary>
	/// Claims every completed, unclaimed mission of this type. Each is marked claimed and saved
	/// before its two rewards are paid, and a claimed mission never matches again.
	/// </summary>
	void CompleteMission(MissionType type) {
		bool claimed = false;
		List<MissionitemData> missions = GetCurrentMission().m_Missions;
		for (int i = 0; i < missions.Count; i++) {
			MissionItem item = GetMissionItemFromIndex(missions[i].m_MissionIndex);
			if (item.m_MissionType == type && missions[i].m_Completed && !missions[i].m_Claimed) {
				missions[i].m_Claimed = true;
				SaveMissionData();
				GiveReward(item.m_FirstRewardType, item.m_FirstRewardAmount);
				GiveReward(item.m_SecondRewardType, item.m_SecondRewardAmount);
				claimed = true;
			}
		}
		// Fires once at the end because gem, key and experience rewards raise no event of their
		// own.
		if (claimed) RaiseResourceChanged();
	}

	public void CheckMissionCoinCollectCompleted() { CheckMissionCompleted(MissionType.CollectCoins); }
	public void CheckMissionFinishStageCompleted() { CheckMissionCompleted(MissionType.FinishStage); }
	public void CheckMissionFinishStage3StarCompleted() { CheckMissionCompleted(MissionType.FinishStageWith3Star); }
	public void CheckMissionPlayPVPCompleted() { CheckMissionCompleted(MissionType.PlayPVP); }
	public void CheckMissionWinPVPCompleted() { CheckMissionCompleted(MissionType.WinPVP); }
	public void CheckMissionUpgradeGoldMineMaxLevelCompleted() { CheckMissionCompleted(MissionType.UpgradeGoldMineMax); }
	public void CheckMissionUpgradeGoldMineSpeedLevelCompleted() { CheckMissionCompleted(MissionType.UpgradeGoldMineSpeed); }
	public void CheckMissionUpgradeKeyPinSpeedLevelCompleted() { CheckMissionCompleted(MissionType.UpgradeKeyPinSpeed); }
	public void CheckMissionUpgradeLockDigitLevelCompleted() { CheckMissionCompleted(MissionType.UpgradeLockDigit); }
	public void CheckMissionUpgradeLockSlotLevelCompleted() { CheckMissionCompleted(MissionType.UpgradeLockSlot); }
	public void CheckMissionUpgradeMaxKeyPinLevelCompleted() { CheckMissionCompleted(MissionType.UpgradeMaxKeyPin); }

	public void CompleteMissionCoinCollection() { CompleteMission(MissionType.CollectCoins); }
	public void CompleteMissionFinishStage() { CompleteMission(MissionType.FinishStage); }
	public void CompleteMissionFinishStage3Star() { CompleteMission(MissionType.FinishStageWith3Star); }
	public void CompleteMissionPlayPVP() { CompleteMission(MissionType.PlayPVP); }
	public void CompleteMissionWinPVP() { CompleteMission(MissionType.WinPVP); }
	public void CompleteMissionUpgradeGoldMineMaxLevel() { CompleteMission(MissionType.UpgradeGoldMineMax); }
	public void CompleteMissionUpgradeGoldMineSpeedLevel() { CompleteMission(MissionType.UpgradeGoldMineSpeed); }
	public void CompleteMissionUpgradeKeySpeedLevel() { CompleteMission(MissionType.UpgradeKeyPinSpeed); }
	public void CompleteMissionUpgradeLockDigitLevel() { CompleteMission(MissionType.UpgradeLockDigit); }
	public void CompleteMissionUpgradeLockSlotLevel() { CompleteMission(MissionType.UpgradeLockSlot); }
	public void CompleteMissionUpgradeMaxKeyPinLevel() { CompleteMission(MissionType.UpgradeMaxKeyPin); }

	/// <summary>
	/// True only when every mission is claimed; an empty list also counts as all claimed.
	/// </summary>
	public bool CheckMissionGroupCompleted() {
		List<MissionitemData> missions = GetCurrentMission().m_Missions;
		for (int i = 0; i < missions.Count; i++) {
			if (!missions[i].m_Claimed) return false;
		}
		return true;
	}

	/// <summary>
	/// The group index advances, wrapping to 0 after the last group, and the counters are zeroed so
	/// progress does not carry over. Then the cache and saved JSON are cleared, so
	/// GetCurrentMission builds and saves the next group before listeners hear
	/// onMissionGroupCompleted.
	/// </summary>
	public bool CompleteMissionGroup() {
		if (!CheckMissionGroupCompleted()) return false;
		SetInt("MissionGroup", (GetMissionGroup() + 1) % MissionItemList.m_Groups.Length);
		// Enum.GetValues covers every MissionType, including types the finished group never used.
		foreach (MissionType type in Enum.GetValues(typeof(MissionType))) SetInt("MissionCount_" + type, 0);
		m_MissionData = null;
		PlayerPrefs.SetString("MissionData", "");
		GetCurrentMission();
		if (onMissionGroupCompleted != null) onMissionGroupCompleted();
		return true;
	}
}
