/*
 * Turns the Camera object toward the Target object when a trackable moves into a non-tracked
 * status. It subscribes to the TrackableBehaviour on the same object in Start. Camera and Target
 * must be assigned, since both are used without a null check.
 */
using UnityEngine;

namespace dorrono.unity.Vuforia {
    public class NoTrackingLookAtController : MonoBehaviour, global::Vuforia.ITrackableEventHandler {
        public GameObject Camera;
        public GameObject Target;

        private global::Vuforia.TrackableBehaviour _trackableBehaviour;

        private void Start() {
            _trackableBehaviour = GetComponent<global::Vuforia.TrackableBehaviour>();
            if (_trackableBehaviour) {
                _trackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }

        public void OnTrackableStateChanged(global::Vuforia.TrackableBehaviour.Status previousStatus, global::Vuforia.TrackableBehaviour.Status newStatus) {
            if (newStatus == global::Vuforia.TrackableBehaviour.Status.DETECTED
                || newStatus == global::Vuforia.TrackableBehaviour.Status.TRACKED
                || newStatus == global::Vuforia.TrackableBehaviour.Status.EXTENDED_TRACKED) {
                // Statuses that count as tracked leave the camera untouched.
                return;
            }
            // The change from NO_POSE to UNKNOWN is ignored; any other change into an untracked
            // status turns the camera.
            if (previousStatus == global::Vuforia.TrackableBehaviour.Status.NO_POSE && newStatus == global::Vuforia.TrackableBehaviour.Status.UNKNOWN) {
                return;
            }

            Camera.transform.LookAt(Target.transform);
        }
    }
}
