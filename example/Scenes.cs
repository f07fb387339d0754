// The scenes as Unity's scene files would hold them: objects, components and inspector values.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;
using static Example.Fill;

namespace Example
{
    /// <summary>
    /// Each scene has a builder method registered with EngineHost under the name that
    /// SceneManager.LoadScene is given. Each builder calls BeginScene first, then creates objects
    /// and sets their fields.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The server address with its trailing ?, handed to the game manager when StartScreen is
        /// built.
        /// </summary>
        public static string Domain;

        public static void RegisterAll(string domain)
        {
            Domain = domain;
            EngineHost.RegisterScene("StartScreen", StartScreen);
            EngineHost.RegisterScene("UIScene", UIScene);
            // Tutorial, Dungeon and PVP share one builder, which branches on the kind it is
            // passed.
            EngineHost.RegisterScene("Tutorial", () => Level("Tutorial"));
            EngineHost.RegisterScene("Dungeon", () => Level("Dungeon"));
            EngineHost.RegisterScene("PVP", () => Level("PVP"));
            EngineHost.RegisterScene("StageEditor", StageEditor);
        }

        static void StartScreen()
        {
            BeginScene();
            Go("bw_GameManager").AddComponent<bw_GameManager>().m_Domain = Domain;
            Go("StageEditorManager").AddComponent<StageEditorManager>();
            GameObject sound = Go("SoundManager");
            sound.AddComponent<AudioSource>();
            Fill.Of(sound.AddComponent<quanenex.SoundManager>());
            Go("SteamManager").AddComponent<SteamManager>();
            Go("SteamAchivement").AddComponent<SteamAchivement>();
            Go("SteamLeaderboard").AddComponent<SteamLeaderboard>();
            StratScreenManager start = Go("StartScreenCanvas").AddComponent<StratScreenManager>();
            // Logo and title images carry named blank sprites, so show lists them as image=Logo
            // and image=Title.
            start.m_Logo = Img("m_Logo", start.transform, "Logo").gameObject;
            start.m_Title = Img("m_Title", start.transform, "Title").gameObject;
            start.m_Hitam = Img("m_Hitam", start.transform, "Black");
            // Set to black, unlike the white default, so show prints its colour.
            start.m_Hitam.color = Color.black;
        }

