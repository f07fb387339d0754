using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The platform table; an item's index is the m_PrefabIndex saved with each piece. Its prefabs are
/// built once as templates under an inactive holder kept across scenes (rebuilt if it is gone).
/// </summary>
public class PlatformItemList {

	static List<PlatformItem> m_Items;
	static GameObject m_Holder;

	public static List<PlatformItem> Load() {
		if (m_Holder != null) {
			return m_Items;
		}
		m_Holder = new GameObject("PlatformItemList");
		m_Holder.SetActive(false);
		Object.DontDestroyOnLoad(m_Holder);
		m_Items = new List<PlatformItem>();
		Add("Platform", PlatformGroup.Platform);
		Add("Water", PlatformGroup.Water);
		Add("TSpikesBottom", PlatformGroup.Trap);
		Add("TFly", PlatformGroup.TrapFreeMove);
		Add("TMovingPlatform", PlatformGroup.Trap);
		Add("TPlatformFalling", PlatformGroup.Trap);
		return m_Items;
	}

	// Missing art: a blank square sprite of that many pixels, at 100 pixels a unit.
	static Sprite BlankSprite(string name, int pixels) {
		Sprite sprite = Sprite.Create(new Texture2D(pixels, pixels), new Rect(0, 0, pixels, pixels), new Vector2(0.5f, 0.5f), 100f);
		sprite.name = name;
		return sprite;
	}

	static void Add(string id, PlatformGroup group) {
		int index = m_Items.Count;
		int layer = LayerMask.NameToLayer(group == PlatformGroup.TrapFreeMove ? "Trap" : group.ToString());
		bool hasHandles = id == "TMovingPlatform";
		Sprite sprite = BlankSprite(id, 128);

		PlatformItem item = new PlatformItem();
		item.m_ID = id;
		item.m_Group = group;

		GameObject editorObj = Piece(id, layer, sprite, m_Holder.transform);
		PlatformEditorItem editorItem = editorObj.AddComponent<PlatformEditorItem>();
		editorItem.m_PlatformIndex = index;
		editorItem.m_Render = editorObj.GetComponent<SpriteRenderer>();
		editorItem.m_CanChangeColor = group == PlatformGroup.Platform || group == PlatformGroup.Water;
		editorItem.canRotate = id == "TSpikesBottom";
		editorItem.FreeMove = group == PlatformGroup.TrapFreeMove;
		editorItem.HasHandles = hasHandles;
		editorItem.m_Handles = new List<Transform>();
		if (hasHandles) {
			StageEditorItemUI handlesUI = editorObj.AddComponent<StageEditorItemUI>();
			handlesUI.UIToHide = new GameObject[2];
			for (int h = 0; h < 2; h++) {
				GameObject handle = Piece("Handle", layer, BlankSprite("Handle", 64), editorObj.transform);
				handle.transform.localPosition = new Vector3(h == 0 ? -2.56f : 2.56f, 0f, 0f);
				handle.AddComponent<StageEditorItemHandles>().IsRight = h == 1;
				editorItem.m_Handles.Add(handle.transform);
				handlesUI.UIToHide[h] = handle;
			}
		}
		if (group == PlatformGroup.Water) {
			GameObject face = new GameObject("Face");
			face.transform.SetParent(editorObj.transform, false);
			face.AddComponent<SpriteRenderer>().sprite = sprite;
			Particles(editorObj.transform);
		}
		item.m_Prefab = editorObj;

		GameObject pvpObj = Piece(id + "PVP", layer, sprite, m_Holder.transform);
		PVPPlatformItem pvpItem = pvpObj.AddComponent<PVPPlatformItem>();
		pvpItem.m_PlatformIndex = index;
		pvpItem.m_Render = pvpObj.GetComponent<SpriteRenderer>();
		if (hasHandles) {
			PVPPlatformHandles pvpHandles = pvpObj.AddComponent<PVPPlatformHandles>();
			pvpHandles.m_Handles = new List<Transform>();
			for (int h = 0; h < 2; h++) {
				GameObject handle = new GameObject("Handle");
				handle.transform.SetParent(pvpObj.transform, false);
				handle.transform.localPosition = new Vector3(h == 0 ? -2.56f : 2.56f, 0f, 0f);
				pvpHandles.m_Handles.Add(handle.transform);
			}
		}
		if (group == PlatformGroup.Water) {
			Particles(pvpObj.transform);
		}
		item.m_PVPPrefab = pvpObj;

		if (group == PlatformGroup.Trap || group == PlatformGroup.TrapFreeMove) {
			GameObject uiObj = new GameObject(id + "UI");
			uiObj.transform.SetParent(m_Holder.transform, false);
			uiObj.layer = LayerMask.NameToLayer("UI");
			uiObj.AddComponent<PlatformEditorUIItem>().m_PlatformIndex = index;
			GameObject counterObj = new GameObject("Counter");
			counterObj.transform.SetParent(uiObj.transform, false);
			counterObj.layer = uiObj.layer;
			counterObj.AddComponent<CounterItem>().m_Label = counterObj.AddComponent<Text>();
			item.m_UIPrefab = uiObj;
		}

		m_Items.Add(item);
	}

	/// <summary>
	/// The surface particles that water faces switch on and off (RefreshWaterFace; the editor's also
	/// sets the sprite of a second renderer, the Face child).
	/// </summary>
	static void Particles(Transform parent) {
		GameObject obj = new GameObject("Particles");
		obj.transform.SetParent(parent, false);
		obj.AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// A piece with a sprite and a collider sized to it, on the given layer, under the given parent.
	/// </summary>
	static GameObject Piece(string name, int layer, Sprite sprite, Transform parent) {
		GameObject obj = new GameObject(name);
		obj.transform.SetParent(parent, false);
		obj.layer = layer;
		obj.AddComponent<SpriteRenderer>().sprite = sprite;
		obj.AddComponent<BoxCollider2D>();
		return obj;
	}
}
