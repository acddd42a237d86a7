// Stand-in for the Vuforia AR SDK: no camera and no tracking; the host sets each trackable's status.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NO_POSE,
            UNKNOWN,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        [SerializeField] private string mTrackableName = "ImageTarget";
        private readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public string TrackableName
        {
            get => mTrackableName;
            set => mTrackableName = value;
        }

        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
        {
            lock (handlers)
            {
                if (!handlers.Contains(trackableEventHandler))
                    handlers.Add(trackableEventHandler);
            }
        }

        public bool UnregisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
        {
            lock (handlers)
                return handlers.Remove(trackableEventHandler);
        }

        public void SetStatus(Status status)
        {
            var previous = CurrentStatus;
            if (previous == status)
                return;
            CurrentStatus = status;
            ITrackableEventHandler[] snapshot;
            lock (handlers)
                snapshot = handlers.ToArray();
            foreach (var handler in snapshot)
            {
                if (handler is UnityEngine.Object obj && obj == null)
                    continue;
                try
                {
                    handler.OnTrackableStateChanged(previous, status);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }
    }

    /// <summary>
    /// In this stub VuforiaBehaviour is an empty MonoBehaviour, unlike the Vuforia SDK class, which
    /// carries camera and tracking members.
    /// </summary>
    public class VuforiaBehaviour : MonoBehaviour
    {
    }
}
