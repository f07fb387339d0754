/*
 * Plays a splash sequence, then switches scenes. Start picks UIScene when bw_GameManager reports
 * created data and Tutorial otherwise, then runs StartScreen. StartScreen fades m_Hitam out and
 * back in twice, showing the logo and then the title. It then loads the chosen scene
 * asynchronously, fades m_Hitam out once more and destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StratScreenManager : MonoBehaviour {

	public Image		m_Hitam;
	public GameObject	m_Logo;
	public GameObject	m_Title;

	private string sceneToLoad;
	
	// Use this for initialization
	void Start () {
		bool IsCreated = bw_GameManager.instance.DataIsCreated();
		if(IsCreated) {
			sceneToLoad = "UIScene";
		} else {
			sceneToLoad = "Tutorial";
		}

		StartCoroutine("StartScreen");
		// Kept across the scene load so the coroutine can finish the final fade in the new scene.
		DontDestroyOnLoad(this.gameObject);
	}
	
	IEnumerator StartScreen() {
		m_Title.SetActive(false);
		
		yield return null;
		
		m_Hitam.CrossFadeAlpha(0f, 1.5f, true);
		// Waits 0.5 seconds past the 1.5 second fade before fading back.
		yield return new WaitForSeconds(2f);
		
		m_Hitam.CrossFadeAlpha(1f, 1.5f, true);
		yield return new WaitForSeconds(1.5f);
		
		m_Logo.SetActive(false);
		m_Title.SetActive(true);
		
		m_Hitam.CrossFadeAlpha(0f, 1.5f, true);
		yield return new WaitForSeconds(2f);
		
		m_Hitam.CrossFadeAlpha(1f, 1.5f, true);
		yield return new WaitForSeconds(1.5f);
		
		m_Title.SetActive(false);
		
		AsyncOperation _async = SceneManager.LoadSceneAsync (sceneToLoad, LoadSceneMode.Single);
        while (!_async.isDone) {
            yield return null;
        }
		
		 //Get the next scene
        Scene nextScene = SceneManager.GetSceneByName (sceneToLoad);
        //Check if the nextScene is valid
        if (nextScene.IsValid ()) {
            //Set the newly loaded scene as the active scene
            SceneManager.SetActiveScene (nextScene);
            SceneManager.UnloadScene (SceneManager.GetActiveScene().name);
			
			m_Hitam.CrossFadeAlpha(0f, 1.5f, true);
			yield return new WaitForSeconds(1.5f);
			Destroy(this.gameObject);
        }
	}
}
