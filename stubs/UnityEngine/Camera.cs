// Stand-in for Unity's UnityEngine (Camera): only what the project's scripts use; a projection on Screen's size, no rendering.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        /// <summary>
        /// Read-only here and always the whole screen's ratio; Unity's Camera.aspect can also be
        /// set and by default follows the camera's pixel rect.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (var go in Scene.LiveObjects())
                {
                    if (go.tag != "MainCamera")
                        continue;
                    foreach (var c in Scene.ComponentsOf(go))
                    {
                        if (c is Camera camera && camera.enabled)
                            return camera;
                    }
                }
                return null;
            }
        }

        private float HalfHeight(float depth) => orthographic ? orthographicSize : depth * MathF.Tan(fieldOfView * MathF.PI / 360f);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfHeight = HalfHeight(local.z);
            float halfWidth = halfHeight * aspect;
            return new Vector3(Screen.width * 0.5f * (1f + local.x / halfWidth), Screen.height * 0.5f * (1f + local.y / halfHeight), local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var t = transform;
            float halfHeight = HalfHeight(position.z);
            float halfWidth = halfHeight * aspect;
            var local = new Vector3((position.x / (Screen.width * 0.5f) - 1f) * halfWidth, (position.y / (Screen.height * 0.5f) - 1f) * halfHeight, position.z);
            return t.position + t.rotation * local;
        }
    }
}
