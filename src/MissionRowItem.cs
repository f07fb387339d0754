using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the daily mission list, showing one mission's description, progress, two rewards and
/// a claim button.
/// </summary>
public class MissionRowItem : MonoBehaviour {

	[HideInInspector] //This is the Quest ID that has been randomized by MissionManager
	public string m_MissionID;

	MainMenuManager m_Menu;//store menu reference

	public Button m_ClaimBtn; //A "claim" buttonif mission has completed.
	public GameObject m_ProgressPanel;
	public Image m_ProgressBar; //A bar show the progress of the mission.
	public Text m_ProgressLbl; //A label that show the value of the progress. If the mission requires you to collect 10 coins and you have the collected 5 coins, then this label show "5/10".
	public Text m_DescriptionText; //A text that show what the mission is about "Collect 10 coins"
	public Image m_FirstRewardImage;
	public Text m_FirstRewardLabel;
	public Image m_SecondRewardImage;
	public Text m_SecondRewardLabel;

	public Sprite m_CoinSprite;
	public Sprite m_GemSprite;
	public Sprite m_XPSprite;
	public Sprite m_KeySprite;

	[HideInInspector]
	public MissionType MissionType;
	[HideInInspector]
	public MissionitemData theData;

	/// <summary>
	/// Description, progress and rewards are all looked up by the mission index, so
	/// data.m_MissionIndex must be valid for the game manager.
	/// </summary>
	public void Initialize(MainMenuManager menu, MissionitemData data){
		m_Menu  = menu;
		theData = data;
		//On Mission not complete yet, button hide
		if(!data.m_Completed) m_ClaimBtn.gameObject.SetActive(false);
		//On Mission complete and reward already claimed
		if(data.m_Completed && data.m_Claimed){
			m_ProgressPanel.SetActive(true);
			m_ClaimBtn.gameObject.SetActive(false);
			m_ClaimBtn.interactable = false;
		}
		//On Mission complete button show
		if(data.m_Completed && !data.m_Claimed){
			m_ClaimBtn.gameObject.SetActive(true);
			m_ProgressPanel.SetActive(false);
		}
			
		MissionItem theitem = bw_GameManager.instance.GetMissionItemFromIndex(data.m_MissionIndex);

		m_DescriptionText.text  	= bw_GameManager.instance.GetMissionDescriptionFromIndex(data.m_MissionIndex);
		m_ProgressLbl.text 			= bw_GameManager.instance.GetMissionProgressFromIndex(data.m_MissionIndex);
		m_ProgressBar.fillAmount 	= bw_GameManager.instance.GetMissionProgressBarFromIndex(data.m_MissionIndex);
		// ClaimReward chooses its completion call from this value, so Initialize must run before
		// the claim button is used.
		this.MissionType = theitem.m_MissionType;
		//First Reward Data
		if(theitem.m_FirstRewardType == RewardType.Gold) m_FirstRewardImage.sprite = m_CoinSprite;
		else if(theitem.m_FirstRewardType == RewardType.Gem) m_FirstRewardImage.sprite = m_GemSprite;
		else if(theitem.m_FirstRewardType == RewardType.Key) m_FirstRewardImage.sprite = m_KeySprite;
		else m_FirstRewardImage.sprite = m_XPSprite;
		m_FirstRewardLabel.text = theitem.m_FirstRewardAmount.ToString();

		//Second Reward Data
		if(theitem.m_SecondRewardType == RewardType.Gold) m_SecondRewardImage.sprite = m_CoinSprite;
		else if(theitem.m_SecondRewardType == RewardType.Gem) m_SecondRewardImage.sprite = m_GemSprite;
		else if(theitem.m_SecondRewardType == RewardType.Key) m_SecondRewardImage.sprite = m_KeySprite;
		else m_SecondRewardImage.sprite = m_XPSprite;
		m_SecondRewardLabel.text = theitem.m_SecondRewardAmount.ToString();

	}
	////Called by the Claim button	
	public void ClaimReward(){
		////Complete the mission and return player the rewards
		if(MissionType == MissionType.CollectCoins){
			bw_GameManager.instance.CompleteMissionCoinCollection();
		}
		else if(MissionType == MissionType.FinishStage){
			bw_GameManager.instance.CompleteMissionFinishStage();
		}
		else if(MissionType == MissionType.FinishStageWith3Star){
			bw_GameManager.instance.CompleteMissionFinishStage3Star();
		}
		else if(MissionType == MissionType.PlayPVP){
			bw_GameManager.instance.CompleteMissionPlayPVP();
		}
		else if(MissionType == MissionType.UpgradeGoldMineMax){
			bw_GameManager.instance.CompleteMissionUpgradeGoldMineMaxLevel();
		}
		else if(MissionType == MissionType.UpgradeGoldMineSpeed){
			bw_GameManager.instance.CompleteMissionUpgradeGoldMineSpeedLevel();
		}
		else if(MissionType == MissionType.UpgradeKeyPinSpeed){
			bw_GameManager.instance.CompleteMissionUpgradeKeySpeedLevel();
		}
		else if(MissionType == MissionType.UpgradeLockDigit){
			bw_GameManager.instance.CompleteMissionUpgradeLockDigitLevel();
		}
		else if(MissionType == MissionType.UpgradeLockSlot){
			bw_GameManager.instance.CompleteMissionUpgradeLockSlotLevel();
		}
		else if(MissionType == MissionType.UpgradeMaxKeyPin){
			bw_GameManager.instance.CompleteMissionUpgradeMaxKeyPinLevel();
		}
		else{
			bw_GameManager.instance.CompleteMissionWinPVP();
		}
		// Rebuild the mission list after completing, so this row's new claimed state is shown.
		m_Menu.RefreshCurrentMission();
	}
}
