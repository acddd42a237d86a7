/*
 * Lazily created single instance that holds the current target object.
 */
using UnityEngine;

namespace dorrono.unity.Vuforia {
    public class TargetManager {
        private static TargetManager _instance;
        private GameObject _currentTarget;

        public static TargetManager GetInstance() {
            if (_instance == null) _instance = new TargetManager();

            return _instance;
        }

        public static TargetManager Instance => GetInstance();

        public GameObject CurrentTarget {
            // When no target is set, the first object found with a
            // CurrentTargetTrackableEventHandler is used and cached; setting null makes the next
            // read search again.
            get { return _currentTarget ?? (_currentTarget = GetDefaultTarget()); }
            set { _currentTarget = value; }
        }

        private GameObject GetDefaultTarget() {
            var defaultTarget = Object.FindObjectOfType<CurrentTargetTrackableEventHandler>();
            return defaultTarget.gameObject;
        }
    }
}
