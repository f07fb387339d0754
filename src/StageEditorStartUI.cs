/*
 * Serializable groupings of stage editor references, shown as nested sections in the Inspector
 * instead of loose fields. They hold no behaviour; other code reads and writes their members,
 * including the StageEditorUIState kept in StageEditorControlUI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SpawnedPlatformItemList {
	public string m_ItemType;
	/// <summary>
	/// Each entry has its own item-type string and keeps regular platform items and PVP platform
	/// items in separate lists.
	/// </summary>
	public List<PlatformEditorItem> m_Platform = new List<PlatformEditorItem>();
	public List<PVPPlatformItem> m_PVPPlatform = new List<PVPPlatformItem>();
}

[System.Serializable]
public class StageEditorStartUI {
	public GameObject StartScreenNoDataPanel;
	public GameObject StartScreenHasDataPanel;
	public GameObject StartScreenLoadDataPanel;
	public StageEditorLoadStagebtn StageLoadDataItemPrefab;
	public RectTransform StartScreenLoadDataScrollPanel;
	public Transform StartScreenLoadDataitemParent;
}

[System.Serializable]
public class StageEditorNameChangeUI {
	public GameObject ChangeCustomStageNamePanel;
	public InputField ChangeCustomStageNameInput;
}

[System.Serializable]
public class StageEditorObjectIntensityUI {
	public GameObject m_Panel;
	public Slider m_IntensitySlider;
}

[System.Serializable]
public class StageEditorControlUI {

	/// <summary>
	/// Hidden in the Inspector, though it is still serialized because it is public.
	/// </summary>
	[HideInInspector]
	public StageEditorUIState m_UIState;
	public Animator m_Anim;
	public Color m_SelectedColor;
	public Color m_unselectedColor;
	public Transform m_ControllerDelete;

	public StageEditorStartUI m_StartUI;

	public StageEditorNameChangeUI m_NameChangeUI;

	public Text m_StageNameLbl;
	public InputField m_SortingLayerInput;
	public GameObject m_ColorSwatchPanel;
	public GameObject m_ScalePanel;
	public GameObject m_EditorUIPanel;
	public GameObject m_RotateButton;

	public StageEditorObjectIntensityUI m_IntensityUI;
}
