/*
 * Steps through m_TutorialObject, one object per ShowTutorial call, showing the current object and
 * also hiding the previous one when CanHide is set. On the last step, m_RevengeBtn moves under
 * m_Background. After the last step, the next call hides m_Background only when isTutorial is set;
 * otherwise calls past the end do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class TutorialPIN : MonoBehaviour {

	public bool CanHide;
	public bool isTutorial;
	
	public GameObject[] m_TutorialObject;
	public GameObject m_Background;
	public GameObject m_RevengeBtn;

	private int m_CurrentIndex;
	
	// Use this for initialization
	void Start () {
		m_CurrentIndex = 0;
		ShowTutorial();
	}
	
	public void ShowTutorial() {
		if(m_CurrentIndex == m_TutorialObject.Length && !isTutorial) {
			return;
		}
		
		if(m_CurrentIndex < m_TutorialObject.Length) {	
			if(CanHide && m_CurrentIndex != 0 || isTutorial && m_CurrentIndex != 0 && CanHide) {
				m_TutorialObject[m_CurrentIndex - 1].SetActive(false);
			}
			
			m_TutorialObject[m_CurrentIndex].SetActive(true);
			
			if(m_CurrentIndex == m_TutorialObject.Length - 1 && m_RevengeBtn != null) {
				m_RevengeBtn.transform.SetParent(m_Background.transform, true);
			}
		} else {
			if(m_Background != null) {
				m_Background.SetActive(false);
			}
		}
		
		m_CurrentIndex++;
	}
}
