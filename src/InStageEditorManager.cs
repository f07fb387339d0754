/*
 * Runs an in-scene stage editor that keeps every placed piece in m_PlatformList, grouped by item
 * type, and switches the scene between edit and play mode. Awake either opens the custom-stage
 * start screens (editor build) or loads the player's published dungeon (player build). The pieces
 * are flattened into CustomStageData for local storage through StageEditorManager and, when
 * publishing, for upload to a server. Other components react through static events instead of
 * direct calls. A rebuild always runs in this order: destroy all pieces and clear the list, wait
 * 0.1 s, reload from storage, then raise onDungeonInitiated, which refreshes the trap counters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MoreMountains.CorgiEngine;

/// <summary>
/// Assumes one manager per scene: Awake overwrites the static instance, and TryPublishDungeon and
/// testComplete call back through instance rather than this.
/// </summary>
public class InStageEditorManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake with no check for an existing value, so a second manager in the scene
    /// replaces the first.
    /// </summary>
    public static InStageEditorManager instance;
    
    public delegate void OnStageEditPlay();
    /// <summary>
    /// Raised when SwitchPlayback enters play mode, and once by HidePlatformEditorItem one second
    /// after Start without changing m_GameMode.
    /// </summary>
    public static event OnStageEditPlay onStageEditPlay;

    public delegate void OnStageEditStop();
    /// <summary>
    /// Raised only when SwitchPlayback enters edit mode.
    /// </summary>
    public static event OnStageEditStop onStageEditStop;

    public delegate void OnItemScaled();
    /// <summary>
    /// Raised after ScaleUp or ScaleDown has changed SelectedObject's scale.
    /// </summary>
    public static event OnItemScaled onItemScaled;

    public delegate void OnLayerLocked();
    /// <summary>
    /// Carries no arguments, so listeners must read the m_*Locked flags that LockLayer has just
    /// toggled.
    /// </summary>
    public static event OnLayerLocked onLayerLocked;

    public delegate void OnLayerHidden();
    /// <summary>
    /// Carries no arguments, so listeners must read the m_*Hidden flags that HideLayer has just
    /// toggled.
    /// </summary>
    public static event OnLayerHidden onLayerHidden;

    public delegate void OnDungeonInitiated();
    /// <summary>
    /// Raised at the end of flushInitiatedPlatform after the pieces have been reloaded; this
    /// component subscribes RefreshTrapUI to it while enabled.
    /// </summary>
    public static event OnDungeonInitiated onDungeonInitiated;

    public delegate void OnMouseUps();
    /// <summary>
    /// Raised by Update when the left button is released in edit mode, and by reOnMouseUp at any
    /// time.
    /// </summary>
    public static event OnMouseUps onMouseUps;

    /// <summary>
    /// Used by RefreshOnMouseDown to turn the mouse position into a ray for the 2D hit test.
    /// </summary>
    public Camera m_MainCamera;

    /// <summary>
    /// The editor target shows the custom-stage start panels and allows autosave. Any other target
    /// loads the player's published dungeon in Awake, and AutoSaveData returns at once for the
    /// player target.
    /// </summary>
    public BuildsTarget m_BuildTarget;

    /// <summary>
    /// Set to OnMenu at start and after draft saves, and to OnPublish while the two-run publish
    /// test is under way.
    /// </summary>
    public UIPosition m_UIPosition;

    public float m_GridScale = 1f;

    /// <summary>
    /// Update ignores all mouse input in PlayMode. Start forces PlayMode, and SwitchPlayback
    /// toggles between the two modes.
    /// </summary>
    public GameMode m_GameMode;

    /// <summary>
    /// Each entry holds the spawned pieces of one item type, keyed by m_ItemType. RegisterPlatform
    /// and InstantiateLoadedDungeon add to it, the delete methods remove from it, and
    /// flushInitiatedPlatform clears it. Every save method walks it to build the stored data.
    /// </summary>
    public List<SpawnedPlatformItemList> m_PlatformList = new List<SpawnedPlatformItemList>();

    /// <summary>
    /// Ten flags, a lock and a hide flag for each of five layers. LockLayer and HideLayer toggle
    /// them by index: 0 trap, 1 platform, 2 background, 3 foreground, any other value light.
    /// </summary>
    [HideInInspector]
    public bool m_BackgroundLayerLocked;
    [HideInInspector]
    public bool m_BackgroundLayerHidden;

    [HideInInspector]
    public bool m_PlatformLayerLocked;
    [HideInInspector]
    public bool m_PlatformLayerHidden;

    [HideInInspector]
    public bool m_ForegroundLayerLocked;
    [HideInInspector]
    public bool m_ForegroundLayerHidden;

    [HideInInspector]
    public bool m_LightLayerLocked;
    [HideInInspector]
    public bool m_LightLayerHidden;

    [HideInInspector]
    public bool m_TrapLayerLocked;
    [HideInInspector]
    public bool m_TrapLayerHidden;

    public StageEditorPlatformDetect m_PlatformDetect;
    public StageEditorPlatformDetect m_WaterDetect;

    ////OTHER
    [HideInInspector]
    public SpriteRenderer SelectedObject;
    /// <summary>
    /// Paired with SelectedObject. The code here reads SelectedObjectItem whenever SelectedObject
    /// is non-null, so both must refer to the same piece. This class only ever clears the pair and
    /// never assigns a selection itself.
    /// </summary>
    [HideInInspector]
    public PlatformEditorItem SelectedObjectItem;

    /// <summary>
    /// Lets RefreshOnMouseDown keep the selection when the click lands on UI rather than in the
    /// scene.
    /// </summary>
    public EventSystem m_Event;

    [HideInInspector]
    public bool DraggingObject;

    public StageEditorControlUI m_ControlUI;

    /// <summary>
    /// Set from the name field, from GenerateCustomStageName, or from loaded data. It is written
    /// into every CustomStageData built by CreateNewCustomStage and SaveCustomData.
    /// </summary>
    private string m_CustomStageName;
    private bool CustomStageDataHasSaved;
    /// <summary>
    /// Filled once in Awake for editor builds. Null means no saved stages and selects the no-data
    /// panel. OpenCustomStageLoadPanel reads its Length, so that panel must only be reachable when
    /// the array is non-null.
    /// </summary>
    private string[] ExistingCustomStageIds;
    /// <summary>
    /// Either the ID returned by CreateNewCustomStageData or the ID taken from loaded data.
    /// SaveCustomData overwrites the stored stage that has this ID.
    /// </summary>
    private string CurrentCustomStageID;
    /// <summary>
    /// Counts completed test runs during publishing. TryPublishDungeon and ResetTest set it back to
    /// 0, and reaching 2 in testComplete publishes the dungeon.
    /// </summary>
    private int m_TestChance;

    /// <summary>
    /// Serves as both the spawn position and the layout parent for the trap buttons that
    /// RefreshTrapUI creates.
    /// </summary>
    public Transform InstantiateUITransform;

    /// <summary>
    /// Gets one entry per trap button created on the first RefreshTrapUI call; later calls only
    /// update the counters of these entries.
    /// </summary>
    public List<UIObject> uiObject;

    public LayerMask doorLayerMask;

    /// <summary>
    /// Stays false until the first RefreshTrapUI call builds the trap buttons, which keeps that
    /// build to a single run.
    /// </summary>
    private bool firstTouch;


    /// <summary>
    /// Carries the published flag into the savePlayerDungeon coroutine, which is started by name
    /// with no arguments. The coroutine reads it only after its 0.5 s wait, so it sees the value
    /// from the latest SavePlayerDungeon call at that moment.
    /// </summary>
    private bool SavePlayerDungeonParameter ;
    

    private void OnEnable()
    {
         // Because the subscription exists only while the component is enabled, the trap counters
         // refresh after a rebuild only if the component is active at that point.
         onDungeonInitiated += RefreshTrapUI;    
    }

    private void OnDisable()
    {
        onDungeonInitiated -= RefreshTrapUI;
    }

    public void reOnMouseUp()
    {
        // Lets other code raise onMouseUps outside Update, so it is raised regardless of
        // m_GameMode.
        if (onMouseUps != null)
        {
            onMouseUps();
        }
    }


    //INITIALIZE EDITORMANAGER
	// Use this for initialization
	void Awake () {
        // Assigned first so that later code in the scene can reach the manager. The control UI
        // starts deselected and positioned on the menu.
        instance = this;
        m_ControlUI.m_UIState = StageEditorUIState.OnDeselected;
        m_UIPosition = UIPosition.OnMenu;
        // For editor builds, storage is initialised and the saved stage IDs are listed. A null
        // list selects the no-data start panel; any non-null array, even an empty one, selects the
        // has-data panel.
        if (m_BuildTarget == BuildsTarget.editor)
        {
            StageEditorManager.instance.init();
            ExistingCustomStageIds = StageEditorManager.instance.GetCustomStageDataIDList();
            if (ExistingCustomStageIds == null)
            {
                m_ControlUI.m_StartUI.StartScreenNoDataPanel.SetActive(true);
            }
            else
            {
                m_ControlUI.m_StartUI.StartScreenHasDataPanel.SetActive(true);
            }
        }
        else
        {
            // Player builds load the published dungeon with Switch false, so the mode is not
            // toggled here and Start later sets PlayMode.
            StageEditorManager.instance.initPlayerDungeon();
            LoadPlayerDungeon(true, false);
        }
	}

    void Start()
    {
        m_GameMode = GameMode.PlayMode;
        // Invoked by name after one second. Renaming HidePlatformEditorItem would stop the call
        // without a compile error.
        Invoke("HidePlatformEditorItem", 1f);

    }

    private void HidePlatformEditorItem()
    {
        if (onStageEditPlay != null)
        {
            onStageEditPlay();
        }
    }

    /// <summary>
    /// The first call builds one button per eligible trap from PlatformItemList.Load(). Later calls
    /// only refresh each button's counter from bw_GameManager's available-trap count. Since the
    /// method runs on onDungeonInitiated, the buttons exist only after the first rebuild completes.
    /// </summary>
    public void RefreshTrapUI()
    {
        List<PlatformItem> thePlatformList = PlatformItemList.Load();

        if (!firstTouch)
        {
            firstTouch = true;

            for (int i = 0; i < thePlatformList.Count; i++)
            {
                // Only items in the Trap and TrapFreeMove groups get a button, and two IDs are
                // excluded by exact string match.
                if (thePlatformList[i].m_Group == PlatformGroup.Trap || thePlatformList[i].m_Group == PlatformGroup.TrapFreeMove)
                {
                    if (thePlatformList[i].m_ID != "TPlatformFalling" && thePlatformList[i].m_ID != "TRotatingSwitchGear")
                    {
                        GameObject theUIobj = Instantiate(thePlatformList[i].m_UIPrefab, InstantiateUITransform.position, thePlatformList[i].m_UIPrefab.transform.rotation);
                        UIObject newUIobj = new UIObject();
                        newUIobj.ItemID = thePlatformList[i].m_ID;
                        newUIobj.ItemObject = theUIobj;
                        uiObject.Add(newUIobj);

                        // With worldPositionStays false, the button keeps the prefab's local
                        // transform under the parent rather than its spawn position.
                        theUIobj.transform.SetParent(InstantiateUITransform, false);

                        //Set Count Item
                        CounterItem theUIObjCounter = theUIobj.GetComponentInChildren<CounterItem>();
                        if (theUIObjCounter != null)
                        {
                            theUIObjCounter.setCounter(bw_GameManager.instance.getAvailableTrap(thePlatformList[i].m_ID));
                        }
                    }
                }
            }
        }
        else
        {
            // Uses the ItemID stored at creation. Trap types that appear in the list after the
            // first call get no button.
            for (int i = 0; i < uiObject.Count; i++)
            {
                CounterItem theUIObjCounter = uiObject[i].ItemObject.GetComponentInChildren<CounterItem>();
                if (theUIObjCounter != null)
                {
                    theUIObjCounter.setCounter(bw_GameManager.instance.getAvailableTrap(uiObject[i].ItemID));
                }
            }
        }
        



    }

    //UPDATE : CHECK CLICK EVENT
    void Update () {
	    // In play mode no editor input is handled, and onMouseUps is not raised from here.
	    if(m_GameMode == GameMode.PlayMode)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            RefreshOnMouseDown();
        }

        if(Input.GetMouseButtonUp(0))
        {
            if(onMouseUps!= null)
            {
                onMouseUps();
            }
        }

	}

    /// <summary>
    /// Clears the selection when a press hits neither a 2D collider nor UI, and restores the
    /// piece's colour. Clicking any collider, even one that is not selectable, leaves the selection
    /// as it is.
    /// </summary>
    void RefreshOnMouseDown()
    {
        //if mouse not clicking anything , deselect all UI
        Ray raypoint = m_MainCamera.ScreenPointToRay(Input.mousePosition);
        // GetRayIntersection with infinite distance returns the first 2D collider along the camera
        // ray, or an empty hit whose collider is null.
        RaycastHit2D hitinfo = Physics2D.GetRayIntersection(raypoint, Mathf.Infinity);

        //If ray not hit anything and Pointer Not in UI
        if (hitinfo.collider == null && !m_Event.IsPointerOverGameObject())
        {
            // Runs while SelectedObject is still set, so ObjectDeselected can clear the animator
            // flag before the reference is dropped.
            ObjectDeselected();
            if (SelectedObject != null)
            {
                // On the Light and UI sorting layers, colour-changeable pieces keep their colour
                // and other pieces keep their RGB at alpha 0.85. On all other layers,
                // colour-changeable pieces get alpha 0.85 and the rest are reset to opaque white,
                // which undoes the 0.8 alpha that ObjectSelected applies.
                if (SelectedObject.sortingLayerName == "Light" || SelectedObject.sortingLayerName == "UI")
                {
                    Color theColor = SelectedObject.color;
                    if (!SelectedObjectItem.m_CanChangeColor)
                    {
                        SelectedObject.color = new Color(theColor.r, theColor.g, theColor.b, 0.85f);
                    }
                }
                else
                {
                    Color theColor = SelectedObject.color;

                    if (SelectedObjectItem.m_CanChangeColor)
                    {
                        SelectedObject.color = new Color(theColor.r, theColor.g, theColor.b, 0.85f);
                    }
                    else
                    {
                        SelectedObject.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    }
                }
            }

            SelectedObject = null;
        }
    }

    ///METHODS

    //SWITCH PLAYBACK
    public void SwitchPlayback()
    {

        // Any mode other than EditMode counts as play, so a call always leaves the scene in the
        // opposite mode and raises exactly one of the two events.
        if(m_GameMode == GameMode.EditMode)
        {
            m_GameMode = GameMode.PlayMode;
            if(onStageEditPlay != null)
            {
                onStageEditPlay();
            }
        }
        else
        {
            m_GameMode = GameMode.EditMode;
            if (onStageEditStop != null)
            {
                onStageEditStop();
            }
        }
    }

    //UI METHODS
    public void ChangeCustomStageName(string theName)
    {
        // Only stores the name; it reaches storage when CreateNewCustomStage or SaveCustomData
        // builds a CustomStageData.
        m_CustomStageName = theName;
    }

    public void CreateNewCustomStage()
    {
        // The empty ID asks StageEditorManager to assign one, and the returned ID becomes
        // CurrentCustomStageID for later overwrites. AutoSaveData then starts the five-minute save
        // loop for editor builds.
        CustomStageData theData = new CustomStageData();
        theData.m_ID = string.Empty;
        theData.m_Name = m_CustomStageName;
        theData.m_PlatformData = new List<CustomStagePlatformData>();

        CurrentCustomStageID = StageEditorManager.instance.CreateNewCustomStageData(theData);
        m_ControlUI.m_StageNameLbl.text = m_CustomStageName;
        m_ControlUI.m_NameChangeUI.ChangeCustomStageNamePanel.SetActive(false);
        AutoSaveData();
    }

    /// <summary>
    /// Flattens every piece in m_PlatformList into one CustomStagePlatformData entry and overwrites
    /// the stored stage that has CurrentCustomStageID. The player-dungeon save methods build their
    /// entries the same way.
    /// </summary>
    public void SaveCustomData()
    {
        CustomStageData theData = new CustomStageData();
        theData.m_ID = CurrentCustomStageID;
        theData.m_Name = m_CustomStageName;
        theData.m_PlatformData = new List<CustomStagePlatformData>();

        for (int i = 0; i < m_PlatformList.Count; i++)
        {
            for (int j = 0; j < m_PlatformList[i].m_Platform.Count; j++)
            {
                CustomStagePlatformData theCustomData = new CustomStagePlatformData();
                // The saved ID is the type key followed by the three-digit item ID.
                // InstantiateLoadedDungeon relies on this and cuts the item ID back out by taking
                // the last three characters.
                theCustomData.m_ID = m_PlatformList[i].m_ItemType + m_PlatformList[i].m_Platform[j].m_ItemID;
                theCustomData.m_PositionX = m_PlatformList[i].m_Platform[j].transform.position.x;
                theCustomData.m_positionY = m_PlatformList[i].m_Platform[j].transform.position.y;
                // eulerAngles.z is stored in the 0 to 360 range. Position and handle coordinates
                // are world space, while scale is local.
                theCustomData.m_rotZ = m_PlatformList[i].m_Platform[j].transform.eulerAngles.z;
                theCustomData.m_ScaleX = m_PlatformList[i].m_Platform[j].transform.localScale.x;
                theCustomData.m_ScaleY = m_PlatformList[i].m_Platform[j].transform.localScale.y;
                theCustomData.m_PrefabIndex = m_PlatformList[i].m_Platform[j].m_PlatformIndex;
                theCustomData.m_SortingOrder = m_PlatformList[i].m_Platform[j].m_Render.sortingOrder;
                theCustomData.m_ColorA = m_PlatformList[i].m_Platform[j].m_Render.color.a;
                theCustomData.m_ColorB = m_PlatformList[i].m_Platform[j].m_Render.color.b;
                theCustomData.m_ColorG = m_PlatformList[i].m_Platform[j].m_Render.color.g;
                theCustomData.m_ColorR = m_PlatformList[i].m_Platform[j].m_Render.color.r;
                // Handle lists are created only for pieces with handles and hold world positions
                // in m_Handles order; for other pieces they stay unset.
                if (m_PlatformList[i].m_Platform[j].HasHandles)
                 {
                      theCustomData.m_HandlesXPos = new List<float>();
                      theCustomData.m_HandlesYPos = new List<float>();
                      for (int k = 0; k < m_PlatformList[i].m_Platform[j].m_Handles.Count; k++)
                      {
                          theCustomData.m_HandlesXPos.Add(m_PlatformList[i].m_Platform[j].m_Handles[k].position.x);
                          theCustomData.m_HandlesYPos.Add(m_PlatformList[i].m_Platform[j].m_Handles[k].position.y);
                      }
                 }


                 
                theData.m_PlatformData.Add(theCustomData);
            }
        }

        StageEditorManager.instance.OverwriteCustomStageData(theData);
    }

    public void SavePlayerDungeon(bool published)
    {
        // Returns only when both tutorials are incomplete; completing either one is enough to
        // save.
        if (!bw_GameManager.instance.GetMenuTutorialComplete() && !bw_GameManager.instance.GetDragTrapTutorialComplete()) { return; }

        SavePlayerDungeonParameter = published;

       StartCoroutine("savePlayerDungeon");


    }

    IEnumerator savePlayerDungeon()
    {
        LoadingManager.instance.StartLoading();
        m_ControlUI.m_ControllerDelete.gameObject.SetActive(false);
        CustomStageData theData = new CustomStageData();
        // Player dungeons use this fixed ID and name instead of CurrentCustomStageID.
        // SaveUnpublishedDungeonmanually writes the same pair.
        theData.m_ID = "ToleCoba";
        theData.m_Name = "DicobaGan";
        theData.m_PlatformData = new List<CustomStagePlatformData>();

        for (int i = 0; i < m_PlatformList.Count; i++)
        {
            for (int j = 0; j < m_PlatformList[i].m_Platform.Count; j++)
            {
                CustomStagePlatformData theCustomData = new CustomStagePlatformData();
                theCustomData.m_ID = m_PlatformList[i].m_ItemType + m_PlatformList[i].m_Platform[j].m_ItemID;
                theCustomData.m_PositionX = m_PlatformList[i].m_Platform[j].transform.position.x;
                theCustomData.m_positionY = m_PlatformList[i].m_Platform[j].transform.position.y;
                theCustomData.m_rotZ = m_PlatformList[i].m_Platform[j].transform.eulerAngles.z;
                theCustomData.m_ScaleX = m_PlatformList[i].m_Platform[j].transform.localScale.x;
                theCustomData.m_ScaleY = m_PlatformList[i].m_Platform[j].transform.localScale.y;
                theCustomData.m_PrefabIndex = m_PlatformList[i].m_Platform[j].m_PlatformIndex;
                theCustomData.m_SortingOrder = m_PlatformList[i].m_Platform[j].m_Render.sortingOrder;
                theCustomData.m_ColorA = m_PlatformList[i].m_Platform[j].m_Render.color.a;
                theCustomData.m_ColorB = m_PlatformList[i].m_Platform[j].m_Render.color.b;
                theCustomData.m_ColorG = m_PlatformList[i].m_Platform[j].m_Render.color.g;
                theCustomData.m_ColorR = m_PlatformList[i].m_Platform[j].m_Render.color.r;
                if (m_PlatformList[i].m_Platform[j].HasHandles)
                {
                    theCustomData.m_HandlesXPos = new List<float>();
                    theCustomData.m_HandlesYPos = new List<float>();

                    for (int k = 0; k < m_PlatformList[i].m_Platform[j].m_Handles.Count; k++)
                    {
                        theCustomData.m_HandlesXPos.Add(m_PlatformList[i].m_Platform[j].m_Handles[k].position.x);
                        theCustomData.m_HandlesYPos.Add(m_PlatformList[i].m_Platform[j].m_Handles[k].position.y);
                    }
                }

                theData.m_PlatformData.Add(theCustomData);
            }
        }

        // The snapshot is taken at the call, before a flush started beside it empties
        // m_PlatformList; it is stored after the wait.
        yield return new WaitForSeconds(0.5f);

            // Publish path: store the layout as published, reload it from storage, then upload.
            // The unpublished draft is overwritten only when the upload reports no error.
            // Draft path: store the layout as the draft, then show the published layout again.
            if (SavePlayerDungeonParameter)
            {
                StageEditorManager.instance.SavePublishedDungeonData(theData);

                // Because Switch is true, the rebuild ends by calling SwitchPlayback and the menu
                // UI's TryCancelEditDungeon.
                FlushinstantiatedPlatform(true, true);
            // The upload waits 0.2 s and the rebuild waits 0.1 s, but the upload reads the stored
            // published data, so the rebuild does not affect what is sent.
            StartCoroutine("SendDungeonDataToServer");

            }
            else
            {
                StageEditorManager.instance.SaveUnpublishedDungeonData(theData);

                FlushinstantiatedPlatform(true, true);
            // EditMode is set here on purpose: 0.1 s later the rebuild's SwitchPlayback flips it
            // to PlayMode and raises onStageEditPlay, so the draft path ends in play mode.
            m_UIPosition = UIPosition.OnMenu;
            m_GameMode = GameMode.EditMode;
        }

        MainMenuManager.instance.m_UI.m_PlayerDungeonTestChancePanel.SetActive(false);
    }

    /// <summary>
    /// Stores the current pieces as the draft at once, with no loading screen or wait. With _switch
    /// false it does nothing more. With _switch true it rebuilds the published layout, clears the
    /// selection and turns path movement off. The only gate is the menu tutorial.
    /// </summary>
    public void SaveUnpublishedDungeonmanually(bool _switch)
    {

        if (!bw_GameManager.instance.GetMenuTutorialComplete()) return;

        CustomStageData theData = new CustomStageData();
        theData.m_ID = "ToleCoba";
        theData.m_Name = "DicobaGan";
        theData.m_PlatformData = new List<CustomStagePlatformData>();

        for (int i = 0; i < m_PlatformList.Count; i++)
        {
            for (int j = 0; j < m_PlatformList[i].m_Platform.Count; j++)
            {
                CustomStagePlatformData theCustomData = new CustomStagePlatformData();
                theCustomData.m_ID = m_PlatformList[i].m_ItemType + m_PlatformList[i].m_Platform[j].m_ItemID;
                theCustomData.m_PositionX = m_PlatformList[i].m_Platform[j].transform.position.x;
                theCustomData.m_positionY = m_PlatformList[i].m_Platform[j].transform.position.y;
                theCustomData.m_rotZ = m_PlatformList[i].m_Platform[j].transform.eulerAngles.z;
                theCustomData.m_ScaleX = m_PlatformList[i].m_Platform[j].transform.localScale.x;
                theCustomData.m_ScaleY = m_PlatformList[i].m_Platform[j].transform.localScale.y;
                theCustomData.m_PrefabIndex = m_PlatformList[i].m_Platform[j].m_PlatformIndex;
                theCustomData.m_SortingOrder = m_PlatformList[i].m_Platform[j].m_Render.sortingOrder;
                theCustomData.m_ColorA = m_PlatformList[i].m_Platform[j].m_Render.color.a;
                theCustomData.m_ColorB = m_PlatformList[i].m_Platform[j].m_Render.color.b;
                theCustomData.m_ColorG = m_PlatformList[i].m_Platform[j].m_Render.color.g;
                theCustomData.m_ColorR = m_PlatformList[i].m_Platform[j].m_Render.color.r;
                if (m_PlatformList[i].m_Platform[j].HasHandles)
                {
                    theCustomData.m_HandlesXPos = new List<float>();
                    theCustomData.m_HandlesYPos = new List<float>();
                    for (int k = 0; k < m_PlatformList[i].m_Platform[j].m_Handles.Count; k++)
                    {
                        theCustomData.m_HandlesXPos.Add(m_PlatformList[i].m_Platform[j].m_Handles[k].position.x);
                        theCustomData.m_HandlesYPos.Add(m_PlatformList[i].m_Platform[j].m_Handles[k].position.y);
                    }
                }



                theData.m_PlatformData.Add(theCustomData);
            }
        }

        StageEditorManager.instance.SaveUnpublishedDungeonData(theData);

        if (!_switch) return;

        // As in the draft path of savePlayerDungeon, EditMode is set right after the flush starts,
        // so the rebuild's SwitchPlayback ends in PlayMode.
        FlushinstantiatedPlatform(true, true);
        m_UIPosition = UIPosition.OnMenu;
        m_GameMode = GameMode.EditMode;
        m_ControlUI.m_UIState = StageEditorUIState.OnDeselected;

        SelectedObject = null;
        SelectedObjectItem = null;
        ObjectDeselected();
        MainMenuManager.instance.m_UI.m_PlayerDungeonTestChancePanel.SetActive(false);

        bw_GameManager.instance.activatingPathMovement = false;

    }

    /// <summary>
    /// Posts the user ID and the serialized published dungeon as form fields. The action parameter
    /// is appended directly to m_Domain.
    /// </summary>
    IEnumerator SendDungeonDataToServer()
    {
        yield return new WaitForSeconds(0.2f);
        string url = bw_GameManager.instance.m_Domain + "action=overwritePublishedDungeon";
        WWWForm form = new WWWForm();
        form.AddField("id", bw_GameManager.instance.GetUserID());
        // The upload sends the stored published data read back from the manager, not the snapshot
        // taken in savePlayerDungeon.
        form.AddField("dungeonData", StageEditorManager.instance.SaveStageDataToString(StageEditorManager.instance.GetPlayerPublishedData()));

        // The legacy WWW request is yielded on, so the coroutine resumes only after the request
        // finishes or fails.
        var download = new WWW(url, form);
        yield return download;
        if (!string.IsNullOrEmpty(download.error))
        {
        }
        else
        {
            // SavePlayerDungeon is still subject to its tutorial gate. When it runs, it snapshots
            // the scene, which by then holds the rebuilt published layout, and stores it as the
            // draft.
            SavePlayerDungeon(false);
        }
    }

    /// <summary>
    /// Adds the loaded pieces to whatever is already in m_PlatformList; it does not clear the scene
    /// first.
    /// </summary>
    public void LoadCustomData(string id)
    {
        CustomStageData theData = StageEditorManager.instance.LoadCustomStage(id);
        InstantiateLoadedDungeon(theData, false);
        m_ControlUI.m_StartUI.StartScreenLoadDataPanel.SetActive(false);
    }

    /// <summary>
    /// Picks the published or the draft data; Switch is passed on to decide whether the mode is
    /// toggled after spawning.
    /// </summary>
    public void LoadPlayerDungeon(bool published,bool Switch)
    {
        CustomStageData theData;
        if(published)
        {
             theData = StageEditorManager.instance.GetPlayerPublishedData();
        }
        else
        {
             theData = StageEditorManager.instance.GetPlayerUnpublishedData();
        }

        InstantiateLoadedDungeon(theData,Switch);
    }

    void InstantiateLoadedDungeon(CustomStageData theData , bool Switch)
    {
        

        // The ID, name and label are set before the null check, so they update even when the data
        // holds no pieces.
        CurrentCustomStageID = theData.m_ID;
        m_CustomStageName = theData.m_Name;
        m_ControlUI.m_StageNameLbl.text = m_CustomStageName;

        // With no platform data the method returns here, which also skips the Switch step below.
        if (theData.m_PlatformData == null) { return; }

        for (int i = 0; i < theData.m_PlatformData.Count; i++)
        {
            // The prefab is chosen by the saved prefab index, and the group key comes from that
            // PlatformItem's m_ID, not from the saved ID text.
            PlatformItem thePlatformItem = StageEditorManager.instance.GetPlatformByIndex(theData.m_PlatformData[i].m_PrefabIndex);
            // Pieces are always spawned at z -10, whatever their saved data.
            GameObject spawnedPlatformObj = Instantiate(thePlatformItem.m_Prefab, new Vector3(theData.m_PlatformData[i].m_PositionX, theData.m_PlatformData[i].m_positionY, -10.0f), Quaternion.identity);
            PlatformEditorItem spawnedPlatformItem = spawnedPlatformObj.GetComponent<PlatformEditorItem>();
            SpriteRenderer spawnedPlatformRenderer = spawnedPlatformItem.GetComponent<SpriteRenderer>();
            Vector2 theScale = new Vector2(theData.m_PlatformData[i].m_ScaleX, theData.m_PlatformData[i].m_ScaleX);

            // The item ID is the last three characters of the saved ID. SaveCustomData and
            // savePlayerDungeon write the ID as item type + item ID, and RegisterPlatform formats
            // item IDs with "{0:000}", so they are always three digits. For example,
            // "TPlatformFalling" + "042" is saved as "TPlatformFalling042" and restored as "042".
            spawnedPlatformItem.m_ItemID = theData.m_PlatformData[i].m_ID.Substring(theData.m_PlatformData[i].m_ID.Length - 3);
            spawnedPlatformRenderer.sortingOrder = theData.m_PlatformData[i].m_SortingOrder;
            spawnedPlatformRenderer.color = new Color(theData.m_PlatformData[i].m_ColorR, theData.m_PlatformData[i].m_ColorG, theData.m_PlatformData[i].m_ColorB, theData.m_PlatformData[i].m_ColorA);
            spawnedPlatformObj.transform.localScale = theScale;
            // Keeps the prefab's x and y rotation and applies only the saved z angle.
            spawnedPlatformObj.transform.eulerAngles = new Vector3(spawnedPlatformObj.transform.eulerAngles.x, spawnedPlatformObj.transform.eulerAngles.y, theData.m_PlatformData[i].m_rotZ);
            if (spawnedPlatformItem.HasHandles)
            {
                // Each saved handle list must hold at least as many entries as the prefab has
                // handles, because the lists are indexed by the prefab's handle count.
                for (int j = 0; j < spawnedPlatformItem.m_Handles.Count; j++)
                {
                    spawnedPlatformItem.m_Handles[j].position = new Vector2(theData.m_PlatformData[i].m_HandlesXPos[j], theData.m_PlatformData[i].m_HandlesYPos[j]);
                }
            }


            // Uses the same grouping as RegisterPlatform: add to the group whose m_ItemType
            // matches, or open a new group. Groups are created only when no match exists, so each
            // type key appears at most once.
            if (m_PlatformList.Count == 0)
            {
                SpawnedPlatformItemList newSpawnedPlatformItemList = new SpawnedPlatformItemList();
                newSpawnedPlatformItemList.m_ItemType = thePlatformItem.m_ID;
                newSpawnedPlatformItemList.m_Platform = new List<PlatformEditorItem>();
                newSpawnedPlatformItemList.m_Platform.Add(spawnedPlatformItem);
                m_PlatformList.Add(newSpawnedPlatformItemList);

            }
            else
            {
                int neededIndex = -1;
                for (int j = 0; j < m_PlatformList.Count; j++)
                {
                    if (m_PlatformList[j].m_ItemType == thePlatformItem.m_ID)
                    {
                        neededIndex = j;
                    }
                }

                if (neededIndex != -1)
                {
                    m_PlatformList[neededIndex].m_Platform.Add(spawnedPlatformItem);
                }
                else
                {
                    SpawnedPlatformItemList newSpawnedPlatformItemList = new SpawnedPlatformItemList();
                    newSpawnedPlatformItemList.m_ItemType = thePlatformItem.m_ID;
                    newSpawnedPlatformItemList.m_Platform = new List<PlatformEditorItem>();
                    newSpawnedPlatformItemList.m_Platform.Add(spawnedPlatformItem);
                    m_PlatformList.Add(newSpawnedPlatformItemList);
                }
            }



        }

        // Toggles the mode once and tells the menu UI to leave dungeon editing.
        if (Switch)
        {
            SwitchPlayback();
            MainMenuManager.instance.m_UI.TryCancelEditDungeon();
        }
        
    }

    void FlushinstantiatedPlatform(bool published , bool Switch)
    {
        // Wraps the coroutine so callers can start a rebuild with arguments.
        StartCoroutine(flushInitiatedPlatform(published, Switch));
    }

    IEnumerator flushInitiatedPlatform(bool published, bool Switch)
    {
        foreach (var platform in m_PlatformList)
        {
            foreach (var item in platform.m_Platform)
            {
                // Destroy takes effect at the end of the frame, so the objects are still present
                // until then.
                Destroy(item.gameObject);
            }

            
        }
        m_PlatformList.Clear();

        // The 0.1 s wait lets the destroyed pieces disappear before the reload spawns new ones.
        yield return new WaitForSeconds(0.1f);

        LoadPlayerDungeon(published, Switch);

        // Raised after the reload, so RefreshTrapUI reads the trap counts once the pieces exist
        // again.
        if(onDungeonInitiated != null)
        {
            onDungeonInitiated();
        }
    }

    public void AutoSaveData()
    {
        // Player builds never autosave. Each call from another path starts its own loop.
        if(m_BuildTarget == BuildsTarget.player){ return; }
        StartCoroutine("autoSaveData");
    }

    IEnumerator autoSaveData()
    {
        // Waits 300 s (five minutes), saves, and reschedules through AutoSaveData. The loop runs
        // until the coroutine is stopped or the object is deactivated or destroyed.
        yield return new WaitForSeconds(300.0f);

        SaveCustomData();
        AutoSaveData();
    }

    public void RestartScene()
    {
    }

    public void TryEditDungeon()
    {
        MainMenuManager.instance.m_UI.TryEditDungeon();

        // The menu UI switches first; the coroutine then shows a loading screen and rebuilds the
        // scene from the draft.
        StartCoroutine("tryEditDungeon");
    }

    IEnumerator tryEditDungeon()
    {
        LoadingManager.instance.StartLoading();
        yield return new WaitForSeconds(0.5f);
        // EditMode is set directly, and the flush uses Switch false, so no play or stop event is
        // raised. SelectTrapUI then toggles the trap panel, which closes it if it is already open.
        m_GameMode = GameMode.EditMode;

        FlushinstantiatedPlatform(false, false);

        SelectTrapUI();

    }

    public void TryCancelEditDungeon()
    {
        // SavePlayerDungeon takes its snapshot of the edited pieces at once, before the flush
        // below empties the scene, and stores it as the draft after 0.5 s.
        SavePlayerDungeon(false);
        // If the gate in SavePlayerDungeon returns early, no draft is stored before the flush
        // below destroys the edited pieces.
        MainMenuManager.instance.m_UI.TryCancelEditDungeon();
        // PlayMode is set directly without raising onStageEditPlay. The published layout is
        // rebuilt after 0.1 s, and again about 0.6 s later by the draft path of savePlayerDungeon,
        // which ends with SwitchPlayback moving from EditMode to PlayMode.
        m_GameMode = GameMode.PlayMode;
        FlushinstantiatedPlatform(true, false);
    }

    public void TryPublishDungeon()
    {
        // Uses the same tutorial gate as SavePlayerDungeon: it returns only when both tutorials
        // are incomplete.
        if (!bw_GameManager.instance.GetMenuTutorialComplete() && !bw_GameManager.instance.GetDragTrapTutorialComplete()) { return; }
        SelectedObject = null;
        SelectedObjectItem = null;
        ObjectDeselected();
        m_TestChance = 0;

        MainMenuManager.instance.m_UI.m_PlayerDungeonTestFirstChance.SetActive(false);
        MainMenuManager.instance.m_UI.m_PlayerDungeonTestSecondChance.SetActive(false);

        MainMenuManager.instance.m_UI.TryPublishDungeon();
        m_UIPosition = UIPosition.OnPublish;
        // EditMode is set just before the check, so the check always passes and SwitchPlayback
        // always enters PlayMode and raises onStageEditPlay.
        m_GameMode = GameMode.EditMode;

        StageEditorLevelManager.Instance.ResetPlayerPosition();

        if (m_GameMode != GameMode.PlayMode)
        {
            instance.SwitchPlayback();
        }
        // Stays on for the test runs; testComplete's second run and SaveUnpublishedDungeonmanually
        // with _switch true turn it off.
        bw_GameManager.instance.activatingPathMovement = true;
    }

    public void ResetTest()
    {
        // Restarts the two-run test at the first chance and hides only the first-chance marker.
        MainMenuManager.instance.m_UI.m_PlayerDungeonTextTest.text = "CHANCE 1 OF 2";
        m_TestChance = 0;
        MainMenuManager.instance.m_UI.m_PlayerDungeonTestFirstChance.SetActive(false);
    }

    public void TestComplete()
    {
        StartCoroutine("testComplete");
    }

    IEnumerator testComplete()
    {
        // Each completed run waits 1 s, counts the run and puts the player back at the start. Run
        // 1 only updates the label. Run 2 publishes. Counts above 2 only reset the player.
        yield return new WaitForSeconds(1.0f);
        m_TestChance += 1;
        StageEditorLevelManager.Instance.ResetPlayerPosition();
        
        if (m_TestChance == 1)
        {
            MainMenuManager.instance.m_UI.m_PlayerDungeonTextTest.text = "CHANCE 2 OF 2";
            MainMenuManager.instance.m_UI.m_PlayerDungeonTestFirstChance.SetActive(true);
        }
        else if (m_TestChance == 2)
        {
            MainMenuManager.instance.m_UI.m_PlayerDungeonTextTest.text = "CHANCE 1 OF 2";
            MainMenuManager.instance.m_UI.m_PlayerDungeonTestSecondChance.SetActive(true);

            // The snapshot is taken now. The stored data, rebuild and upload follow after
            // savePlayerDungeon's 0.5 s wait.
            SavePlayerDungeon(true);

            m_UIPosition = UIPosition.OnMenu;
            // PlayMode is set just before the check, so SwitchPlayback never runs here.
            m_GameMode = GameMode.PlayMode;
            if (m_GameMode != GameMode.PlayMode)
            {
                instance.SwitchPlayback();

            }

           
            bw_GameManager.instance.activatingPathMovement = false;

            // The statistic is written as the cached value plus one and stored, and only when
            // SteamManager reports it is initialised.
            if (SteamManager.Initialized)
            {
                SteamAchivement.Instance.SetStat("edit_dungeon_statistic_v1", SteamAchivement.Instance.m_SteamStatistic.EditDungeonStatistic + 1);
                SteamAchivement.Instance.StoreStat();
            }
        }
            
            
    }

    ///UI METHODS
    
    public void ObjectSelected()
    {
        // The caller must set SelectedObject and SelectedObjectItem first. Non-animated pieces are
        // highlighted by dropping alpha to 0.8 with their RGB kept; animated pieces get the
        // Selected animator flag instead.
        if (!bw_GameManager.instance.GetMenuTutorialComplete() && !bw_GameManager.instance.GetDragTrapTutorialComplete()) { return; }

        m_ControlUI.m_ControllerDelete.gameObject.SetActive(true);
        m_ControlUI.m_ColorSwatchPanel.SetActive(false);
        m_ControlUI.m_IntensityUI.m_Panel.SetActive(false);

        if(SelectedObjectItem.m_HasAnim == false)
        {
            Color theColor = new Color(SelectedObject.color.r, SelectedObject.color.g, SelectedObject.color.b , 0.8f);
            SelectedObject.color = theColor;
        }
        else
        {
            SelectedObjectItem.m_Anim.SetBool("Selected", true);
        }

        m_ControlUI.m_ScalePanel.SetActive(false);

        // The rotate button is shown only for pieces whose item allows rotation.
        if(SelectedObjectItem.canRotate)
        {
            m_ControlUI.m_RotateButton.SetActive(true);
        }
        else
        {
            m_ControlUI.m_RotateButton.SetActive(false);
        }
    }

    public void ObjectDeselected()
    {
        // Only clears the animator flag; restoring the colour is left to RefreshOnMouseDown. The
        // delete control is hidden even when nothing is selected.
        if (SelectedObject != null)
        {
            if (SelectedObjectItem.m_HasAnim)
            {
                SelectedObjectItem.m_Anim.SetBool("Selected", false);
            }

            
        }
        
        m_ControlUI.m_ControllerDelete.gameObject.SetActive(false);
    }

    public void AddZDept()
    {
        if (SelectedObject != null)
        {
            // sortingOrder changes by one per call and is mirrored into the input field. MinZDept
            // can take it below zero.
            SelectedObject.sortingOrder += 1;
            m_ControlUI.m_SortingLayerInput.text = SelectedObject.sortingOrder.ToString();
        }
    }

    public void MinZDept()
    {
        if(SelectedObject != null)
        {
            SelectedObject.sortingOrder -= 1;
            m_ControlUI.m_SortingLayerInput.text = SelectedObject.sortingOrder.ToString();
        }
    }

    public void ScaleUp()
    {
        // All three axes are scaled. ScaleUp followed by ScaleDown gives 1.1 × 0.9 = 0.99 of the
        // original, not the original size. A selection is required.
        SelectedObject.transform.localScale *= 1.1f;

        if (onItemScaled != null)
        {
            onItemScaled();
        }
    }

    public void ScaleDown()
    {
        SelectedObject.transform.localScale *= 0.9f;

        if (onItemScaled != null)
        {
            onItemScaled();
        }
    }

    public void LockLayer(int index)
    {
        // Indices 0 to 3 map to trap, platform, background and foreground; any other value,
        // including a negative one, toggles the light layer.
        if (index == 0) { m_TrapLayerLocked = !m_TrapLayerLocked; }
        else if(index == 1) { m_PlatformLayerLocked = !m_PlatformLayerLocked; }
        else if(index == 2) { m_BackgroundLayerLocked = !m_BackgroundLayerLocked; }
        else if(index == 3) { m_ForegroundLayerLocked = !m_ForegroundLayerLocked; }
        else { m_LightLayerLocked = !m_LightLayerLocked; }

        if(onLayerLocked != null)
        {
            onLayerLocked();
        }
    }

    public void HideLayer(int index)
    {
        // Uses the same index mapping as LockLayer.
        if (index == 0) { m_TrapLayerHidden = !m_TrapLayerHidden; }
        else if (index == 1) { m_PlatformLayerHidden = !m_PlatformLayerHidden; }
        else if (index == 2) { m_BackgroundLayerHidden = !m_BackgroundLayerHidden; }
        else if (index == 3) { m_ForegroundLayerHidden = !m_ForegroundLayerHidden; }
        else { m_LightLayerHidden = !m_LightLayerHidden; }

        if (onLayerHidden != null)
        {
            onLayerHidden();
        }
    }

    public void ChangeIntensity(float value)
    {
        // Changes only alpha; RGB is kept.
        SelectedObject.color = new Color(SelectedObject.color.r, SelectedObject.color.g, SelectedObject.color.b, value);
    }

    
    public void ChangeColor(Color theColor)
    {
        SelectedObject.color = theColor;
    }

    public void ChangeZDepth(string value)
    {
        // int.Parse throws on empty or non-numeric text, so the field must hold a whole number.
        SelectedObject.sortingOrder = int.Parse(value);
    }

    public void DeleteObject()
    {
        // Looks the piece up only inside the group of its own type. When found, it removes and
        // destroys the piece, clears the selection and returns one trap of that type to the
        // available count.
        PlatformEditorItem theItem = SelectedObjectItem;
        if(theItem == null) { return; }

        PlatformItem theData = StageEditorManager.instance.GetPlatformByIndex(theItem.m_PlatformIndex);
        if(theData == null) { return; }

        for (int i = 0; i < m_PlatformList.Count; i++)
        {
            if(m_PlatformList[i].m_ItemType == theData.m_ID)
            {
                for (int j = 0; j < m_PlatformList[i].m_Platform.Count; j++)
                {
                    if(m_PlatformList[i].m_Platform[j] == theItem)
                    {
                        m_PlatformList[i].m_Platform.RemoveAt(j);
                        Destroy(theItem.gameObject);
                        SelectedObject = null;
                        SelectedObjectItem = null;
                        ObjectDeselected();
                        bw_GameManager.instance.addAvailableTrap(theData.m_ID);
                    }
                }
            }
        }

        
    }

    public void DeleteTheObject(PlatformEditorItem thePlatform = null)
    {
        // Works like DeleteObject but accepts a specific piece; a null argument falls back to the
        // current selection.
        if (thePlatform == null)
        {
            thePlatform = SelectedObjectItem;
        }
        
        if (thePlatform == null) { return; }
        
        PlatformItem theData = StageEditorManager.instance.GetPlatformByIndex(thePlatform.m_PlatformIndex);
        if (theData == null) { return; }

        for (int i = 0; i < m_PlatformList.Count; i++)
        {
            if (m_PlatformList[i].m_ItemType == theData.m_ID)
            {
                for (int j = 0; j < m_PlatformList[i].m_Platform.Count; j++)
                {
                    if (m_PlatformList[i].m_Platform[j] == thePlatform)
                    {
                        m_PlatformList[i].m_Platform.RemoveAt(j);
                        Destroy(thePlatform.gameObject);
                        SelectedObject = null;
                        SelectedObjectItem = null;
                        ObjectDeselected();
                        bw_GameManager.instance.addAvailableTrap(theData.m_ID);
                    }
                }
            }
        }


    }

    public void RotateObject()
    {
        // Requires a selection. The message is sent only if the piece is registered under its type
        // group, and DontRequireReceiver means nothing fails if no component handles RotateObject.
        PlatformEditorItem theItem = SelectedObjectItem;
        PlatformItem theData = StageEditorManager.instance.GetPlatformByIndex(theItem.m_PlatformIndex);

        for (int i = 0; i < m_PlatformList.Count; i++)
        {
            if (m_PlatformList[i].m_ItemType == theData.m_ID)
            {
                for (int j = 0; j < m_PlatformList[i].m_Platform.Count; j++)
                {
                    if (m_PlatformList[i].m_Platform[j] == theItem)
                    {
                        theItem.SendMessage("RotateObject", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }

    //REGISTERING PLATFORM METHODS
    public string RegisterPlatform(PlatformEditorItem item)
    {
        // Adds the item to its type group and returns a new ID formatted to three digits; for
        // example, 7 becomes "007". A new group needs no duplicate check, so GenerateID is called
        // without a type there.
        string thePlatformID = string.Empty;
        PlatformItem theData = StageEditorManager.instance.GetPlatformByIndex(item.m_PlatformIndex); 

        if(m_PlatformList.Count == 0)
        {
            thePlatformID = string.Format("{0:000}", GenerateID());
           SpawnedPlatformItemList newSpawnedPlatformItemList = new SpawnedPlatformItemList();
            newSpawnedPlatformItemList.m_ItemType = theData.m_ID;
            newSpawnedPlatformItemList.m_Platform = new List<PlatformEditorItem>();
            newSpawnedPlatformItemList.m_Platform.Add(item);
            m_PlatformList.Add(newSpawnedPlatformItemList);
        
        }
        else
        {
            int neededIndex = -1;
            for (int i = 0; i < m_PlatformList.Count; i++)
            {
                if(m_PlatformList[i].m_ItemType == theData.m_ID)
                {
                    neededIndex = i;                    
                }
            }

            if(neededIndex != -1)
            {
                // The new ID is drawn before the item is added, so it is checked only against the
                // pieces already in the group.
                thePlatformID = string.Format("{0:000}", GenerateID(true,neededIndex));
                m_PlatformList[neededIndex].m_Platform.Add(item);
            }
            else
            {
                thePlatformID = string.Format("{0:000}", GenerateID());
                SpawnedPlatformItemList newSpawnedPlatformItemList = new SpawnedPlatformItemList();
                newSpawnedPlatformItemList.m_ItemType = theData.m_ID;
                newSpawnedPlatformItemList.m_Platform = new List<PlatformEditorItem>();
                newSpawnedPlatformItemList.m_Platform.Add(item);
                m_PlatformList.Add(newSpawnedPlatformItemList);
            }


        }


        return thePlatformID;
    }

    private int GenerateID(bool hasTheType = false, int theTypeIndex = 0)
    {
        // Random.Range with integers excludes the upper bound, so values run from 1 to 998, and
        // "{0:000}" always yields three characters.
        int retVal = Random.Range(1, 999);

        bool hasSameID = false;

        if (m_PlatformList.Count == 0 || !hasTheType)
        {
            hasSameID = false;
        }
        else
        {
            for (int i = 0; i < m_PlatformList[theTypeIndex].m_Platform.Count; i++)
            {
                // int.Parse is applied to every stored ID in the group, so each m_ItemID there
                // must be numeric text.
                if (int.Parse(m_PlatformList[theTypeIndex].m_Platform[i].m_ItemID) == retVal)
                {
                    hasSameID = true;
                }
            }
        }
        

        if (hasSameID)
        {
            // Redraws recursively until the value is not used in the group.
            return GenerateID(hasTheType, theTypeIndex);
        }
        else
        {
            return retVal;
        }
        
        
    }

    ///UI METHODS
    
    private string GenerateCustomStageName()
    {
        // DateTime.Now is formatted with the current culture, so the default name's text varies by
        // locale.
        return "Custom Stage " + System.DateTime.Now;
    }

    public void OpenCustomStageLoadPanel()
    {
        // Creates one load button per stored ID, using the stored name for each.
        // ExistingCustomStageIds must be non-null here.
        for (int i = 0; i < ExistingCustomStageIds.Length; i++)
        {
            StageEditorLoadStagebtn customData = Instantiate(m_ControlUI.m_StartUI.StageLoadDataItemPrefab);
            customData.transform.SetParent(m_ControlUI.m_StartUI.StartScreenLoadDataitemParent, false);
            customData.Init(ExistingCustomStageIds[i], StageEditorManager.instance.GetCustomStageNameByID(ExistingCustomStageIds[i]));
        }
        // The panel height is 55 per stage plus 40; for example, three stages give 55 × 3 + 40 =
        // 205.
        int scrollSize = (55 * ExistingCustomStageIds.Length);
        scrollSize += 40;
        m_ControlUI.m_StartUI.StartScreenLoadDataScrollPanel.sizeDelta = new Vector2(m_ControlUI.m_StartUI.StartScreenLoadDataScrollPanel.sizeDelta.x, scrollSize);
        m_ControlUI.m_StartUI.StartScreenHasDataPanel.SetActive(false);
        m_ControlUI.m_StartUI.StartScreenLoadDataPanel.SetActive(true);
    }

    public void OpenStartChangeStageNamePanel()
    {
        m_CustomStageName = GenerateCustomStageName();
        m_ControlUI.m_NameChangeUI.ChangeCustomStageNameInput.text = m_CustomStageName;

        // Hides whichever start panel is showing before the name panel opens.
        if (m_ControlUI.m_StartUI.StartScreenNoDataPanel.activeInHierarchy)
        {
            m_ControlUI.m_StartUI.StartScreenNoDataPanel.SetActive(false);
        }
        else
        {
            m_ControlUI.m_StartUI.StartScreenHasDataPanel.SetActive(false);
        }

        m_ControlUI.m_NameChangeUI.ChangeCustomStageNamePanel.SetActive(true);
    }

    public void SelectPlatformUI()
    {
        if (!bw_GameManager.instance.GetMenuTutorialComplete() && !bw_GameManager.instance.GetDragTrapTutorialComplete()) { return; }
        // The five Select…UI methods share one toggle scheme over m_UIState. Picking the open
        // panel closes it and returns to OnDeselected. Picking any other panel clears that panel's
        // animator flag and sets this one's. Only this method is gated by the tutorials.
        if (m_ControlUI.m_UIState == StageEditorUIState.OnDeselected)
        {
            m_ControlUI.m_Anim.SetBool("PlatformUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnPlatform;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnPlatform)
        {
            m_ControlUI.m_Anim.SetBool("PlatformUISelected", false);
            m_ControlUI.m_UIState = StageEditorUIState.OnDeselected;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnItem)
        {
            m_ControlUI.m_Anim.SetBool("ItemUISelected", false);
            m_ControlUI.m_Anim.SetBool("PlatformUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnPlatform;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnBackground)
        {
            m_ControlUI.m_Anim.SetBool("BackgroundUISelected", false);
            m_ControlUI.m_Anim.SetBool("PlatformUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnPlatform;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnLight)
        {
            m_ControlUI.m_Anim.SetBool("LightUISelected", false);
            m_ControlUI.m_Anim.SetBool("PlatformUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnPlatform;
        }else if (m_ControlUI.m_UIState == StageEditorUIState.onTrap)
        {
            m_ControlUI.m_Anim.SetBool("TrapUISelected", false);
            m_ControlUI.m_Anim.SetBool("PlatformUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnPlatform;
        }
    }

    public void SelectItemUI()
    {
        // Uses the same toggle scheme for the item panel, with no tutorial gate.
        if (m_ControlUI.m_UIState == StageEditorUIState.OnDeselected)
        {
            m_ControlUI.m_Anim.SetBool("ItemUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnItem;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnItem)
        {
            m_ControlUI.m_Anim.SetBool("ItemUISelected", false);
            m_ControlUI.m_UIState = StageEditorUIState.OnDeselected;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnPlatform)
        {
            m_ControlUI.m_Anim.SetBool("PlatformUISelected", false);
            m_ControlUI.m_Anim.SetBool("ItemUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnItem;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnBackground)
        {
            m_ControlUI.m_Anim.SetBool("BackgroundUISelected", false);
            m_ControlUI.m_Anim.SetBool("ItemUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnItem;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnLight)
        {
            m_ControlUI.m_Anim.SetBool("LightUISelected", false);
            m_ControlUI.m_Anim.SetBool("ItemUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnItem;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.onTrap)
        {
            m_ControlUI.m_Anim.SetBool("TrapUISelected", false);
            m_ControlUI.m_Anim.SetBool("ItemUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnItem;
        }
    }

    public void SelectBackgroundUI()
    {
        // Uses the same toggle scheme for the background panel.
        if (m_ControlUI.m_UIState == StageEditorUIState.OnDeselected)
        {
            m_ControlUI.m_Anim.SetBool("BackgroundUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnBackground;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnBackground)
        {
            m_ControlUI.m_Anim.SetBool("BackgroundUISelected", false);
            m_ControlUI.m_UIState = StageEditorUIState.OnDeselected;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnPlatform)
        {
            m_ControlUI.m_Anim.SetBool("PlatformUISelected", false);
            m_ControlUI.m_Anim.SetBool("BackgroundUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnBackground;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnItem)
        {
            m_ControlUI.m_Anim.SetBool("ItemUISelected", false);
            m_ControlUI.m_Anim.SetBool("BackgroundUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnBackground;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnLight)
        {
            m_ControlUI.m_Anim.SetBool("LightUISelected", false);
            m_ControlUI.m_Anim.SetBool("BackgroundUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnBackground;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.onTrap)
        {
            m_ControlUI.m_Anim.SetBool("TrapUISelected", false);
            m_ControlUI.m_Anim.SetBool("BackgroundUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnBackground;
        }

    }

    public void SelectLightUI()
    {
        // Uses the same toggle scheme for the light panel.
        if (m_ControlUI.m_UIState == StageEditorUIState.OnDeselected)
        {
            m_ControlUI.m_Anim.SetBool("LightUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnLight;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnLight)
        {
            m_ControlUI.m_Anim.SetBool("LightUISelected", false);
            m_ControlUI.m_UIState = StageEditorUIState.OnDeselected;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnPlatform)
        {
            m_ControlUI.m_Anim.SetBool("PlatformUISelected", false);
            m_ControlUI.m_Anim.SetBool("LightUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnLight;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnItem)
        {
            m_ControlUI.m_Anim.SetBool("ItemUISelected", false);
            m_ControlUI.m_Anim.SetBool("LightUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnLight;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnBackground)
        {
            m_ControlUI.m_Anim.SetBool("BackgroundUISelected", false);
            m_ControlUI.m_Anim.SetBool("LightUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnLight;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.onTrap)
        {
            m_ControlUI.m_Anim.SetBool("TrapUISelected", false);
            m_ControlUI.m_Anim.SetBool("LightUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.OnLight;
        }
    }

    public void SelectTrapUI()
    {
        // Uses the same toggle scheme for the trap panel; tryEditDungeon also calls it after a
        // rebuild.
        if (m_ControlUI.m_UIState == StageEditorUIState.OnDeselected)
        {
            m_ControlUI.m_Anim.SetBool("TrapUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.onTrap;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.onTrap)
        {
            m_ControlUI.m_Anim.SetBool("TrapUISelected", false);
            m_ControlUI.m_UIState = StageEditorUIState.OnDeselected;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnBackground)
        {
            m_ControlUI.m_Anim.SetBool("BackgroundUISelected", false);
            m_ControlUI.m_Anim.SetBool("TrapUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.onTrap;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnItem)
        {
            m_ControlUI.m_Anim.SetBool("ItemUISelected", false);
            m_ControlUI.m_Anim.SetBool("TrapUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.onTrap;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnLight)
        {
            m_ControlUI.m_Anim.SetBool("LightUISelected", false);
            m_ControlUI.m_Anim.SetBool("TrapUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.onTrap;
        }
        else if (m_ControlUI.m_UIState == StageEditorUIState.OnPlatform)
        {
            m_ControlUI.m_Anim.SetBool("PlatformUISelected", false);
            m_ControlUI.m_Anim.SetBool("TrapUISelected", true);
            m_ControlUI.m_UIState = StageEditorUIState.onTrap;
        }

    }


    /// <summary>
    /// Pairs a trap ID with its spawned button so later RefreshTrapUI calls can update that
    /// button's counter; being serializable lets Unity show the list in the Inspector.
    /// </summary>
    [System.Serializable]
    public class UIObject
    {
        public string ItemID;
        public GameObject ItemObject;
        
    }


}