        // The raid scenes: Tutorial, Dungeon (the campaign level) and PVP share one level layout.
        static void Level(string kind)
        {
            BeginScene();
            GameObject gmGo = Go("GameManager");
            gmGo.AddComponent<GameManager>();
            GameManagerUI ui = gmGo.AddComponent<GameManagerUI>();
            ui.m_HealthBarStarDisabledColor = Color.gray;
            // Of the lock lists, the overlay starts inactive and the controls start visible.
            ui.toShowOnLock = new GameObject[] { Go("LockOverlay", null, false) };
            ui.toHideOnLock = new GameObject[] { Go("Controls") };
            GameObject win = Go("m_WinUI", gmGo.transform, false);
            win.AddComponent<Animator>();
            win.AddComponent<PlayAnimSound>();
            // The win UI group is built by hand so that its parent object is the m_WinUI object
            // with the Animator. Fill.Group then fills the group's remaining null fields under it,
            // with m_KeyText starting hidden.
            ui.m_WinUI = new GameWinUI();
            ui.m_WinUI.m_ParentObj = win;
            Fill.Group(ui.m_WinUI, win.transform, "m_KeyText");
            // Runs after m_WinUI is set, so Walk finds that field already set and only descends
            // into it.
            Fill.Of(ui, "m_KeyPinPanel", "m_KeyPopup", "m_LevelUpUI", "m_ClaimBtn");
            // Set after filling, because Fill assigns no values to the images it creates.
            ui.m_PlayerHealthBar.fillAmount = 1f;

            // Placed under the pin panel created by the Fill.Of call above, so that call must come
            // first or m_KeyPinPanel is null here.
            KeyPinManager kp = Go("KeyPinManager", ui.m_KeyPinPanel.transform).AddComponent<KeyPinManager>();
            kp.m_CurrentSlots = new List<int>();
            // Ten digit buttons on y 300, 60 apart: Digit0 at x 340 through Digit9 at x 880.
            // m_DigitBtn must already be an array of at least ten entries.
            for (int i = 0; i < 10; i++)
            {
                GameObject d = Go("Digit" + i, kp.transform, new Vector3(340 + 60 * i, 300, 0));
                d.AddComponent<Image>();
                d.AddComponent<Button>();
                PinDigits pd = d.AddComponent<PinDigits>();
                pd.m_Lbl = Label("Label", d.transform);
                kp.m_DigitBtn[i] = pd;
            }
            kp.m_Slot1Obj = Img("Slot1", kp.transform).gameObject;
            kp.m_Slot2Obj = Img("Slot2", kp.transform).gameObject;
            kp.m_Slot3Obj = Img("Slot3", kp.transform).gameObject;
            // Each slot gets a child named Label, so paths such as Slot1/Label tell the slots
            // apart.
            kp.m_Slot1Lbl = Label("Label", kp.m_Slot1Obj.transform);
            kp.m_Slot2Lbl = Label("Label", kp.m_Slot2Obj.transform);
            kp.m_Slot3Lbl = Label("Label", kp.m_Slot3Obj.transform);
            kp.needGemText = Label("needGemText", ui.m_KeyPopup.transform);
            // Runs after the hand-set fields so they are kept. FinishReset starts hidden, and Nest
            // then moves FinishResetText under it.
            Fill.Of(kp, "FinishReset");
            Nest(kp, "FinishReset", "FinishResetText");

            Fill.Of(Go("GUIManager").AddComponent<GUIManager>(), "PauseScreen");
            Fill.Of(Go("LevelManager").AddComponent<LevelManager>());
            Managers();

            // The player is at x -6 on layer 15 with a 1 by 1 collider; the treasure at x 7 is a
            // trigger.
            GameObject player = Sprite2D("Player", new Vector3(-6, 0, 0), new Vector2(1, 1), null, 15).gameObject;
            player.tag = "Player";
            player.AddComponent<CorgiController>();
            player.AddComponent<SuperHipsterBrosCharacter>();

            SpriteRenderer chest = Sprite2D("Treasure", new Vector3(7, 0, 0), new Vector2(1, 1));
            chest.GetComponent<BoxCollider2D>().isTrigger = true;
            chest.gameObject.AddComponent<PVPTreasure>().animator = chest.gameObject.AddComponent<Animator>();

            if (kind == "Tutorial")
            {
                Go("Tutorial").AddComponent<Tutorial>();
                TutorialPIN pin = Go("TutorialPIN").AddComponent<TutorialPIN>();
                // Three tutorial prompts are created under the background, all starting inactive.
                pin.isTutorial = true;
                pin.CanHide = true;
                pin.m_Background = Go("m_Background", pin.transform);
                pin.m_TutorialObject = new GameObject[3];
                for (int i = 0; i < 3; i++) pin.m_TutorialObject[i] = Go("Prompt" + i, pin.m_Background.transform, false);
            }
            else if (kind == "PVP")
            {
                PVPDungeonBuilder b = Go("PVPDungeonBuilder").AddComponent<PVPDungeonBuilder>();
                // Placed under the play-tap panel created by Fill.Of(ui) above.
                b.StartText = Label("StartText", ui.m_PlayTapPanel.transform);
                b.m_PlatformDetect = Detect("Platform");
                b.m_WaterDetect = Detect("Water");
                Fill.Of(b);
            }
            else if (kind == "Dungeon")
            {
                Cam.gameObject.AddComponent<CameraController>();
                // The ladder, centred at y 0 and 3 tall, spans -1.5 to 1.5. The top, at y 1.25 and
                // 0.5 tall, spans 1 to 1.5, covering the ladder's upper end.
                SpriteRenderer top = Sprite2D("LadderTop", new Vector3(-3, 1.25f, 0), new Vector2(1, 0.5f));
                top.GetComponent<BoxCollider2D>().isTrigger = true;
                top.gameObject.AddComponent<LadderTop>();
                SpriteRenderer ladder = Sprite2D("Ladder", new Vector3(-3, 0, 0), new Vector2(1, 3));
                ladder.GetComponent<BoxCollider2D>().isTrigger = true;
                ladder.gameObject.AddComponent<Ladder>().ladderPlatform = top.gameObject;
                Trigger<Grip>("Grip", new Vector3(0, 2, 0));
                Trigger<Jumper>("Jumper", new Vector3(2, -2, 0));
                Trigger<SurfaceModifier>("SurfaceModifier", new Vector3(4, -2, 0)).AddedForce = new Vector2(2, 1);
                GameObject lalet = Go("Lalet", null, new Vector3(5, 2, 0));
                lalet.AddComponent<SpriteRenderer>().sprite = Sprite.Blank("Lalet");
                Lalet l = lalet.AddComponent<Lalet>();
                // A trigger circle of radius 1.5 plus a small trigger box. The follower and
                // controller start disabled.
                l.circleCol = lalet.AddComponent<CircleCollider2D>();
                l.circleCol.isTrigger = true;
                l.circleCol.radius = 1.5f;
                BoxCollider2D body = lalet.AddComponent<BoxCollider2D>();
                body.size = new Vector2(0.5f, 0.5f);
                body.isTrigger = true;
                l.followScript = lalet.AddComponent<AIFollower>();
                l.followScript.enabled = false;
                l.laletController = lalet.AddComponent<CorgiController>();
                l.laletController.enabled = false;
                GameObject bg = Go("LevelBackground", null, new Vector3(0, 0, 10));
                bg.AddComponent<SpriteRenderer>().sprite = Sprite.Blank("Background");
                bg.AddComponent<LevelBackground>();
                GameObject rnd = Go("RandomSprite", null, new Vector3(-5, 3, 0));
                rnd.AddComponent<SpriteRenderer>();
                // RandomSprite gets three named blank sprites to choose among.
                rnd.AddComponent<RandomSprite>().SpriteCollection = new Sprite[] { Sprite.Blank("Bush"), Sprite.Blank("Rock"), Sprite.Blank("Flower") };
            }
        }

