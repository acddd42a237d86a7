// Stand-in for Unity's UnityEngine (input, time, screen, IMGUI event): they report what the host sets; no devices.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public int tapCount { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static readonly bool[] Held = new bool[3];
        private static readonly bool[] Pressed = new bool[3];
        private static readonly bool[] Released = new bool[3];
        private static Touch[] current = new Touch[0];
        private static Vector3 mouse;

        public static int touchCount => current.Length;

        public static Touch[] touches => (Touch[])current.Clone();

        public static Touch GetTouch(int index) => current[index];

        public static Vector3 mousePosition => mouse;

        /// <summary>
        /// This is a fixed false in this stub, while Unity returns true while any key or mouse
        /// button is held.
        /// </summary>
        public static bool anyKey => false;

        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && Held[button];

        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && Pressed[button];

        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && Released[button];

        /// <summary>
        /// An axis the host never set reads 0 here, whereas Unity throws an ArgumentException for
        /// an axis name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            lock (Sync)
                return Axes.TryGetValue(axisName, out var value) ? value : 0f;
        }

        internal static void SetTouches(Touch[] touches) => current = touches == null ? new Touch[0] : (Touch[])touches.Clone();

        internal static void SetMouse(Vector3 position) => mouse = position;

        internal static void SetButton(int button, bool down)
        {
            if (Held[button] != down)
                (down ? Pressed : Released)[button] = true;
            Held[button] = down;
        }

        internal static void SetAxis(string name, float value)
        {
            lock (Sync)
                Axes[name] = value;
        }

        internal static void EndFrame()
        {
            Array.Clear(Pressed);
            Array.Clear(Released);
        }

        internal static void Clear()
        {
            lock (Sync)
                Axes.Clear();
            Array.Clear(Held);
            EndFrame();
            current = new Touch[0];
            mouse = default;
        }
    }

    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        /// <summary>
        /// This counts from when this class's static fields are initialised, not from application
        /// start as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)Clock.Elapsed.TotalSeconds;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;

        public static int height { get; internal set; } = 720;

        public static float dpi { get; internal set; } = 96f;
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8
    }

    public class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }

        public Vector2 mousePosition { get; set; }

        public override string ToString() => "Event:" + type + "   Mouse: " + mousePosition;
    }
}
