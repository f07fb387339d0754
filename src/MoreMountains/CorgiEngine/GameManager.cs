/*
 * Runs one dungeon run: it sets the coin reward and star thresholds at start, lowers health and
 * the reward on each death, and pays out and shows the win screen when the run is complete. Start
 * picks the full reward from tutorial, PVP or dungeon data, then derives three-star, two-star and
 * one-star tiers from it. ReduceHealth moves CoinsReward and HasDeadOnce as the player dies.
 * GameCompletes reads them to grant XP, gold and key picks and to post results to the server.
 * CompleteRaidedDungeon must run after GameCompletes, because it reads the stars count that
 * GameCompletes sets.
 */
using UnityEngine;
using System.Collections;
using MoreMountains.Tools;
using UnityEngine.SceneManagement;

// You can have a GameManager inherit from the Singleton class to benefit from the properties of the singleton design pattern.
// This class handles points, and time management (scale) while in the game.
namespace MoreMountains.CorgiEngine
{
    /// <summary>
    /// Other methods here reach it through GameManager.Instance rather than this.
    /// </summary>
    public class GameManager : PersistentSingleton<GameManager>
    {
        //  You can edit this target frameRate to suit your needs (depending on your target devices)
        public int TargetFrameRate = 300;
        /// <summary>
        /// Changed only through Reset, AddPoints and SetPoints, and each of those asks GUIManager
        /// to redraw the points.
        /// </summary>
        public int Points { get; private set; }         
        /// <summary>
        /// Kept apart from Time.timeScale; only Reset writes it, and SetTimeScale does not touch
        /// it.
        /// </summary>
        public float TimeScale { get; private set; }
        public bool Paused { get; set; }
        public bool Playing { get; set; }
        public CharacterBehavior Player { get; set; }
        public bool StoredLevelMapPosition { get; set; }
        public Vector2 LevelMapPosition { get; set; }

        /// <summary>
        /// Health cut-offs and gold tiers for each star count, all set once in Start from m_Health
        /// and CoinsReward.
        /// </summary>
        private float m_ThreeStarHealth;
        private int m_ThreeStarGoldReward;
        private float m_TwoStarHealth;
        private int m_TwoStarGoldReward;

        private int m_OneStarGoldReward;

        /// <summary>
        /// Filled in Start from a GameManagerUI on the same GameObject; most UI code below uses it
        /// without a null check.
        /// </summary>
        [HideInInspector]
        public GameManagerUI m_UI;

        // set this to true to freeze player input (usually while npc are chatting)
        public bool CanMove = true;

        /// <summary>
        /// Time.timeScale as it was just before the last SetTimeScale call, so ResetTimeScale can
        /// restore it.
        /// </summary>
        protected float _savedTimeScale = 1f;

        /// <summary>
        /// Set true only when the game completes; from then on RefreshValueUI returns at once.
        /// </summary>
        private bool m_PlayerDead;       

        private int PVPPossibleCoinAmount;

        /// <summary>
        /// Starts at the full three-star reward, is lowered by ReduceHealth and is the gold paid
        /// out in GameCompletes.
        /// </summary>
        private int CoinsReward;

        /// <summary>
        /// Set by any death; while it stays false, completion grants the perfect bonus of 3 key
        /// picks.
        /// </summary>
        private bool HasDeadOnce;

        public delegate void OnPlayerDies();

        /// <summary>
        /// Static, so it is raised for subscribers no matter which instance calls ReduceHealth.
        /// </summary>
        public static event OnPlayerDies onPlayerDies;

        /// <summary>
        /// Latches on the first tap or key press so TheFirstTap runs only once; nothing here clears
        /// it.
        /// </summary>
        private bool m_KeyPinOpened;

        /// <summary>
        /// Star thresholds are taken from this value in Start, so changing it afterwards does not
        /// move them.
        /// </summary>
        public float m_Health = 100f;

		public bool RefreshValueUIDone;


		/// <summary>
		/// Set by GameCompletes and passed to CompleteDungeon in completeRaidedDungeon.
		/// </summary>
		private int stars;

        /// <summary>
        /// Guards against a second GameCompletes run starting while one is still going.
        /// </summary>
        private bool gameCompleteDone;

