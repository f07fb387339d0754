/*
 * Runs the main menu scene. On Start it initializes the shared game manager, loads the player's
 * battle log from the server, and uses Invoke to schedule the mission, level-up and value-label
 * checks; it also preselects a trap in the shop. Game events from bw_GameManager and
 * StageEditorManager, subscribed in OnEnable and removed in OnDisable, lead to UI refreshes and
 * server updates. Each server call is a coroutine that posts a WWWForm to
 * bw_GameManager.instance.m_Domain with an action parameter and writes the result into
 * bw_GameManager. PVP attacks and revenges fill StageEditorManager with opponent data, then load
 * the PVP scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Expects MainMenuUI and ShopManager on the same GameObject, fetched in Awake; the static instance
/// refers to whichever copy ran Awake last.
/// </summary>
public class MainMenuManager : MonoBehaviour {

    public static MainMenuManager instance;

    public bool Testing;

    /// <summary>
    /// These four values are passed to m_SelectTrapItem at the end of Start, so the shop panel
    /// opens with this trap already selected.
    /// </summary>
    [Header("Trap Shop Value")]
    public string m_firstSelectedTrapID;
    public string m_firstSelectedTrapNames;
    public int m_firstSelectedTrapCost;
    public Sprite m_firstSelectedTrapIcon;

    /// <summary>
    /// RefreshTrapAmountInBuyPanel rewrites each entry's amount label from getAvailableTrap, looked
    /// up by the entry's m_TrapID.
    /// </summary>
    [Header("Trap Shop Item")]
    public List<TrapShopItem> m_TrapShowItems;


    [Header("Exits")]
    public GameObject m_ExitDialog;

    /// <summary>
    /// OnUserLeaderboardRefreshed fills the position and star labels. The stats panel is hidden
    /// when Steam is not initialized or the leaderboard fails to load.
    /// </summary>
    [Header("LeaderboardUI")]
    public Text m_LeaderboardPositionLbl;
    public Text m_LeaderboardStarLbl;
    public GameObject m_LeaderboardStatsPanel;

    [HideInInspector]
    public MainMenuUI m_UI;

    /// <summary>
    /// These three flags decide when SendNewDungeonDataToServer runs. It starts once a user ID is
    /// set and a new dungeon exists, triggered by whichever of RegisterMe or
    /// OnNewDungeonDataCreated sees both first. The sent flag is set only after a successful
    /// upload, so a later trigger can start the upload again.
    /// </summary>
    private bool m_UserNameCreated;
    private bool m_NewDungeonCreated;
    private bool m_NewDungeonSendedToServer;
    private ShopManager m_Shop;
    /// <summary>
    /// Guard pair for refreshValueUI. The first is true while an animation runs. The second records
    /// that another refresh was requested meanwhile, so one more run follows.
    /// </summary>
    private bool RefreshValueUIActive;
    private bool RefreshValueUIAgain;

    /// <summary>
    /// Set by m_SelectTrapItem; m_BuyTrap and m_BuyTrapWithGem buy the trap with this ID at this
    /// price.
    /// </summary>
    private string m_SelectedTrapIDToBuy;
    private int m_SelectedTrapCostToBuy;

    private List<BattleLogItemHolder> m_BattleLogItems = new List<BattleLogItemHolder>();
    /// <summary>
    /// Views created for the defense log and the raided popup; an uncharged entry gets a view in
    /// both lists.
    /// </summary>
    private List<BattleLogItems> m_BattleLogObject = new List<BattleLogItems>();
    private List<BattleLogItems> m_RaidedLogObject = new List<BattleLogItems>();

    /// <summary>
    /// Rows for the current mission group, built by GetCurrentMission and destroyed by
    /// ClaimAllMission when the group completes.
    /// </summary>
    private List<MissionRowItem> MissionRowItems = new List<MissionRowItem>();

    /// <summary>
    /// Gem price computed by the last failed m_BuyTrap and spent by m_BuyTrapWithGem.
    /// </summary>
    private int m_NeededGems;

    void OnEnable() {
        StageEditorManager.onNewDungeonDataCreated += OnNewDungeonDataCreated;
        bw_GameManager.onGameDataInitialized += OnGameDataInitialized;
        bw_GameManager.onGoldChanged += OnGoldChanged;
        bw_GameManager.onMissionCompleted += OnMissionCompleted;
        bw_GameManager.onMissionGroupCompleted += OnMissionGroupCompleted;
        bw_GameManager.onResourceChanged += OnResourcesChanged;

        // Without Steam the leaderboard events are never subscribed, so the stats panel is hidden
        // at once through OnLeaderboardLoadFailed.
        if (SteamManager.Initialized) {
            SteamLeaderboard.onUserLeaderboardRefreshed += OnUserLeaderboardRefreshed;
            SteamLeaderboard.onLeaderboardLoadFailed += OnLeaderboardLoadFailed;
        }
        else
            OnLeaderboardLoadFailed();
    }

    void OnDisable() {
        bw_GameManager.onGameDataInitialized -= OnGameDataInitialized;
        bw_GameManager.onGoldChanged -= OnGoldChanged;
        StageEditorManager.onNewDungeonDataCreated -= OnNewDungeonDataCreated;
        bw_GameManager.onMissionCompleted -= OnMissionCompleted;
        bw_GameManager.onMissionGroupCompleted -= OnMissionGroupCompleted;
        bw_GameManager.onResourceChanged -= OnResourcesChanged;

        if (SteamManager.Initialized) {
            SteamLeaderboard.onUserLeaderboardRefreshed -= OnUserLeaderboardRefreshed;
            SteamLeaderboard.onLeaderboardLoadFailed -= OnLeaderboardLoadFailed;
        }

        // Stores the current time as the last play time each time this component is disabled.
        bw_GameManager.instance.SetPlayerLastPlayTime(System.DateTime.Now);
    }

    void Awake() {
        instance = this;
        m_UI = GetComponent<MainMenuUI>();
        m_Shop = GetComponent<ShopManager>();
    }

    void Start() {
        // Restores normal time flow in case the previous scene left the time scale changed.
        Time.timeScale = 1.0f;
        bw_GameManager.instance.init();
        bw_GameManager.instance.ResetPVPPlayer();

        // A player who has not finished the menu tutorial but comes from the PVP tutorial is sent
        // straight to the player dungeon view.
        if (!bw_GameManager.instance.GetMenuTutorialComplete()) {
            if (bw_GameManager.instance.GetFromPVPTutorial())
                m_UI.OpenPlayerDungeon();
        }
        GetBattleLog();

        if (bw_GameManager.instance.isNewGame) {
            OnNewGameStarted();
        }

        // These delayed calls let the rest of the scene start first. Mission rows are built after
        // half a second; the level-up check, value labels and mission checks run after one second.
        Invoke("GetCurrentMission", 0.5f);
        Invoke("CheckPlayerLevelUp", 1f);
        Invoke("RefreshValueUI", 1f);
        Invoke("CheckMissionCompleted", 1f);
        // Preselects the trap configured in the inspector so the buy buttons have a target before
        // the player picks one.
        m_SelectTrapItem(m_firstSelectedTrapID, m_firstSelectedTrapNames, m_firstSelectedTrapCost, m_firstSelectedTrapIcon);
        bw_GameManager.instance.FireOnMainMenu();
        // Waits half a second, then requests global leaderboard scores; the result arrives through
        // OnUserLeaderboardRefreshed or OnLeaderboardLoadFailed.
        Invoke("DownloadLeaderboardScore", 0.5f);
    }

    private void DownloadLeaderboardScore() {
        if (SteamManager.Initialized && SteamLeaderboard.Instance != null)
            SteamLeaderboard.Instance.DownloadScoresGlobal();
    }

    /// <summary>
    /// Copies the user's rank and star count from the leaderboard instance into the labels; does
    /// nothing without Steam or a leaderboard instance.
    /// </summary>
    private void OnUserLeaderboardRefreshed() {
        if (SteamManager.Initialized) {
            if (SteamLeaderboard.Instance == null)
                return;
            else {
                m_LeaderboardPositionLbl.text = SteamLeaderboard.Instance.UserPosition.ToString();
                m_LeaderboardStarLbl.text = SteamLeaderboard.Instance.UserStar.ToString();
            }
        }
    }

    private void OnLeaderboardLoadFailed() {
        m_LeaderboardStatsPanel.SetActive(false);
    }

    /// <summary>
    /// Opens the leaderboard view only when Steam is initialized and a leaderboard instance exists;
    /// otherwise the button does nothing.
    /// </summary>
    public void ShowLeaderboardUI() {
        if (SteamManager.Initialized) {
            if (SteamLeaderboard.Instance == null)
                return;
            else
                SteamLeaderboard.Instance.ShowLeaderboardUI();
        }
    }

    void CheckPlayerLevelUp() {
        // The popup is filled with the display level plus one and the next level's reward, all
        // read before MakeThePlayerLeveledUp applies the level up.
        bool leveledUp = bw_GameManager.instance.CheckPlayerLeveledUp();
        if (leveledUp) {
            quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_LevelUp);
            quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_Notification);
            m_UI.m_LevelUpUI.gameObject.SetActive(true);
            m_UI.m_LevelUpUI.Initialize(bw_GameManager.instance.GetPlayerDisplayLevel() + 1,
                bw_GameManager.instance.GetNextPlayerLevelUpReward().m_GemsReward,
                bw_GameManager.instance.GetNextPlayerLevelUpReward().m_CoinsReward);
            bw_GameManager.instance.MakeThePlayerLeveledUp();
        }
    }

    /// <summary>
    /// Re-evaluates each mission condition in turn; the game manager keeps the results and raises
    /// onMissionCompleted where it applies.
    /// </summary>
    void CheckMissionCompleted() {
        bw_GameManager.instance.CheckMissionCoinCollectCompleted();
        bw_GameManager.instance.CheckMissionFinishStage3StarCompleted();
        bw_GameManager.instance.CheckMissionFinishStageCompleted();
        bw_GameManager.instance.CheckMissionPlayPVPCompleted();
        bw_GameManager.instance.CheckMissionUpgradeGoldMineMaxLevelCompleted();
        bw_GameManager.instance.CheckMissionUpgradeGoldMineSpeedLevelCompleted();
        bw_GameManager.instance.CheckMissionUpgradeKeyPinSpeedLevelCompleted();
        bw_GameManager.instance.CheckMissionUpgradeLockDigitLevelCompleted();
        bw_GameManager.instance.CheckMissionUpgradeLockSlotLevelCompleted();
        bw_GameManager.instance.CheckMissionUpgradeMaxKeyPinLevelCompleted();
        bw_GameManager.instance.CheckMissionWinPVPCompleted();
    }

    void OnGameDataInitialized() {
        RefreshValueUI();
    }

    /// <summary>
    /// Registers the player with the server. When Steam is running and the stored name differs from
    /// the Steam persona name, it also starts a name update.
    /// </summary>
    void OnNewGameStarted() {
        StartCoroutine("RegisterMe");
        // UPDATE STEAM PERSONA NAME
        if (SteamManager.Initialized &&
            bw_GameManager.instance.GetUserName() != Steamworks.SteamFriends.GetPersonaName()) {
            StartCoroutine("UpdateUserName");
        }
    }

    IEnumerator RegisterMe() {
        string url = bw_GameManager.instance.m_Domain + "action=registerMe";
        WWW download;
        // With Steam the persona name is posted with the registration request; without Steam a
        // bare request is sent.
        if (SteamManager.Initialized) {
            WWWForm form = new WWWForm();
            form.AddField("name", Steamworks.SteamFriends.GetPersonaName());
            download = new WWW(url, form);
        }
        else download = new WWW(url);
        yield return download;

        if (!string.IsNullOrEmpty(download.error)) {
            print("Error downloading: " + download.error);

            // On failure, builds a local ID from the clock. Year, month and day come first without
            // zero padding, so the length can vary, followed by hours, minutes, seconds and
            // milliseconds. The name becomes "User" plus that ID.
            string newId = System.DateTime.Now.Year.ToString() +
                           System.DateTime.Now.Month.ToString() +
                           System.DateTime.Now.Day.ToString() + System.DateTime.Now.ToString("HHmmssfff");
            bw_GameManager.instance.SetUserData(newId, "User" + newId);
            m_UI.ShowNameChanger();
            m_UserNameCreated = true;
        }
        else {
            // On success the response body becomes the user ID, and the name starts as "USER" plus
            // that ID until a name change replaces it.
            bw_GameManager.instance.SetUserData(download.text, ("USER" + download.text));

            // Links the new ID to the Steam ID; that coroutine does nothing without Steam.
            StartCoroutine(UpdateUserToSteamUser(download.text));

            // With Steam the name comes from the persona, so the new-game flag is cleared and
            // tutorial step 0 starts. Otherwise the player is asked for a name, and
            // UpdateNameToServer clears the flag after the server accepts it.
            if (SteamManager.Initialized) {
                bw_GameManager.instance.isNewGame = false;
                MainMenuTutorial.instance.ShowTutorial(0);
            }
            else {
                m_UI.ShowNameChanger();
            }
            m_UserNameCreated = true;
            // If a dungeon was created before registration finished, its upload starts here now
            // that a user ID exists.
            if (!m_NewDungeonSendedToServer && m_NewDungeonCreated) {
                StartCoroutine("SendNewDungeonDataToServer");
            }
        }
    }

    /// <summary>
    /// Posts the user ID with the Steam ID so the server can tie the two together; errors are only
    /// printed.
    /// </summary>
    IEnumerator UpdateUserToSteamUser(string userID) {
        if (SteamManager.Initialized) {
            string url = bw_GameManager.instance.m_Domain + "action=updateSteamUserID";

            WWWForm form = new WWWForm();
            form.AddField("id", userID);
            form.AddField("SteamID", Steamworks.SteamUser.GetSteamID().ToString());
            WWW download = new WWW(url, form);
            yield return download;

            if (!string.IsNullOrEmpty(download.error)) {
                print("Error downloading: " + download.error);
            }
        }
    }

    /// <summary>
    /// Posts the Steam persona name for the given user ID; errors are only printed.
    /// </summary>
    IEnumerator UpdateUserName(string userID) {
        if (SteamManager.Initialized) {
            string url = bw_GameManager.instance.m_Domain + "action=updateName";

            WWWForm form = new WWWForm();
            form.AddField("id", userID);
            form.AddField("name", Steamworks.SteamFriends.GetPersonaName());
            WWW download = new WWW(url, form);
            yield return download;

            if (!string.IsNullOrEmpty(download.error)) {
                print("Error downloading: " + download.error);
            }
        }
    }

    /// <summary>
    /// Every gold change sends the full current gold total to the server, not the difference.
    /// </summary>
    void OnGoldChanged() {
        StartCoroutine("UpdateGoldToServer");
    }

    IEnumerator UpdateGoldToServer() {
        string url = bw_GameManager.instance.m_Domain + "action=updateUserGold";

        WWWForm form = new WWWForm();
        form.AddField("id", bw_GameManager.instance.GetUserID());
        form.AddField("gold", bw_GameManager.instance.GetGolds());
        WWW download = new WWW(url, form);
        yield return download;

        if (!string.IsNullOrEmpty(download.error)) {
            print("Error downloading: " + download.error);
        }
    }

    /// <summary>
    /// A finished mission refreshes the rows in place, opens the mission panel and plays a
    /// notification sound.
    /// </summary>
    void OnMissionCompleted() {
        RefreshCurrentMission();
        ShowMissionPanel();
        quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_Notification);
    }

    void OnMissionGroupCompleted() {
    }

    /// <summary>
    /// The level-up check runs before the labels refresh, so a level gained from new resources
    /// shows its popup before the values animate.
    /// </summary>
    void OnResourcesChanged() {
        CheckPlayerLevelUp();
        RefreshValueUI();
    }

    /// <summary>
    /// With Steam the persona name always replaces whatever was typed. Labels refresh locally
    /// before the server call is made.
    /// </summary>
    public void CompleteNameChange() {
        quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_OKBtn);
        if (SteamManager.Initialized)
            bw_GameManager.instance.ChangeUserName(Steamworks.SteamFriends.GetPersonaName());
        else
            bw_GameManager.instance.ChangeUserName(m_UI.m_NameChangeInput.text);
        m_UI.HideNameChanger();
        RefreshValueUI();
        StartCoroutine("UpdateNameToServer");
    }

    /// <summary>
    /// Waits 0.2 seconds before posting, then clears the new-game flag only when the server accepts
    /// the name.
    /// </summary>
    IEnumerator UpdateNameToServer() {
        yield return new WaitForSeconds(0.2f);
        {
            string url = bw_GameManager.instance.m_Domain + "action=updateUserName";

            WWWForm form = new WWWForm();
            if (SteamManager.Initialized) {
                form.AddField("id", bw_GameManager.instance.GetUserID());
                form.AddField("name", Steamworks.SteamFriends.GetPersonaName());
            }
            else {
                form.AddField("id", bw_GameManager.instance.GetUserID());
                form.AddField("name", bw_GameManager.instance.GetUserName());
            }
            WWW download = new WWW(url, form);
            yield return download;

            if (!string.IsNullOrEmpty(download.error)) {
                print("Error downloading: " + download.error);
            }
            else {
                bw_GameManager.instance.isNewGame = false;
            }
        }
    }

    /// <summary>
    /// Marks that a dungeon exists and starts the upload at once if a user ID was already created.
    /// </summary>
    void OnNewDungeonDataCreated() {
        m_NewDungeonCreated = true;
        if (!m_NewDungeonSendedToServer && m_UserNameCreated)
            StartCoroutine("SendNewDungeonDataToServer");
    }

    /// <summary>
    /// After a 0.2 second wait, serializes the player's published stage data at send time and posts
    /// it under the user ID.
    /// </summary>
    IEnumerator SendNewDungeonDataToServer() {
        yield return new WaitForSeconds(0.2f);
        string url = bw_GameManager.instance.m_Domain + "action=addPublishedDungeon";

        WWWForm form = new WWWForm();
        form.AddField("id", bw_GameManager.instance.GetUserID());
        form.AddField("dungeondata", StageEditorManager.instance.SaveStageDataToString(StageEditorManager.instance.GetPlayerPublishedData()));

        WWW download = new WWW(url, form);
        yield return download;

        if (!string.IsNullOrEmpty(download.error)) {
            print("Error downloading: " + download.error);
        }
        else {
            m_NewDungeonSendedToServer = true;
        }
    }

    /// <summary>
    /// Starts the animated label refresh, and updates trap counts at once rather than after the
    /// animation.
    /// </summary>
    public void RefreshValueUI() {
        StartCoroutine(refreshValueUI());
        RefreshTrapAmountInBuyPanel();
    }

    IEnumerator refreshValueUI() {
        // Only one animation runs at a time; a call made while one runs just sets
        // RefreshValueUIAgain.
        if (!RefreshValueUIActive) {
            RefreshValueUIActive = true;
            yield return null;

            m_UI.m_UserNameText.text = bw_GameManager.instance.GetUserName();
            m_UI.m_PlayerLevelLbl.text = bw_GameManager.instance.GetPlayerDisplayLevel().ToString();
            m_UI.m_KeyLbl.text = bw_GameManager.instance.GetKeyPicks().ToString();
            m_UI.m_GemsLbl.text = bw_GameManager.instance.GetGems().ToString();

            // The XP bar moves from its current fill to the target over about one second. The
            // timer grows by Time.deltaTime each frame and serves as the Lerp factor: from 0.2 to
            // 0.6, a timer of 0.5 gives a fill of 0.4.
            float timer = 0f;

            float initialValues = m_UI.m_XPBar.fillAmount;
            float targetValues = bw_GameManager.instance.GetPlayerExpBar();

            while (timer < 1f) {
                float values = Mathf.Lerp(initialValues, targetValues, timer);

                m_UI.m_XPBar.fillAmount = values;

                timer += Time.deltaTime;
                yield return null;
            }

            // Sets the exact target because the loop stops before the timer reaches 1.
            m_UI.m_XPBar.fillAmount = targetValues;
            timer = 0f;

            // The coin animation starts from the number the label shows, so the label text has to
            // parse as a number.
            initialValues = float.Parse(m_UI.m_CoinLbl.text);
            targetValues = bw_GameManager.instance.GetGolds();

            quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_TreasureOpen);

            while (timer < 1f) {
                // Flooring keeps the count whole: from 100 to 250 at a timer of 0.33, Lerp gives
                // 149.5 and the label shows 149.
                float values = Mathf.FloorToInt(Mathf.Lerp(initialValues, targetValues, timer));

                m_UI.m_CoinLbl.text = values.ToString();

                timer += Time.deltaTime;
                yield return null;
            }

            m_UI.m_CoinLbl.text = targetValues.ToString();
            timer = 0f;

            yield return null;
            RefreshValueUIActive = false;
            // A refresh asked for while this one ran starts now, so the labels show the new values.
            if (RefreshValueUIAgain) {
                RefreshValueUIAgain = false;
                StartCoroutine(refreshValueUI());
            }
        }
        else RefreshValueUIAgain = true;
    }

    public void GetBattleLog() {
        StartCoroutine("getBattleLog");
    }

    /// <summary>
    /// Fetches attacks made on this player. A download error, or a body that is exactly "null",
    /// ends the coroutine without adding rows.
    /// </summary>
    IEnumerator getBattleLog() {
        string url = bw_GameManager.instance.m_Domain + "action=getBattleLog";

        WWWForm form = new WWWForm();
        form.AddField("id", bw_GameManager.instance.GetUserID());

        WWW download = new WWW(url, form);
        yield return download;

        if (!string.IsNullOrEmpty(download.error)) {
            yield break;
        }
        else {
            if (download.text == "null")
                yield break;

            JSONNode N = JSON.Parse(download.text);
            // Each array element becomes one holder. The "tanggal" field is split on '-' into
            // year, month and day, and the "jam" field on ':' into hour, minute and second.
            for (int i = 0; i < N.Count; i++) {
                BattleLogItemHolder blHolder = new BattleLogItemHolder();
                blHolder.m_AttackStar = N[i]["star"].AsInt;
                blHolder.m_CoinTaken = N[i]["moneyStolen"].AsInt;
                blHolder.m_OpponentDieAmount = N[i]["die"].AsInt;
                blHolder.m_OpponentID = N[i]["attackerId"].Value;
                blHolder.m_OpponentKeySpent = N[i]["keypickSpent"].AsInt;
                blHolder.m_OpponentLevel = N[i]["attackerLevel"].AsInt;
                blHolder.m_OpponentName = N[i]["attackerName"].Value;
                blHolder.m_LogID = N[i]["blId"].Value;

                string[] dateString = N[i]["tanggal"].Value.Split('-');
                int attackYear = int.Parse(dateString[0]);
                int attackMonth = int.Parse(dateString[1]);
                int attackDay = int.Parse(dateString[2]);

                string[] timeString = N[i]["jam"].Value.Split(':');
                int attackHour = int.Parse(timeString[0]);
                int attackMinute = int.Parse(timeString[1]);
                int attackSeconds = int.Parse(timeString[2]);

                System.DateTime attackTime = new System.DateTime(attackYear, attackMonth, attackDay, attackHour, attackMinute, attackSeconds);
                System.DateTime currentTime = System.DateTime.Now;

                // Elapsed time shows whole hours, truncated, plus the minutes part: an attack 27
                // hours 5 minutes old shows "27 H 5 Min Ago".
                System.TimeSpan differenceTime = currentTime - attackTime;

                blHolder.m_OpponentAttackTime = ((int)differenceTime.TotalHours + " H " + differenceTime.Minutes + " Min Ago");

                // An entry with moneyReduced 0 has not been charged yet, so the server is told to
                // mark it. The stolen amount comes off local gold only if that call succeeds, but
                // the raided popup shows the entry either way.
                if (N[i]["moneyReduced"].AsInt == 0) {
                    string updateCoinsReduceURL = bw_GameManager.instance.m_Domain + "action=updateMoneyReducedStatus";

                    WWWForm updateCoinsReduceForm = new WWWForm();
                    updateCoinsReduceForm.AddField("blId", N[i]["blId"].Value);

                    WWW updateCoinsReduce = new WWW(updateCoinsReduceURL, updateCoinsReduceForm);
                    yield return updateCoinsReduce;

                    if (!string.IsNullOrEmpty(updateCoinsReduce.error)) {
                    }
                    else {
                        bw_GameManager.instance.ReduceGold(blHolder.m_CoinTaken);
                    }
                    InstantiateRaidedLog(blHolder);
                }
                // Every entry, charged or not, is also added to the defense log.
                InstantiateBattleLog(blHolder);
            }
        }
    }

    /// <summary>
    /// Both log kinds use the defense log prefab, and SetParent with false keeps the prefab's local
    /// layout under its panel. Each raided entry plays the notification sound again and makes sure
    /// the raided panel is visible.
    /// </summary>
    public BattleLogItems InstantiateRaidedLog(BattleLogItemHolder bLogHolder) {
        GameObject LogItemObj = Instantiate(m_UI.m_DefenseLogPrefab, m_UI.m_RaidedLogParent.position, Quaternion.identity);
        LogItemObj.transform.SetParent(m_UI.m_RaidedLogParent, false);

        BattleLogItems LogItem = LogItemObj.GetComponent<BattleLogItems>();
        m_RaidedLogObject.Add(LogItem);
        LogItem.Initialize(this, bLogHolder);
        quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_Notification);
        m_UI.m_RaidedLogPanel.SetActive(true);
        return LogItem;
    }

    public void InstantiateBattleLog(BattleLogItemHolder bLogHolder) {
        GameObject LogItemObj = Instantiate(m_UI.m_DefenseLogPrefab, m_UI.m_DefenseLogParent.position, Quaternion.identity);
        LogItemObj.transform.SetParent(m_UI.m_DefenseLogParent, false);

        BattleLogItems LogItem = LogItemObj.GetComponent<BattleLogItems>();
        m_BattleLogObject.Add(LogItem);
        LogItem.Initialize(this, bLogHolder);
    }

    public void CloseRaidedLog() {
        quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_CancelBtn);
        m_UI.m_RaidedLogPanel.SetActive(false);
    }

    public void ShowBattleLog() {
        quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_OKBtn);
        m_UI.m_DefenseLogPanel.SetActive(true);
    }

    public void HideBattleLog() {
        quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_CancelBtn);
        m_UI.m_DefenseLogPanel.SetActive(false);
    }

    /// <summary>
    /// Plays the confirm sound and starts the revenge fight against the player with this ID, tied
    /// to the given battle log entry.
    /// </summary>
    public void Revenge(string id, string LogID) {
        quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_OKBtn);
        StartCoroutine(revenge(id, LogID));


    }

    /// <summary>
    /// Starts from built-in opponent values. While the menu tutorial is unfinished these are kept,
    /// and the opponent dungeon is the starter dungeon instead of one fetched from the server.
    /// </summary>
    IEnumerator revenge(string id, string LogID) {
        string opponentID = "1111111";
        string opponentName = "Steven";
        string opponentDungeonData = string.Empty;
        int opponentKeySlotLvl = 0;
        int opponentKeyDigitLvl = 0;
        int opponentGold = 20000;
        int opponentLevel = 2;

        if (bw_GameManager.instance.GetMenuTutorialComplete()) {
            string url = bw_GameManager.instance.m_Domain + "action=getDungeonDataByUserID";

            WWWForm form = new WWWForm();
            form.AddField("id", id);
            WWW download = new WWW(url, form);
            yield return download;

            // A failed fetch stops here, before any loading screen or scene change.
            if (!string.IsNullOrEmpty(download.error)) {
                print("Error downloading: " + download.error);
                yield break;
            }
            LoadingManager.instance.StartLoading();
            JSONNode N = JSON.Parse(download.text);
            opponentID = N["id"].Value;
            opponentName = N["name"].Value;
            opponentDungeonData = N["dungeonData"].Value;
            opponentKeySlotLvl = N["keySlotLvl"].AsInt;
            opponentKeyDigitLvl = N["keyDigitLvl"].AsInt;
            opponentGold = N["gold"].AsInt;
            opponentLevel = N["level"].AsInt;
        }
        else {
            opponentDungeonData = StageEditorManager.instance.SaveStageDataToString(PlayerDungeonStarterHolder.LoadDB().m_StartDungeon.m_Data);
        }

        // Unlike findTarget, a revenge also sets the revenge flag and passes the battle log ID
        // before the PVP scene loads.
        bw_GameManager.instance.SetIsPlayPVP();
        bw_GameManager.instance.SetIsRevenge();
        StageEditorManager.instance.SetPVPOpponentData(opponentID, opponentName, opponentGold, opponentDungeonData, opponentKeySlotLvl, opponentKeyDigitLvl, opponentLevel);
        StageEditorManager.instance.SetLogID(LogID);
        SceneManager.LoadSceneAsync("PVP");
    }

    /// <summary>
    /// Only works after the menu tutorial is complete; before that only the cancel sound plays.
    /// </summary>
    public void FindTarget() {
        if (bw_GameManager.instance.GetMenuTutorialComplete()) {
            quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_OKBtn);
            StartCoroutine("findTarget");
        }
        else {
            quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_CancelBtn);
        }

    }

    /// <summary>
    /// Asks the server for a random published dungeon, sending this player's ID. On error the
    /// player stays in the menu.
    /// </summary>
    IEnumerator findTarget() {
        string url = bw_GameManager.instance.m_Domain + "action=selectRandomPublishedDungeon";

        WWWForm form = new WWWForm();
        form.AddField("id", bw_GameManager.instance.GetUserID());

        WWW download = new WWW(url, form);
        yield return download;

        if (!string.IsNullOrEmpty(download.error)) {
            print("Error downloading: " + download.error);
        }
        else {
            JSONNode N = JSON.Parse(download.text);

            string opponentID = N["id"].Value;
            string opponentName = N["name"].Value;
            string opponentDungeonData = N["dungeonData"].Value;
            int opponentKeySlotLvl = N["keySlotLvl"].AsInt;
            int opponentKeyDigitLvl = N["keyDigitLvl"].AsInt;
            int opponentGold = N["gold"].AsInt;
            int opponentLevel = N["level"].AsInt;

            bw_GameManager.instance.SetIsPlayPVP();
            StageEditorManager.instance.SetPVPOpponentData(opponentID, opponentName, opponentGold, opponentDungeonData, opponentKeySlotLvl, opponentKeyDigitLvl, opponentLevel);

            LoadingManager.instance.StartLoading();
            // Half a second passes between showing the loading screen and starting the scene load.
            yield return new WaitForSeconds(0.5f);
            SceneManager.LoadSceneAsync("PVP");
        }
    }

    /// <summary>
    /// Adds one row per mission in the current group; if the manager has no current mission, it
    /// returns without adding rows.
    /// </summary>
    public void GetCurrentMission() {
        MissionData newMission = bw_GameManager.instance.GetCurrentMission();
        if (newMission == null)
            return;
        for (int i = 0; i < newMission.m_Missions.Count; i++) {
            GameObject MissionRowObj = Instantiate(m_UI.m_MissionRowPrefab, m_UI.m_MissionRowParent.position, Quaternion.identity);
            MissionRowObj.transform.SetParent(m_UI.m_MissionRowParent, false);

            MissionRowItem MissionRow = MissionRowObj.GetComponent<MissionRowItem>();
            MissionRow.Initialize(this, newMission.m_Missions[i]);
            MissionRowItems.Add(MissionRow);
        }
    }

    /// <summary>
    /// Re-initializes each row with its own stored data so progress shown matches the game manager.
    /// </summary>
    public void RefreshCurrentMission() {
        for (int i = 0; i < MissionRowItems.Count; i++) {
            MissionRowItems[i].Initialize(this, MissionRowItems[i].theData);
        }
    }

    public void ClaimAllMission() {
        for (int i = 0; i < MissionRowItems.Count; i++) {
            // Each row's type selects its completion call; any type not listed earlier falls
            // through to CompleteMissionWinPVP.
            if (MissionRowItems[i].MissionType == MissionType.CollectCoins) {
                bw_GameManager.instance.CompleteMissionCoinCollection();
            }
            else if (MissionRowItems[i].MissionType == MissionType.FinishStage) {
                bw_GameManager.instance.CompleteMissionFinishStage();
            }
            else if (MissionRowItems[i].MissionType == MissionType.FinishStageWith3Star) {
                bw_GameManager.instance.CompleteMissionFinishStage3Star();
            }
            else if (MissionRowItems[i].MissionType == MissionType.PlayPVP) {
                bw_GameManager.instance.CompleteMissionPlayPVP();
            }
            else if (MissionRowItems[i].MissionType == MissionType.UpgradeGoldMineMax) {
                bw_GameManager.instance.CompleteMissionUpgradeGoldMineMaxLevel();
            }
            else if (MissionRowItems[i].MissionType == MissionType.UpgradeGoldMineSpeed) {
                bw_GameManager.instance.CompleteMissionUpgradeGoldMineSpeedLevel();
            }
            else if (MissionRowItems[i].MissionType == MissionType.UpgradeKeyPinSpeed) {
                bw_GameManager.instance.CompleteMissionUpgradeKeySpeedLevel();
            }
            else if (MissionRowItems[i].MissionType == MissionType.UpgradeLockDigit) {
                bw_GameManager.instance.CompleteMissionUpgradeLockDigitLevel();
            }
            else if (MissionRowItems[i].MissionType == MissionType.UpgradeLockSlot) {
                bw_GameManager.instance.CompleteMissionUpgradeLockSlotLevel();
            }
            else if (MissionRowItems[i].MissionType == MissionType.UpgradeMaxKeyPin) {
                bw_GameManager.instance.CompleteMissionUpgradeMaxKeyPinLevel();
            }
            else {
                bw_GameManager.instance.CompleteMissionWinPVP();
            }
        }

        // When the group is done and CompleteMissionGroup returns true, the rows are destroyed and
        // rebuilt for the next group. If the group is not done, the panel simply closes. If
        // completion returns false, the panel stays open unchanged.
        bool isMissionGroupCompleted = bw_GameManager.instance.CheckMissionGroupCompleted();
        if (isMissionGroupCompleted) {
            bool completed = bw_GameManager.instance.CompleteMissionGroup();
            if (completed) {
                quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_KeySuccess);
                // Walks backwards so RemoveAt never shifts an index still to be visited.
                for (int i = MissionRowItems.Count - 1; i >= 0; i--) {
                    Destroy(MissionRowItems[i].gameObject);
                    MissionRowItems.RemoveAt(i);
                }
                GetCurrentMission();
            }
        }
        else {
            HideMissionPanel();
        }
    }

    public void ShowMissionPanel() {
        quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_OKBtn);
        m_UI.m_MissionPanel.SetActive(true);
    }

    public void HideMissionPanel() {
        quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_CancelBtn);
        m_UI.m_MissionPanel.SetActive(false);
    }

    /// <summary>
    /// Sets each shop entry's amount label to the number of that trap the player owns, as returned
    /// by getAvailableTrap.
    /// </summary>
    public void RefreshTrapAmountInBuyPanel() {
        for (int i = 0; i < m_TrapShowItems.Count; i++) {
            m_TrapShowItems[i].m_Amount.text = bw_GameManager.instance.getAvailableTrap(m_TrapShowItems[i].m_TrapID).ToString();
        }
    }

    /// <summary>
    /// Remembers the trap and price for the buy buttons and shows the trap's name, cost and icon.
    /// </summary>
    public void m_SelectTrapItem(string id, string names, int cost, Sprite Icon) {
        m_SelectedTrapIDToBuy = id;
        m_SelectedTrapCostToBuy = cost;
        m_UI.SelectTrapItem(names, cost, Icon);
    }

    /// <summary>
    /// On success, refreshes both the shop counts and the stage editor's trap list. On failure,
    /// offers to pay the shortfall in gems.
    /// </summary>
    public void m_BuyTrap() {
        bool success = bw_GameManager.instance.BuyTrap(m_SelectedTrapIDToBuy, m_SelectedTrapCostToBuy);
        if (success == true) {
            NotificationManager.instance.ShowNotification(NotificationManager.instance.m_BuyTrapComplete, "Buy Success");
            RefreshTrapAmountInBuyPanel();
            InStageEditorManager.instance.RefreshTrapUI();
        }
        else {
            quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_KeyWrong);
            // Converts missing gold to gems at 1000 gold per gem, rounding up: a cost of 2500 with
            // 700 gold lacks 1800, which is 1.8 and becomes 2 gems.
            int missingGold = m_SelectedTrapCostToBuy - bw_GameManager.instance.GetGolds();
            m_NeededGems = Mathf.CeilToInt(missingGold / 1000f);
            m_UI.m_NotEnoughCoinButton.text = m_NeededGems + " GEMS";
            m_UI.m_NotEnoughCoinPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Spends the gem price from the last failed gold purchase. The not-enough-coins panel closes
    /// whether or not the purchase succeeds.
    /// </summary>
    public void m_BuyTrapWithGem() {
        bool success = bw_GameManager.instance.BuyTrapWithGems(m_SelectedTrapIDToBuy, m_NeededGems);

        if (success == true) {
            NotificationManager.instance.ShowNotification(NotificationManager.instance.m_BuyTrapComplete, "Buy Success");
            InStageEditorManager.instance.RefreshTrapUI();
            RefreshTrapAmountInBuyPanel();
        }
        else {
            quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_KeyWrong);
            m_UI.m_NotEnoughGems.SetActive(true);
        }

        m_UI.m_NotEnoughCoinPanel.SetActive(false);
    }

    public void OpenExitDialog() {
        m_ExitDialog.SetActive(true);
    }

    public void CloseExitDialog() {
        m_ExitDialog.SetActive(false);
    }

    /// <summary>
    /// Application.Quit ends a built player and has no effect inside the editor.
    /// </summary>
    public void Exit() {
        Application.Quit();
    }
}
