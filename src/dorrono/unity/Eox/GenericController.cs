/*
 * Loads a 3D model from a link, builds it under this object and hands it to the other controllers
 * on the same GameObject. Load picks the EOX or OBJ route from the link. A cache service turns the
 * link into a local file path, and the model is then built either by the LoadEox coroutine or
 * through OBJLoader. It is centred over this object and reported through an (error, loaded)
 * callback. Each async step keeps the _loadCount value from its start, and Clear bumps it, so a
 * load overtaken by Clear or a newer Load destroys its result instead of showing it. Built parts
 * are kept in _children by their model data so ChangeMaterial can later swap materials by class,
 * and the services are created on first use unless a setter supplies them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using dorrono.unity.CircleMenu;
using dorrono.unity.Eox.Models;
using dorrono.unity.Lib;
using dorrono.unity.Obj;
using UnityEngine;


namespace dorrono.unity.Eox {
    public class GenericController : MonoBehaviour {
        public GameObject EmptyPrefab;
        public GameObject GenericObject;
        private MtlMaterialService _mtlMaterialService;

        /// <summary>
        /// The first read creates the material service, and EoxImportService and ObjImportService
        /// copy this property when they are first created, so they share one material registry and
        /// cache with ChangeMaterial unless a setter swaps one afterwards.
        /// </summary>
        public MtlMaterialService MtlMaterialService {
            get {
                return _mtlMaterialService ?? (_mtlMaterialService = new MtlMaterialService());
            }
            set {
                _mtlMaterialService = value;
            }
        }

        private EoxImportService _eoxImportService;

        public EoxImportService EoxImportService {
            get {
                return _eoxImportService ?? (_eoxImportService = new EoxImportService {
                        MtlMaterialService = MtlMaterialService
                    });
            }
            set {
                _eoxImportService = value;
            }
        }

        private EoxRemote.EoxRemoteCacheService _eoxRemoteCacheService;

        public EoxRemote.EoxRemoteCacheService EoxRemoteCacheService {
            get {
                return _eoxRemoteCacheService ?? (_eoxRemoteCacheService = new EoxRemote.EoxRemoteCacheService());
            }
            set {
                _eoxRemoteCacheService = value;
            }
        }

        private string _currFilePath;

        /// <summary>
        /// Load generation: each async step copies it when it starts and drops its result if Clear
        /// has bumped it since.
        /// </summary>
        private int _loadCount;

        private ObjImportService _objImportService;

        public ObjImportService ObjImportService {
            get {
                return _objImportService ?? (_objImportService = new ObjImportService {
                        MtlMaterialService = MtlMaterialService
                    });
            }
            set {
                _objImportService = value;
            }
        }

        private EoxRemote.ObjRemoteCacheService _objRemoteCacheService;

        public EoxRemote.ObjRemoteCacheService ObjRemoteCacheService {
            get {
                return _objRemoteCacheService ?? (_objRemoteCacheService = new EoxRemote.ObjRemoteCacheService());
            }
            set {
                _objRemoteCacheService = value;
            }
        }

        private CallbackWrapperService _callbackWrapperService;

        public CallbackWrapperService CallbackWrapperService {
            get {
                return _callbackWrapperService ?? (_callbackWrapperService = new CallbackWrapperService());
            }
            set {
                _callbackWrapperService = value;
            }
        }

        private int _scaleObj = 1000;

        /// <summary>
        /// Maps each part's model data to its GameObject so ChangeMaterial can find parts by
        /// MatClass; both loaders fill it and Clear empties it.
        /// </summary>
        private Dictionary<EoxObject, GameObject> _children = new Dictionary<EoxObject, GameObject>();
        // Use this for initialization

        private void Start() {
        }

        // Update is called once per frame
        private void Update() {
        }

        /// <summary>
        /// Reports (error, loaded) through cb; loaded is false when the same link is already shown,
        /// the link ends in neither .eox nor .obj, or a later link replaced it before it was built,
        /// and these cases give no error.
        /// </summary>
        public void Load(string filePath, Action<Exception, bool> cb) {
            transform.localScale = new Vector3(1,1,1);
            Debug.Log("GenericController.Load(): " + filePath);
            // Skips reloading the model already shown; _currFilePath is set only after a
            // successful load and forgotten by Clear, so a failed link is tried again next time.
            if (string.Equals(_currFilePath, filePath)) {
                cb(null, false);
                return;
            }
            Clear();
            // The patterns are not anchored to the end, so a link with .eox anywhere in it, such
            // as a.eox?x=1, takes the EOX branch, which is tried before the OBJ one.
            if (Regex.Match(filePath, @".*\.eox").Success) {
                LoadEoxRemote(filePath, (ex, b) => {
                    // Rethrowing sends the loader's error into the catch below, so cb receives it
                    // from one place.
                    try {
                        if (ex != null) {
                            throw ex;
                        }
                        if (!b) {
                            cb(null, false);
                            return;
                        }
                        // Only EOX models are mirrored on X; the scale reset at the start of Load
                        // keeps the mirror from carrying over to the next model.
                        transform.localScale = new Vector3(-1,1,1);
                        _currFilePath = filePath;
                        Focus();
                        cb(ex, b);
                    } catch (Exception exx) {
                        cb(exx, b);
                    }
                });
            } else if (Regex.Match(filePath, @".*\.obj").Success) {
                LoadObjRemote(filePath, (ex, b) => {
                    try {
                        if (ex != null) {
                            throw ex;
                        }
                        if (!b) {
                            cb(null, false);
                            return;
                        }
                        _currFilePath = filePath;
                        Focus();
                        cb(ex, b);
                    } catch (Exception exx) {
                        cb(exx, b);
                    }
                });
            } else {
                cb(null, false);
            }
        }

        private void LoadObjRemote(string fileUrl, Action<Exception, bool> cb) {
            // Chain: GetCache yields a local path, the generation is checked, then LoadObj builds
            // the model and checks again once its coroutine ends.
            var load = _loadCount;
            ObjRemoteCacheService.GetCache(fileUrl, CallbackWrapperService.WrapDispatcher<string>((ex2, path) => {
                try {
                    if (ex2 != null) {
                        throw ex2;
                    }
                    if (load != _loadCount) {
                        cb(null, false);
                        return;
                    }
                    LoadObj(path, cb);
                } catch (Exception ex) {
                    cb(ex, false);
                }
            }, true));
        }

        /// <summary>
        /// Public entry for a local OBJ file; a loader error goes to cb, and a Clear or another load
        /// before the model is built drops it.
        /// </summary>
        public void LoadObj(string filePath, Action<Exception, bool> cb) {
            var load = _loadCount;
            // The whole OBJ model is stored in _children under this one blank EoxObject, whose
            // MatClass is null, so ChangeMaterial matches it only when varName is null.
            var eoxObject = new EoxObject();
            var showLiveBuilding = SettingsController.GetInstance().Settings.ShowLiveBuilding;
            var nextYieldDelta = SettingsController.GetInstance().Settings.NextYieldDelta;
            StartCoroutine(OBJLoader.LoadOBJFile(filePath, showLiveBuilding, nextYieldDelta, (err, parentObject) => {
                if (err != null) {
                    cb(err, false);
                    return;
                }
                // OBJLoader has already built the model by now, so a superseded load must destroy
                // it here to leave nothing behind in the scene.
                if (load != _loadCount) {
                    Destroy(parentObject);
                    cb(null, false);
                    return;
                }
                _children[eoxObject] = parentObject;
                parentObject.transform.parent = gameObject.transform;

                // Starting from a part's bounds keeps the origin out of them.
                var renderers = parentObject.GetComponentsInChildren<Renderer>();
                var combinedBounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds();
                foreach (Renderer childRenderer in renderers) {
                    combinedBounds.Encapsulate(childRenderer.bounds);
                    // Each part gets its own BoxCollider, which Unity fits to that part's mesh.
                    childRenderer.gameObject.AddComponent<BoxCollider>();
                }
                // Moving each renderer by the full offset and then the parent back down by its Y
                // centres the model on X and Z while keeping its height.
                var translateVec = transform.position - combinedBounds.center;
                foreach (Renderer childRenderer in renderers) {
                    childRenderer.gameObject.transform.position += translateVec;
                }
                // With this object at (0,0,0) and the bounds centred at (2,5,-1), translateVec is
                // (-2,-5,1); the parts move to be centred on the origin, then the parent moves up
                // 5, leaving the centre at (0,5,0).
                parentObject.transform.position += new Vector3(0, -translateVec.y, 0);

                ChangeGenericObject(parentObject);
                cb(null, true);
            }));
        }

        private void LoadEoxRemote(string fileUrl, Action<Exception, bool> cb) {
            // Same chain as LoadObjRemote, except that the build runs in the LoadEox coroutine,
            // which also checks the generation between frames.
            var load = _loadCount;
            EoxRemoteCacheService.GetCache(fileUrl, CallbackWrapperService.WrapDispatcher<string>((ex2, path) => {
                try {
                    if (ex2 != null) {
                        throw ex2;
                    }
                    if (load != _loadCount) {
                        cb(null, false);
                        return;
                    }
                    StartCoroutine(LoadEox(path, cb));
                } catch (Exception ex) {
                    cb(ex, false);
                }
            }, true));
        }

        /// <summary>
        /// Spreads object creation over several frames, yielding after about 0.2 s of real time so
        /// the app keeps drawing during large loads. A part that fails, or a Clear or another load
        /// meanwhile, destroys what was built and reports through cb.
        /// </summary>
        private IEnumerator LoadEox(string filePath, Action<Exception, bool> cb) {
            var load = _loadCount;
            var showLiveBuilding = SettingsController.GetInstance().Settings.ShowLiveBuilding;
            float nextYieldDelta = 0.2f;
            float nextYield = Time.realtimeSinceStartup + nextYieldDelta;
            var basePath = Path.GetDirectoryName(filePath);
            Bounds combinedBounds = new Bounds();
            bool hasBounds = false;
            // With ShowLiveBuilding off, the root stays inactive, so the parts appear only when
            // SetActive(true) runs at the end; with it on, they appear as they are created.
            GameObject parentObject = new GameObject(Path.GetFileName(filePath));
            parentObject.SetActive(showLiveBuilding);
            List<EoxObject> eoxObjects;
            // C# forbids yield return inside a try that has a catch, so parsing gets its own try
            // and the loop below keeps its yield outside the try.
            try {
                eoxObjects = EoxImportService.CreatEoxObjects(filePath);
            } catch (Exception ex) {
                Destroy(parentObject);
                cb(ex, false);
                yield break;
            }
            foreach (EoxObject eoxObject in eoxObjects) {
                try {
                    // A part position of (0.002, 0, -0.001) places the part at (2, 0, -1), and the
                    // line after scales it 1000 times on each axis.
                    Vector3 position = new Vector3(
                        eoxObject.Position.x * _scaleObj,
                        eoxObject.Position.y * _scaleObj,
                        eoxObject.Position.z * _scaleObj);
                    var childObject = Instantiate(
                        EmptyPrefab,
                        position,
                        eoxObject.Rotation);
                    childObject.transform.localScale = new Vector3(_scaleObj, _scaleObj, _scaleObj);
                    childObject.name = eoxObject.Id;
                    childObject.transform.parent = parentObject.transform;

                    // Parts enter _children as they are built; a failing part clears the whole map
                    // along with the root.
                    _children[eoxObject] = childObject;
                    MeshFilter meshFilter = childObject.GetComponent<MeshFilter>();
                    meshFilter.mesh = eoxObject.Geometry;
                    MeshRenderer meshRender = childObject.GetComponent<MeshRenderer>();
                    meshRender.material = MtlMaterialService.CreateMaterial(eoxObject.MtlMaterial);
                    Renderer renderer = childObject.GetComponent<Renderer>();
                    // Starting from the first part's bounds keeps the origin out of them.
                    if (!hasBounds) {
                        combinedBounds = renderer.bounds;
                        hasBounds = true;
                    }
                    combinedBounds.Encapsulate(renderer.bounds);
                } catch (Exception ex) {
                    Destroy(parentObject);
                    _children.Clear();
                    cb(ex, false);
                    yield break;
                }
                if (nextYield < Time.realtimeSinceStartup) {
                    nextYield = Time.realtimeSinceStartup + nextYieldDelta;
                    // Unity treats a yielded float like null and resumes on the next frame; the
                    // value is not a wait time.
                    yield return nextYield;
                    // The generation only needs checking after a yield, because Clear cannot run
                    // on the main thread while the coroutine holds the frame.
                    if (load != _loadCount) {
                        Destroy(parentObject);
                        cb(null, false);
                        yield break;
                    }
                }
            }
            // The root joins this object only once complete, so Explode and other child searches
            // from this object never see a half-built model.
            parentObject.transform.parent = gameObject.transform;

            var translateVec = transform.position - combinedBounds.center;
            // The parent may still be hidden, so hidden parts are included.
            foreach (Renderer childRenderer in parentObject.GetComponentsInChildren<Renderer>(true)) {
                childRenderer.gameObject.transform.position += translateVec;
            }
            parentObject.transform.position += new Vector3(0, -translateVec.y, 0);

            parentObject.SetActive(true);
            ChangeGenericObject(parentObject);
            cb(null, true);
        }

        /// <summary>
        /// Points GenericObject, which Clear later destroys, and each sibling controller found on
        /// this GameObject at the new model; an absent controller is skipped.
        /// </summary>
        private void ChangeGenericObject(GameObject genericObject) {
            GenericObject = genericObject;
            var rotationController = gameObject.GetComponent<ObjectRotationController>();
            if (rotationController != null) {
                rotationController.ToRotate = genericObject;
            }
            var objectScaleController = gameObject.GetComponent<ObjectScaleController>();
            if (objectScaleController != null) {
                objectScaleController.ToScaleProp = genericObject;
            }
            var objectMoveController = gameObject.GetComponent<ObjectMoveController>();
            if (objectMoveController != null) {
                objectMoveController.ToMoveProp = genericObject;
            }
            var lookAtController = gameObject.GetComponent<LookAtController>();
            if (lookAtController != null) {
                lookAtController.ObjectOfInterest = genericObject;
            }
            var objectResetController = gameObject.GetComponent<ObjectResetController>();
            if (objectResetController != null) {
                objectResetController.ToResetProp = genericObject;
            }
        }

        /// <summary>
        /// Forgets the part map and the shown link together with the model, so ChangeMaterial after
        /// Clear changes nothing, and makes a load still running drop its model.
        /// </summary>
        public void Clear() {
            if (GenericObject != null) {
                Destroy(GenericObject);
                GenericObject = null;
            }
            _children.Clear();
            _currFilePath = null;
            // A load that captured 3 sees 4 after this call, so its next check fails and it
            // discards its model.
            _loadCount++;
        }

        /// <summary>
        /// The id must already be registered in MtlMaterialService, because the string overload
        /// indexes its dictionary, which throws for an unknown id. The one cached Material is then
        /// shared by every part whose MatClass equals varName.
        /// </summary>
        public void ChangeMaterial(string varName, string id) {
            var material = MtlMaterialService.CreateMaterial(id);
            if (material == null) {
                throw new Exception("TODO");
            }
            foreach (KeyValuePair<EoxObject, GameObject> kvp in _children) {
                if (string.Equals(kvp.Key.MatClass, varName)) {
                    var meshRender = kvp.Value.GetComponent<MeshRenderer>();
                    meshRender.material = material;
                }
            }
        }

        /// <summary>
        /// Pushes every part outward by 0.6 of its world position, measured from the world origin
        /// rather than the model centre: a part at (10,0,-5) goes to (16,0,-8), and each further
        /// call multiplies by 1.6 again.
        /// </summary>
        public void Explode() {
            var renderers = gameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer childRenderer in renderers) {
                var offset = new Vector3(
                    childRenderer.gameObject.transform.position.x * 0.6f,
                    childRenderer.gameObject.transform.position.y * 0.6f,
                    childRenderer.gameObject.transform.position.z * 0.6f);
                childRenderer.gameObject.transform.position += offset;
            }
        }

        public void Focus() {
            // Any ToggleCameraController in the scene is used; with none, nothing happens.
            var tcc = FindObjectOfType<ToggleCameraController>();
            if (tcc != null) {
                tcc.Focus();
            }
        }
    }
}