        /// <summary>
        /// Creates a 1 by 1 trigger sprite at pos and adds T to it.
        /// </summary>
        static T Trigger<T>(string name, Vector3 pos) where T : Component
        {
            SpriteRenderer r = Sprite2D(name, pos, new Vector2(1, 1));
            r.GetComponent<BoxCollider2D>().isTrigger = true;
            return r.gameObject.AddComponent<T>();
        }

        static void Managers()
        {
            // Used by the level, UI and editor scenes. The loading screen and the notification
            // start hidden.
            Fill.Of(Go("LoadingManager").AddComponent<LoadingManager>(), "m_LoadingScreen");
            Fill.Of(Go("NotificationManager").AddComponent<NotificationManager>(), "m_Notification");
        }

        static StageEditorPlatformDetect Detect(string layer)
        {
            StageEditorPlatformDetect d = new StageEditorPlatformDetect();
            // Builds the mask from the layer name, then gives each Sprite field a blank sprite
            // named after that field.
            d.m_LayerMask = LayerMask.GetMask(layer);
            foreach (System.Reflection.FieldInfo f in typeof(StageEditorPlatformDetect).GetFields())
                if (f.FieldType == typeof(Sprite)) f.SetValue(d, Sprite.Blank(f.Name));
            return d;
        }

