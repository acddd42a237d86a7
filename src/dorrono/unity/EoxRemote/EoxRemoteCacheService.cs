/*
 * Caches a remote .eox file and the files it names under a folder keyed by its URL. A cached .eox
 * is returned at once. Otherwise the .eox is downloaded to disk, its XML is read for geometry
 * paths and material maps, and those names go with the caller's callback to
 * ObjRemoteCacheService.CopySubFiles. The lazily created ObjRemoteCacheService also supplies the
 * key, the local file path and the request service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using dorrono.unity.Request;
using dorrono.unity.Lib;

namespace dorrono.unity.EoxRemote {
    /// <summary>
    /// Downloads an .eox file and every geometry file and material map it names into the cache
    /// folder of its URL, sharing the folder layout and download loop of ObjRemoteCacheService.
    /// </summary>
    public class EoxRemoteCacheService {

        private ObjRemoteCacheService _objRemoteCacheService;

        public ObjRemoteCacheService ObjRemoteCacheService {
            get {
                // Created on first use unless a caller has set one beforehand.
                return _objRemoteCacheService ?? (_objRemoteCacheService = new ObjRemoteCacheService());
            }
            set {
                _objRemoteCacheService = value;
            }
        }

        /// <summary>
        /// The callback receives the local .eox path. Only the .eox file's presence is checked, so
        /// a cached .eox whose sub files failed to download is not fetched again.
        /// </summary>
        public void GetCache(string fileUrl, Action<Exception, string> cb) {
            try {
                string baseUrl = fileUrl.Substring(0, fileUrl.LastIndexOf('/') + 1);
                string cacheFolder = PathHelper.Combine(UnityEngine.Application.persistentDataPath, "Cache", "Eox", ObjRemoteCacheService.GetKey(fileUrl));
                string filePath = ObjRemoteCacheService.GetCacheFilePath(cacheFolder, fileUrl.Substring(baseUrl.Length));

                UnityEngine.Debug.Log("EoxRemoteCacheService.GetCache(): baseUrl: " + baseUrl + "; cacheFolder: " + cacheFolder);

                if (File.Exists(filePath)) {
                    // The cache hit goes through the main-thread Dispatcher queue, so cb runs on a
                    // later Update, not inside GetCache.
                    UnityThreadHelper.Dispatcher.Dispatch(delegate {
                        cb(null, filePath);
                    });
                    return;
                }
                Directory.CreateDirectory(cacheFolder);

                Request.Request req = new Request.Request().Get(fileUrl)
                    .SetResponseContentHandler(new ResponseFileContentHandler(filePath));

                ObjRemoteCacheService.RequestService.Async(req, (ex, res) => {
                    try {
                        if (ex != null) {
                            // Rethrowing sends request errors to the same catch as XML errors.
                            throw ex;
                        }
                        ObjRemoteCacheService.CopySubFiles(FindSubFiles(filePath), filePath, baseUrl, cacheFolder, cb);
                    }
                    catch (Exception reqEx) {
                        cb(reqEx, null);
                    }
                });
            }
            catch (Exception e) {
                cb(e, null);
            }
        }

        /// <summary>
        /// The set drops duplicate names. Geometry elements are found at any depth, but mtlMaterial
        /// elements only as direct children of the root; a geometry without a path attribute
        /// throws.
        /// </summary>
        private HashSet<string> FindSubFiles(string filePath) {
            XElement elem = XElement.Load(filePath);
            HashSet<string> files = new HashSet<string>();
            foreach (XElement geometry in elem.Descendants("geometry")) {
                files.Add(geometry.Attribute("path").Value);
            }
            foreach (XElement mtlMaterial in elem.Elements("mtlMaterial")) {
                foreach (string name in new[] { "map_Kd", "map_Ka", "map_Bump" }) {
                    XAttribute map = mtlMaterial.Attribute(name);
                    if (map != null) {
                        files.Add(map.Value);
                    }
                }
            }
            return files;
        }
    }
}
