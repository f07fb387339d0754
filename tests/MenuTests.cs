/*
 * Drives the game through the Play and EngineHost harness under xunit and checks the start screen,
 * main menu, daily missions, battle logs, PVP entry, leaderboard and exit dialog against both
 * local save data and the server's recorded players and logs. Helpers at the top build the setups
 * the tests share: Menu brings a fresh player to the named menu, Post sends form requests the way
 * the game does, Opponent plants a player holding a copy of our dungeon, and Attack records a raid
 * on us. Most tests change Play.Data or the server, then run "scene UIScene" with a three-second
 * wait so the menu reads the values again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests {
public class MenuTests {
  /// <summary>
  /// One client is shared by every Post call in the class.
  /// </summary>
  static readonly HttpClient Http = new HttpClient();

  // A request to the stand-in server as the game makes it: action, then field/value pairs.
  static string Post(string action, params string[] kv) {
    // kv is read in pairs, so Post("registerMe", "name", "Eve") yields the single form field
    // name=Eve; an odd-length kv throws at kv[i + 1] on the last pass.
    var f = new List<KeyValuePair<string, string>>();
    for (int i = 0; i < kv.Length; i += 2) f.Add(new KeyValuePair<string, string>(kv[i], kv[i + 1]));
    // The action goes in the query string and the fields in the form body; both the send and the
    // body read block on Result, and the raw response text is returned, which Opponent and Attack
    // treat as an ID.
    return Http.PostAsync(Play.Server.Url + "?action=" + action, new FormUrlEncodedContent(f)).Result.Content.ReadAsStringAsync().Result;
  }

  // A new player at the menu; without Steam the name asked for is given (till then each visit registers anew).
  static void Menu(string persona = null) {
    Play.Fresh(persona); Play.Start(); Play.Scene("UIScene", 3);
    // With no persona the name panel appears, so it is filled with "Me" and confirmed, leaving
    // later steps past naming; with a persona the panel is not shown, so this step is skipped.
    if (persona == null) Play.Run("type m_NameChangeInput Me", "call MainMenuManager.CompleteNameChange", "wait 1");
  }
  /// <summary>
  /// Read from save data on every use, so after Play.Fresh it gives the new player's ID.
  /// </summary>
  static string Me { get { return Play.Data.GetUserID(); } }
  /// <summary>
  /// Single throws when no player, or more than one, has the ID, so a lookup also asserts the ID is
  /// unique on the server.
  /// </summary>
  static GameServer.Player Player(string id) { return Play.Server.Players.Single(p => p.Id.ToString() == id); }
  static string Scene { get { return SceneManager.GetActiveScene().name; } }
  static int Rows<T>() where T : Component { return EngineHost.ActiveComponents<T>().Count; }

  // Another player with a published dungeon (a copy of ours).
  static string Opponent(string name) {
    // Needs our player registered first, since Player(Me) throws otherwise; the opponent's
    // published dungeon is then byte for byte ours.
    string id = Post("registerMe", "name", name);
    Post("addPublishedDungeon", "id", id, "dungeondata", Player(Me).DungeonData);
    return id;
  }

  static string Attack(string attacker, string defender, int stolen) {
    // Only the stolen amount varies; star "2" is what the battle log row later shows, and the
    // returned text is the new log's ID.
    return Post("addBattleLog", "attackerId", attacker, "defenderId", defender, "keyPickSpent", "4", "star", "2", "moneyStolen", stolen.ToString(), "die", "1");
  }

  [Fact] public void StartScreenFadesThenTutorialForNewPlayerMenuForReturning() {
    // Timeline of the fade: at 1s the black overlay is clear and the logo shows, at 2.5s it is
    // opaque, at 4s the title replaces the logo and the overlay is clear again, and by 10.5s a new
    // player is sent to the Tutorial scene.
    Play.Fresh();
    SceneManager.LoadScene("StartScreen");
    EngineHost.RunSeconds(1f);
    StratScreenManager s = Play.Get<StratScreenManager>();
    Assert.Equal(0f, s.m_Hitam.shownColor.a);
    Assert.True(s.m_Logo.activeSelf); Assert.False(s.m_Title.activeSelf);
    EngineHost.RunSeconds(1.5f);
    Assert.Equal(1f, s.m_Hitam.shownColor.a);
    EngineHost.RunSeconds(1.5f);
    Assert.False(s.m_Logo.activeSelf); Assert.True(s.m_Title.activeSelf);
    Assert.Equal(0f, s.m_Hitam.shownColor.a);
    Assert.Equal("StartScreen", Scene);
    EngineHost.RunSeconds(6.5f);
    Assert.Equal("Tutorial", Scene);
    Assert.Equal(0, Rows<StratScreenManager>());

    // Keeping the save folder across Shutdown makes the relaunch a returning player, who starts in
    // UIScene instead of the start screen.
    string dir = PlayerPrefs.Folder;
    Play.Scene("UIScene", 3);
    EngineHost.Shutdown();
    Play.Fresh(saveDir: dir);
    Play.Start();
    Assert.Equal("UIScene", Scene);
    // "USER1" follows from the server naming rule "USER" + Id checked in the next test, with this
    // first player given Id 1.
    Assert.Equal("USER1", Play.Text("m_UserNameText"));
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void MenuStartRegistersNewPlayerAndShowsItsValues() {
    Play.Fresh(); Play.Start();
    // Starting values traced from the labels below: gold 1000 + 234 = 1234, key picks 10 - 6 = 4,
    // gems 20, and 50 experience fills half the level-1 bar.
    Play.Data.AddGold(234); Play.Data.AddKeyPicks(-6); Play.Data.AddPlayerExp(50);
    Play.Scene("UIScene", 3);
    GameServer.Player p = Assert.Single(Play.Server.Players);
    Assert.Equal(p.Id.ToString(), Me);
    Assert.Equal("USER" + p.Id, Play.Data.GetUserName());
    Assert.Equal(Play.Data.GetUserName(), p.Name);
    // Registration uploads the player's published dungeon, serialized the same way as locally.
    Assert.Equal(StageEditorManager.instance.SaveStageDataToString(StageEditorManager.instance.GetPlayerPublishedData()), p.DungeonData);
    Assert.Equal("1234", Play.Text("m_CoinLbl"));
    Assert.Equal("20", Play.Text("m_GemsLbl"));
    Assert.Equal("4", Play.Text("m_KeyLbl"));
    Assert.Equal("1", Play.Text("m_PlayerLevelLbl"));
    Assert.Equal(0.5f, Play.Get<MainMenuUI>().m_XPBar.fillAmount, 3);
    Assert.True(Play.Active("m_NameChangePanel"));
    Assert.Equal(0, Rows<BattleLogItems>());
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void NameChangeTypedOrSteamPersona() {
    Play.Fresh(); Play.Start(); Play.Scene("UIScene", 3);
    Play.Run("type m_NameChangeInput Bob", "call MainMenuManager.CompleteNameChange", "wait 2");
    Assert.Equal("Bob", Play.Data.GetUserName());
    Assert.Equal("Bob", Play.Text("m_UserNameText"));
    Assert.False(Play.Active("m_NameChangePanel"));
    Assert.Equal("Bob", Player(Me).Name);
    // Reloading the menu after naming must not register again, so one player remains.
    Play.Run("scene UIScene", "wait 3");
    Assert.Single(Play.Server.Players);

    Menu("Alice");
    Assert.Single(Play.Server.Players);   // a Steam player is registered once
    Assert.False(Play.Active("m_NameChangePanel"));
    Assert.True(Play.Active("MenuPrompt0"));
    // The server name is changed behind the game's back, so the next CompleteNameChange has to
    // write the persona back to both save and server.
    Post("updateUserName", "id", Me, "name", "Old");
    Play.Run("call MainMenuManager.CompleteNameChange", "wait 2");
    Assert.Equal("Alice", Play.Data.GetUserName());
    Assert.Equal("Alice", Play.Text("m_UserNameText"));
    Assert.Equal("Alice", Player(Me).Name);
  }

  static MissionRowItem Row(int i) { return Play.Get<MissionRowItem>(i); }

  [Fact] public void DailyMissionsListProgressClaimOneClaimAllNextGroup() {
    // Mission rows count gold added, not the balance: the balance is 1600, yet the first row shows
    // 600/1000.
    Play.Fresh(); Play.Start();
    Play.Data.AddGold(600); Play.Data.AddMissionFinishStageCount(1);
    Play.Scene("UIScene", 3);
    Assert.True(Play.Active("m_MissionPanel"));
    Assert.Equal(3, Rows<MissionRowItem>());
    Assert.Equal("Collect 1000 coins", Row(0).m_DescriptionText.text);
    Assert.Equal("600/1000", Row(0).m_ProgressLbl.text);
    Assert.Equal(0.6f, Row(0).m_ProgressBar.fillAmount, 3);
    Assert.False(Row(0).m_ClaimBtn.gameObject.activeSelf);
    Assert.Equal("1/1", Row(1).m_ProgressLbl.text);
    Assert.True(Row(1).m_ClaimBtn.gameObject.activeSelf);
    Assert.Equal("3", Row(1).m_FirstRewardLabel.text); Assert.Equal("200", Row(1).m_SecondRewardLabel.text);

    // The stage mission pays 3 key picks and 200 gold: 10 + 3 = 13 and 1600 + 200 = 1800.
    Play.Run("call MissionRowItem#1.ClaimReward", "wait 0.1");
    Assert.Equal(13, Play.Data.GetKeyPicks());
    Assert.Equal(1800, Play.Data.GetGolds());
    Assert.False(Row(1).m_ClaimBtn.gameObject.activeSelf);

    // The coin mission reaches 1000 from 600 added, the 200 reward and this 200, and the PVP count
    // makes the third row claimable as well.
    Play.Data.AddGold(200); Play.Data.AddMissionPlayPVPCount(1);
    Play.Run("scene UIScene", "wait 3");
    Assert.True(Row(0).m_ClaimBtn.gameObject.activeSelf);
    Assert.True(Row(2).m_ClaimBtn.gameObject.activeSelf);
    // Claiming both gives 2000 + 500 = 2500 gold and 20 + 5 = 25 gems, then replaces the group
    // with three new missions, whose coin counter starts again at 0/5000.
    Play.Run("call MainMenuManager.ClaimAllMission", "wait 0.1");
    Assert.Equal(2500, Play.Data.GetGolds());
    Assert.Equal(25, Play.Data.GetGems());
    Assert.Equal(0.3f, Play.Data.GetPlayerExpBar(), 3);
    Assert.Equal(3, Rows<MissionRowItem>());
    Assert.Equal(new[] { "Finish 1 stage with 3 stars", "Win 1 PVP raid", "Collect 5000 coins" },
      Enumerable.Range(0, 3).Select(i => Row(i).m_DescriptionText.text).ToArray());
    Assert.Equal("0/5000", Row(2).m_ProgressLbl.text);
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void DefenceLogTakesStolenGoldOnceAndShowsRaids() {
    // Start gold 1000 minus the 300 stolen gives 700 both locally and on the server, and the log's
    // MoneyReduced is set to 1.
    Menu();
    string eve = Opponent("Eve");
    string bl = Attack(eve, Me, 300);
    Play.Run("scene UIScene", "wait 3");
    Assert.Equal(700, Play.Data.GetGolds());
    Assert.Equal(1, Play.Server.BattleLogs.Single(l => l.BlId.ToString() == bl).MoneyReduced);
    Assert.Equal(700, Player(Me).Gold);
    Assert.True(Play.Active("m_RaidedLogPanel"));
    BattleLogItems raided = Assert.Single(EngineHost.ActiveComponents<BattleLogItems>());
    Assert.Equal("Eve", raided.m_OpponentNameLbl.text);
    Assert.Equal("300", raided.m_CoinTakenLbl.text);
    Assert.Equal("2", raided.m_AttackStarLbl.text);
    Assert.StartsWith("0 H ", raided.m_AttackTimeLbl.text);

    Play.Run("call MainMenuManager.CloseRaidedLog");
    Assert.False(Play.Active("m_RaidedLogPanel"));
    Play.Run("call MainMenuManager.ShowBattleLog");
    Assert.True(Play.Active("m_DefenseLogPanel"));
    Assert.Equal("Eve", Assert.Single(EngineHost.ActiveComponents<BattleLogItems>()).m_OpponentNameLbl.text);
    Play.Run("call MainMenuManager.HideBattleLog");
    Assert.Equal(0, Rows<BattleLogItems>());

    // A second visit keeps 700 and does not reopen the raided panel, so the theft is taken only
    // once, while the log still lists the raid.
    Play.Run("scene UIScene", "wait 3");
    Assert.Equal(700, Play.Data.GetGolds());
    Assert.False(Play.Active("m_RaidedLogPanel"));
    Play.Run("call MainMenuManager.ShowBattleLog");
    Assert.Equal(1, Rows<BattleLogItems>());
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void RevengeOpensPVPAgainstTheAttackersDungeon() {
    Menu();
    Play.Data.SetMenuTutorialComplete();
    string eve = Opponent("Eve");
    // The opponent's gold is changed on the server after publishing, so the 4321 read below proves
    // the value is fetched when revenge starts.
    Post("updateUserGold", "id", eve, "gold", "4321");
    string bl = Attack(eve, Me, 100);
    // Revenge from a log row loads PVP against the attacker's stored dungeon, carries the log ID
    // and sets the revenge flag; the platform rows built match the dungeon's platform count.
    Play.Run("scene UIScene", "wait 3", "call MainMenuManager.ShowBattleLog", "call BattleLogItems.Revenge", "wait 2");
    Assert.Equal("PVP", Scene);
    StageEditorManager m = StageEditorManager.instance;
    Assert.Equal(eve, m.GetPVPOpponentID());
    Assert.Equal("Eve", m.GetPVPOpponentName());
    Assert.Equal(4321, m.GetPVPOpponentGold());
    Assert.Equal(Player(eve).DungeonData, m.GetPVPOpponentDungeonData());
    Assert.Equal(bl, m.GetLogID());
    Assert.True(Play.Data.PlayerIsPlayRevenge());
    Assert.Contains("Eve Dungeon", PVPDungeonBuilder.instance.StartText.text);
    Assert.Equal(m.GetStageDataFromString(Player(eve).DungeonData).m_PlatformData.Count, Rows<PVPPlatformItem>());
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void TutorialRevengeUsesTheStarterDungeonWithoutTheServer() {
    Menu();
    // With the menu tutorial unfinished, the second argument becomes the log ID, and the opponent
    // is the starter dungeon with fixed name and gold; no dungeon request reaches the server.
    Play.Run("call MainMenuManager.Revenge 9 7", "wait 2");
    Assert.Equal("PVP", Scene);
    StageEditorManager m = StageEditorManager.instance;
    Assert.Equal("Steven", m.GetPVPOpponentName());
    Assert.Equal(20000, m.GetPVPOpponentGold());
    Assert.Equal(m.SaveStageDataToString(PlayerDungeonStarterHolder.LoadDB().m_StartDungeon.m_Data), m.GetPVPOpponentDungeonData());
    Assert.Equal("7", m.GetLogID());
    Assert.False(Play.Logged("action=getDungeonDataByUserID"));
  }

  [Fact] public void FindTargetFromMenuAgainFromPVPThenBackToMenu() {
    Menu();
    Play.Data.SetMenuTutorialComplete();
    string eve = Opponent("Eve");
    Play.Run("call MainMenuManager.FindTarget", "wait 2");
    Assert.Equal("PVP", Scene);
    Assert.Equal(eve, StageEditorManager.instance.GetPVPOpponentID());
    Assert.Equal("Eve", StageEditorManager.instance.GetPVPOpponentName());
    Assert.Equal(Player(eve).DungeonData, StageEditorManager.instance.GetPVPOpponentDungeonData());
    // Finding a target from the menu needs the tutorial done and sets the PVP-playing flag.
    Assert.True(Play.Data.PlayerIsPlayingPVP());
    int gold = Play.Data.GetGolds();
    // Split gives one more part than the number of "[scene] PVP" entries, so the difference counts
    // PVP loads.
    int loads = Play.Log.ToString().Split("[scene] PVP").Length;
    // Searching again from PVP costs 100 gold and reloads the PVP scene exactly once.
    Play.Run("call PVPDungeonBuilder.FindTarget", "wait 2");
    Assert.Equal(gold - 100, Play.Data.GetGolds());
    Assert.Equal(loads + 1, Play.Log.ToString().Split("[scene] PVP").Length);
    Play.Run("call PVPDungeonBuilder.BackToMenu", "wait 2");
    Assert.Equal("UIScene", Scene);
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void LeaderboardWithSteamAndHiddenWithout() {
    // A Guid in the persona keeps the name distinct from other runs; with a star stat of 7 the
    // panel shows 7 at position 1.
    Play.Fresh("Leader" + Guid.NewGuid().ToString("N")); Play.Start();
    SteamAchivement.Instance.SetStat("star_statistic_v1", 7);
    Play.Scene("UIScene", 3);
    Assert.True(Play.Active("m_LeaderboardStatsPanel"));
    Assert.Equal("7", Play.Text("m_LeaderboardStarLbl"));
    Assert.Equal("1", Play.Text("m_LeaderboardPositionLbl"));
    Play.Run("call MainMenuManager.ShowLeaderboardUI");
    // Opening the leaderboard is checked only through the overlay line that Play logs for its URL.
    Assert.True(Play.Logged("[steam overlay] " + SteamLeaderboard.Instance.m_LeaderboardURL));

    // A player without a persona has no leaderboard panel.
    Menu();
    Assert.False(Play.Active("m_LeaderboardStatsPanel"));
  }

  [Fact] public void ExitDialogOpensClosesQuits() {
    Menu();
    Play.Run("call MainMenuManager.OpenExitDialog");
    Assert.True(Play.Active("m_ExitDialog"));
    Play.Run("call MainMenuManager.CloseExitDialog");
    Assert.False(Play.Active("m_ExitDialog"));
    // Closing the dialog must not quit; only Exit sets QuitRequested.
    Assert.False(EngineHost.QuitRequested);
    Play.Run("call MainMenuManager.Exit");
    Assert.True(EngineHost.QuitRequested);
  }

  // ---- rules ----

  [Fact] public void MissionProgressCapsCompletesAtTargetAndPaysOnce() {
    // At 999 of 1000 neither a single claim nor ClaimAllMission pays anything, so gold stays at
    // 1000 + 999 = 1999.
    Play.Fresh(); Play.Start();
    Play.Data.AddGold(999);
    Play.Scene("UIScene", 3);
    Play.Run("call MainMenuManager.ShowMissionPanel");
    Assert.Equal("999/1000", Row(0).m_ProgressLbl.text);
    Assert.False(Row(0).m_ClaimBtn.gameObject.activeSelf);
    Play.Run("call MissionRowItem#0.ClaimReward", "call MainMenuManager.ClaimAllMission");
    Assert.Equal(1999, Play.Data.GetGolds());
    Play.Data.AddGold(501);
    Play.Run("scene UIScene", "wait 3", "call MainMenuManager.ShowMissionPanel");
    // Adding 501 gives 1500, yet progress is capped at 1000/1000 with a full bar.
    Assert.Equal("1000/1000", Row(0).m_ProgressLbl.text);
    Assert.Equal(1f, Row(0).m_ProgressBar.fillAmount);
    // A double claim pays once: 2500 + 500 = 3000.
    Play.Run("call MissionRowItem#0.ClaimReward", "call MissionRowItem#0.ClaimReward", "wait 0.1");
    Assert.Equal(3000, Play.Data.GetGolds());
  }

  [Fact] public void MenuTutorialPromptsAndDragTrapArrow() {
    Menu();
    // Step 3 shows only the fourth tutorial object, and the menu tutorial stays incomplete until
    // step 4 hides them all.
    Play.Run("call MainMenuTutorial.ShowTutorial 3");
    Assert.Equal(new[] { false, false, false, true }, Play.Get<MainMenuTutorial>().m_TutorialObject.Select(o => o.activeSelf).ToArray());
    Assert.False(Play.Data.GetMenuTutorialComplete());
    Play.Run("call MainMenuTutorial.ShowTutorial 4");
    Assert.All(Play.Get<MainMenuTutorial>().m_TutorialObject, o => Assert.False(o.activeSelf));
    Assert.True(Play.Data.GetMenuTutorialComplete());
    Play.Run("scene UIScene", "wait 3");
    Assert.False(Play.Active("m_DragTrapArrow"));
    Assert.False(Play.Active("MenuPrompt0"));

    Menu();
    Assert.True(Play.Active("m_DragTrapArrow"));
    // Dragging the third platform item in the editor completes the drag tutorial, enables trap
    // buying and swaps the drag arrow for the buy arrow.
    Play.Run("call InStageEditorManager.TryEditDungeon", "wait 1", "uidrag PlatformEditorUIItem#2 0 0");
    Assert.False(Play.Active("m_DragTrapArrow"));
    Assert.True(Play.Active("m_BuyTrapArrow"));
    Assert.True(Play.Active("MenuPrompt0"));
    Assert.True(Play.Data.GetDragTrapTutorialComplete());
    Assert.True(Play.Data.GetTrapBuyEnabled());
    // The next visit of the same save resumes the unfinished tutorial without the drag arrow.
    Play.Run("scene UIScene", "wait 3");
    Assert.False(Play.Active("m_DragTrapArrow"));
    Assert.True(Play.Active("m_BuyTrapArrow"));
    Assert.True(Play.Active("MenuPrompt0"));
  }

  [Fact] public void RegisterFailureGivesLocalIdAndNamePanel() {
    var ids = new List<string>();
    for (int i = 0; i < 2; i++) {   // two new players on the same day get IDs of their own
      Play.Fresh(); Play.Start();
      // With the server stopped, registration fails and the player gets a local ID beginning with
      // the unpadded year, month and day, named "User" + ID in mixed case rather than the server's
      // "USER".
      Play.Server.Stop();
      Play.Scene("UIScene", 3);
      DateTime d = DateTime.Now;
      Assert.StartsWith(d.Year.ToString() + d.Month + d.Day, Me);
      Assert.Equal("User" + Me, Play.Data.GetUserName());
      ids.Add(Me);
    }
    Assert.NotEqual(ids[0], ids[1]);
    Assert.True(Play.Active("m_NameChangePanel"));
    Assert.Equal(0, Rows<BattleLogItems>());
  }

  [Fact] public void FindTargetNeedsTutorialDoneAnd100Gold() {
    Menu();
    // Without the menu tutorial done, FindTarget stays in UIScene and sends no search request.
    Opponent("Eve");
    Play.Run("call MainMenuManager.FindTarget", "wait 2");
    Assert.Equal("UIScene", Scene);
    Assert.False(Play.Logged("action=selectRandomPublishedDungeon"));
    Play.Data.SetMenuTutorialComplete();
    Play.Run("call MainMenuManager.FindTarget", "wait 2");
    Assert.Equal("PVP", Scene);
    // ReduceGold by the balance minus 99 leaves exactly 99 gold, one short of the search cost.
    Play.Data.ReduceGold(Play.Data.GetGolds() - 99);
    // The log is cleared so the next Logged check sees only this attempt, which must neither
    // charge gold nor load PVP.
    Play.Log.Clear();
    Play.Run("call PVPDungeonBuilder.FindTarget", "wait 2");
    Assert.Equal(99, Play.Data.GetGolds());
    Assert.False(Play.Logged("[scene] PVP"));
  }
}}
