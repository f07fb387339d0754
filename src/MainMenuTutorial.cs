using UnityEngine;

public class MainMenuTutorial : MonoBehaviour {

	public static MainMenuTutorial instance;

	public GameObject[] m_TutorialObject;
	public GameObject m_DragTrapArrow;
	public GameObject m_BuyTrapArrow;

	void Awake() {
		instance = this;
	}

	public void ShowTutorial(int index) {
		for (int i = 0; i < m_TutorialObject.Length; i++) {
			m_TutorialObject[i].SetActive(false);
		}
		if (index < m_TutorialObject.Length) {
			m_TutorialObject[index].SetActive(true);
		}
		else {
			bw_GameManager.instance.SetMenuTutorialComplete();
		}
	}

	public void closeDragTrapArrow() {
		m_DragTrapArrow.SetActive(false);
		bw_GameManager.instance.SetDragTrapTutorialComplete();
	}

	public void ShowBuyTrapArrow() {
		m_BuyTrapArrow.SetActive(true);
	}
}
