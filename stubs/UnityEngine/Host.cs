// Stand-in only, not Unity API: the host side that the player and the tests call to run frames and feed input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static float DeltaTime { get; set; } = 1f / 30f;

        public static IEnumerable<GameObject> RootObjects => Scene.Roots();

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetPersistentDataPath(string path) => Application.persistentDataPath = path;

        public static void SetMousePosition(Vector3 position) => Input.SetMouse(position);

        public static void SetMouseButton(int button, bool down) => Input.SetButton(button, down);

        public static void SetAxis(string name, float value) => Input.SetAxis(name, value);

        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);

        /// <summary>
        /// Unlike Unity's player loop, no FixedUpdate or other physics step runs here; each frame
        /// only sends Start, Update and LateUpdate, then resumes coroutines.
        /// </summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            Time.deltaTime = DeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            var behaviours = Scene.Components<MonoBehaviour>(Scene.LiveObjects(), false);
            foreach (var b in behaviours)
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Messages.Send(b, "Start");
                }
            }
            foreach (var b in behaviours)
            {
                if (b.started && Runs(b))
                    Messages.Send(b, "Update");
            }
            foreach (var b in behaviours)
            {
                if (b.started && Runs(b))
                    Messages.Send(b, "LateUpdate");
            }
            // Coroutines resume here only after every LateUpdate has run, whereas Unity resumes
            // those that yield null between Update and LateUpdate.
            Coroutines.ResumeFrame();
            Coroutines.ResumeEndOfFrame();
            Scene.FlushDestroys();
            Input.EndFrame();
        }

        public static void Reset()
        {
            for (int pass = 0; pass < 8 && Scene.Roots().Length > 0; pass++)
            {
                foreach (var root in Scene.Roots())
                    Scene.DestroyNow(root);
            }
            Scene.FlushDestroys(true);
            Coroutines.Clear();
            Input.Clear();
            Event.current = null;
            EventSystems.EventSystem.current = null;
        }

        private static bool Runs(MonoBehaviour b) => !b.destroyed && b.awoken && b.isEnabled && b.go.live;
    }

    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> Cache = new ConcurrentDictionary<(Type, string), MethodInfo>();

        internal static void Send(Component target, string message)
        {
            if (target is not MonoBehaviour)
                return;
            var method = Cache.GetOrAdd((target.GetType(), message), key => Find(key.Item1, key.Item2));
            if (method == null)
                return;
            try
            {
                if (method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null) is System.Collections.IEnumerator routine)
                    ((MonoBehaviour)target).StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                        return m;
                }
            }
            return null;
        }
    }
}