        protected virtual void Start()
        {
            // Applied once here, so a later change to TargetFrameRate has no effect unless it is
            // applied again.
            Application.targetFrameRate = TargetFrameRate;

            // Must be fetched before RefreshValueUI, which skips all UI work while m_UI is null.
            m_UI = GetComponent<GameManagerUI>();

            RefreshValueUI();

            // The base reward is 5000 in the tutorial scene, 2000 before the menu tutorial is
            // done, and otherwise the reward of the selected dungeon.
            if (Tutorial.instance != null)
            {
                CoinsReward = 5000;
            }
            else
            {
                if (!bw_GameManager.instance.GetMenuTutorialComplete())
                {
                    CoinsReward = 2000;
                }
                else
                {
                    CoinsReward = bw_GameManager.instance.GetDungeonRewardByIndex(bw_GameManager.instance.GetSelectedDungeonIndex());
                }               
            }

            // With the default health of 100 the thresholds are 70 for three stars and 30 for two
            // stars.
            m_ThreeStarHealth = 0.7f * m_Health;
            m_TwoStarHealth = 0.3f * m_Health;

            // PVP overrides the dungeon reward only after the menu tutorial is complete.
            if (bw_GameManager.instance.PlayerIsPlayingPVP() && bw_GameManager.instance.GetMenuTutorialComplete())
            {             

                // The reward is a tenth of the opponent's gold, so an opponent with 5000 gold
                // gives a reward of 500.
                PVPPossibleCoinAmount = Mathf.RoundToInt(StageEditorManager.instance.GetPVPOpponentGold() * 0.1f);

                CoinsReward = PVPPossibleCoinAmount;             
            }

            // Gold tiers follow the base reward: a reward of 2000 gives 2000, 1500 and 1000 for
            // three, two and one stars.
            m_ThreeStarGoldReward = CoinsReward;
            m_TwoStarGoldReward = Mathf.RoundToInt(0.75f * CoinsReward);
            m_OneStarGoldReward = Mathf.RoundToInt(0.5f * CoinsReward);          

            if (m_UI != null)
            {               
                m_UI.m_TreasureCoin.text = m_ThreeStarGoldReward.ToString();
            }
        }

        private void OnEnable()
        {
            bw_GameManager.onGoldChanged += OnGoldAdded;
        }

        private void OnDisable()
        {
            bw_GameManager.onGoldChanged -= OnGoldAdded;
        }
        private void Update()
        {
            if (!m_KeyPinOpened)
            {
                // A left click, Space or Return all count as the first tap.
                if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
                {
                    m_KeyPinOpened = true;
                    TheFirstTap();
                }
            }
        }

        private void TheFirstTap()
        {
            m_UI.FirstTap();
        }

        #region UI
        //Refreshes the value in the UI to match the values in the game manager
        public virtual void RefreshValueUI()
        {
            // In the tutorial scene and after completion the labels are not refreshed.
            if (Tutorial.instance != null) return;
            if (m_PlayerDead) return;

            if (m_UI != null)
            {
                m_UI.m_PlayerLevelLbl.text = bw_GameManager.instance.GetPlayerDisplayLevel().ToString();
                m_UI.m_XPBar.fillAmount = bw_GameManager.instance.GetPlayerExpBar();

                m_UI.m_CoinLbl.text = bw_GameManager.instance.GetGolds().ToString();
                m_UI.m_GemsLbl.text = bw_GameManager.instance.GetGems().ToString();
                m_UI.m_KeyLbl.text = bw_GameManager.instance.GetKeyPicks().ToString();
            }
        }

        /// <summary>
        /// Subscribed in OnEnable and removed in OnDisable, so a disabled manager does not push
        /// gold.
        /// </summary>
        private void OnGoldAdded()
        {
            if (Tutorial.instance != null) return;
            // Started by name, so renaming UpdateGoldToServer silently stops the upload.
            StartCoroutine("UpdateGoldToServer");
        }

        private IEnumerator UpdateGoldToServer()
        {
            // Posts the user id and current gold total; a failed request is only printed, with no
            // retry.
            string url = bw_GameManager.instance.m_Domain + "action=updateUserGold";

            WWWForm form = new WWWForm();
            form.AddField("id", bw_GameManager.instance.GetUserID());
            form.AddField("gold", bw_GameManager.instance.GetGolds());

            WWW download = new WWW(url, form);

            yield return download;

            if (!string.IsNullOrEmpty(download.error))
            {
                print("Error downloading: " + download.error);
            }
        }

