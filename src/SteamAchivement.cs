/*
 * Persistent bridge to Steam user stats. On Start it reads four stats into a local copy, but only
 * if Steam is initialized. SetStat writes a stat to Steam and mirrors the known ones locally.
 * StoreStat uploads pending changes.
 */
using UnityEngine;
using Steamworks;

[System.Serializable]
public class SteamStatistic {
	public int StarStatistic;
	public int StarPVPStatistic;
	public int RevengeStatistic;
	public int EditDungeonStatistic;
}

public class SteamAchivement : MonoBehaviour {

	public static SteamAchivement Instance;

	public SteamStatistic m_SteamStatistic = new SteamStatistic();

	void Awake() {
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		// Without Steam, the local copy keeps its default values of zero.
		if (!SteamManager.Initialized)
			return;
		SteamUserStats.GetStat("star_statistic_v1", out m_SteamStatistic.StarStatistic);
		SteamUserStats.GetStat("star_pvp_statistic_v1", out m_SteamStatistic.StarPVPStatistic);
		SteamUserStats.GetStat("revenge_statistic_v1", out m_SteamStatistic.RevengeStatistic);
		SteamUserStats.GetStat("edit_dungeon_statistic_v1", out m_SteamStatistic.EditDungeonStatistic);
	}

	public void SetAchievement(string name) {
		SteamUserStats.SetAchievement(name);
	}

	public void SetStat(string name, int value) {
		SteamUserStats.SetStat(name, value);
		// Only the four known stat names update the local copy; any other name reaches Steam
		// alone.
		if (name == "star_statistic_v1") m_SteamStatistic.StarStatistic = value;
		else if (name == "star_pvp_statistic_v1") m_SteamStatistic.StarPVPStatistic = value;
		else if (name == "revenge_statistic_v1") m_SteamStatistic.RevengeStatistic = value;
		else if (name == "edit_dungeon_statistic_v1") m_SteamStatistic.EditDungeonStatistic = value;
	}

	public void StoreStat() {
		// SetStat and SetAchievement change values in the Steam client; this call uploads them.
		SteamUserStats.StoreStats();
	}
}
