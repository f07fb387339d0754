/*
 * Drives raid scenes (Dungeon and PVP) through Play's command runner and checks the UI text,
 * PlayerPrefs, Steam statistics and server records after each lock, death, win and completion
 * step. Every test starts from Play.Fresh, directly or through Returning, and must then load a
 * scene before issuing commands, because the helpers read components of whatever scene is active
 * at call time. The digit helpers find lock buttons by their label text rather than by position.
 * Expected numbers carry across steps: a gold total, for example, is the starting gold plus each
 * payout asserted earlier.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Example;

namespace Tests
{
    public class RaidTests
    {
        /// <summary>
        /// Turns a digit into the runner's name "PinDigits#i", where i is the position of the
        /// button with that label in the active PinDigits list at call time. For example, labels
        /// 3,7,2 make digit 7 "PinDigits#1". It throws when no shown button carries the digit, for
        /// example after the panel has closed.
        /// </summary>
        static string Digit(int d)
        {
            List<PinDigits> ds = EngineHost.ActiveComponents<PinDigits>();
            for (int i = 0; i < ds.Count; i++) if (ds[i].m_Lbl.text == d.ToString()) return "PinDigits#" + i;
            throw new System.Exception("no digit " + d);
        }

        /// <summary>
        /// Presses the button through its SelectDigit method; Play.Run fails the test if the
        /// command prints an error.
        /// </summary>
        static void Pick(int d) { Play.Run("call " + Digit(d) + ".SelectDigit"); }

        /// <summary>
        /// Returns the first shown label that is not in the code. With labels 2,7,4,1,5,8 and slots
        /// [2,7,4], for example, it returns 1. First throws if every shown digit is in the code,
        /// and int.Parse throws on a label that is not a number.
        /// </summary>
        static int WrongDigit()
        {
            KeyPinManager kp = Play.Get<KeyPinManager>();
            return EngineHost.ActiveComponents<PinDigits>().Select(p => int.Parse(p.m_Lbl.text)).First(d => !kp.m_CurrentSlots.Contains(d));
        }

        /// <summary>
        /// "click 0 0" opens the lock panel, then each code digit is picked in order. ToList copies
        /// the slots first, so a pick that changes m_CurrentSlots cannot break the enumeration. The
        /// 1.2 s wait covers the delay before the panel closes; KeyPin shows it still open right
        /// after the last pick and gone after 1.1 s.
        /// </summary>
        static void Solve()
        {
            Play.Run("click 0 0");
            foreach (int d in Play.Get<KeyPinManager>().m_CurrentSlots.ToList()) Pick(d);
            Play.Run("wait 1.2");
        }

        /// <summary>
        /// Each kill is a separate command, so every death passes through the runner's error check.
        /// </summary>
        static void Deaths(int n) { for (int i = 0; i < n; i++) Play.Run("call LevelManager.KillPlayer"); }

        /// <summary>
        /// Moving the player to x 7 and waiting 3.5 s is what the tests rely on to reach the win
        /// screen in both the Dungeon and PVP layouts.
        /// </summary>
        static void Win() { Play.Run("move Player 7 0", "wait 3.5"); }

        /// <summary>
        /// The default of -1 tells a key that was never written apart from one stored as 0.
        /// </summary>
        static int Pref(string key) { return PlayerPrefs.GetInt(key, -1); }

        /// <summary>
        /// Finds the server record whose Id, as a string, equals the client's user id; Single
        /// throws if there is no match or more than one.
        /// </summary>
        static GameServer.Player Me() { return Play.Server.Players.Single(p => p.Id.ToString() == Play.Data.GetUserID()); }

        /// <summary>
        /// Looked up on every access, so after a scene reload it returns the GameManager of the new
        /// scene.
        /// </summary>
        static GameManager GM { get { return Play.Get<GameManager>(); } }

        // A campaign raid by a returning player with Steam on.
        [Fact]
        public void DungeonRaid()
        {
            // Passing a persona turns Steam on for this run.
            Play.Fresh(persona: "Raider");
            // The first Scene call also runs the start screen, because no game manager exists yet.
            Play.Scene("UIScene", 2);
            // Marking the menu tutorial done before the raid gives the normal payout;
            // TutorialGates shows a raid paying 2000 before this.
            Play.Data.SetMenuTutorialComplete();
            // The baseline lets the later check count only the stars this raid adds.
            int stars = SteamAchivement.Instance.m_SteamStatistic.StarStatistic;
            Play.Scene("Dungeon");
            Assert.Equal("1000", Play.Text("m_TreasureCoin"));
            Assert.False(Play.Active("m_KeyPinPanel"));
            // Clicking the screen opens the lock, hides the controls and shows the overlay.
            Play.Run("click 0 0");
            Assert.True(Play.Active("m_KeyPinPanel"));
            Assert.False(Play.Active("Controls"));
            Assert.True(Play.Active("LockOverlay"));
            // Pause is a toggle: the first call sets timeScale to 0 and shows the pause screen,
            // the second call undoes both.
            Play.Run("call GameManager.Pause");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Play.Active("PauseScreen"));
            Play.Run("call GameManager.Pause");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Play.Active("PauseScreen"));
            // The code for dungeon 0 is the single digit 3 here, so one pick opens the lock.
            Pick(3);
            Play.Run("wait 1.2");
            Assert.False(Play.Active("m_KeyPinPanel"));
            Assert.True(Play.Active("Controls"));
            Assert.True(GM.Playing);
            // The test expects four deaths to lower the treasure from 1000 to 750 and the health
            // bar fill to 0.6.
            Deaths(4);
            Assert.Equal("750", Play.Text("m_TreasureCoin"));
            Assert.Equal(0.6f, Play.Get<GameManagerUI>().m_PlayerHealthBar.fillAmount, 3);
            // A two-star win expects 750 coins and 19 XP, gold of 1000 + 750 = 1750, and 9 key
            // picks (the starting 10 minus the one pick spent).
            Win();
            Assert.True(Play.Active("m_WinUI"));
            Assert.Equal("COINS : 750", Play.Text("m_CoinsRewardLbl"));
            Assert.Equal("XP : 19", Play.Text("m_XPRewardLbl"));
            Assert.True(Play.Active("m_SecondStar"));
            Assert.False(Play.Active("m_ThirdStar"));
            Assert.False(Play.Active("m_BackBtn"));
            Assert.Equal(1750, Play.Data.GetGolds());
            Assert.Equal(9, Play.Data.GetKeyPicks());
            Assert.Equal(stars + 2, SteamAchivement.Instance.m_SteamStatistic.StarStatistic);
            // No "Conqueror" line is expected in the log after a two-star raid.
            Assert.False(Play.Logged("Conqueror"));
            // The stage mission counter is written, but the three-star counter is left unwritten
            // (-1).
            Assert.Equal(1, Pref("MissionCount_FinishStage"));
            Assert.Equal(-1, Pref("MissionCount_FinishStageWith3Star"));
            // 1.1 s after completion the menu coin label shows the new gold; 1.5 s after that the
            // menu scene is active and the stars and server gold have been saved.
            Play.Run("call GameManager.CompleteRaidedDungeon", "wait 1.1");
            Assert.Equal("1750", Play.Text("m_CoinLbl"));
            Play.Run("wait 1.5");
            Assert.Equal("UIScene", SceneManager.GetActiveScene().name);
            Assert.Equal(2, Pref("DungeonStars0"));
            Assert.Equal(1750, Me().Gold);

            // A second visit leaves through BackToHome: the loading screen is up within 0.1 s and
            // the menu is active after a further second.
            Play.Scene("Dungeon");
            Play.Run("call GameManager.BackToHome", "wait 0.1");
            Assert.True(Play.Active("m_LoadingScreen"));
            Play.Run("wait 1");
            Assert.Equal("UIScene", SceneManager.GetActiveScene().name);
            // The whole log is passed as the failure message so any exception line is visible.
            Assert.True(Play.NoExceptions(), Play.Log.ToString());
        }

        /// <summary>
        /// Sets up a player who has finished both tutorials, without Steam. SelectedDungeon chooses
        /// the dungeon that the next Dungeon load builds, so call this before Play.Scene.
        /// </summary>
        static void Returning(int dungeon = 0)
        {
            Play.Fresh();
            Play.Start();
            Play.Data.SetMenuTutorialComplete();
            PlayerPrefs.SetInt("SelectedDungeon", dungeon);
        }

        /// <summary>
        /// Slots are named from 1 ("Slot1" is the first code position).
        /// </summary>
        static Image Slot(int n) { return Commands.FindObject("Slot" + n).GetComponent<Image>(); }

        static PinDigits Btn(int d) { return (PinDigits)Commands.Find(Digit(d)); }

        // Code 2-7-4 with two picks left; a wrong guess, a right one, the reset offer, then the lock opens.
        [Fact]
        public void KeyPin()
        {
            // Dungeon 2 with the code 2-7-4 and only two picks, so the pick supply runs out before
            // the code is finished.
            Returning(2);
            PlayerPrefs.SetInt("KeyPicks", 2);
            Play.Scene("Dungeon");
            Play.Run("click 0 0");
            // Six digit buttons are shown for this three-digit code.
            Assert.Equal(6, EngineHost.ActiveComponents<PinDigits>().Count);
            int wrong = WrongDigit();
            PinDigits wrongBtn = Btn(wrong);
            // A wrong pick costs one pick (2 → 1), turns slot 1 red and disables that button.
            Pick(wrong);
            Assert.Equal(1, Play.Data.GetKeyPicks());
            Assert.Equal("1", Play.Text("m_KeyLbl"));
            Assert.Equal(Color.red, Slot(1).shownColor);
            Assert.False(wrongBtn.GetComponent<Button>().interactable);
            // A right pick also costs one (1 → 0); it fills slot 1 in green, re-enables the wrong
            // button and disables the 2.
            Pick(2);
            Assert.Equal("2", Slot(1).GetComponentInChildren<Text>().text);
            Assert.Equal(Color.green, Slot(1).shownColor);
            Assert.True(wrongBtn.GetComponent<Button>().interactable);
            Assert.False(Btn(2).GetComponent<Button>().interactable);
            Assert.False(Play.Active("m_KeyPopup"));
            // With no picks left, the correct 7 opens the reset popup instead of filling slot 2,
            // so the index stays at 1 and slot 2 stays empty.
            Pick(7);
            Assert.True(Play.Active("m_KeyPopup"));
            Assert.Equal("USE 10 GEMS", Play.Text("needGemText"));
            Assert.Equal(1, Play.Get<KeyPinManager>().m_CurrentSlotsIndex);
            Assert.Equal("", Slot(2).GetComponentInChildren<Text>().text);
            // Reset takes the 10 gems shown on the button (20 → 10) and sets the picks to 10, with
            // the popup replaced by a success message.
            Play.Run("call KeyPinManager.ResetKeyWithGems");
            Assert.False(Play.Active("m_KeyPopup"));
            Assert.Equal("Your key was reseted successfully", Play.Text("FinishResetText"));
            Assert.Equal(10, Play.Data.GetKeyPicks());
            Assert.Equal(10, Play.Data.GetGems());
            Assert.Equal("10", Play.Text("m_KeyLbl"));
            // Finishing the code disables all digit buttons, but the panel stays open until the
            // 1.1 s wait has passed, and only then do Playing and CanMove hold.
            Pick(7);
            Pick(4);
            Assert.Equal("7", Slot(2).GetComponentInChildren<Text>().text);
            Assert.Equal("4", Slot(3).GetComponentInChildren<Text>().text);
            Assert.DoesNotContain(EngineHost.ActiveComponents<PinDigits>(), p => p.GetComponent<Button>().interactable);
            Assert.True(Play.Active("m_KeyPinPanel"));
            Play.Run("wait 1.1");
            Assert.False(Play.Active("m_KeyPinPanel"));
            Assert.True(GM.Playing && GM.CanMove);
            // The two final picks bring 10 down to 8.
            Assert.Equal(8, Play.Data.GetKeyPicks());
            Assert.True(Play.NoExceptions(), Play.Log.ToString());
        }

        // Key pin rules: a wrong guess on the second slot flashes that slot and restores it; a reset without gems fails.
        [Fact]
        public void KeyPinRules()
        {
            // Dungeon 1 has a two-digit code (five buttons; Slot2 exists but Slot3 does not), here
            // 1 then 5.
            Returning(1);
            PlayerPrefs.SetInt("KeyPicks", 2);
            // Nine gems are one fewer than the 10 that a reset costs.
            PlayerPrefs.SetInt("Gems", 9);
            Play.Scene("Dungeon");
            Play.Run("click 0 0");
            Assert.Equal(5, EngineHost.ActiveComponents<PinDigits>().Count);
            Assert.True(Play.Active("Slot2"));
            Assert.False(Play.Active("Slot3"));
            Pick(1);
            // A wrong digit in slot 2 turns that slot red while slot 1 keeps its green; after 0.6
            // s slot 2 goes back to cyan.
            Pick(WrongDigit());
            Assert.Equal(Color.green, Slot(1).shownColor);
            Assert.Equal(Color.red, Slot(2).shownColor);
            Play.Run("wait 0.6");
            Assert.Equal(Color.cyan, Slot(2).shownColor);
            Assert.Equal(Color.green, Slot(1).shownColor);
            // Both picks are used up, so the right digit 5 opens the popup.
            Pick(5);
            Assert.True(Play.Active("m_KeyPopup"));
            // A failed reset changes nothing: the popup stays, with 0 picks, 9 gems and the slot
            // index at 1.
            Play.Run("call KeyPinManager.ResetKeyWithGems");
            Assert.Equal("Not enough gems", Play.Text("FinishResetText"));
            Assert.True(Play.Active("m_KeyPopup"));
            Assert.Equal(0, Play.Data.GetKeyPicks());
            Assert.Equal(9, Play.Data.GetGems());
            Assert.Equal(1, Play.Get<KeyPinManager>().m_CurrentSlotsIndex);
        }

        static List<PVPPlatformItem> Tiles() { return EngineHost.ActiveComponents<PVPPlatformItem>(); }

        /// <summary>
        /// Matches a tile within 0.01 on each axis; Single throws if no tile or two tiles sit
        /// there.
        /// </summary>
        static PVPPlatformItem TileAt(float x, float y)
        {
            return Tiles().Single(t => Mathf.Abs(t.transform.position.x - x) < 0.01f && Mathf.Abs(t.transform.position.y - y) < 0.01f);
        }

        // Player B raids player A's published starter dungeon on one server; A later takes revenge.
        [Fact]
        public void PVPRaid()
        {
            // Player A buys a trap from the menu; the server then holds 500 gold and a non-empty
            // dungeon for A.
            Play.Fresh();
            Play.Scene("UIScene", 2);
            Play.Run("call MainMenuManager.m_BuyTrap", "wait 0.5");
            GameServer.Player a = Me();
            Assert.Equal(500, a.Gold);
            Assert.NotEqual("", a.DungeonData);
            // A's prefs folder is kept so that A can be restored later in the same test.
            string aDir = PlayerPrefs.Folder;
            EngineHost.Shutdown();

            // Keeping the server lets player B find A's published dungeon.
            Play.Fresh(newServer: false);
            Play.Scene("UIScene", 2);
            Play.Data.SetMenuTutorialComplete();
            // FindTarget loads the PVP scene with A's dungeon, at lock level 1.
            Play.Run("call MainMenuManager.FindTarget", "wait 1");
            Assert.Equal("PVP", SceneManager.GetActiveScene().name);
            Assert.Equal("Lvl 1\n" + a.Name + " Dungeon \n Click To Start", Play.Text("StartText"));
            // The PVP treasure is one tenth of the opponent's gold: 500 gives 50.
            Assert.Equal("50", Play.Text("m_TreasureCoin"));
            // The 13 tiles of the starter dungeon get faces from their neighbours; the right end
            // takes the top-right sprite, and the second handle of the moving platform sits at
            // (5.12, -2.2).
            Assert.Equal(13, Tiles().Count);
            Assert.Equal(StageEditorPlatformFace.TopLeft, TileAt(-6.4f, -3.84f).m_Face);
            Assert.Equal(StageEditorPlatformFace.TopMiddle, TileAt(0f, -3.84f).m_Face);
            Assert.Equal(StageEditorPlatformFace.TopRight, TileAt(6.4f, -3.84f).m_Face);
            Assert.Same(PVPDungeonBuilder.instance.m_PlatformDetect.m_TopRightSprite, TileAt(6.4f, -3.84f).m_Render.sprite);
            PVPPlatformHandles moving = Play.Get<PVPPlatformHandles>();
            Assert.Equal(new Vector3(5.12f, -2.2f, 0), moving.m_Handles[1].position);
            // One wrong pick plus the single-digit code makes the log's KeyPickSpent 2; one death
            // still gives 3 stars, and the full 50 is stolen.
            Play.Run("click 0 0");
            Pick(WrongDigit());
            Solve();
            Deaths(1);
            Win();
            GameServer.BattleLog log = Play.Server.BattleLogs.Single();
            Assert.Equal(a.Id, log.DefenderId);
            Assert.Equal(Me().Id, log.AttackerId);
            Assert.Equal(new[] { 2, 3, 50, 1 }, new[] { log.KeyPickSpent, log.Star, log.MoneyStolen, log.Die });
            // B's gold is 1000 + 50 stolen.
            Assert.Equal(1050, Play.Data.GetGolds());
            Assert.Equal(1, Pref("MissionCount_PlayPVP"));
            Assert.Equal(1, Pref("MissionCount_WinPVP"));
            Assert.True(Play.NoExceptions(), Play.Log.ToString());

            // A returns with the saved prefs on the same server and takes revenge using the
            // attacker id and battle-log id from the log.
            Play.Fresh(saveDir: aDir, newServer: false);
            Play.Scene("UIScene", 2);
            Play.Data.SetMenuTutorialComplete();
            Play.Run("call MainMenuManager.Revenge " + log.AttackerId + " " + log.BlId, "wait 1");
            Assert.Equal("PVP", SceneManager.GetActiveScene().name);
            Solve();
            Win();
            // Revenge marks the existing battle log as revenged instead of adding a second one,
            // which Single checks.
            Assert.Equal(1, Play.Server.BattleLogs.Single().Revenged);
            Assert.True(Play.NoExceptions(), Play.Log.ToString());
        }

        // A raid that fills the XP bar opens the level-up panel, which counts up, then claims.
        [Fact]
        public void LevelUpPanel()
        {
            Returning();
            // 95 XP plus the 28 of a perfect raid is 123; the asserted level 2 with 23 left over
            // fits one level crossed at 100.
            PlayerPrefs.SetInt("PlayerExp", 95);
            Play.Scene("Dungeon");
            Solve();
            Win();
            // The first completion shows the level-up panel instead of leaving the scene; 0.1 s
            // in, the gem count is still counting up and the claim button is hidden.
            Play.Run("call GameManager.CompleteRaidedDungeon", "wait 0.1");
            Assert.True(Play.Active("m_LevelUpUI"));
            Assert.False(Play.Active("m_WinUI"));
            Assert.Equal("2", Play.Text("m_LevelAmount"));
            int gems = int.Parse(Play.Text("m_GemsAmount"));
            Assert.InRange(gems, 1, 9);
            Assert.False(Play.Active("m_ClaimBtn"));
            // After 1.5 s the counts reach 10 gems and 1000 coins and the claim button appears.
            Play.Run("wait 1.5");
            Assert.Equal("10", Play.Text("m_GemsAmount"));
            Assert.Equal("1000", Play.Text("m_CoinAmount"));
            Assert.True(Play.Active("m_ClaimBtn"));
            // The data already holds level 2, 3000 gold (1000 + 1000 raid + 1000 level-up) and 30
            // gems (20 + 10), while the level label still shows 1.
            Assert.Equal(2, Play.Data.GetPlayerDisplayLevel());
            Assert.Equal(23, Pref("PlayerExp"));
            Assert.Equal(3000, Play.Data.GetGolds());
            Assert.Equal(30, Play.Data.GetGems());
            Assert.Equal("1", Play.Text("m_PlayerLevelLbl"));
            // Once the panel is claimed, a second completion call goes on to the menu as usual.
            Play.Run("call PlayerLevelUpPanel.ClaimReward");
            Assert.False(Play.Active("m_LevelUpUI"));
            Play.Run("call GameManager.CompleteRaidedDungeon", "wait 1.1");
            Assert.Equal("3000", Play.Text("m_CoinLbl"));
            Play.Run("wait 1");
            Assert.Equal("UIScene", SceneManager.GetActiveScene().name);
            Assert.Equal(3, Pref("DungeonStars0"));
            Assert.True(Play.NoExceptions(), Play.Log.ToString());
        }

        // Stars and rewards from health: 70 still gives three stars, 20 one; a perfect raid adds key picks.
        [Fact]
        public void StarsAndRewards()
        {
            Returning();
            Play.Scene("Dungeon");
            Solve();
            GameManagerUI ui = Play.Get<GameManagerUI>();
            // The test expects three deaths to keep the treasure at 1000 while the third-star
            // marker turns white and the key marker turns gray.
            Deaths(3);
            Assert.Equal("1000", Play.Text("m_TreasureCoin"));
            Assert.Equal(Color.white, ui.m_HealthBarThirdStar.color);
            Assert.Equal(Color.gray, ui.m_HealthBarKey.color);
            // Eight deaths in total halve the treasure to 500 and gray out the second star.
            Deaths(5);
            Assert.Equal("500", Play.Text("m_TreasureCoin"));
            Assert.Equal(Color.gray, ui.m_HealthBarThirdStar.color);
            Assert.Equal(Color.gray, ui.m_HealthBarSecondStar.color);
            // A one-star win pays 500 coins and 13 XP, with no perfect bonus, leaving 10 − 1 = 9
            // picks.
            Win();
            Assert.Equal("COINS : 500", Play.Text("m_CoinsRewardLbl"));
            Assert.Equal("XP : 13", Play.Text("m_XPRewardLbl"));
            Assert.True(Play.Active("m_FirstStar"));
            Assert.False(Play.Active("m_SecondStar"));
            Assert.False(Play.Active("m_KeyText"));
            Assert.Equal(9, Play.Data.GetKeyPicks());
            // Only one star is saved, and the perfect flag stays unwritten.
            Play.Run("call GameManager.CompleteRaidedDungeon", "wait 3");
            Assert.Equal(1, Pref("DungeonStars0"));
            Assert.Equal(-1, Pref("DungeonPerfect0"));

            // A raid with no deaths pays 1000 coins and 28 XP, gives three stars and a 3-pick
            // bonus (9 − 1 + 3 = 11), and raises the saved stars from 1 to 3. Gold ends at 1000 +
            // 500 + 1000 = 2500.
            Play.Scene("Dungeon");
            Solve();
            Win();
            Assert.Equal("COINS : 1000", Play.Text("m_CoinsRewardLbl"));
            Assert.Equal("XP : 28", Play.Text("m_XPRewardLbl"));
            Assert.True(Play.Active("m_ThirdStar"));
            Assert.Equal("PERFECT\n YOU GOT 3 KEY PICKS", Play.Text("m_KeyText"));
            Assert.Equal(11, Play.Data.GetKeyPicks());
            Assert.Equal(1, Pref("DungeonPerfect0"));
            Assert.Equal(1, Pref("MissionCount_FinishStageWith3Star"));
            Play.Run("call GameManager.CompleteRaidedDungeon", "wait 3");
            Assert.Equal(3, Pref("DungeonStars0"));
            Assert.Equal(2500, Play.Data.GetGolds());
        }

        // The tutorial raid's prompts and its free key picks, then on to the menu (the menu tutorial's
        // steps are MenuTests.MenuTutorialPromptsAndDragTrapArrow).
        [Fact]
        public void TutorialRaid()
        {
            // A new player's start screen leads into the tutorial raid.
            Play.Fresh();
            Play.Start();
            Assert.True(Play.Active("Prompt0"));
            // Each ShowTutorial call advances the prompts; after three calls the background is
            // gone.
            Play.Run("call TutorialPIN.ShowTutorial");
            Assert.False(Play.Active("Prompt0"));
            Assert.True(Play.Active("Prompt1"));
            Play.Run("call TutorialPIN.ShowTutorial", "call TutorialPIN.ShowTutorial");
            Assert.False(Play.Active("m_Background"));
            Assert.Equal("5000", Play.Text("m_TreasureCoin"));
            Play.Run("click 0 0");
            // Tutorial picks cost nothing, so a wrong pick and the code leave 10.
            Pick(WrongDigit());
            Solve();
            Assert.Equal(10, Play.Data.GetKeyPicks());
            // The win expects 20 XP and gold of 1000, not the 5000 shown in the treasure, plus 3
            // perfect picks (10 → 13); no dungeon stars are saved.
            Win();
            Assert.Equal("XP : 20", Play.Text("m_XPRewardLbl"));
            Assert.Equal(1000, Play.Data.GetGolds());
            Assert.Equal(13, Play.Data.GetKeyPicks());
            Play.Run("call GameManager.CompleteRaidedDungeon", "wait 3");
            Assert.Equal("UIScene", SceneManager.GetActiveScene().name);
            Assert.Equal(-1, Pref("DungeonStars0"));

            Assert.True(Play.NoExceptions(), Play.Log.ToString());
        }

        // Tutorial gates: before the menu tutorial a raid pays 2000, hides the pin's back button and PVP's skip
        // button, counts no missions, posts no battle log and sends the player on to the dungeon editor.
        [Fact]
        public void TutorialGates()
        {
            Play.Fresh();
            // The start screen ran, but the menu tutorial is not marked done, so the raids below
            // take the tutorial branch.
            Play.Start();
            Play.Scene("Dungeon");
            Assert.Equal("2000", Play.Text("m_TreasureCoin"));
            Play.Run("click 0 0");
            Assert.True(Play.Active("m_KeyPinPanel"));
            // While the menu tutorial is unfinished, the lock panel has no back button.
            Assert.False(Play.Active("buttonBack"));
            Solve();
            Win();
            // The 2000 payout brings gold from 1000 to 3000, with no mission counted.
            Assert.Equal(3000, Play.Data.GetGolds());
            Assert.Equal(-1, Pref("MissionCount_FinishStage"));
            Assert.False(Play.Data.GetFromPVPTutorial());
            // Completion sets the PVP-tutorial flag and opens the menu on the player dungeon
            // panel, without saving stars.
            Play.Run("call GameManager.CompleteRaidedDungeon", "wait 3");
            Assert.True(Play.Data.GetFromPVPTutorial());
            Assert.Equal(-1, Pref("DungeonStars0"));
            Assert.Equal("UIScene", SceneManager.GetActiveScene().name);
            Assert.True(Play.Active("m_PlayerDungeonPanel"));

            Play.Data.SetIsPlayPVP();
            // Sets the player's own id as the PVP opponent with an empty stage string, so the PVP
            // scene can be loaded directly.
            StageEditorManager.instance.SetPVPOpponentData(Play.Data.GetUserID(), "Foe", 5000, "", 1, 1, 3);
            Play.Scene("PVP");
            Assert.Equal("2000", Play.Text("m_TreasureCoin"));
            Assert.False(Play.Active("m_SkipBtn"));
            Solve();
            Win();
            Assert.Equal(-1, Pref("MissionCount_PlayPVP"));
            Assert.Equal(-1, Pref("MissionCount_WinPVP"));
            // No mission counters and no battle log are written before the menu tutorial is
            // finished.
            Assert.Empty(Play.Server.BattleLogs);

            Play.Data.SetMenuTutorialComplete();
            Play.Scene("PVP");
            // Once the tutorial is done, the treasure becomes one tenth of the opponent's 5000,
            // and the skip and back buttons appear.
            Assert.Equal("500", Play.Text("m_TreasureCoin"));
            Assert.True(Play.Active("m_SkipBtn"));
            Play.Run("click 0 0");
            Assert.True(Play.Active("buttonBack"));
        }

        /// <summary>
        /// Builds one stage piece at the given prefab index and position, with scale and all colour
        /// channels set to 1.
        /// </summary>
        static CustomStagePlatformData Piece(int prefab, float x, float y)
        {
            CustomStagePlatformData d = new CustomStagePlatformData();
            d.m_PrefabIndex = prefab;
            d.m_PositionX = x;
            d.m_positionY = y;
            d.m_ScaleX = d.m_ScaleY = d.m_ColorR = d.m_ColorG = d.m_ColorB = d.m_ColorA = 1f;
            return d;
        }

        // PVP rules: tile faces from neighbours (first pass, and the second pass for a tile with only a tile
        // below or above), pieces placed from the data, reward tiers from the opponent's gold, the raid's
        // counters, and a code from the opponent's lock levels.
        [Fact]
        public void PVPRules()
        {
            Returning();
            CustomStageData data = new CustomStageData();
            // Five prefab-0 tiles on the 1.28 grid: a row at y 0, one tile above the left end and
            // one below the right end.
            float[][] platforms = { new[] { 0f, 0f }, new[] { 1.28f, 0f }, new[] { 2.56f, 0f }, new[] { 0f, 1.28f }, new[] { 2.56f, -1.28f } };
            foreach (float[] xy in platforms) data.m_PlatformData.Add(Piece(0, xy[0], xy[1]));
            // Two prefab-1 pieces stacked at x 6.4; they take water sprites.
            data.m_PlatformData.Add(Piece(1, 6.4f, 0f));
            data.m_PlatformData.Add(Piece(1, 6.4f, -1.28f));
            // A lone piece with no neighbours, scaled, rotated, sorted at 3 and coloured red (G
            // and B set to 0).
            CustomStagePlatformData lone = Piece(0, -5f, 3f);
            lone.m_ScaleX = 2f;
            lone.m_rotZ = 90f;
            lone.m_SortingOrder = 3;
            lone.m_ColorG = lone.m_ColorB = 0f;
            data.m_PlatformData.Add(lone);
            // The null entry produces no tile, so the count is 5 + 2 + 1 = 8.
            data.m_PlatformData.Add(null);
            Play.Data.SetIsPlayPVP();
            StageEditorManager.instance.SetPVPOpponentData("7", "Foe", 12000, StageEditorManager.instance.SaveStageDataToString(data), 3, 3, 4);
            Play.Scene("PVP");
            StageEditorPlatformDetect pd = PVPDungeonBuilder.instance.m_PlatformDetect, wd = PVPDungeonBuilder.instance.m_WaterDetect;
            Assert.Equal(8, Tiles().Count);
            // (0,0) has neighbours to the right and above, so it is BottomLeft. (0,1.28) has only
            // a tile below, so it is TopLeft. (2.56,-1.28) has only a tile above, so it is
            // BottomRight.
            Assert.Equal(StageEditorPlatformFace.BottomLeft, TileAt(0f, 0f).m_Face);
            Assert.Equal(StageEditorPlatformFace.TopLeft, TileAt(0f, 1.28f).m_Face);
            Assert.Same(pd.m_TopLeftSprite, TileAt(0f, 1.28f).m_Render.sprite);
            Assert.Equal(StageEditorPlatformFace.BottomRight, TileAt(2.56f, -1.28f).m_Face);
            Assert.Same(pd.m_BottomRightSprite, TileAt(2.56f, -1.28f).m_Render.sprite);
            Assert.Same(wd.m_TopMiddleSprite, TileAt(6.4f, 0f).m_Render.sprite);
            Assert.Same(wd.m_BottomMiddleSprite, TileAt(6.4f, -1.28f).m_Render.sprite);
            PVPPlatformItem l = TileAt(-5f, 3f);
            // The lone piece keeps the plain "Platform" sprite and takes its transform, sort order
            // and colour from the data.
            Assert.Equal("Platform", l.m_Render.sprite.name);
            Assert.Equal(new Vector3(2f, 2f, 0f), l.transform.localScale);
            Assert.Equal(90f, l.transform.eulerAngles.z, 3);
            Assert.Equal(3, l.m_Render.sortingOrder);
            Assert.Equal(Color.red, l.m_Render.color);
            Assert.Equal("Lvl 4\nFoe Dungeon \n Click To Start", Play.Text("StartText"));

            // The treasure is 12000 / 10 = 1200; the code has three distinct digits, each in 0..8,
            // shown among six buttons.
            Assert.Equal("1200", Play.Text("m_TreasureCoin"));
            Play.Run("click 0 0");
            KeyPinManager kp = Play.Get<KeyPinManager>();
            Assert.Equal(6, EngineHost.ActiveComponents<PinDigits>().Count);
            Assert.Equal(3, kp.m_CurrentSlots.Distinct().Count());
            Assert.All(kp.m_CurrentSlots, d => Assert.InRange(d, 0, 8));
            Pick(WrongDigit());
            // The skip button is shown while the lock is open and is hidden once it is solved; the
            // PlayPVP mission counts at that point.
            Assert.True(Play.Active("m_SkipBtn"));
            Solve();
            Assert.False(Play.Active("m_SkipBtn"));
            Assert.Equal(1, Pref("MissionCount_PlayPVP"));
            // Key picks spent are 1 wrong + 3 code digits = 4.
            Assert.Equal(4, PVPDungeonBuilder.instance.GetKeyPickSpent());
            // Each four deaths take 300 from the treasure: 1200 → 900 → 600, with 8 deaths
            // recorded.
            Deaths(4);
            Assert.Equal("900", Play.Text("m_TreasureCoin"));
            Deaths(4);
            Assert.Equal("600", Play.Text("m_TreasureCoin"));
            Assert.Equal(8, PVPDungeonBuilder.instance.GetPlayerDie());
            Assert.True(Play.NoExceptions(), Play.Log.ToString());
        }

        // The level objects of the Dungeon scene acting on the character.
        [Fact]
        public void LevelObjects()
        {
            Returning();
            Play.Scene("Dungeon");
            SuperHipsterBrosCharacter ch = Play.Get<SuperHipsterBrosCharacter>();
            CorgiController c = ch.GetComponent<CorgiController>();
            CharacterBehaviorState st = ch.BehaviorState;
            // RandomSprite shows one of three named sprites.
            Assert.Contains(Play.Get<RandomSprite>().GetComponent<SpriteRenderer>().sprite.name, new[] { "Bush", "Rock", "Flower" });
            Camera.main.transform.position = new Vector3(3, 1, -10);
            EngineHost.Frame();
            // The background takes the camera's x and y, with z 10.
            Assert.Equal(new Vector3(3, 1, 10), Play.Get<LevelBackground>().transform.position);

            // Near the ladder at x -3, pressing up snaps the player's x to -3; at the ladder top
            // the player stops climbing and moves freely with collisions on.
            Play.Run("move Player -2.8 0");
            Assert.True(st.LadderColliding);
            Play.Run("key UpArrow", "wait 0.05");
            Assert.Equal(-3f, ch.transform.position.x, 3);
            Play.Run("move Player -3 1.8", "wait 0.05");
            Assert.False(st.LadderClimbing);
            Assert.True(st.CanMoveFreely && c.CollisionsActive && st.LadderTopColliding);
            Play.Run("move Player -6 0");
            Assert.False(st.LadderColliding || st.LadderTopColliding);

            // A grip point near (0.4, 2.3) snaps the player to (0, 2).
            Play.Run("move Player 0.4 2.3", "wait 0.05");
            Assert.True(st.Gripping);
            Assert.Equal(new Vector3(0, 2, 0), ch.transform.position);
            Play.Run("move Player -6 0");
            Assert.False(st.Gripping);

            // The object at (2, -2) sets the vertical speed to √2400; the one at (4, -2) sets the
            // speed to (2, √60) after the forces are zeroed.
            Play.Run("move Player 2 -2", "wait 0.05");
            Assert.Equal(Mathf.Sqrt(2400f), c.Speed.y, 3);
            Play.Run("move Player 4 -2");
            c.SetForce(Vector2.zero);
            EngineHost.Frame();
            Assert.Equal(new Vector2(2f, Mathf.Sqrt(60f)), c.Speed);
            Play.Run("move Player -6 0");

            Lalet lalet = Play.Get<Lalet>();
            // At (6.2, 2) Lalet follows the player without taking damage, with gravity -100.
            Play.Run("move Player 6.2 2");
            Assert.False(lalet.takeDamage || lalet.circleCol.enabled);
            Assert.True(lalet.followScript.enabled && lalet.laletController.enabled);
            Assert.Equal(-100f, lalet.laletController.Parameters.Gravity);
            Assert.Equal(100f, GM.m_Health);
            // Touching Lalet from the other side costs 10 health and sends the player to (-6, 0),
            // and Lalet becomes damageable.
            Play.Run("move Player 0 -4", "move Player 5 2");
            Assert.Equal(90f, GM.m_Health);
            Assert.Equal(new Vector3(-6, 0, 0), ch.transform.position);
            Assert.True(lalet.takeDamage && lalet.circleCol.enabled && !lalet.followScript.enabled);

            // A hit while grown only shrinks the player back to scale 1 without losing health; the
            // colour returns to white within 0.6 s, and the next hit then costs 10.
            Play.Run("call SuperHipsterBrosCharacter.Grow 2");
            Assert.Equal(new Vector3(2, 2, 2), ch.transform.localScale);
            Play.Run("call SuperHipsterBrosCharacter.TakeDamage 10 Lalet");
            Assert.Equal(Vector3.one, ch.transform.localScale);
            Assert.Equal(90f, GM.m_Health);
            Assert.NotEqual(Color.white, ch.GetComponent<SpriteRenderer>().color);
            Play.Run("wait 0.6");
            Assert.Equal(Color.white, ch.GetComponent<SpriteRenderer>().color);
            Play.Run("call SuperHipsterBrosCharacter.TakeDamage 10 Lalet");
            Assert.Equal(80f, GM.m_Health);
            // Kill leaves the character dead at 0 health, with collisions off and an upward speed
            // of 20.
            Play.Run("call SuperHipsterBrosCharacter.Kill");
            Assert.True(st.IsDead);
            Assert.Equal(0, ch.Health);
            Assert.False(ch.GetComponent<Collider2D>().enabled || c.CollisionsActive);
            Assert.Equal(new Vector2(0, 20), c.Speed);
            Assert.True(Play.NoExceptions(), Play.Log.ToString());
        }

        // The key-spent popup, the loading screen and a purchase notice that hides itself.
        [Fact]
        public void Notifications()
        {
            Returning();
            Play.Scene("Dungeon");
            Play.Run("click 0 0");
            // A wrong pick adds one key-spent popup at x 640, which is removed within 1.1 s.
            Pick(WrongDigit());
            Transform popups = NotificationManager.instance.m_KeySpentParent;
            Assert.Equal(1, popups.childCount);
            Assert.Equal(640f, popups.GetChild(0).position.x);
            Play.Run("wait 1.1");
            Assert.Equal(0, popups.childCount);

            Play.Scene("UIScene", 2);
            // Editing the dungeon shows the loading screen, which is gone 1.1 s later.
            Play.Run("call InStageEditorManager.TryEditDungeon");
            Assert.True(Play.Active("m_LoadingScreen"));
            Play.Run("wait 1.1");
            Assert.False(Play.Active("m_LoadingScreen"));
            // The purchase notice is still shown at 1.9 s and hidden by 2.1 s.
            Play.Run("call MainMenuManager.m_BuyTrap");
            Assert.True(Play.Active("m_Notification"));
            Assert.Equal("Buy Success", NotificationManager.instance.m_Notification.m_Text.text);
            Assert.Same(NotificationManager.instance.m_BuyTrapComplete, NotificationManager.instance.m_Notification.m_Icon.sprite);
            Play.Run("wait 1.9");
            Assert.True(Play.Active("m_Notification"));
            Play.Run("wait 0.2");
            Assert.False(Play.Active("m_Notification"));
            Assert.True(Play.NoExceptions(), Play.Log.ToString());
        }
    }
}
