/*
 * Holds the main menu's scene references and switches its panels on and off. Opening the player
 * dungeon replaces the main panel. Editing shows the edit controls, and cancelling or publishing
 * hides them again. Publishing also opens the test panel at the first of two chances. Selecting a
 * trap copies its name, cost and icon into the shop display.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUI : MonoBehaviour {

	[Header("Player Values")]
	public Text m_UserNameText;
	public Text m_PlayerLevelLbl;
	public Image m_XPBar;
	public Text m_CoinLbl;
	public Text m_GemsLbl;
	public Text m_KeyLbl;
	public PlayerLevelUpPanel m_LevelUpUI;

	[Header("Panels")]
	public GameObject m_MainPanel;
	public GameObject m_PlayerDungeonPanel;

	[Header("Name Change")]
	public GameObject m_NameChangePanel;
	public InputField m_NameChangeInput;

	[Header("Defense Log")]
	public GameObject m_DefenseLogPrefab;
	public GameObject m_DefenseLogPanel;
	public Transform m_DefenseLogParent;
	public GameObject m_RaidedLogPanel;
	public Transform m_RaidedLogParent;

	[Header("Mission")]
	public GameObject m_MissionPanel;
	public GameObject m_MissionRowPrefab;
	public Transform m_MissionRowParent;

	[Header("Trap Shop")]
	public Text m_SelectedTrapName;
	public Text m_SelectedTrapCost;
	public Image m_SelectedTrapIcon;
	public GameObject m_NotEnoughCoinPanel;
	public Text m_NotEnoughCoinButton;
	public GameObject m_NotEnoughGems;
	public GameObject m_DontHaveTrap;

	[Header("Player Dungeon")]
	public GameObject m_EditDungeonControls;
	public GameObject m_PlayerDungeonTestChancePanel;
	public Text m_PlayerDungeonTextTest;
	public GameObject m_PlayerDungeonTestFirstChance;
	public GameObject m_PlayerDungeonTestSecondChance;

	/// <summary>
	/// Only toggles these two panels.
	/// </summary>
	public void OpenPlayerDungeon() {
		m_MainPanel.SetActive(false);
		m_PlayerDungeonPanel.SetActive(true);
	}

	public void ShowNameChanger() {
		m_NameChangePanel.SetActive(true);
	}

	public void HideNameChanger() {
		m_NameChangePanel.SetActive(false);
	}

	/// <summary>
	/// The cost is shown as plain ToString text, with no grouping or currency sign.
	/// </summary>
	public void SelectTrapItem(string names, int cost, Sprite icon) {
		m_SelectedTrapName.text = names;
		m_SelectedTrapCost.text = cost.ToString();
		m_SelectedTrapIcon.sprite = icon;
	}

	public void TryEditDungeon() {
		m_EditDungeonControls.SetActive(true);
	}

	public void TryCancelEditDungeon() {
		m_EditDungeonControls.SetActive(false);
	}

	/// <summary>
	/// Hides the edit controls first, then shows the test panel, which always starts on the
	/// first-chance text.
	/// </summary>
	public void TryPublishDungeon() {
		m_EditDungeonControls.SetActive(false);
		m_PlayerDungeonTextTest.text = "CHANCE 1 OF 2";
		m_PlayerDungeonTestChancePanel.SetActive(true);
	}
}
