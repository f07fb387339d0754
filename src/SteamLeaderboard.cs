/*
 * Uploads the player's star statistic to a Steam leaderboard and reads back the player's global
 * rank and score into public fields. It reports success or failure through two static events that
 * listeners subscribe to.
 */
using System;
using UnityEngine;
using Steamworks;

public class SteamLeaderboard : MonoBehaviour {

	public static SteamLeaderboard Instance;

	public static event Action onUserLeaderboardRefreshed;
	public static event Action onLeaderboardLoadFailed;

	public string m_LeaderboardName = "stars";
	public string m_LeaderboardURL = "https://steamcommunity.com/stats/leaderboards/stars";

	public int UserPosition;
	public int UserStar;

	/// <summary>
	/// The instance is kept across scene loads. A later copy replaces the static reference rather
	/// than being destroyed.
	/// </summary>
	void Awake() {
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void DownloadScoresGlobal() {
		SteamLeaderboard_t board = SteamUserStats.FindOrCreateLeaderboard(m_LeaderboardName);
		int rank, score;
		// The && chain runs each step only if the one before succeeded. A zero board handle, a
		// failed upload or a failed rank lookup fires the failure event instead and leaves
		// UserPosition and UserStar unchanged.
		if (board.m_SteamLeaderboard != 0
			&& SteamUserStats.UploadLeaderboardScore(board, SteamAchivement.Instance.m_SteamStatistic.StarStatistic)
			&& SteamUserStats.GetUserGlobalRank(board, out rank, out score)) {
			UserPosition = rank;
			UserStar = score;
			if (onUserLeaderboardRefreshed != null) onUserLeaderboardRefreshed();
		}
		else if (onLeaderboardLoadFailed != null) {
			onLeaderboardLoadFailed();
		}
	}

	public void ShowLeaderboardUI() {
		SteamFriends.ActivateGameOverlayToWebPage(m_LeaderboardURL);
	}
}
