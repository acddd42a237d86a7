/*
 * While the object is selected in the editor, draws a white wire sphere around its renderer
 * bounds, using the bounds center and the length of the extents as the radius.
 */
using UnityEngine;

namespace dorrono.unity.Lib{
    public class ExampleClass : MonoBehaviour {
        public Renderer rend;
        /// <summary>
        /// The renderer is fetched again every frame.
        /// </summary>
        void Update() {
            rend = GetComponent<Renderer>();
        }

        void OnDrawGizmosSelected() {
            if (rend == null) {
                rend = GetComponent<Renderer>();
            }
            Vector3 center = rend.bounds.center;
            float radius = rend.bounds.extents.magnitude;
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(center, radius);
        }
    }
}
