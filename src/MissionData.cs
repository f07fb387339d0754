/*
 * Defines mission and reward kinds, a fixed table of six missions with two rewards each, and the
 * serializable progress and level reward records. MissionItemList.Load builds the table fresh on
 * each call, and m_Groups splits its indices into two groups of three. MissionitemData names a
 * mission by its index in that list, so reordering the table changes which mission a stored index
 * refers to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MissionType {
	CollectCoins, FinishStage, FinishStageWith3Star, PlayPVP, WinPVP, UpgradeGoldMineMax,
	UpgradeGoldMineSpeed, UpgradeKeyPinSpeed, UpgradeLockDigit, UpgradeLockSlot, UpgradeMaxKeyPin
}

public enum RewardType { Gold, Gem, Key, XP }

[Serializable]
public class MissionItem {
	public MissionType m_MissionType;
	public int m_Target;
	public string m_Description;
	public RewardType m_FirstRewardType;
	public int m_FirstRewardAmount;
	public RewardType m_SecondRewardType;
	public int m_SecondRewardAmount;

	public MissionItem(MissionType type, int target, string description, RewardType firstType, int firstAmount, RewardType secondType, int secondAmount) {
		m_MissionType = type;
		m_Target = target;
		m_Description = description;
		m_FirstRewardType = firstType;
		m_FirstRewardAmount = firstAmount;
		m_SecondRewardType = secondType;
		m_SecondRewardAmount = secondAmount;
	}
}

public static class MissionItemList {

	/// <summary>
	/// Index groups into the list Load returns: 0 to 2 and 3 to 5, which covers each of the six
	/// missions once.
	/// </summary>
	public static readonly int[][] m_Groups = { new int[] { 0, 1, 2 }, new int[] { 3, 4, 5 } };

	public static List<MissionItem> Load() {
		List<MissionItem> list = new List<MissionItem>();
		// m_Target is the count to reach, here 1000 coins. The description repeats that number but
		// is not built from it, so the two must be changed together.
		list.Add(new MissionItem(MissionType.CollectCoins, 1000, "Collect 1000 coins", RewardType.Gold, 500, RewardType.XP, 20));
		list.Add(new MissionItem(MissionType.FinishStage, 1, "Finish 1 stage", RewardType.Key, 3, RewardType.Gold, 200));
		list.Add(new MissionItem(MissionType.PlayPVP, 1, "Play 1 PVP raid", RewardType.Gem, 5, RewardType.XP, 10));
		list.Add(new MissionItem(MissionType.FinishStageWith3Star, 1, "Finish 1 stage with 3 stars", RewardType.Gem, 5, RewardType.Gold, 300));
		list.Add(new MissionItem(MissionType.WinPVP, 1, "Win 1 PVP raid", RewardType.Key, 3, RewardType.XP, 30));
		list.Add(new MissionItem(MissionType.CollectCoins, 5000, "Collect 5000 coins", RewardType.Gem, 10, RewardType.Key, 3));
		return list;
	}
}

[Serializable]
public class MissionitemData {
	/// <summary>
	/// Index into the list from MissionItemList.Load; for example, 5 names the 5000-coin mission.
	/// </summary>
	public int m_MissionIndex;
	public bool m_Completed;
	public bool m_Claimed;
}

[Serializable]
public class MissionData {
	public List<MissionitemData> m_Missions = new List<MissionitemData>();
}

[Serializable]
public class PlayerLevelReward {
	public int m_GemsReward;
	public int m_CoinsReward;
}
