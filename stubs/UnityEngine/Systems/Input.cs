// Engine stand-in (not Unity): there is no keyboard, mouse, touch screen or gyro. Tests and the host
// press a key with Input.StandInPressKey(key): it is down (GetKey/GetKeyDown) during the next frame
// and released (GetKeyUp) during the frame after it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public float updateInterval { get; set; } = 0.0167f;
        public Quaternion attitude => Quaternion.identity;
        public Vector3 rotationRate => Vector3.zero;
        public Vector3 rotationRateUnbiased => Vector3.zero;
        public Vector3 gravity => new Vector3(0f, -1f, 0f);
        public Vector3 userAcceleration => Vector3.zero;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
        public static bool PlayFullScreenMovie(string path) => false;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();   // pressed this frame
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();     // released this frame
        static readonly Gyroscope s_Gyro = new Gyroscope();
        static readonly Touch[] s_NoTouches = new Touch[0];

        static Input()
        {
            UnityEngine.StandIn.Engine.AfterUpdate += EndFrame;
            UnityEngine.StandIn.Engine.OnReset += () => { s_Down.Clear(); s_Up.Clear(); s_Gyro.enabled = false; };
        }

        // Stand-in: press a key; down during the next frame, released (GetKeyUp) during the one after.
        public static void StandInPressKey(KeyCode key) { s_Down.Add(key); }

        static void EndFrame()
        {
            s_Up.Clear();
            s_Up.UnionWith(s_Down);
            s_Down.Clear();
        }

        public static bool GetKey(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKey(string name) => GetKey(ToKey(name));
        public static bool GetKeyDown(string name) => GetKeyDown(ToKey(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ToKey(name));
        public static bool anyKeyDown => s_Down.Count > 0;

        static KeyCode ToKey(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "escape": return KeyCode.Escape;
                case "space": return KeyCode.Space;
                case "return": case "enter": return KeyCode.Return;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
            }
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return (KeyCode)n[0];
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return (KeyCode)n[0];
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static Vector3 mousePosition => Vector3.zero;

        public static float GetAxis(string axisName) => 0f;

        public static int touchCount => 0;
        public static Touch[] touches => s_NoTouches;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 acceleration => new Vector3(0f, 0f, -1f);
        public static Gyroscope gyro => s_Gyro;
        public static DeviceOrientation deviceOrientation => DeviceOrientation.Portrait;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }
}
