/*
 * Shop entry for a trap; selecting it passes its ID, name, cost and sprite to the main menu
 * manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrapShopItem : MonoBehaviour {

	public Image m_Render;
	public Text m_Amount;
	public string m_TrapID;
	public string m_TrapName;
	public int m_Cost;

	public void Selectitem() {
		MainMenuManager.instance.m_SelectTrapItem(m_TrapID, m_TrapName, m_Cost, m_Render.sprite);
	}
}
