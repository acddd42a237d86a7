/*
 * Makes its GameObject the TargetManager's CurrentTarget whenever the TrackableBehaviour on the
 * same object reports TRACKED. Start registers the component as that behaviour's event handler;
 * without a TrackableBehaviour, no state changes arrive.
 */
using UnityEngine;
using Vuforia;

namespace dorrono.unity.Vuforia
{
    /// <summary>
    /// A custom handler that implements the ITrackableEventHandler interface.
    /// 
    /// sets this object as the current target when it is tracked
    /// </summary>
    public class CurrentTargetTrackableEventHandler : MonoBehaviour,
                                                ITrackableEventHandler
    {
        private TrackableBehaviour m_TrackableBehaviour;

        private void Start()
        {
            GameObject target = TargetManager.Instance.CurrentTarget;
            // A missing current target is only logged, and registration still goes ahead.
            if(target == null)
            {
                Debug.LogError("CurrentTargetTrackableEventHandler.Start(): No CurrentTarget");
            }
            m_TrackableBehaviour = GetComponent<TrackableBehaviour>();
            // A Unity object converts to false when GetComponent found nothing.
            if (m_TrackableBehaviour)
            {
                m_TrackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }

        public void OnTrackableStateChanged(
                                        TrackableBehaviour.Status previousStatus,
                                        TrackableBehaviour.Status newStatus)
        {
            // Only TRACKED changes the current target; any other status, such as lost tracking,
            // leaves it unchanged.
            if (newStatus == TrackableBehaviour.Status.TRACKED )
            {
                TargetManager.Instance.CurrentTarget = this.gameObject;
            }
        }
    }
}
