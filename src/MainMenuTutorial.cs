using UnityEngine;

public class MainMenuTutorial : MonoBehaviour {

	public static MainMenuTutorial instance;

	public GameObject[] m_TutorialObject;
	public GameObject m_DragTrapArrow;
	public GameObject m_BuyTrapArrow;

	void Awake() {
		instance = this;
	}

	// Picks up the saved steps: the drag arrow until the drag-trap step is done, then the buy arrow and the
	// first prompt while the menu tutorial is unfinished.
	void Start() {
		bool menuDone = bw_GameManager.instance.GetMenuTutorialComplete();
		bool dragDone = bw_GameManager.instance.GetDragTrapTutorialComplete();
		m_DragTrapArrow.SetActive(!menuDone && !dragDone);
		if (!menuDone && dragDone) {
			ShowBuyTrapArrow();
			ShowTutorial(0);
		}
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