        static InStageEditorManager Editor(BuildsTarget target)
        {
            // Pieces sit at z -10 and dragging snaps z too (to -10.24 on a 1.28 grid): the camera stays behind them.
            Cam.transform.position = new Vector3(0, 0, -20);
            GameObject go = Go("InStageEditorManager");
            InStageEditorManager ed = go.AddComponent<InStageEditorManager>();
            ed.m_BuildTarget = target;
            ed.m_PlatformDetect = Detect("Platform");
            ed.m_WaterDetect = Detect("Water");
            ed.doorLayerMask = LayerMask.GetMask("Door");
            // The trap bar sits at y 60, the same height as the palette items.
            ed.InstantiateUITransform = Go("TrapBar", null, new Vector3(640, 60, 0)).transform;
            ed.m_ControlUI = new StageEditorControlUI();
            ed.m_ControlUI.m_SelectedColor = Color.white;
            ed.m_ControlUI.m_unselectedColor = Color.gray;
            ed.m_ControlUI.m_StartUI = new StageEditorStartUI();
            // The load-stage button prefab is set before Fill.Of, so Fill keeps it and only fills
            // the start UI's other null fields.
            ed.m_ControlUI.m_StartUI.StageLoadDataItemPrefab = PrefabWith<StageEditorLoadStagebtn>("StageLoadDataItem");
            // The listed panels start hidden.
            Fill.Of(ed, "m_ControllerDelete", "m_ColorSwatchPanel", "m_ScalePanel", "m_RotateButton", "m_Panel",
                "StartScreenNoDataPanel", "StartScreenHasDataPanel", "StartScreenLoadDataPanel", "ChangeCustomStageNamePanel");
            return ed;
        }

        static void Palette(int index, float x)
        {
            // An index past the end of the item table throws. With uidrag,
            // "PlatformEditorUIItem#1" drags the second palette item created.
            PlatformItem item = PlatformItemList.Load()[index];
            GameObject p = Go("Palette_" + item.m_ID, null, new Vector3(x, 60, 0));
            p.AddComponent<Image>().sprite = Sprite.Blank(item.m_ID);
            p.AddComponent<PlatformEditorUIItem>().m_PlatformIndex = index;
        }

