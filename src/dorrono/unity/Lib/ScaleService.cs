/*
 * Positions the main camera and computes scale factors from an object's combined renderer bounds
 * so that the object fits the camera's view. Focus moves the camera, or its parent when it sits
 * under Vuforia, to a fixed position and aims it at the object's last child. GetOptScale and
 * GetAspectScale return the factor that makes the object's half-size match half the visible height
 * or width at its distance from the camera.
 */
using UnityEngine;

namespace dorrono.unity.Lib{
    public class ScaleService {

        public void Focus(GameObject obj) {
            GameObject cameraObject = null;

            if(Camera.main != null) {
                cameraObject = Camera.main.gameObject;
            }

            // When the camera sits under a VuforiaBehaviour, its parent is moved instead, so the
            // camera keeps its local offset within that parent.
            if (cameraObject != null && cameraObject.GetComponentInParent<global::Vuforia.VuforiaBehaviour>() != null) {
                cameraObject = cameraObject.transform.parent.gameObject;
            }

            if (cameraObject != null) {
                cameraObject.transform.position = new Vector3(0.0f, 200.0f, -2000.0f);
                cameraObject.transform.rotation = Quaternion.identity;

                // The camera aims at the last child, not at the object itself, so the object needs
                // at least one child.
                cameraObject.transform.LookAt(obj.transform.GetChild(obj.transform.childCount - 1), Vector3.up);
            }
        }

        public void ScaleAllFirstChild(GameObject obj) {
            var c = obj.transform.GetChild(obj.transform.childCount - 1);
            ScaleOpt(c.gameObject);
        }

        public void ScaleOpt(GameObject obj) {

            if (obj == null) {
                return;
            }

            float scale = GetOptScale(obj);

            obj.transform.localScale *= scale;
        }

        public float GetOptScale(GameObject obj) {

            if (obj == null) {
                return 1.0f;
            }

            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
            // Starting from the first renderer's bounds keeps the world origin out of the box.
            Bounds combinedBounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds();

            foreach (Renderer r in renderers) {
                combinedBounds.Encapsulate(r.bounds);
            }

            Vector3 sizes = combinedBounds.size;
            Camera cam = Camera.main;
            float sizesMax = Mathf.Max(sizes.x, Mathf.Max(sizes.y, sizes.z));

            // Works with half sizes. Example: a 2-unit object 10 units away gives objSize 1 and
            // distance 9; at a 60 degree field of view, tan(30°) * 9 ≈ 5.2, so the factor is about
            // 5.2.
            float objSize = sizesMax / 2.0f;
            float distance = Vector3.Distance(obj.transform.position, cam.transform.position);
            distance -= objSize;

            // fieldOfView is the vertical angle in degrees; this converts half of it to radians.
            float fov = cam.fieldOfView * Mathf.PI / 360.0f;
            float vHeight = Mathf.Tan(fov) * distance;
            return vHeight / objSize;

        }

        public float GetAspectScale(GameObject obj) {

            if (obj == null) {
                return 1.0f;
            }

            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
            Bounds combinedBounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds();

            foreach (Renderer r in renderers) {
                combinedBounds.Encapsulate(r.bounds);
            }

            Vector3 sizes = combinedBounds.size;

            // Both sides divide by sizes.y, so this reduces to Screen.width < Screen.height; a
            // portrait screen therefore fits the object's width.
            bool isHorizontal = Screen.width / sizes.y < Screen.height / sizes.y;

            Camera cam = Camera.main;

            float objSize = (isHorizontal ? sizes.x : sizes.y) / 2.0f;

            float distance = Vector3.Distance(obj.transform.position, cam.transform.position);
            // The distance is reduced by half the object's depth rather than by half its largest
            // side.
            distance -= sizes.z / 2.0f;

            float fov = cam.fieldOfView * Mathf.PI / 360.0f;
            if (isHorizontal) {
                // Fitting the width takes the horizontal half-angle.
                fov = Mathf.Atan(Mathf.Tan(fov) * cam.aspect);
            }
            float vHeight = Mathf.Tan(fov) * distance;
            return vHeight / objSize;

        }

    }
}
