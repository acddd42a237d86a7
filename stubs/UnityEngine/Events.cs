// Stand-in for Unity's UnityEngine.Events: runtime listeners only, no persistent (inspector) calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        internal void Add(Delegate listener)
        {
            lock (listeners)
                listeners.Add(listener);
        }

        internal void Remove(Delegate listener)
        {
            lock (listeners)
                listeners.Remove(listener);
        }

        internal Delegate[] Snapshot()
        {
            lock (listeners)
                return listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            lock (listeners)
                listeners.Clear();
        }

        /// <summary>
        /// Always 0 here, whereas Unity counts the listeners set in the inspector.
        /// </summary>
        public int GetPersistentEventCount() => 0;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Snapshot())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot())
            {
                call(arg0);
            }
        }
    }
}