        public virtual bool ReduceHealth()
        {
            //player die
            if(onPlayerDies != null)
            {
                // Listeners hear of every death, even one that happens when health is already at
                // zero.
                onPlayerDies();
            }
            // Greys the key marker on the first death, which matches HasDeadOnce losing the
            // perfect bonus.
            m_UI.m_HealthBarKey.color = m_UI.m_HealthBarStarDisabledColor;
            HasDeadOnce = true;

            // we reduce the remaining player health
            if (m_Health > 0)
            {
                // Each death costs 10 points and health is clamped at 0. From 100, three deaths
                // leave 70 and keep three stars, four deaths leave 60 for two stars, and eight
                // deaths leave 20 for one star.
                m_Health -= 10f;

                // never go below zero
                if (m_Health < 0)
                {
                    m_Health = 0;
                }

                // The tier is worked out again after every death, so CoinsReward always matches
                // the current health.
                if (m_Health >= m_ThreeStarHealth)
                {
                    CoinsReward = m_ThreeStarGoldReward;
                }
                else if (m_Health >= m_TwoStarHealth)
                {
                    CoinsReward = m_TwoStarGoldReward;
                    // The two-star band greys only the third star. With the default health,
                    // 10-point steps always pass through this band before the one-star band, so
                    // the third star is already grey by then.
                    m_UI.m_HealthBarThirdStar.color = m_UI.m_HealthBarStarDisabledColor;
                }
                else
                {
                    CoinsReward = m_OneStarGoldReward;
                    m_UI.m_HealthBarSecondStar.color = m_UI.m_HealthBarStarDisabledColor;
                }

                // The health bar fill uses m_Health * 0.01, which maps the default 100 to a full
                // bar.
                m_UI.m_TreasureCoin.text = CoinsReward.ToString();

                // updates the slider
                m_UI.m_PlayerHealthBar.fillAmount = m_Health * 0.01f;
            }

            // Returns true on every path.
            return true;
        }

        public virtual void GameComplete()
        {
            // Started by name, so the string must match the coroutine's method name.
            StartCoroutine("GameCompletes");
        }


