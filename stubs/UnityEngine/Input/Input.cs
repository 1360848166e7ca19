// Stand-in for UnityEngine.Input (legacy input manager): keys, mouse buttons, axes and mouse state set by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The game reads it as Unity's Input. The host drives it between frames:
    /// <list type="bullet">
    /// <item><c>SetKey(key, down)</c> presses or releases a key; GetKeyDown / GetKeyUp are true during
    /// the next frame. Mouse0..Mouse6 are also mouse buttons 0..6.</item>
    /// <item>Axis "Horizontal" is D/RightArrow minus A/LeftArrow, "Vertical" W/UpArrow minus S/DownArrow;
    /// "Mouse X"/"Mouse Y" are the frame's mouse delta, "Mouse ScrollWheel" the frame's scroll.</item>
    /// <item><c>AddMouseDelta(dx, dy)</c> and <c>AddScroll(d)</c> accumulate for the next frame
    /// (read back unscaled); <c>mousePosition</c> is settable.</item>
    /// <item><c>EndFrame()</c>, called by the frame step at the end of each frame, clears the
    /// per-frame down/up flags, mouse delta and scroll. <c>ResetAll()</c> clears everything (tests).</item>
    /// </list>
    /// GetAxis is not smoothed: it equals GetAxisRaw, so runs are repeatable. Button "Jump" is Space.
    /// An axis or button name that is not built in throws ArgumentException, as in Unity.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        static Vector2 _mouseDelta;
        static float _scroll;

        static readonly Dictionary<string, KeyCode> _buttons = new Dictionary<string, KeyCode> { ["Jump"] = KeyCode.Space };

        // ---- host-facing ----

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                if (_held.Add(key)) _down.Add(key);
            }
            else if (_held.Remove(key)) _up.Add(key);
        }

        public static void AddMouseDelta(float dx, float dy) => _mouseDelta += new Vector2(dx, dy);

        public static void AddScroll(float d) => _scroll += d;

        public static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
            _mouseDelta = Vector2.zero;
            _scroll = 0f;
        }

        public static void ResetAll()
        {
            _held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }

        // ---- Unity API ----

        /// <summary>Pixels from the bottom-left of the screen; set by the host.</summary>
        public static Vector3 mousePosition { get; set; }

        public static Vector2 mouseScrollDelta => new Vector2(0f, _scroll);

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(MouseKey(button));
        public static bool GetMouseButtonUp(int button) => GetKeyUp(MouseKey(button));

        public static bool GetButtonDown(string buttonName) => GetKeyDown(Button(buttonName));
        public static bool GetButtonUp(string buttonName) => GetKeyUp(Button(buttonName));

        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Keys(KeyCode.D, KeyCode.RightArrow) - Keys(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Keys(KeyCode.W, KeyCode.UpArrow) - Keys(KeyCode.S, KeyCode.DownArrow);
                case "Mouse X": return _mouseDelta.x;
                case "Mouse Y": return _mouseDelta.y;
                case "Mouse ScrollWheel": return _scroll;
            }
            throw new ArgumentException($"Input Axis {axisName} is not setup.");
        }

        static float Keys(KeyCode a, KeyCode b) => _held.Contains(a) || _held.Contains(b) ? 1f : 0f;

        static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6) throw new ArgumentException("Invalid mouse button index.");
            return KeyCode.Mouse0 + button;
        }

        static KeyCode Button(string name)
        {
            if (name == null || !_buttons.TryGetValue(name, out KeyCode k)) throw new ArgumentException($"Input Button {name} is not setup.");
            return k;
        }
    }
}
