/*
 * Builds an opponent's dungeon in the PVP scene from the stage data string held by
 * StageEditorManager. Each platform's PVP prefab is placed with its saved position, scale,
 * rotation, color, sorting order and handle positions, and spawned platforms are grouped by item
 * ID in m_PlatformList. After a build, onPlatformInstantiated is raised. While enabled, the
 * builder counts player deaths and spent key picks from static events. FindTarget takes gold,
 * fetches a random published dungeon from the server, stores it as opponent data and loads the PVP
 * scene, where Start builds that dungeon.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class PVPDungeonBuilder : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it points at the builder whose Awake ran most recently.
	/// </summary>
	public static PVPDungeonBuilder instance;

	[Header("UI")]
	public Text StartText;

	[Header("System")]
	public StageEditorPlatformDetect m_PlatformDetect;
	public StageEditorPlatformDetect m_WaterDetect;

	public List<SpawnedPlatformItemList> m_PlatformList = new List<SpawnedPlatformItemList>();

	string opponentID;
	string opponentName;
	string opponentDungeonData;

	public delegate void OnPlatformInstantiated();
    /// <summary>
    /// Static, so listeners subscribe without a builder reference; it fires once at the end of a
    /// build that has platform data.
    /// </summary>
    public static event OnPlatformInstantiated onPlatformInstantiated;

    public GameObject m_SkipBtn; //we want to gradually teach players how to play game, we hide the btn here initially

    /// <summary>
    /// Both counters start at 0 for each builder and only rise through the event handlers below.
    /// </summary>
    int KeyPickSpent;
    int PlayerDieAmount;

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps these static events from calling a
        // disabled or destroyed builder.
        MoreMountains.CorgiEngine.GameManager.onPlayerDies += AddPlayerDie;
        KeyPinManager.onKeyPickSpent += AddKeyPickSpent;
    }

    void OnDisable()
    {
        MoreMountains.CorgiEngine.GameManager.onPlayerDies -= AddPlayerDie;
        KeyPinManager.onKeyPickSpent -= AddKeyPickSpent;
    }

    // Use this for initialization
    void Awake(){
		instance = this;
	}

	void Start () {
        // The skip button is hidden only when the player is in PVP and the menu tutorial is not
        // yet complete.
        if(bw_GameManager.instance.PlayerIsPlayingPVP() && !bw_GameManager.instance.GetMenuTutorialComplete()){
            instance.m_SkipBtn.SetActive(false);
        }

		//build opponent dungeon data
		LoadOpponentDungeon();
	}
	
	public void LoadOpponentDungeon(){
		CustomStageData theData = StageEditorManager.instance.GetStageDataFromString(StageEditorManager.instance.GetPVPOpponentDungeonData());
		// For an opponent at level 5, the first line reads "Lvl 5", followed by the name plus "
		// Dungeon" and the start prompt.
		StartText.text = "Lvl " + StageEditorManager.instance.GetPVPOpponentLevel() + "\n" + StageEditorManager.instance.GetPVPOpponentName()  + " Dungeon \n Click To Start";
        InstantiateLoadedDungeon(theData);
	}
	private void InstantiateLoadedDungeon(CustomStageData theData){
        // Returning here skips the onPlatformInstantiated event, so listeners get no callback for
        // a dungeon with no platform list.
        if(theData.m_PlatformData == null){
            return;
        }
        

		for(int i = 0; i < theData.m_PlatformData.Count; i++){
			if(theData.m_PlatformData[i] == null){
				continue;
			}
			PlatformItem theitem             = StageEditorManager.instance.GetPlatformByIndex(theData.m_PlatformData[i].m_PrefabIndex);
			// Null entries and prefab indices without a PVP prefab are skipped, so a damaged entry
			// drops one platform, not the whole dungeon.
			if(theitem == null || theitem.m_PVPPrefab == null){
				continue;
			}
			GameObject theInstantiatedobject = Instantiate(theitem.m_PVPPrefab, new Vector3(theData.m_PlatformData[i].m_PositionX,theData.m_PlatformData[i].m_positionY,0), Quaternion.identity);
			PVPPlatformItem spawnedItem      = theInstantiatedobject.GetComponent<PVPPlatformItem>();
			if(spawnedItem == null){
				// A prefab without PVPPlatformItem is destroyed at once, so it is never left in
				// the scene untracked.
				Destroy(theInstantiatedobject);
				continue;
			}
			PVPPlatformHandles handles        = theInstantiatedobject.GetComponent<PVPPlatformHandles>();

			SpriteRenderer spawnedItemRender  = spawnedItem.m_Render;

			// Both axes take m_ScaleX, so the platform scales uniformly.
			Vector2 theScale             	      = new Vector2(theData.m_PlatformData[i].m_ScaleX,theData.m_PlatformData[i].m_ScaleX);
			spawnedItemRender.sortingOrder        = theData.m_PlatformData[i].m_SortingOrder;
			spawnedItemRender.color               = new Color(theData.m_PlatformData[i].m_ColorR,theData.m_PlatformData[i].m_ColorG,theData.m_PlatformData[i].m_ColorB,theData.m_PlatformData[i].m_ColorA);
			theInstantiatedobject.transform.localScale     = theScale;
			// Only Z comes from the data; X and Y keep the prefab's values, as fits a 2D platform.
			theInstantiatedobject.transform.eulerAngles    = new Vector3(theInstantiatedobject.transform.eulerAngles.x,theInstantiatedobject.transform.eulerAngles.y,theData.m_PlatformData[i].m_rotZ);
			spawnedItem.m_PlatformIndex           = theData.m_PlatformData[i].m_PrefabIndex;

			//if handles is available, then set the position
			if(handles != null && handles.m_Handles != null){
				var handlesX = theData.m_PlatformData[i].m_HandlesXPos;
				var handlesY = theData.m_PlatformData[i].m_HandlesYPos;
				int handleCount = handles.m_Handles.Count;
				// The loop count is the smallest of the handle count and both saved lists: with 3
				// handles, 2 X values and 3 Y values, only the first 2 handles move, and a null
				// list gives 0.
				handleCount = Mathf.Min(handleCount, handlesX == null ? 0 : handlesX.Count());
				handleCount = Mathf.Min(handleCount, handlesY == null ? 0 : handlesY.Count());
				for(int h = 0;h < handleCount;h++){
					handles.m_Handles[h].transform.position = new Vector2(theData.m_PlatformData[i].m_HandlesXPos[h],theData.m_PlatformData[i].m_HandlesYPos[h]);
				}

			}

			//Create list for useful reference later (to freeze or unfreeze all the same platforms)
			if(m_PlatformList.Count == 0){
				SpawnedPlatformItemList newSpawnedList = new SpawnedPlatformItemList();
				newSpawnedList.m_ItemType  = theitem.m_ID;
				newSpawnedList.m_PVPPlatform = new List<PVPPlatformItem>();
				newSpawnedList.m_PVPPlatform.Add(spawnedItem);
				m_PlatformList.Add(newSpawnedList);
			}
			else{
				//Check the list, if this item is already available in the list, then add
				int index = -1;
				for(int d = 0; d < m_PlatformList.Count; d++){
					// The loop does not break, so index ends at the last match; entries are added
					// one per item ID, so any match gives the same group.
					if(m_PlatformList[d].m_ItemType == theitem.m_ID){
						index = d;
					}
				}

				//if list is found, add the item to the list
				if(index != -1){
					m_PlatformList[index].m_PVPPlatform.Add(spawnedItem);
				}
				//not found, so we create new list
				else{
					SpawnedPlatformItemList newSpawnedList = new SpawnedPlatformItemList();
					newSpawnedList.m_ItemType  = theitem.m_ID;
					newSpawnedList.m_PVPPlatform = new List<PVPPlatformItem>();
					newSpawnedList.m_PVPPlatform.Add(spawnedItem);
					m_PlatformList.Add(newSpawnedList);
				}
			}
		}
        // Raising an event with no subscribers would throw a NullReferenceException, so it is
        // checked first.
        if(onPlatformInstantiated != null){
	        onPlatformInstantiated();
	    }
	}

    public void AddKeyPickSpent()
    {
        KeyPickSpent++;
    }

    public int GetKeyPickSpent()
    {
        return KeyPickSpent;
    }

    public void AddPlayerDie()
    {
        PlayerDieAmount++;
    }

    public int GetPlayerDie()
    {
        return PlayerDieAmount;
    }

	public void BackToMenu(){
		SceneManager.LoadSceneAsync("UIScene");
	}

    public void FindTarget()
    {
        // Costs 100 gold per search. ReduceGold reports whether the player could pay; it is not
        // called before the menu tutorial is complete, so no gold is taken then.
        if(bw_GameManager.instance.GetMenuTutorialComplete() && bw_GameManager.instance.ReduceGold(100)){
            //find pvp target to start
            quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_OKBtn);
            // The coroutine is started by name, so this string must match the method name exactly.
            StartCoroutine("findTarget");
        }
        else{
            quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_CancelBtn);
        }
    }
    IEnumerator findTarget()
    {
        // The query is appended straight to m_Domain, so m_Domain must end where a query parameter
        // can follow.
        string url = bw_GameManager.instance.m_Domain + "action=selectRandomPublishedDungeon";

        WWWForm form = new WWWForm();
        form.AddField("id", bw_GameManager.instance.GetUserID());

        // A WWW with a form sends a POST that carries the user ID.
        WWW download = new WWW(url, form);
        yield return download;        
        // On error the failure is only logged, and no opponent data is stored and no scene is
        // loaded.
        if(!string.IsNullOrEmpty(download.error))
        {
            print("Error downloading: " + download.error);
        }else{
        	// With SimpleJSON a missing key gives an empty string or 0, not an exception.
        	var N = JSON.Parse(download.text);
            string opponentID                        = N["id"].Value;
            string opponentName                      = N["name"].Value;
            string opponentDungeonData               = N["dungeonData"].Value;
            int opponentKeySlotLvl                   = N["keySlotLvl"].AsInt;
            int opponentKeyDigitLvl                  = N["keyDigitLvl"].AsInt;
            int opponentGold                         = N["gold"].AsInt;
            int opponentLevel                        = N["level"].AsInt;

            // The opponent data must be stored before the PVP scene loads, because
            // LoadOpponentDungeon reads it back through StageEditorManager; the half-second wait
            // gives the loading screen time to show.
            bw_GameManager.instance.SetIsPlayPVP();
            StageEditorManager.instance.SetPVPOpponentData(opponentID,opponentName,opponentGold,opponentDungeonData,opponentKeySlotLvl,opponentKeyDigitLvl,opponentLevel);
            LoadingManager.instance.StartLoading();
            yield return new WaitForSeconds(0.5f);
            SceneManager.LoadSceneAsync("PVP");
        }
    }

}
