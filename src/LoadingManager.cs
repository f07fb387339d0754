/*
 * Shows the loading screen and hides it one second after the most recent StartLoading call.
 */
using System.Collections;
using UnityEngine;

public class LoadingManager : MonoBehaviour {

	public static LoadingManager instance;

	public GameObject m_LoadingScreen;

	void Awake() {
		instance = this;
	}

	public void StartLoading() {
		m_LoadingScreen.SetActive(true);
		// Stopping the coroutine before starting it again restarts the one-second wait.
		StopCoroutine("HideLoading");
		StartCoroutine("HideLoading");
	}

	IEnumerator HideLoading() {
		yield return new WaitForSeconds(1f);
		m_LoadingScreen.SetActive(false);
	}
}
