// Part of the stand-in for the Unity engine (UnityEngine): UI graphics and controls, EventSystem (state only).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        Color m_Color = Color.white;
        [NonSerialized] bool m_TintSet;
        [NonSerialized] Color m_Tint;

        public Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>The tint the canvas shows on top of color (what CrossFadeColor/CrossFadeAlpha set; white at first). Applied at once.</summary>
        public Color shownColor { get { return m_TintSet ? m_Tint : Color.white; } set { m_Tint = value; m_TintSet = true; } }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            Color c = shownColor;
            shownColor = new Color(targetColor.r, targetColor.g, targetColor.b, useAlpha ? targetColor.a : c.a);
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = shownColor;
            shownColor = new Color(c.r, c.g, c.b, alpha);
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float m_FillAmount = 1f;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Selectable : MonoBehaviour
    {
        bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
    }

    public class InputField : Selectable
    {
        string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// A plain field here, with no clamping and no change event; Unity's Slider clamps value to
        /// its min and max.
        /// </summary>
        public float value;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>The first enabled EventSystem on a live object.</summary>
        public static EventSystem current
        {
            get
            {
                foreach (EventSystem e in EngineHost.ActiveComponents<EventSystem>()) if (e.enabled) return e;
                return null;
            }
        }

        /// <summary>Answers what the host set with HostInput.SetPointerOverUI.</summary>
        public bool IsPointerOverGameObject() { return Input.s_PointerOverUI; }
    }

    public class PointerEventData
    {
        /// <summary>
        /// The argument is dropped and the object carries no data; Unity's keeps the event system
        /// and the pointer details.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
