/*
 * Collects the 2D colliders and sprite renderers of the UIToHide objects once in Awake. It
 * disables all of them when stage-editor play starts and re-enables them when it stops. The
 * subscriptions follow the enabled state, so a disabled item misses both events.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageEditorItemUI : MonoBehaviour {
	
	public GameObject[] UIToHide;

	/// <summary>
	/// Filled only in Awake, so components added to these objects later are not toggled.
	/// </summary>
	private List<Collider2D> m_Colliders = new List<Collider2D>();
	private List<SpriteRenderer> m_Renders = new List<SpriteRenderer>();
	
	void OnEnable() {
		InStageEditorManager.onStageEditPlay += HideUI;
		InStageEditorManager.onStageEditStop += ShowUI;
	}
	
	void OnDisable() {
		InStageEditorManager.onStageEditPlay -= HideUI;
		InStageEditorManager.onStageEditStop -= ShowUI;
	}
	
	void Awake () {

		for(int  i = 0; i < UIToHide.Length; i++) {
			if(UIToHide[i].GetComponents<Collider2D>() != null) {
				Collider2D[] CollidersCopy = UIToHide[i].GetComponents<Collider2D>();
				for(int j = 0; j < CollidersCopy.Length; j++) {
					m_Colliders.Add(CollidersCopy[j]);
				}
			}

			SpriteRenderer itemRenderer = UIToHide[i].GetComponent<SpriteRenderer>();
			if(itemRenderer != null) {
				m_Renders.Add(itemRenderer);
			}
		}
	}

	void HideUI() {
		for(int  i = 0; i < m_Colliders.Count; i++) {
			m_Colliders[i].enabled = false;
		}
		
		for(int  i = 0; i < m_Renders.Count; i++) {
			m_Renders[i].enabled = false;
		}
	}

	void ShowUI() {
		for(int  i = 0; i < m_Colliders.Count; i++) {
			m_Colliders[i].enabled = true;
		}
		
		for(int  i = 0; i < m_Renders.Count; i++) {
			m_Renders[i].enabled = true;
		}
	}
	
}
