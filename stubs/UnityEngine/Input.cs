// Part of the stand-in for the Unity engine (UnityEngine): Input, KeyCode, mouse messages and the host's input setters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// The members number consecutively from zero here. Unity's KeyCode values follow character
        /// codes instead (Space is 32 there), so casting between int and KeyCode gives different
        /// results.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow
    }

    /// <summary>How the host (example, tests) feeds input to the engine.</summary>
    public static class HostInput
    {
        public static void SetMousePosition(Vector3 screenPixels) { Input.s_MousePosition = screenPixels; }
        /// <summary>Queues a button change; each change is seen by one frame, so a press and release between frames is a click.</summary>
        public static void SetMouseButton(int button, bool held) { Input.s_Pending[button].Enqueue(held); }
        /// <summary>The key is down in the next frame only.</summary>
        public static void PressKey(KeyCode key) { Input.s_PendingKeys.Add(key); }
        /// <summary>What EventSystem.IsPointerOverGameObject answers.</summary>
        public static void SetPointerOverUI(bool over) { Input.s_PointerOverUI = over; }
    }

    public static class Input
    {
        [NonSerialized] internal static Vector3 s_MousePosition;
        [NonSerialized] internal static bool s_PointerOverUI;
        [NonSerialized] internal static Queue<bool>[] s_Pending = { new Queue<bool>(), new Queue<bool>(), new Queue<bool>() };
        [NonSerialized] static bool[] s_Held = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
        [NonSerialized] internal static HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        [NonSerialized] static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        [NonSerialized] static GameObject s_Hover, s_Pressed;

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_Down[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_Up[button]; }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        internal static void BeginFrame()
        {
            for (int b = 0; b < 3; b++)
            {
                s_Down[b] = s_Up[b] = false;
                while (s_Pending[b].Count > 0)
                {
                    bool held = s_Pending[b].Dequeue();
                    if (held == s_Held[b]) continue;
                    s_Held[b] = held;
                    s_Down[b] = held;
                    s_Up[b] = !held;
                    break;
                }
            }
            s_KeysDown.Clear();
            s_KeysDown.UnionWith(s_PendingKeys);
            s_PendingKeys.Clear();
        }

        /// <summary>Frame hook: OnMouseEnter/Over/Exit for the collider under the pointer, OnMouseDown/Drag/Up for the pressed one.</summary>
        internal static void DispatchMouse()
        {
            // Only Camera.main and 2D colliders are tested for the pointer here, and
            // OnMouseUpAsButton is never sent. Unity's mouse messages also reach 3D colliders and
            // include OnMouseUpAsButton.
            Camera cam = Camera.main;
            GameObject hover = null;
            if (cam != null)
            {
                RaycastHit2D hit = Physics2D.GetRayIntersection(cam.ScreenPointToRay(s_MousePosition));
                if (hit.collider != null) hover = hit.collider.gameObject;
            }
            if (hover != s_Hover)
            {
                if (s_Hover != null) Send(s_Hover, "OnMouseExit");
                s_Hover = hover;
                if (hover != null) Send(hover, "OnMouseEnter");
            }
            if (hover != null) Send(hover, "OnMouseOver");
            if (s_Down[0])
            {
                s_Pressed = hover;
                if (hover != null) Send(hover, "OnMouseDown");
            }
            else if (s_Held[0] && s_Pressed != null) Send(s_Pressed, "OnMouseDrag");
            if (s_Up[0])
            {
                if (s_Pressed != null) Send(s_Pressed, "OnMouseUp");
                s_Pressed = null;
            }
        }

        static void Send(GameObject go, string message)
        {
            go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
        }

        internal static void EndFrame()
        {
            for (int b = 0; b < 3; b++) s_Down[b] = s_Up[b] = false;
            s_KeysDown.Clear();
        }

        internal static void ResetState()
        {
            s_MousePosition = Vector3.zero;
            s_PointerOverUI = false;
            for (int b = 0; b < 3; b++) { s_Pending[b].Clear(); s_Held[b] = s_Down[b] = s_Up[b] = false; }
            s_PendingKeys.Clear(); s_KeysDown.Clear();
            s_Hover = null; s_Pressed = null;
        }
    }
}
