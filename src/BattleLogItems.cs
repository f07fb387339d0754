/*
 * Fills the labels of one battle log row from a BattleLogItemHolder. It keeps the menu and the
 * holder, so that the row's revenge button can reach them later.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLogItems : MonoBehaviour {

	public Text m_OpponentNameLbl;
	public Text m_OpponentLevelLbl;
	public Text m_AttackStarLbl;
	public Text m_CoinTakenLbl;
	public Text m_OpponentDieLbl;
	public Text m_OpponentKeySpentLbl;
	public Text m_AttackTimeLbl;

	private MainMenuManager m_Menu;
	private BattleLogItemHolder m_Holder;

	/// <summary>
	/// Must run before Revenge, which reads the menu and holder stored here. Numbers are shown
	/// through ToString, and the name and time strings are shown as given.
	/// </summary>
	public void Initialize(MainMenuManager menu, BattleLogItemHolder holder) {
		m_Menu = menu;
		m_Holder = holder;
		m_OpponentNameLbl.text = holder.m_OpponentName;
		m_OpponentLevelLbl.text = holder.m_OpponentLevel.ToString();
		m_AttackStarLbl.text = holder.m_AttackStar.ToString();
		m_CoinTakenLbl.text = holder.m_CoinTaken.ToString();
		m_OpponentDieLbl.text = holder.m_OpponentDieAmount.ToString();
		m_OpponentKeySpentLbl.text = holder.m_OpponentKeySpent.ToString();
		m_AttackTimeLbl.text = holder.m_OpponentAttackTime;
	}

	public void Revenge() {
		// Sends the opponent ID and log ID of the holder that Initialize received.
		m_Menu.Revenge(m_Holder.m_OpponentID, m_Holder.m_LogID);
	}
}
