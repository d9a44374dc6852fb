// Engine stand-in (not Unity): there is no keyboard, mouse, touch screen or gyro. Tests press a key
// with Input.StandInPressKey(key): it is down (GetKeyDown) during the next frame and released
// (GetKeyUp) during the frame after it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public float updateInterval { get; set; } = 0.0167f;
        public Vector3 rotationRate => Vector3.zero;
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

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKeyUp(string name) => GetKeyUp(ToKey(name));

        static KeyCode ToKey(string name)
        {
            switch ((name ?? "").Trim().ToLowerInvariant())
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static int touchCount => 0;
        public static Touch[] touches => s_NoTouches;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        public static Gyroscope gyro => s_Gyro;
    }

    public enum KeyCode
    {
        Escape = 27,
        A = 97, D = 100,
        S = 115,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }
}
