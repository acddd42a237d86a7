/*
 * Vuforia tracking handler that shows or hides the child renderers and colliders and sets which
 * rotation, scale and move controllers may act. The Start method subscribes to the
 * TrackableBehaviour on the same object, and each state change sets the shared tracking flag. A
 * second flag, set through SetIsArEnabled, decides whether tracking changes may show or hide the
 * object and reset its pose. Controller lookups search children again on each call, include
 * inactive children and use only the first match.
 */
using dorrono.unity.Lib;
using UnityEngine;

namespace dorrono.unity.Vuforia {
    public class EnableableTrackableEventHandler : MonoBehaviour, global::Vuforia.ITrackableEventHandler {
        private global::Vuforia.TrackableBehaviour mTrackableBehaviour;
        private bool _isTrackingFound;
        /// <summary>
        /// AR starts enabled, so tracking events control visibility until SetIsArEnabled(false) is
        /// called.
        /// </summary>
        private bool _isArEnabled = true;

        /// <summary>
        /// Turning AR off shows the object; turning it on does not hide it even while tracking is
        /// lost.
        /// </summary>
        public void SetIsArEnabled(bool isArEnabled) {
            _isArEnabled = isArEnabled;

            if (!isArEnabled) ShowObject();

            var rotationController = GetComponentInChildren<ObjectRotationController>(true);
            var scaleController = GetComponentInChildren<ObjectScaleController>(true);
            var moveController = GetComponentInChildren<ObjectMoveController>(true);
            // With AR on and tracking found, X rotation and scale are locked and moving is
            // allowed; in every other case rotation and scale are free and moving is off.
            if (rotationController != null) rotationController.IsXRotationAllowed = !isArEnabled || !_isTrackingFound;
            if (scaleController != null) scaleController.IsScaleAllowed = !isArEnabled || !_isTrackingFound;
            if (moveController != null) moveController.IsMoveAllowed = isArEnabled && _isTrackingFound;

            // Resets happen only when the object is about to be locked onto a found target.
            if (isArEnabled && _isTrackingFound) {
                if (rotationController != null) rotationController.ResetXZRotation();
                if (scaleController != null) scaleController.ResetScale();
            }
        }

        /// <summary>
        /// Without a TrackableBehaviour on this object no state changes arrive, and both flags keep
        /// their start values.
        /// </summary>
        void Start() {
            mTrackableBehaviour = GetComponent<global::Vuforia.TrackableBehaviour>();
            if (mTrackableBehaviour) {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }

        public void OnTrackableStateChanged(global::Vuforia.TrackableBehaviour.Status previousStatus, global::Vuforia.TrackableBehaviour.Status newStatus) {
            // Detected, tracked and extended tracked all count as found; every other status counts
            // as lost.
            if (newStatus == global::Vuforia.TrackableBehaviour.Status.DETECTED
                || newStatus == global::Vuforia.TrackableBehaviour.Status.TRACKED
                || newStatus == global::Vuforia.TrackableBehaviour.Status.EXTENDED_TRACKED) {
                OnTrackingFound();
            } else {
                OnTrackingLost();
            }
        }

        /// <summary>
        /// Every step here is skipped while AR is off, so only the tracking flag and the log
        /// change.
        /// </summary>
        public void OnTrackingFound() {
            _isTrackingFound = true;

            if (_isArEnabled) ShowObject();     
            // X rotation and scale are locked and then reset, so the object takes the target's
            // pose and the user can only move it.
            if (_isArEnabled) AllowXRotation(false);
            if (_isArEnabled) ResetRotation();
            if (_isArEnabled) AllowScale(false);
            if (_isArEnabled) ResetScale();
            if (_isArEnabled) AllowMove(true);
            

            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
        }

        /// <summary>
        /// Hiding depends on AR being on, but the permissions below change in both cases, so lost
        /// tracking always frees rotation and scale and stops moving.
        /// </summary>
        private void OnTrackingLost() {
            _isTrackingFound = false;

            if (_isArEnabled) HideObject();
            AllowXRotation(true);
            AllowScale(true);
            AllowMove(false);

            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
        }

        public void ShowObject() {
            // Passing true includes components on inactive children, so those are switched too.
            var meshRenderers = GetComponentsInChildren<Renderer>(true);
            var meshColliders = GetComponentsInChildren<Collider>(true);

            foreach (var rendererComponent in meshRenderers) {
                rendererComponent.enabled = true;
            }

            foreach (var colliderComponent in meshColliders) {
                colliderComponent.enabled = true;
            }
        }

        private void HideObject() {
            var meshRenderers = GetComponentsInChildren<Renderer>(true);
            var meshColliders = GetComponentsInChildren<Collider>(true);

            foreach (var rendererComponent in meshRenderers) {
                rendererComponent.enabled = false;
            }

            foreach (var colliderComponent in meshColliders) {
                colliderComponent.enabled = false;
            }
        }

        private void ResetRotation() {
            var rotationController = GetComponentInChildren<ObjectRotationController>(true);
            if (rotationController != null) rotationController.ResetXZRotation();
        }

        private void ResetScale() {
            var scaleController = GetComponentInChildren<ObjectScaleController>(true);
            if (scaleController != null) scaleController.ResetScale();
        }

        private void AllowXRotation(bool allow) {
            var rotationController = GetComponentInChildren<ObjectRotationController>(true);
            if (rotationController != null) rotationController.IsXRotationAllowed = allow;
        }

        private void AllowScale(bool allow) {
            var scaleController = GetComponentInChildren<ObjectScaleController>(true);
            if (scaleController != null) scaleController.IsScaleAllowed = allow;
        }

        private void AllowMove(bool allow) {
            var moveController = GetComponentInChildren<ObjectMoveController>(true);
            if (moveController != null) moveController.IsMoveAllowed = allow;
        }
    }
}
