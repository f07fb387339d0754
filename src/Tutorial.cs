/*
 * Registers itself as the static instance. Its LoadMenu coroutine waits one second, then loads
 * UIScene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Tutorial : MonoBehaviour {

	public static Tutorial instance;

	void Awake() {
		instance = this;
	}

	IEnumerator LoadMenu() {
		yield return new WaitForSeconds(1f);
		SceneManager.LoadScene("UIScene");
	}
}