        private IEnumerator GameCompletes()
        {
            if (!gameCompleteDone)
            {
                gameCompleteDone = true;
                // Stops RefreshValueUI from writing over the win-screen labels for the rest of the
                // run.
                m_PlayerDead = true;
                Stop();
                FreezeCharacter();

                // Base XP is the dungeon's XP reward, or 2 in the tutorial scene, and a star bonus
                // is added to it below.
                int XPReward = 0;

                if (Tutorial.instance == null)
                {
                    XPReward = bw_GameManager.instance.GetDungeonXPRewardByIndex(bw_GameManager.instance.GetSelectedDungeonIndex());
                }
                else
                {
                    XPReward = 2;
                }

                // All three stars are shown first and then hidden from the top down, to match the
                // health tier.
                stars = 3;

                 m_UI.m_WinUI.m_StarsUI.m_FirstStar.SetActive(true);
                 m_UI.m_WinUI.m_StarsUI.m_SecondStar.SetActive(true);
                 m_UI.m_WinUI.m_StarsUI.m_ThirdStar.SetActive(true);

                // Uses the same thresholds as ReduceHealth. Three stars add 18 XP, two add 9 and
                // one adds 3, so a three-star tutorial run gives 20 XP.
                if (m_Health >= m_ThreeStarHealth)
                {
                    XPReward += 18;

                    if (SteamManager.Initialized && Tutorial.instance == null)
                    {
                        SteamAchivement.Instance.SetAchievement("Conqueror");
                        SteamAchivement.Instance.StoreStat();
                    }
                }
                else if (m_Health >= m_TwoStarHealth)
                {
                    XPReward += 9;
                    stars = 2;
                    m_UI.m_WinUI.m_StarsUI.m_ThirdStar.SetActive(false);
                }
                else
                {
                    XPReward += 3;
                    stars = 1;
                    m_UI.m_WinUI.m_StarsUI.m_ThirdStar.SetActive(false);
                    m_UI.m_WinUI.m_StarsUI.m_SecondStar.SetActive(false);
                }

                // Adds the stars from this run to the running star total kept in SteamAchivement.
                if (SteamManager.Initialized)
                {
                    SteamAchivement.Instance.SetStat("star_statistic_v1", SteamAchivement.Instance.m_SteamStatistic.StarStatistic + stars);
                    SteamAchivement.Instance.StoreStat();
                }

             

                m_UI.m_WinUI.m_CoinsRewardLbl.text = "COINS : " + CoinsReward.ToString();
                m_UI.m_WinUI.m_XPRewardLbl.text = "XP : " + XPReward.ToString();


                // XP is added before the level label is read, so the label and bar already show
                // the gained XP.
                bw_GameManager.instance.AddPlayerExp(XPReward);

                m_UI.m_PlayerLevelLbl.text = bw_GameManager.instance.GetPlayerDisplayLevel().ToString();
                m_UI.m_XPBar.fillAmount = bw_GameManager.instance.GetPlayerExpBar();

                // One frame passes between granting XP and granting gold.
                yield return null;

                if (Tutorial.instance == null)
                {
                    // Gold is not granted in the tutorial scene, although the win label still
                    // shows CoinsReward.
                    bw_GameManager.instance.AddGold(CoinsReward);
                }

                // A run with no deaths earns 3 key picks. Outside PVP and the tutorial, it also
                // marks the dungeon as perfected, once only.
                if (!HasDeadOnce)
                {
                    m_UI.m_WinUI.m_KeyText.gameObject.SetActive(true);
                    m_UI.m_WinUI.m_KeyText.text = "PERFECT\n YOU GOT 3 KEY PICKS";

                    bw_GameManager.instance.AddKeyPicks(3);

                    //save for the pvp that for your dungeon you got 3 perfect. (PVP need to have 3 perfect before they can send you attacks)
                    if (Tutorial.instance == null && !bw_GameManager.instance.PlayerIsPlayingPVP() && !bw_GameManager.instance.GetDungeonPerfectGot(bw_GameManager.instance.GetSelectedDungeonIndex()))
                    {
                        bw_GameManager.instance.SetDungeonPerfectGotten(bw_GameManager.instance.GetSelectedDungeonIndex());
                    }
                }

                //Hide the BACK BUTTON

                if (GameManagerUI.instance.m_BackBtn != null)
                {
                    GameManagerUI.instance.m_BackBtn.SetActive(false);
                }

                // A PVP win adds to the PVP star total and to the mission count, and hides the PVP
                // skip button.
                if (bw_GameManager.instance.PlayerIsPlayingPVP())
                {
                    if (SteamManager.Initialized)
                    {
                        SteamAchivement.Instance.SetStat("star_pvp_statistic_v1", SteamAchivement.Instance.m_SteamStatistic.StarPVPStatistic + stars);
                        SteamAchivement.Instance.StoreStat();
                    }

                    if(bw_GameManager.instance.GetMenuTutorialComplete())
                        bw_GameManager.instance.AddMissionWinPVPCount(1);

                    PVPDungeonBuilder.instance.m_SkipBtn.SetActive(false);
                }
                else if (bw_GameManager.instance.GetMenuTutorialComplete())
                {
                    if (Tutorial.instance == null)
                        bw_GameManager.instance.AddMissionFinishStageCount(1);

                    if (m_Health >= m_ThreeStarHealth && Tutorial.instance == null)
                        bw_GameManager.instance.AddMissionFinishStage3StarCount(1);
                }

                // A battle log is posted for PVP attacks that are not revenge. The coroutine waits
                // for the response before going on, and errors are only printed.
                if (bw_GameManager.instance.PlayerIsPlayingPVP() && !bw_GameManager.instance.PlayerIsPlayRevenge() && bw_GameManager.instance.GetMenuTutorialComplete())
                {
                    string url = bw_GameManager.instance.m_Domain + "action=addBattleLog";

                    WWWForm form = new WWWForm();
                    form.AddField("attackerId", bw_GameManager.instance.GetUserID());
                    form.AddField("defenderId", StageEditorManager.instance.GetPVPOpponentID());
                    form.AddField("keyPickSpent", PVPDungeonBuilder.instance.GetKeyPickSpent());
                    form.AddField("star", stars);
                    form.AddField("moneyStolen", CoinsReward);
                    form.AddField("die", PVPDungeonBuilder.instance.GetPlayerDie());


                    WWW download = new WWW(url, form);

                    yield return download;
                    if (!string.IsNullOrEmpty(download.error))
                    {
                        print("Error downloading: " + download.error);
                    }
                }

                // A revenge win raises the revenge stat and posts the log id to the server so its
                // status is updated.
                if (bw_GameManager.instance.PlayerIsPlayRevenge() && bw_GameManager.instance.GetMenuTutorialComplete())
                {
                    if (SteamManager.Initialized)
                    {
                        SteamAchivement.Instance.SetStat("revenge_statistic_v1", SteamAchivement.Instance.m_SteamStatistic.RevengeStatistic + 1);
                        SteamAchivement.Instance.StoreStat();
                    }

                    string url = bw_GameManager.instance.m_Domain + "action=updateRevengedStatus";

                    WWWForm form = new WWWForm();
                    form.AddField("blId", StageEditorManager.instance.GetLogID());

                    WWW download = new WWW(url, form);

                    yield return download;
                    if (!string.IsNullOrEmpty(download.error))
                    {
                        print("Error downloading: " + download.error);
                    }
                }

                // The win panel appears three seconds after any server requests have returned.
                yield return new WaitForSeconds(3f);
                quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_DungeonRaidComplete);
                m_UI.m_WinUI.m_ParentObj.SetActive(true);

                // The animator trigger is chosen by star count; any value other than 3 or 2 plays
                // Star1.
                if (stars == 3)
                {
                    m_UI.m_WinUI.m_ParentObj.GetComponent<Animator>().SetTrigger("Star3");
                }
                else if (stars == 2)
                {
                    m_UI.m_WinUI.m_ParentObj.GetComponent<Animator>().SetTrigger("Star2");
                }
                else
                {
                    m_UI.m_WinUI.m_ParentObj.GetComponent<Animator>().SetTrigger("Star1");
                }

                // The flag is cleared at the end, so a later GameComplete call can run the whole
                // sequence again.
                gameCompleteDone = false;
            }
        }

