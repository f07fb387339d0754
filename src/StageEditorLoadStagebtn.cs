/*
 * List entry for a saved custom stage; clicking it asks the editor manager to load the stored ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageEditorLoadStagebtn : MonoBehaviour {
	
	private string m_ID;
	public Text m_StageNameLbl;

	public void Init(string id, string names) {
		m_ID = id;
		m_StageNameLbl.text = names;
	}
	
	public void LoadData() {
		InStageEditorManager.instance.LoadCustomData(m_ID);
	}
}