        static void UIScene()
        {
            BeginScene();
            GameObject menu = Go("MainMenu");
            MainMenuManager mm = menu.AddComponent<MainMenuManager>();
            MainMenuUI mui = menu.AddComponent<MainMenuUI>();
            menu.AddComponent<ShopManager>();
            mm.m_TrapShowItems = new List<TrapShopItem>();
            Transform shop = Go("TrapShop", menu.transform).transform;
            List<PlatformItem> table = PlatformItemList.Load();
            // Costs rise by 500 per trap, in table order: the first trap costs 500, the second
            // 1000, and so on.
            int cost = 500;
            foreach (PlatformItem it in table)
            {
                if (it.m_Group != PlatformGroup.Trap && it.m_Group != PlatformGroup.TrapFreeMove) continue;
                TrapShopItem s = Go("Shop_" + it.m_ID, shop).AddComponent<TrapShopItem>();
                s.m_Render = Img("m_Render", s.transform, it.m_ID);
                s.m_Amount = Label("m_Amount", s.transform, "0");
                s.m_TrapID = it.m_ID;
                s.m_TrapName = it.m_ID;
                s.m_Cost = cost;
                cost += 500;
                mm.m_TrapShowItems.Add(s);
            }
            // The first shop item is the initial selection. If the table holds no traps, indexing
            // [0] throws.
            TrapShopItem first = mm.m_TrapShowItems[0];
            mm.m_firstSelectedTrapID = first.m_TrapID;
            mm.m_firstSelectedTrapNames = first.m_TrapName;
            mm.m_firstSelectedTrapCost = first.m_Cost;
            mm.m_firstSelectedTrapIcon = first.m_Render.sprite;
            // Runs after the selection fields are set, so they are kept.
            Fill.Of(mm, "m_ExitDialog");
            mui.m_DefenseLogPrefab = PrefabWith<BattleLogItems>("BattleLogRow").gameObject;
            mui.m_MissionRowPrefab = PrefabWith<MissionRowItem>("MissionRow").gameObject;
            Fill.Of(mui, "m_PlayerDungeonPanel", "m_NameChangePanel", "m_DefenseLogPanel", "m_RaidedLogPanel", "m_MissionPanel",
                "m_NotEnoughCoinPanel", "m_NotEnoughGems", "m_DontHaveTrap", "m_EditDungeonControls", "m_PlayerDungeonTestChancePanel",
                "m_PlayerDungeonTestFirstChance", "m_PlayerDungeonTestSecondChance", "m_LevelUpUI", "m_ClaimBtn");
            // Runs after Fill.Of(mui) so both panels and children exist. Each child then hides
            // along with its panel.
            Nest(mui, "m_NameChangePanel", "m_NameChangeInput");
            Nest(mui, "m_DefenseLogPanel", "m_DefenseLogParent");
            Nest(mui, "m_RaidedLogPanel", "m_RaidedLogParent");
            Nest(mui, "m_MissionPanel", "m_MissionRowParent");
            Nest(mui, "m_NotEnoughCoinPanel", "m_NotEnoughCoinButton");
            Nest(mui, "m_PlayerDungeonTestChancePanel", "m_PlayerDungeonTextTest", "m_PlayerDungeonTestFirstChance", "m_PlayerDungeonTestSecondChance");
            // Uses fields that Fill.Of(mm) filled above.
            Nest(mm, "m_LeaderboardStatsPanel", "m_LeaderboardPositionLbl", "m_LeaderboardStarLbl");

            Managers();
            MainMenuTutorial tut = Go("MainMenuTutorial").AddComponent<MainMenuTutorial>();
            tut.m_TutorialObject = new GameObject[4];
            // Four menu prompts start inactive; the drag arrow starts visible and the buy arrow
            // hidden.
            for (int i = 0; i < 4; i++) tut.m_TutorialObject[i] = Go("MenuPrompt" + i, tut.transform, false);
            tut.m_DragTrapArrow = Go("m_DragTrapArrow", tut.transform);
            tut.m_BuyTrapArrow = Go("m_BuyTrapArrow", tut.transform, false);
            Fill.Of(Go("OptionManager").AddComponent<OptionManager>());

            InStageEditorManager ed = Editor(BuildsTarget.player);
            // Two palette items at x 60 and 160, using the first two table entries.
            Palette(0, 60);
            Palette(1, 160);
            Transform swatches = Go("ColorSwatches").transform;
            Color[] colours = { Color.white, Color.red, Color.green, Color.blue };
            for (int i = 0; i < colours.Length; i++)
            {
                GameObject sw = Go("Swatch" + i, swatches);
                sw.AddComponent<Image>().color = colours[i];
                sw.AddComponent<PlatformEditorColorBtn>();
            }
            // The door sits on the Door layer at (-8.96, -3.84), which is -7 and -3 cells on the
            // 1.28 grid.
            GameObject door = Sprite2D("Door", new Vector3(-8.96f, -3.84f, 0), new Vector2(1.28f, 1.28f), null, LayerMask.NameToLayer("Door")).gameObject;
            door.tag = "Door";
            SpriteRenderer marker = Sprite2D("EditorOnlyMarker", new Vector3(6.4f, 2.56f, 0), new Vector2(1, 1));
            // Lists the marker as an object for StageEditorItemUI to hide.
            Go("StageEditorItemUI").AddComponent<StageEditorItemUI>().UIToHide = new GameObject[] { marker.gameObject };

            SpriteRenderer tester = Sprite2D("TestCharacter", new Vector3(-5.12f, -2.56f, 0), new Vector2(1, 1), null, LayerMask.NameToLayer("Player"));
            tester.gameObject.tag = "Player";
            // The test character on the Player layer at (-5.12, -2.56) is -4 and -2 cells on the
            // 1.28 grid.
            Go("StageEditorLevelManager").AddComponent<StageEditorLevelManager>().m_Character = tester.transform;
        }

        static void StageEditor()
        {
            BeginScene();
            Editor(BuildsTarget.editor);
            List<PlatformItem> table = PlatformItemList.Load();
            // Every table item gets a palette entry, 100 apart from x 60: 60, 160, 260 and so on.
            for (int i = 0; i < table.Count; i++) Palette(i, 60 + 100 * i);
            Managers();
        }
    }
}
