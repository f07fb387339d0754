using UnityEngine;

/// <summary>
/// The player's dungeon test area in UIScene: puts the test character back where it started.
/// </summary>
public class StageEditorLevelManager : MonoBehaviour {

	public static StageEditorLevelManager Instance;

	public delegate void ResetPosition();
	public static event ResetPosition OnResetPosition;

	public Transform m_Character;

	private Vector3 m_StartPosition;

	void Awake() {
		Instance = this;
		m_StartPosition = m_Character.position;
	}

	public void ResetPlayerPosition() {
		m_Character.position = m_StartPosition;
		if (OnResetPosition != null) {
			OnResetPosition();
		}
	}
}
