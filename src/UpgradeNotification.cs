/*
 * Shows a notification with the given icon and text, triggers its Show animation and deactivates
 * the object two seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeNotification : MonoBehaviour {
	
	public Animator m_Anim;
	public Image m_Icon;
	public Text m_Text;

	public void initialize (Sprite theSprite, string theText) {
		m_Icon.sprite = theSprite;
		m_Text.text = theText;
		
		m_Anim.SetTrigger("Show");

		Invoke("HideObject", 2f);
	}

	public void HideObject() {
		this.gameObject.SetActive(false);
	}
}
