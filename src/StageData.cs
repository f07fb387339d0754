using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A saved stage: the player's dungeon, a custom stage, or a PVP opponent's dungeon.
/// </summary>
[System.Serializable]
public class CustomStageData {
	public string m_ID;
	public string m_Name;
	public List<CustomStagePlatformData> m_PlatformData = new List<CustomStagePlatformData>();
}

/// <summary>
/// One placed piece. m_PrefabIndex is its index in PlatformItemList; m_ID is the item type plus a
/// three-digit item ID. The handle lists hold world positions, in the prefab's handle order.
/// </summary>
[System.Serializable]
public class CustomStagePlatformData {
	public string m_ID;
	public float m_PositionX;
	public float m_positionY;
	public float m_rotZ;
	public float m_ScaleX;
	public float m_ScaleY;
	public int m_PrefabIndex;
	public int m_SortingOrder;
	public float m_ColorR;
	public float m_ColorG;
	public float m_ColorB;
	public float m_ColorA;
	public List<float> m_HandlesXPos = new List<float>();
	public List<float> m_HandlesYPos = new List<float>();
}

/// <summary>
/// An entry of the platform table: editor piece, trap bar button (traps only) and PVP piece.
/// </summary>
[System.Serializable]
public class PlatformItem {
	public string m_ID;
	public PlatformGroup m_Group;
	public GameObject m_Prefab;
	public GameObject m_UIPrefab;
	public GameObject m_PVPPrefab;
}

public enum PlatformGroup { Platform, Trap, TrapFreeMove, Water, Background, Foreground, Light }

public enum GameMode { EditMode, PlayMode }

public enum BuildsTarget { editor, player }

public enum UIPosition { OnMenu, OnPublish }

public enum StageEditorUIState { OnDeselected, OnPlatform, OnItem, OnBackground, OnLight, onTrap }

public enum StageEditorPlatformFace { TopLeft, TopMiddle, TopRight, MiddleLeft, MiddleMiddle, MiddleRight, BottomLeft, BottomMiddle, BottomRight }

public enum MovementDirection { Horizontal, Vertical }
