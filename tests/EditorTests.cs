/*
 * Drives the game's shop, options, dungeon editor and stage editor through the Play harness and
 * checks the outcome in saved data, shown UI, placed pieces and the game server's player record.
 * Each test first calls Play.Fresh through one of the setup helpers, loads a scene and then sends
 * text commands such as call, click, drag, uidrag, move and wait to Play.Run. Results are read
 * back through Play.Text, Play.Active, Play.Data, PlayerPrefs and the components found in the
 * running scene. The helpers find placed pieces by world position, drop palette entries by
 * platform ID and look up the local player on the server.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests {
public class EditorTests {
  /// <summary>
  /// Invariant culture keeps '.' as the decimal sign in command text, whatever the machine's
  /// locale.
  /// </summary>
  static string F(float f) { return f.ToString(CultureInfo.InvariantCulture); }
  static StageEditorManager Sem { get { return StageEditorManager.instance; } }
  static InStageEditorManager Ed { get { return InStageEditorManager.instance; } }
  static List<PlatformEditorItem> Pieces() { return EngineHost.ActiveComponents<PlatformEditorItem>(); }
  /// <summary>
  /// Gives the first live piece within 0.02 of (x, y) on both axes, or null, which tests use to
  /// check that a cell is empty.
  /// </summary>
  static PlatformEditorItem At(float x, float y) {
    return Pieces().FirstOrDefault(p => Mathf.Abs(p.transform.position.x - x) < 0.02f && Mathf.Abs(p.transform.position.y - y) < 0.02f);
  }
  /// <summary>
  /// Throws if no piece is at (x, y), because At gives null.
  /// </summary>
  static string Face(float x, float y) { return At(x, y).m_Render.sprite.name; }
  // A palette or trap bar entry (PlatformEditorUIItem) by its platform ID, as a `uidrag` target.
  static string Ui(string id) {
    var all = EngineHost.ActiveComponents<PlatformEditorUIItem>();
    // The number is the entry's index among the live palette items; an unknown ID makes FindIndex
    // return -1, giving "#-1".
    return "PlatformEditorUIItem#" + all.FindIndex(u => Sem.GetPlatformByIndex(u.m_PlatformIndex).m_ID == id);
  }
  static PlatformEditorItem Drop(string id, float x, float y) {
    Play.Run("uidrag " + Ui(id) + " " + F(x) + " " + F(y), "wait 0.2");
    // Assumes the newest piece is last in the list; when a drop places nothing this is some older
    // piece, so refusal tests compare piece counts instead.
    return Pieces().Last();
  }
  /// <summary>
  /// Coordinates are world positions; the 0.2 s wait comes after the drag, before any check.
  /// </summary>
  static void Drag(float x1, float y1, float x2, float y2) { Play.Run("drag " + F(x1) + " " + F(y1) + " " + F(x2) + " " + F(y2), "wait 0.2"); }
  static GameServer.Player Me() {
    var all = Play.Server.Players;
    // Checked before Single so that a missing player fails with the local ID, the server's IDs and
    // the log, not a bare exception.
    Assert.True(all.Any(p => p.Id.ToString() == Play.Data.GetUserID()), "me=" + Play.Data.GetUserID() + " players=" + string.Join(",", all.Select(p => p.Id)) + Play.Log);
    return all.Single(p => p.Id.ToString() == Play.Data.GetUserID());
  }
  static void Call(string m) { Play.Run("call " + m); }
  /// <summary>
  /// The menu tutorial is marked complete after Play.Start and before UIScene loads.
  /// </summary>
  static void Player() { Play.Fresh(); Play.Start(); Play.Data.SetMenuTutorialComplete(); Play.Scene("UIScene", 2); }
  static void EditPlayerDungeon() { Player(); Play.Run("call InStageEditorManager.TryEditDungeon", "wait 1.5"); }
  static void StageEditor() {
    Play.Fresh(); Play.Start(); Play.Data.SetMenuTutorialComplete(); Play.Scene("StageEditor");
    // Sent once the StageEditor scene has loaded.
    Call("InStageEditorManager.SwitchPlayback");
  }

  [Fact] public void TrapShopBuysWithGoldThenGems() {
    Player();
    Call("TrapShopItem#1.Selectitem");
    Assert.Equal("TFly", Play.Text("m_SelectedTrapName"));
    Assert.Equal("1000", Play.Text("m_SelectedTrapCost"));
    Call("MainMenuManager.m_BuyTrap");
    // The wait comes before the gold checks, which include the server's copy read through Me().
    Play.Run("wait 1");
    Assert.Equal(0, Play.Data.GetGolds());
    // TFly costs 1000 and the player starts with 1000, so gold falls to 0 and the stock rises to
    // 4.
    Assert.Equal(4, Play.Data.getAvailableTrap("TFly"));
    Assert.Equal("4", Play.Text("Shop_TFly/m_Amount"));
    Assert.Equal(0, Me().Gold);
    Call("TrapShopItem#2.Selectitem");
    Call("MainMenuManager.m_BuyTrap");
    // With 0 gold the second item opens the gem panel, priced at 2 gems, and the stock stays at 3
    // until the gem purchase.
    Assert.True(Play.Active("m_NotEnoughCoinPanel"));
    Assert.Equal("2 GEMS", Play.Text("m_NotEnoughCoinButton"));
    Assert.Equal(3, Play.Data.getAvailableTrap("TMovingPlatform"));
    Call("MainMenuManager.m_BuyTrapWithGem");
    Assert.False(Play.Active("m_NotEnoughCoinPanel"));
    // 18 gems remain after the 2-gem price.
    Assert.Equal(18, Play.Data.GetGems());
    Assert.Equal(4, Play.Data.getAvailableTrap("TMovingPlatform"));
    Assert.Equal("4", Play.Text("Shop_TMovingPlatform/m_Amount"));
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void OptionsToggleMixerIconsAndSavedState() {
    Player();
    OptionManager om = Play.Get<OptionManager>();
    float v;
    Call("OptionManager.ToggleBGM");
    // Off means -80 on the mixer, with the off sprite and false saved; SFX stays on until its own
    // toggle.
    Assert.True(om.m_AudioMixer.GetFloat("bgmvolume", out v) && v == -80f);
    Assert.Same(om.m_ToggleOffSprite, om.m_BGMToggle.sprite);
    Assert.False(Play.Data.GetBGMState());
    Assert.True(Play.Data.GetSFXState());
    Call("OptionManager.ToggleSFX");
    Assert.True(om.m_AudioMixer.GetFloat("sfxvolume", out v) && v == -80f);
    Assert.Same(om.m_ToggleOffSprite, om.m_SFXToggle.sprite);
    Play.Scene("UIScene", 1);   // a new options screen applies the saved state
    om = Play.Get<OptionManager>();
    Assert.True(om.m_AudioMixer.GetFloat("bgmvolume", out v) && v == -80f);
    Assert.True(om.m_AudioMixer.GetFloat("sfxvolume", out v) && v == -80f);
    Assert.Same(om.m_ToggleOffSprite, om.m_BGMToggle.sprite);
    Call("OptionManager.ToggleBGM");
    // Turning BGM back on sets 0 and the on sprite, while SFX stays saved as off.
    Assert.True(om.m_AudioMixer.GetFloat("bgmvolume", out v) && v == 0f);
    Assert.Same(om.m_ToggleOnSprite, om.m_BGMToggle.sprite);
    Assert.True(Play.Data.GetBGMState());
    Assert.False(Play.Data.GetSFXState());
  }

  [Fact] public void EditDungeonFromDraftThenPublishAfterTwoTests() {
    Player();
    CustomStageData draft = Sem.GetPlayerUnpublishedData();
    CustomStagePlatformData extra = draft.m_PlatformData[0];
    extra.m_ID = "Platform777"; extra.m_PositionX = -2.56f; extra.m_positionY = 2.56f;
    draft.m_PlatformData.Add(extra);
    // Only the draft is saved here, so the published dungeon keeps its 13 pieces while the editor
    // loads 14.
    Sem.SaveUnpublishedDungeonData(draft);
    Play.Run("call InStageEditorManager.TryEditDungeon", "wait 1.5");
    Assert.Equal(14, Pieces().Count);
    // A piece's item ID is its saved ID without the type prefix: "Platform777" gives "777".
    Assert.Equal("777", At(-2.56f, 2.56f).m_ItemID);

    PlatformEditorItem spike = Drop("TSpikesBottom", -5.12f, -1.92f);
    // Dropped at y -1.92, the spike settles at -2.2; its stock goes from 3 to 2, and the deletion
    // below gives it back.
    Assert.Equal(-2.2f, spike.transform.position.y, 2);
    Assert.Equal(2, Play.Data.getAvailableTrap("TSpikesBottom"));
    Assert.Equal("2", Play.Text("TSpikesBottomUI(Clone)/Counter"));
    PlatformEditorItem tile = Drop("Platform", 0f, 0f);
    // A placed tile sits at z -10.
    Assert.Equal(new Vector3(0, 0, -10), tile.transform.position);

    Play.Run("click 0 0");
    Assert.Same(tile, Ed.SelectedObjectItem);
    Assert.True(Play.Active("m_ControllerDelete"));
    Drag(0, 0, 1.0f, 0.6f);
    // Snapping goes to the nearest multiple of 1.28: 1.0 / 1.28 ≈ 0.78 gives 1.28, and 0.6 / 1.28
    // ≈ 0.47 gives 0.
    Assert.Equal(1.28f, tile.transform.position.x, 3);
    Assert.Equal(0f, tile.transform.position.y, 3);
    Call("InStageEditorManager.ScaleUp");
    Call("InStageEditorManager.AddZDept");
    Call("PlatformEditorColorBtn#1.ChangeColor");
    Call("InStageEditorManager.ChangeIntensity 0.5");
    // One ScaleUp adds 0.1 to the scale, one AddZDept raises the sorting order from 0 to 1, and
    // the colour button plus intensity 0.5 give red at alpha 0.5.
    Assert.Equal(1.1f, tile.transform.localScale.x, 3);
    Assert.Equal("1", Ed.m_ControlUI.m_SortingLayerInput.text);
    Assert.Equal(new Color(1, 0, 0, 0.5f), tile.m_Render.color);
    Drop("Water", 5.12f, 2.56f);   // the next palette drag takes the selection; the tile keeps its colour at full alpha
    Assert.Equal(Color.red, tile.m_Render.color);

    Play.Run("click -5.12 -2.2", "call InStageEditorManager.RotateObject", "wait 1.2");
    // After the rotation and its 1.2 s wait, the spike reads back at 270 degrees.
    Assert.Equal(270f, spike.transform.eulerAngles.z, 1);
    Call("InStageEditorManager.DeleteObject");
    Play.Run("wait 0.1");
    // 14 loaded pieces plus the spike, tile and water make 17; deleting the spike leaves 16.
    Assert.Equal(16, Pieces().Count);
    Assert.Equal(3, Play.Data.getAvailableTrap("TSpikesBottom"));

    Play.Run("call InStageEditorManager.TryPublishDungeon", "wait 0.5", "call InStageEditorManager.TestComplete", "wait 1.5");
    // After one TestComplete the panel shows the second chance, and the server still holds the old
    // dungeon without Platform777.
    Assert.Equal("CHANCE 2 OF 2", Play.Text("m_PlayerDungeonTextTest"));
    Assert.DoesNotContain("Platform777", Me().DungeonData);
    Play.Run("call InStageEditorManager.TestComplete", "wait 3");
    // The second TestComplete publishes: the chance panel closes, and the published data, the
    // server copy and the draft all hold the 16 pieces.
    Assert.False(Play.Active("m_PlayerDungeonTestChancePanel"));
    CustomStageData pub = Sem.GetPlayerPublishedData();
    Assert.Equal(16, pub.m_PlatformData.Count);
    CustomStagePlatformData saved = pub.m_PlatformData.Single(d => Mathf.Abs(d.m_PositionX - 1.28f) < 0.01f && Mathf.Abs(d.m_positionY) < 0.01f);
    Assert.Equal("Platform" + tile.m_ItemID, saved.m_ID);
    Assert.Equal(1.1f, saved.m_ScaleX, 3);
    Assert.Equal(1, saved.m_SortingOrder);
    Assert.Equal(Color.red, new Color(saved.m_ColorR, saved.m_ColorG, saved.m_ColorB, saved.m_ColorA));
    string server = Me().DungeonData;
    // The server copy must match the serialized published data exactly, character for character.
    Assert.Equal(Sem.SaveStageDataToString(pub), server);
    Assert.Equal(16, Sem.GetPlayerUnpublishedData().m_PlatformData.Count);
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void CancelSavesDraftAndReloadsPublished() {
    EditPlayerDungeon();
    string published = PlayerPrefs.GetString("PlayerDungeonPublished");
    Drop("Platform", 0f, 0f);
    // The drop saves the draft at once: 13 published pieces plus 1.
    Assert.Equal(14, Sem.GetPlayerUnpublishedData().m_PlatformData.Count);
    Play.Run("call InStageEditorManager.TryCancelEditDungeon", "wait 2");
    // Cancelling reloads the 13 published pieces and leaves play mode; the draft keeps its 14.
    Assert.Equal(13, Pieces().Count);
    Assert.Null(At(0, 0));
    Assert.Equal(GameMode.PlayMode, Ed.m_GameMode);
    Assert.False(Play.Active("m_EditDungeonControls"));
    Assert.Equal(published, PlayerPrefs.GetString("PlayerDungeonPublished"));
    Assert.Equal(14, Sem.GetPlayerUnpublishedData().m_PlatformData.Count);
    Drop("Platform", 0f, 2.56f);   // a palette drag in PlayMode places nothing and saves no draft
    Assert.Equal(13, Pieces().Count);
    Assert.Equal(14, Sem.GetPlayerUnpublishedData().m_PlatformData.Count);
    Play.Run("call InStageEditorManager.TryEditDungeon", "wait 1.5");
    // Editing again loads the draft, so the tile dropped before cancelling is back at (0, 0).
    Assert.NotNull(At(0, 0));
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void HandleFollowsDragWithItsPieceJustUnderAFullTurn() {
    EditPlayerDungeon();
    PlatformEditorItem moving = At(2.56f, -2.2f);
    moving.transform.eulerAngles = new Vector3(0, 0, -0.5f);   // read back as 359.5
    Drag(5.12f, -2.2f, 7.68f, -2.2f);
    // The handle, dragged from 5.12 to 7.68 with its piece at 2.56, sits 7.68 - 2.56 = 5.12 away,
    // so a turn of 359.5 is handled as almost none.
    Assert.Equal(5.12f, moving.m_Handles[1].localPosition.x, 1);
  }

  [Fact] public void CustomStageNewSaveAutosaveLoad() {
    StageEditor();
    Assert.True(Play.Active("StartScreenNoDataPanel"));
    Play.Run("call InStageEditorManager.OpenStartChangeStageNamePanel");
    Assert.True(Play.Active("ChangeCustomStageNamePanel"));
    Play.Run("call InStageEditorManager.ChangeCustomStageName Cave", "call InStageEditorManager.CreateNewCustomStage");
    // The name entered in the panel is shown once the new stage is created.
    Assert.Equal("Cave", Play.Text("m_StageNameLbl"));
    Assert.False(Play.Active("ChangeCustomStageNamePanel"));
    Drop("Platform", 0f, 0f);
    Call("InStageEditorManager.SaveCustomData");
    CustomStageData saved = Sem.LoadCustomStage("Stage1");
    Assert.Equal("Cave", saved.m_Name);
    // An explicit save writes the stage under the key Stage1 with its single tile.
    Assert.Single(saved.m_PlatformData);
    Drop("Water", 2.56f, 0f);
    Play.Run("wait 295");
    // The water dropped after the save is not stored by 295 s of waiting but is by 301 s, when the
    // autosave has run.
    Assert.Single(Sem.LoadCustomStage("Stage1").m_PlatformData);
    Play.Run("wait 6");
    Assert.Equal(2, Sem.LoadCustomStage("Stage1").m_PlatformData.Count);

    Play.Scene("StageEditor");
    // With a stage saved, reloading the scene shows the has-data start panel instead of the
    // no-data one.
    Assert.True(Play.Active("StartScreenHasDataPanel"));
    Call("InStageEditorManager.OpenCustomStageLoadPanel");
    Assert.Equal("Cave", Play.Get<StageEditorLoadStagebtn>().m_StageNameLbl.text);
    Call("StageEditorLoadStagebtn.LoadData");
    Play.Run("wait 0.5");
    Assert.Equal("Cave", Play.Text("m_StageNameLbl"));
    Assert.False(Play.Active("StartScreenLoadDataPanel"));
    Assert.NotNull(At(0, 0));
    // Loading restores both pieces, and the water keeps its platform type.
    Assert.Equal("Water", Sem.GetPlatformByIndex(At(2.56f, 0).m_PlatformIndex).m_ID);
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void TileFacesFromNeighboursFirstAndSecondPass() {
    StageEditor();
    // Piece i goes to column i % 3 and row i / 3, 1.28 apart; i = 5 lands at (2.56, 1.28) and
    // expects MiddleRight.
    for (int i = 0; i < 9; i++) Drop("Platform", (i % 3) * 1.28f, (i / 3) * 1.28f);
    Play.Run("wait 0.5");
    string[] faces = { "BottomLeft", "BottomMiddle", "BottomRight", "MiddleLeft", "MiddleMiddle", "MiddleRight", "TopLeft", "TopMiddle", "TopRight" };
    for (int i = 0; i < 9; i++) Assert.Equal("m_" + faces[i] + "Sprite", Face((i % 3) * 1.28f, (i / 3) * 1.28f));
    // second pass: a lone tile above a left edge takes a left top; below a right top, a right bottom
    Drop("Platform", 0f, 3.84f);
    Drop("Platform", 5.12f, 0f); Drop("Platform", 6.4f, 0f); Drop("Platform", 6.4f, -1.28f);
    Play.Run("wait 0.5");
    Assert.Equal("m_TopLeftSprite", Face(0f, 3.84f));
    // The face is also stored on the piece as m_Face, not only shown through the sprite.
    Assert.Equal(StageEditorPlatformFace.TopLeft, At(0f, 3.84f).m_Face);
    Assert.Equal("m_TopRightSprite", Face(6.4f, 0f));
    Assert.Equal("m_BottomRightSprite", Face(6.4f, -1.28f));
    // water: faces on the Face child, surface particles only where nothing is above
    Drop("Water", -5.12f, 0f); Drop("Water", -3.84f, 0f); Drop("Water", -5.12f, -1.28f);
    Play.Run("wait 0.5");
    Assert.Equal("m_TopLeftSprite", Face(-5.12f, 0f));
    Assert.Equal("m_TopRightSprite", Face(-3.84f, 0f));
    Assert.Equal("m_BottomMiddleSprite", Face(-5.12f, -1.28f));
    // The upper water cell has a particle system among its children; the one below it has none.
    Assert.NotNull(At(-5.12f, 0f).GetComponentInChildren<ParticleSystem>());
    Assert.Null(At(-5.12f, -1.28f).GetComponentInChildren<ParticleSystem>());
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void TrapsPushedOffGroundAndWallsOrDeletedWithNothingNear() {
    StageEditor();
    Drop("Platform", 0f, 0f); Drop("Platform", 1.28f, 0f); Drop("Platform", 2.56f, 0f); Drop("Platform", 2.56f, 1.28f);
    int stock = Play.Data.getAvailableTrap("TSpikesBottom");
    PlatformEditorItem low = Drop("TSpikesBottom", 0f, 2.88f);           // ground 2.24 below: dropped onto it
    // The expected y is the ground's top plus 1.0: the tile at 0 has its top at 0.64, so 1.64.
    Assert.Equal(1.64f, low.transform.position.y, 2);
    Assert.Equal(0f, low.transform.position.x, 2);
    PlatformEditorItem wall = Drop("TSpikesBottom", 1.6f, 1.6f);         // wall 0.32 right, ground 0.96 below
    // Pushed left from 1.6 to 0.64 and set 1.0 above the top of the tile at (1.28, 0), giving y
    // 1.64.
    Assert.Equal(0.64f, wall.transform.position.x, 2);
    Assert.Equal(1.64f, wall.transform.position.y, 2);
    Assert.Equal(stock - 2, Play.Data.getAvailableTrap("TSpikesBottom"));
    int count = Pieces().Count;
    Drop("TSpikesBottom", -6.4f, 3.84f);
    Play.Run("wait 0.2");
    // A trap with nothing near is removed again, so the piece count and the stock of stock - 2 are
    // as before the drop.
    Assert.Equal(count, Pieces().Count);
    Assert.Equal(stock - 2, Play.Data.getAvailableTrap("TSpikesBottom"));
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }

  [Fact] public void GridSnappingForDropsDragsAndScaledPieces() {
    StageEditor();
    PlatformEditorItem tile = Drop("Platform", 1.0f, 2.0f);
    // Snapped to the nearest multiple of 1.28: 1.0 gives 1.28, and 2.0 / 1.28 ≈ 1.56 gives 2.56.
    Assert.Equal(1.28f, tile.transform.position.x, 3);
    Assert.Equal(2.56f, tile.transform.position.y, 3);
    Assert.Equal(1.28f, tile.m_GridSnapSize, 3);
    PlatformEditorItem water = Drop("Water", -3f, -3f);
    // Water snaps to 0.32: -3 / 0.32 = -9.375 rounds to -9, giving -2.88.
    Assert.Equal(-2.88f, water.transform.position.x, 3);
    Assert.Equal(-2.88f, water.transform.position.y, 3);
    Assert.Equal(0.32f, water.m_GridSnapSize, 3);
    Assert.Equal(0.1f, Drop("TFly", 4f, 3f).m_GridSnapSize, 3);
    Drag(1.28f, 2.56f, 3.0f, 0.3f);
    // Dragged to (3.0, 0.3): 3.0 / 1.28 ≈ 2.34 gives 2.56, and 0.3 gives 0.
    Assert.Equal(2.56f, tile.transform.position.x, 3);
    Assert.Equal(0f, tile.transform.position.y, 3);
    Call("InStageEditorManager.ScaleUp");
    // ScaleUp acts on the dragged tile, so its snap grows to 1.28 × 1.1 = 1.408 while the water
    // keeps 0.32.
    Assert.Equal(1.408f, tile.m_GridSnapSize, 3);
    Assert.Equal(0.32f, water.m_GridSnapSize, 3);
    Drag(2.56f, 0f, 4.0f, 0f);
    // 4.0 / 1.408 ≈ 2.84 rounds to 3, giving 4.224.
    Assert.Equal(4.224f, tile.transform.position.x, 3);
  }

  [Fact] public void DoorRefusesPiecesMovedNextToIt() {
    EditPlayerDungeon();
    PlatformEditorItem tile = At(-6.4f, -3.84f);
    Drag(-6.4f, -3.84f, -7.68f, -3.84f);
    // The move to the left is undone and the tile stays at -6.4, while the move up below is kept.
    Assert.Equal(-6.4f, tile.transform.position.x, 3);
    Drag(-6.4f, -3.84f, -6.4f, -1.28f);
    Assert.Equal(-1.28f, tile.transform.position.y, 3);
  }

  [Fact] public void LayerLockAndHide() {
    EditPlayerDungeon();
    PlatformEditorItem tile = At(0f, -3.84f), spike = At(-2.56f, -2.2f), moving = At(2.56f, -2.2f);
    Call("InStageEditorManager.HideLayer 0");
    Assert.All(moving.GetComponentsInChildren<SpriteRenderer>(), r => Assert.False(r.enabled));
    // Layer 0 holds the traps here: hiding it turns off the moving platform's sprites and the
    // spike's collider, and leaves the tile drawn.
    Assert.False(spike.m_Collider.enabled);
    Assert.True(tile.m_Render.enabled);
    Call("InStageEditorManager.HideLayer 0");
    Assert.True(spike.m_Render.enabled);
    Assert.True(spike.m_Collider.enabled);
    Call("InStageEditorManager.LockLayer 1");
    // Locking layer 1 turns off the tile's collider but keeps it drawn, so the click below selects
    // nothing.
    Assert.False(tile.m_Collider.enabled);
    Assert.True(spike.m_Collider.enabled);
    Assert.True(tile.m_Render.enabled);
    Play.Run("click 0 -3.84");
    Assert.Null(Ed.SelectedObjectItem);
    Call("InStageEditorManager.HideLayer 1");
    Assert.False(tile.m_Render.enabled);
    Call("InStageEditorManager.HideLayer 1");
    Assert.True(tile.m_Render.enabled);
    Assert.False(tile.m_Collider.enabled);     // unhidden but still locked
    Call("InStageEditorManager.LockLayer 1");
    // A second LockLayer unlocks, which shows that both calls toggle.
    Assert.True(tile.m_Collider.enabled);
  }

  [Fact] public void StageDataRoundTripKeepsEveryField() {
    StageEditor();
    Play.Run("call InStageEditorManager.ChangeCustomStageName Cave", "call InStageEditorManager.CreateNewCustomStage");
    Drop("Platform", 0f, -3.84f);
    PlatformEditorItem moving = Drop("TMovingPlatform", 0f, -1f);
    Play.Run("click 0 -3.84", "call InStageEditorManager.ScaleDown", "call InStageEditorManager.ChangeZDepth -3",
      "call InStageEditorManager.ChangeColor green", "call InStageEditorManager.ChangeIntensity 0.25");
    Play.Run("move Handle 4.5 1.25");
    Call("InStageEditorManager.SaveCustomData");
    string first = PlayerPrefs.GetString("CustomStage_Stage1");
    CustomStageData d = Sem.GetStageDataFromString(first);
    // Parsing the saved string and writing it back must give the same text, so no field is lost
    // either way.
    Assert.Equal(first, Sem.SaveStageDataToString(d));
    CustomStagePlatformData tile = d.m_PlatformData.Single(p => p.m_PrefabIndex == 0);
    Assert.Equal(-3, tile.m_SortingOrder);
    // ScaleDown takes 0.1 off the scale, and ChangeZDepth sets the sorting order to -3 directly.
    Assert.Equal(0.9f, tile.m_ScaleX, 3);
    Assert.Equal(new Color(0, 1, 0, 0.25f), new Color(tile.m_ColorR, tile.m_ColorG, tile.m_ColorB, tile.m_ColorA));
    CustomStagePlatformData mp = d.m_PlatformData.Single(p => p.m_PrefabIndex == 4);
    // The move command sets the first handle to (4.5, 1.25); the second handle keeps its own x.
    Assert.Equal(new List<float> { 4.5f, moving.m_Handles[1].position.x }, mp.m_HandlesXPos);
    Assert.Equal(1.25f, mp.m_HandlesYPos[0]);
    Play.Scene("StageEditor");
    Call("InStageEditorManager.LoadCustomData Stage1");
    Call("InStageEditorManager.SaveCustomData");
    // Loading the stage into a fresh editor and saving it again must give the same string.
    Assert.Equal(first, PlayerPrefs.GetString("CustomStage_Stage1"));
  }

  [Fact] public void IdsAreThreeDigitsAndUniquePerType() {
    StageEditor();
    UnityEngine.Random.InitState(7);
    // Seed 7 gives a fixed sequence of draws, which is redrawn after each InitState(7) below.
    int[] drawn = { UnityEngine.Random.Range(1, 999), UnityEngine.Random.Range(1, 999), UnityEngine.Random.Range(1, 999) };
    CustomStageData taken = new CustomStageData { m_ID = "Taken", m_Name = "Taken" };
    for (int i = 0; i < 2; i++)   // the next two IDs the editor would draw are taken already
      taken.m_PlatformData.Add(new CustomStagePlatformData { m_ID = "Platform" + drawn[i].ToString("000"), m_PositionX = -5.12f * (i + 1), m_positionY = 3.84f, m_ScaleX = 1, m_ColorA = 1 });
    Sem.OverwriteCustomStageData(taken);
    Call("InStageEditorManager.LoadCustomData Taken");
    // A loaded piece keeps the ID stored for it: drawn[0] in three digits, with "000" giving, for
    // example, "007" for 7.
    Assert.Equal(drawn[0].ToString("000"), At(-5.12f, 3.84f).m_ItemID);
    UnityEngine.Random.InitState(7);
    // drawn[0] and drawn[1] are already used by platforms, so the new platform gets the third
    // draw.
    Assert.Equal(drawn[2].ToString("000"), Drop("Platform", 0f, 0f).m_ItemID);
    UnityEngine.Random.InitState(7);
    PlatformEditorItem fly = Drop("TFly", 3.84f, 3.84f);   // another type: its own IDs
    // IDs are only compared within a type, so a TFly may take drawn[0] even though a platform uses
    // it.
    Assert.Equal(drawn[0].ToString("000"), fly.m_ItemID);
    Call("InStageEditorManager.SaveCustomData");
    var ids = Sem.LoadCustomStage("Taken").m_PlatformData.Select(p => p.m_ID).ToList();
    Assert.Contains("Platform" + drawn[2].ToString("000"), ids);
    Assert.Contains("TFly" + fly.m_ItemID, ids);
  }

  [Fact] public void TrapStockAndPurchaseRefusals() {
    EditPlayerDungeon();
    Play.Data.ResetKeyPickValue(); Play.Data.ResetKeyPickValue();
    // Two resets bring the gems to 0 before the purchase attempts.
    Assert.Equal(0, Play.Data.GetGems());
    Call("TrapShopItem#3.Selectitem");
    Call("MainMenuManager.m_BuyTrap");
    Assert.Equal("1 GEMS", Play.Text("m_NotEnoughCoinButton"));
    Call("MainMenuManager.m_BuyTrapWithGem");
    Assert.True(Play.Active("m_NotEnoughGems"));
    // Without gems, the not-enough-gems message shows, the coin panel closes, and both stock and
    // gold stay the same.
    Assert.False(Play.Active("m_NotEnoughCoinPanel"));
    Assert.Equal(3, Play.Data.getAvailableTrap("TPlatformFalling"));
    Assert.Equal(1000, Play.Data.GetGolds());
    for (int i = 0; i < 3; i++) Play.Data.removeAvailableTrap("TFly");
    int count = Pieces().Count;
    // With the TFly stock at 0 after three removals, the drag from the palette places nothing; no
    // wait follows, so the checks come right after the drag.
    Play.Run("uidrag " + Ui("TFly") + " 0 0");
    Assert.Equal(count, Pieces().Count);
    Assert.True(Play.Active("m_DontHaveTrap"));
    Assert.Equal(0, Play.Data.getAvailableTrap("TFly"));
  }
}}
