/*
 * Lets the mouse drag a handle in the stage editor, snapping its local position to a grid a
 * quarter of its sprite's size and clamping x to one side. OnMouseDown records the offset between
 * the handle and the pointer and raises the manager's DraggingObject flag. OnMouseDrag then
 * applies pointer plus offset on each drag frame, and OnMouseUp clears the flag. Drags are ignored
 * while the pointer is over a UI element.
 */
using UnityEngine;

public class StageEditorItemHandles : MonoBehaviour {

	/// <summary>
	/// Chooses the clamp range after snapping: 1 to 21 when set, -21 to -1 otherwise.
	/// </summary>
	public bool IsRight;
	public MovementDirection m_Direction;
	
	float GridSnapSizeX;
	float GridSnapSizeY;
	
	Vector3 m_TouchOffset;

	void Start() {
		// A quarter of the sprite's world-space bounds, so a sprite 2 units wide gives a snap step
		// of 0.5.
		GridSnapSizeX = GetComponent<SpriteRenderer>().bounds.size.x/4;
		GridSnapSizeY = GetComponent<SpriteRenderer>().bounds.size.y/4;
	}
	
	void OnMouseDown() {
		Vector3 mouseWorld = InStageEditorManager.instance.m_MainCamera.ScreenToWorldPoint(Input.mousePosition);
		// Stored so the handle keeps its grab point instead of jumping its centre to the pointer.
		m_TouchOffset = transform.localPosition - mouseWorld;
		
		InStageEditorManager.instance.DraggingObject = true;
	}
	
	void OnMouseUp() {
		InStageEditorManager.instance.DraggingObject = false;
	}
	
	void OnMouseDrag() {
		if(InStageEditorManager.instance.m_Event.IsPointerOverGameObject()) {
			return;
		}
		
		// One branch per rotation, each allowing 1 degree either side of 0 (read back as 0 to 1 or
		// 359 to 360), 180, 270 or 90. All of
		// them round to the nearest step and force y to 0. The 270 and 90 cases read the pointer's
		// y, and the 180 and 270 cases negate the result.
		if(transform.parent.rotation.eulerAngles.z < 1 || transform.parent.rotation.eulerAngles.z > 359) {
			Vector3 mouseWorldPosition = InStageEditorManager.instance.m_MainCamera.ScreenToWorldPoint(Input.mousePosition);
			transform.localPosition = mouseWorldPosition + m_TouchOffset;
			
			Vector3 handlePosition = transform.localPosition;
			// Example: with a 0.5 step and x at 1.3, 1.3/0.5 = 2.6 rounds to 3, giving x = 1.5.
			transform.localPosition = new Vector3(Mathf.Round(handlePosition.x/GridSnapSizeX)*GridSnapSizeX, 0,
			                                      Mathf.Round(handlePosition.z/GridSnapSizeX)*GridSnapSizeX);
		} else if(transform.rotation.eulerAngles.z > 179 && transform.rotation.eulerAngles.z < 181) {
			Vector3 mouseWorldPosition = InStageEditorManager.instance.m_MainCamera.ScreenToWorldPoint(Input.mousePosition);
			transform.localPosition = mouseWorldPosition + m_TouchOffset;
			
			Vector3 handlePosition = transform.localPosition;
			transform.localPosition = new Vector3(Mathf.Round(handlePosition.x/GridSnapSizeX)*GridSnapSizeX*-1, 0,
			                                      Mathf.Round(handlePosition.z/GridSnapSizeX)*GridSnapSizeX);
		} else if(transform.parent.rotation.eulerAngles.z > 269 && transform.parent.rotation.eulerAngles.z < 271) {
			Vector3 mouseWorldPosition = InStageEditorManager.instance.m_MainCamera.ScreenToWorldPoint(Input.mousePosition);
			transform.localPosition = mouseWorldPosition + m_TouchOffset;
			
			Vector3 handlePosition = transform.localPosition;
			transform.localPosition = new Vector3(Mathf.Round(handlePosition.y/GridSnapSizeY)*GridSnapSizeY*-1, 0,
			                                      Mathf.Round(handlePosition.z/GridSnapSizeY)*GridSnapSizeY);
		} else if(transform.rotation.eulerAngles.z > 89 && transform.rotation.eulerAngles.z < 91) {
			Vector3 mouseWorldPosition = InStageEditorManager.instance.m_MainCamera.ScreenToWorldPoint(Input.mousePosition);
			transform.localPosition = mouseWorldPosition + m_TouchOffset;
			
			Vector3 handlePosition = transform.localPosition;
			transform.localPosition = new Vector3(Mathf.Round(handlePosition.y/GridSnapSizeY)*GridSnapSizeY, 0,
			                                      Mathf.Round(handlePosition.z/GridSnapSizeY)*GridSnapSizeY);
		}
		
		if(IsRight) {
			// Runs after whichever branch applied, so on the right a snapped x of 0 becomes 1 and
			// 23 becomes 21.
			transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x, 1, 21), transform.localPosition.y, transform.localPosition.z);
		} else {
			transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x, -21 , -1), transform.localPosition.y, transform.localPosition.z);
		}
	}
}