        private void PlayStarSound()
        {
            quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_ShowStar);
        }

        public void CompleteRaidedDungeon()
        {
            // Started by name, so the string must match the completeRaidedDungeon method name.
            StartCoroutine("completeRaidedDungeon");
        }

        private IEnumerator completeRaidedDungeon()
        {
            // Waits one frame before hiding the win panel.
            yield return null;
            m_UI.m_WinUI.m_ParentObj.SetActive(false);

            //refreshvalue ui before checking level because if we're on the last level of the dungeon, we want to be able to move the value up, then the new level and reward comes up
            RefreshValueUI();

            // On a level-up, the level-up UI is shown with the next level and its gem and coin
            // rewards. In that branch this coroutine ends without completing the dungeon or
            // loading a scene.
            bool PlayerLeveledUp = bw_GameManager.instance.CheckPlayerLeveledUp();

            //check if player level up
            if (PlayerLeveledUp)
            {
                m_UI.m_LevelUpUI.gameObject.SetActive(true);

                //init
                m_UI.m_LevelUpUI.Initialize(bw_GameManager.instance.GetPlayerDisplayLevel() + 1, bw_GameManager.instance.GetNextPlayerLevelUpReward().m_GemsReward, bw_GameManager.instance.GetNextPlayerLevelUpReward().m_CoinsReward);
                bw_GameManager.instance.MakeThePlayerLeveledUp();
            }
            else
            {
                //COMPLETE THE DUNGEON AND REFRESH THE UI
                if (!bw_GameManager.instance.PlayerIsPlayingPVP() && Tutorial.instance == null && bw_GameManager.instance.GetMenuTutorialComplete())
                    bw_GameManager.instance.CompleteDungeon(bw_GameManager.instance.GetSelectedDungeonIndex(), stars);

                //LvL,  exp, gold,  gem,  keyPick VALUE transition
                int baseCoinValue = int.Parse(m_UI.m_CoinLbl.text);
                // The coin label must hold a plain integer, because its text is parsed back into a
                // number.
                int newCoinValue = int.Parse(m_UI.m_CoinLbl.text);

                float timer = 0.0f;

                // Counts the coin label up over about one second. Going from 1000 to a total of
                // 3000, it shows 2000 halfway through.
                while (timer < 1.0f)
                {
                    newCoinValue = Mathf.FloorToInt(Mathf.Lerp(baseCoinValue, bw_GameManager.instance.GetGolds(), timer));

                    m_UI.m_CoinLbl.text = newCoinValue.ToString();
                    timer += Time.deltaTime;
                    yield return null;
                }

                // Sets the exact total, because the loop stops before the blend reaches 1.
                m_UI.m_CoinLbl.text = bw_GameManager.instance.GetGolds().ToString();

                yield return new WaitForSeconds(0.2f);

                m_UI.m_GemsLbl.text = bw_GameManager.instance.GetGems().ToString();

                yield return new WaitForSeconds(0.2f);

                m_UI.m_KeyLbl.text = bw_GameManager.instance.GetKeyPicks().ToString();

                yield return new WaitForSeconds(0.5f);

                // Outside the tutorial scene, a run finished before the menu tutorial is complete
                // marks the return as coming from the PVP tutorial.
                if (Tutorial.instance == null && !bw_GameManager.instance.GetMenuTutorialComplete())
                {
                    bw_GameManager.instance.SetFromPVPTutorial();
                }

                //After the Ui is done refreshing back to main menu
                if (Tutorial.instance == null)
                {
                    // Outside the tutorial the main UI scene is loaded directly; in the tutorial,
                    // Tutorial loads the menu itself.
                    SceneManager.LoadScene("UIScene");
                }
                else
                {
                    Tutorial.instance.StartCoroutine("LoadMenu");
                }
            }
        }
        #endregion

        public virtual void BackToHome()
        {
            StartCoroutine("backToHome");
        }

        private IEnumerator backToHome()
        {
            // Time scale is reset first because WaitForSeconds uses scaled time and would never
            // finish while the game is paused at 0.
            Time.timeScale =  1;
            LoadingManager.instance.StartLoading();
            yield return new WaitForSeconds(0.3f);
            SceneManager.LoadSceneAsync("UIScene");
        }
        
        /// <summary>
        /// Clears points and pause state and also blocks movement; CanMove stays false until
        /// something sets it again.
        /// </summary>
        public virtual void Reset()
        {
            Points = 0;
            TimeScale = 1f;
            Paused = false;
            CanMove = false;
            GUIManager.Instance.RefreshPoints ();
        }            

        public virtual void AddPoints(int pointsToAdd)
        {
            Points += pointsToAdd;
            GUIManager.Instance.RefreshPoints ();
        }            

        public virtual void SetPoints(int points)
        {
            Points = points;
            GUIManager.Instance.RefreshPoints ();
        }            

        /// <summary>
        /// Each call overwrites the saved value. Going from 1 to 0.5 and then to 0 means
        /// ResetTimeScale restores 0.5, not 1.
        /// </summary>
        public virtual void SetTimeScale(float newTimeScale)
        {
            _savedTimeScale = Time.timeScale;
            Time.timeScale = newTimeScale;
        }

        public virtual void ResetTimeScale()
        {
            Time.timeScale = _savedTimeScale;
        }

        public virtual void Play()
        {
            GameManager.Instance.Playing = true;
        }

        public virtual void Stop()
        {
            GameManager.Instance.Playing = false;
        }

        /// <summary>
        /// Acts as a toggle: a running game pauses at time scale 0, and any time scale of 0 or
        /// below resumes instead.
        /// </summary>
        public virtual void Pause()
        {
            if (Time.timeScale > 0.0f)
            {
                GameManager.Instance.SetTimeScale(0f);
                GameManager.Instance.Paused = true;
                GUIManager.Instance.SetPause(true);
            }
            else
            {
                UnPause();
            }
        }
            
        /// <summary>
        /// GUIManager is checked for null here but not in Pause.
        /// </summary>
        public virtual void UnPause()
        {
            GameManager.Instance.ResetTimeScale();
            GameManager.Instance.Paused = false;
            if (GUIManager.Instance != null)
            {
                GUIManager.Instance.SetPause(false);
            }
        }

        public void FirstTap()
        {
           
        }

        public void KeyPinBreaked()
        {
            m_UI.KeyPinBreaked();
        }

        public virtual void FreezeCharacter()
        {
            // Player must be assigned before this runs. It zeroes movement, blocks input through
            // CanMove and makes the player immune to damage.
            Player.SetHorizontalMove(0f);
            Player.SetVerticalMove(0f);
            GameManager.Instance.CanMove = false;
            Player.cantTakeDamage = true;
        }
    }
}
