/*
 * Colors a status button from the tracking status of the trackable on this object. It subscribes
 * to that TrackableBehaviour in Start and reacts only while this object is TargetManager's current
 * target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dorrono.unity.Vuforia {
    public class TrackingStateAmpelController : MonoBehaviour, global::Vuforia.ITrackableEventHandler {
        public Button Ampel;

        private global::Vuforia.TrackableBehaviour _trackableBehaviour;

        private void Start() {
            _trackableBehaviour = GetComponent<global::Vuforia.TrackableBehaviour>();
            if (_trackableBehaviour) {
                _trackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }

        public void OnTrackableStateChanged(global::Vuforia.TrackableBehaviour.Status previousStatus, global::Vuforia.TrackableBehaviour.Status newStatus) {
            // Reading CurrentTarget may run the default target search on first use.
            if (Ampel != null && TargetManager.Instance.CurrentTarget == gameObject) {
                // Tracked gives a pure green color, extended tracked green plus red, and every
                // other status pure red; the button's object must carry an Image.
                if (newStatus == global::Vuforia.TrackableBehaviour.Status.TRACKED) {
                    Ampel.GetComponent<Image>().color = new Color(0, 255, 0);
                }
                else if (newStatus == global::Vuforia.TrackableBehaviour.Status.EXTENDED_TRACKED) {
                    Ampel.GetComponent<Image>().color = new Color(255, 255, 0);
                }
                else {
                    Ampel.GetComponent<Image>().color = new Color(255, 0, 0);
                }
            }
        }

        /// <summary>
        /// Activates or deactivates the button's object; the default argument of true shows it.
        /// </summary>
        public void Show(bool show = true) {
            if (Ampel != null) {
                Ampel.gameObject.SetActive(show);
            }
        }
    }
}
