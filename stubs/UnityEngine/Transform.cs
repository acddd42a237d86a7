// Stand-in for Unity's UnityEngine (Transform and RectTransform): only what the project's scripts use; no renderer, GPU or window.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps local position, rotation and scale in fields and derives world values on each call by
    /// walking up the parent chain; the hierarchy lists are read and changed under the Scene.Sync
    /// lock.
    /// </summary>
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTf;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => lp;
            set => lp = value;
        }

        public Quaternion localRotation
        {
            get => lr;
            set => lr = value;
        }

        public Vector3 localScale
        {
            get => ls;
            set => ls = value;
        }

        public Vector3 localEulerAngles
        {
            get => lr.eulerAngles;
            set => lr = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentTf is null ? lp : parentTf.TransformPoint(lp);
            set => lp = parentTf is null ? value : parentTf.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTf is null ? lr : parentTf.rotation * lr;
            set => lr = parentTf is null ? value : Quaternion.Inverse(parentTf.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// Multiplies scales component by component up the chain, ignoring rotation, so it can
        /// differ from Unity's value under rotated, non-uniformly scaled parents.
        /// </summary>
        public Vector3 lossyScale => parentTf is null ? ls : Multiply(parentTf.lossyScale, ls);

        public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);

        public Vector3 right => rotation * new Vector3(1f, 0f, 0f);

        public Vector3 up => rotation * new Vector3(0f, 1f, 0f);

        public Transform parent
        {
            get => parentTf;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                lock (Scene.Sync)
                {
                    var t = this;
                    while (t.parentTf is not null)
                    {
                        t = t.parentTf;
                    }
                    return t;
                }
            }
        }

        public int childCount
        {
            get
            {
                lock (Scene.Sync)
                    return children.Count;
            }
        }

        public Transform GetChild(int index)
        {
            lock (Scene.Sync)
            {
                if (index < 0 || index >= children.Count)
                    throw new IndexOutOfRangeException("Transform child out of bounds");
                return children[index];
            }
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            lock (Scene.Sync)
            {
                if (ReferenceEquals(parent, parentTf) || destroyed)
                    return;
                for (var t = parent; t is not null; t = t.parentTf)
                {
                    if (ReferenceEquals(t, this))
                    {
                        Debug.LogError("SetParent: a transform cannot become a child of itself or of its descendants");
                        return;
                    }
                }
                Scene.Detach(this);
                Scene.Attach(this, parent);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = parentTf is null ? worldScale : Divide(worldScale, parentTf.lossyScale);
            }
            Scene.Refresh(go);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = lp + lr * Multiply(ls, point);
            return parentTf is null ? local : parentTf.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = parentTf is null ? point : parentTf.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(lr) * (p - lp), ls);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void LookAt(Transform target) => LookAt(target.position, new Vector3(0f, 1f, 0f));

        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, new Vector3(0f, 1f, 0f));

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - position;
            if (direction.x != 0f || direction.y != 0f || direction.z != 0f)
                rotation = Quaternion.LookRotation(direction, worldUp);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
                lr = lr * q;
            else
                rotation = q * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
        }

        internal static Vector3 Multiply(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        internal static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        /// <summary>
        /// Just the local x and y; anchors and pivot are not modelled, unlike Unity, where they
        /// shift this value.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(lp.x, lp.y);
            set => lp = new Vector3(value.x, value.y, lp.z);
        }

        /// <summary>
        /// Always centred on the origin with size sizeDelta, as if the pivot were centred and the
        /// anchors met; Unity's rect also follows pivot and anchors.
        /// </summary>
        public Rect rect => new Rect(-m_SizeDelta.x / 2f, -m_SizeDelta.y / 2f, m_SizeDelta.x, m_SizeDelta.y);
    }
}
