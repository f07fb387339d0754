/*
 * Shared access point that shows the single notification panel and spawns short-lived key spent
 * popups at a given position.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour {

	public static NotificationManager instance;

	public Sprite m_BuyTrapComplete;
	public UpgradeNotification m_Notification;

	public GameObject m_KeySpentPrefab;
	public Transform m_KeySpentParent;

	void Awake() {
		instance = this;
	}

	public void ShowNotification(Sprite icon, string text) {
		m_Notification.gameObject.SetActive(true);
		m_Notification.initialize(icon, text);
	}

	public void ShowKeySpentNotification(Vector3 position) {
		GameObject go = Instantiate(m_KeySpentPrefab, position, Quaternion.identity) as GameObject;
		// Keeps the world position while reparenting, so the popup stays where it was spawned.
		go.transform.SetParent(m_KeySpentParent, true);
		// The copy is destroyed after one second.
		Destroy(go, 1f);
	}
}
