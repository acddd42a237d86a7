/*
 * Coroutine that imports an OBJ file into a Unity hierarchy. ObjImportService turns the file into
 * EoxObjects, and each one becomes a child GameObject with a MeshFilter and a MeshRenderer. When
 * the object has an MtlMaterial, the same MtlMaterialService also builds its material. Building is
 * spread across frames by a real-time budget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using dorrono.unity.Eox.Models;

namespace dorrono.unity.Eox {
    public class OBJLoader {
        /// <summary>
        /// Builds one child per mesh part under a new object named after the file and calls back
        /// once with it, or with (ex, null) on failure.
        /// </summary>
        public static IEnumerator LoadOBJFile(string filePath, bool showLiveBuilding, float nextYieldDelta, Action<Exception, GameObject> cb) {
            // Shared by the import and the material step below, so both use one instance.
            var mtlMaterialService = new MtlMaterialService();
            List<EoxObject> eoxObjects;
            try {
                eoxObjects = new ObjImportService { MtlMaterialService = mtlMaterialService }.CreatEoxObjects(filePath);
            }
            catch (Exception ex) {
                Debug.Log("OBJLoader.LoadOBJFile(): " + ex);
                cb(ex, null);
                yield break;
            }

            // The deadline is checked after each object, so at least one object is built per
            // frame. With nextYieldDelta 0.02, objects are built until 20 ms of real time pass;
            // the coroutine then waits a frame and opens a new 20 ms window.
            float nextYield = Time.realtimeSinceStartup + nextYieldDelta;
            GameObject parentObject = new GameObject(Path.GetFileNameWithoutExtension(filePath));
            // With showLiveBuilding false the parent stays inactive, which hides the half-built
            // model until it is activated after the loop.
            parentObject.SetActive(showLiveBuilding);
            foreach (EoxObject eoxObject in eoxObjects) {
                try {
                    GameObject childObject = new GameObject(eoxObject.Id);
                    childObject.transform.parent = parentObject.transform;
                    childObject.AddComponent<MeshFilter>().mesh = eoxObject.Geometry;
                    MeshRenderer meshRenderer = childObject.AddComponent<MeshRenderer>();
                    if (eoxObject.MtlMaterial != null) {
                        meshRenderer.material = mtlMaterialService.CreateMaterial(eoxObject.MtlMaterial);
                    }
                }
                catch (Exception ex) {
                    Debug.Log("OBJLoader.LoadOBJFile(): " + ex);
                    // Removes the partly built parent, with its children, before reporting the
                    // error.
                    UnityEngine.Object.Destroy(parentObject);
                    cb(ex, null);
                    yield break;
                }
                if (nextYield < Time.realtimeSinceStartup) {
                    yield return null;
                    nextYield = Time.realtimeSinceStartup + nextYieldDelta;
                }
            }
            parentObject.SetActive(true);
            cb(null, parentObject);
        }
    }
}
