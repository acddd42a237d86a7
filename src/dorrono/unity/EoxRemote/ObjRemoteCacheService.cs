/*
 * Downloads a remote .obj model, its material library and the files that library names into a
 * per-URL cache folder under the app's persistent data path, then reports the local .obj path
 * through a callback. GetCache uses an existing copy or chains CopyObj, CopyMtl, CopyMaterials and
 * CopySubFiles, each passing the same callback along. An error at any step reaches that callback.
 * GetCacheAndConvertToEox runs GetCache and then converts the result to an eox file. The folder
 * name is an MD5 hash of the URL, so the same URL always maps to the same folder.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using dorrono.unity.Request;
using dorrono.unity.Lib;
using dorrono.unity.Obj;

namespace dorrono.unity.EoxRemote{
    public class ObjRemoteCacheService {

        private RequestService _requestService;

        public ObjRemoteCacheService() {
        }

        /// <summary>
        /// A default RequestService is created on first read unless one was assigned; an assigned
        /// one replaces it for all later downloads.
        /// </summary>
        public RequestService RequestService {
            get {
                return _requestService = _requestService == null ? new RequestService() : _requestService;
            }
            set {
                _requestService = value;
            }
        }

        /// <summary>
        /// Returns the MD5 of the URL's UTF-8 bytes as hex pairs joined by dashes: sixteen bytes
        /// give 32 hex characters plus 15 dashes, a 47-character folder name.
        /// </summary>
        internal string GetKey(string fileUrl) {
            HashAlgorithm algorithm = new MD5CryptoServiceProvider();
            return BitConverter.ToString(
                algorithm.ComputeHash(Encoding.UTF8.GetBytes(fileUrl))
                );

        }

        /// <summary>
        /// Joins a name read from a downloaded file onto the cache folder and throws if the
        /// resolved full path does not start with the folder's full path. Names such as ../x or an
        /// absolute path therefore cannot place a file outside the folder. The separator is
        /// appended first, so a sibling folder whose name merely begins with the same text does not
        /// pass.
        /// </summary>
        internal string GetCacheFilePath(string cacheFolder, string fileName) {
            string baseFull = Path.GetFullPath(cacheFolder);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                baseFull += Path.DirectorySeparatorChar;
            }
            string path = Path.Combine(cacheFolder, fileName);
            if (!Path.GetFullPath(path).StartsWith(baseFull, StringComparison.Ordinal)) {
                throw new Exception("ObjRemoteCacheService::GetCacheFilePath(): file outside of cache folder: " + fileName);
            }
            return path;
        }

        /// <summary>
        /// Group 1 is everything before the last segment that ends in .obj (case-insensitive),
        /// including the trailing slash; for example, a/b/model.obj gives a/b/. A URL that does not
        /// end with such a name throws.
        /// </summary>
        private string GetBaseUrl(string fileUrl) {
            Match m = Regex.Match(fileUrl, @"(.*?)([^/]*\.obj)$", RegexOptions.IgnoreCase);
            if(!m.Success) {
            	throw new Exception("TODO: ObjRemoteCacheService::GetBaseUrl(): wrong pattern: " + fileUrl);
            }
            return m.Groups[1].Value;
        }

        public void GetCacheAndConvertToEox(string fileUrl, Action<Exception, string> cb) {
            string key = GetKey(fileUrl);
            string cacheFolder = PathHelper.Combine(new string[] { UnityEngine.Application.persistentDataPath, "Cache", "Eox", key });

            // The eox file is looked up in the same hashed folder that GetCache fills. If it is
            // absent, ObjConvertService converts the cached .obj and the path it returns is passed
            // on.
            this.GetCache(fileUrl, (ex, objFile) => {
                try {
                    if (ex != null) {
                      // Rethrowing sends the GetCache error to the catch below, so cb receives it
                      // once with a null path.
                      throw ex;
                    }
                    string eoxFile = Path.Combine(cacheFolder, "article.eox");

                    if (!File.Exists(Path.Combine(cacheFolder, eoxFile))) {
                      eoxFile = new ObjConvertService().ConvertObjToEox(objFile);
                    }

                    cb(null, eoxFile);
                }
                catch (Exception cacheEx) {
                    cb(cacheEx, null);
                }
            });
        }

        public void GetCache(string fileUrl, Action<Exception, String> cb) {
            try {
                string key = GetKey(fileUrl);

                UnityEngine.Debug.Log("ObjRemoteCacheService::GetCache() key=" + key);

                string baseUrl = GetBaseUrl(fileUrl);
                string fileName = fileUrl.Replace(baseUrl, string.Empty);

                UnityEngine.Debug.Log("ObjRemoteCacheService::GetCache() baseUrl=" + baseUrl);

                string cacheFolder = PathHelper.Combine(new string[] { UnityEngine.Application.persistentDataPath, "Cache", "Eox", key });

                UnityEngine.Debug.Log("ObjRemoteCacheService::GetCache() cacheFolder=" + cacheFolder);

                UnityEngine.Debug.Log("ObjRemoteCacheService::GetCache() Path.DirectorySeparatorChar=" + Path.DirectorySeparatorChar);
                UnityEngine.Debug.Log("ObjRemoteCacheService::GetCache() Path.DirectorySeparatorChar=" + Path.DirectorySeparatorChar);

                // Only the .obj file is checked: once it exists, the cache counts as complete and
                // its material files are not checked again.
                if (!File.Exists(Path.Combine(cacheFolder, fileName))) {
                    if (!Directory.Exists(cacheFolder)) {
                        Directory.CreateDirectory(cacheFolder);
                    }

                    CopyObj(fileUrl, baseUrl, cacheFolder, cb);

                }
                else {
	                // The cached result is handed to cb through UnityThreadHelper's dispatcher
	                // instead of being called directly.
	                UnityThreadHelper.Dispatcher.Dispatch(delegate {
                        cb(null, Path.Combine(cacheFolder, fileName));
	                });
                }
            }
            catch (Exception e) {
                // Errors from hashing, URL parsing, directory creation or starting the download
                // reach cb with a null path.
                cb(e, null);
            }

        }


        private void ConvertObjToEox(string fileUrl, string baseUrl, string cacheFolder, Action<Exception, string> cb) {

        }

        /// <summary>
        /// Saves the .obj under its own name in the cache folder, then passes the saved path to
        /// CopyMtl so that the material chain can continue.
        /// </summary>
        private void CopyObj(string fileUrl, string baseUrl, string cacheFolder, Action<Exception, string> cb) {

            string fileName = fileUrl.Replace(baseUrl, string.Empty);

            Request.Request req = new Request.Request().Get(fileUrl)
                .SetResponseContentHandler(new ResponseFileContentHandler(Path.Combine(cacheFolder, fileName)));

            RequestService.Async(req, (ex, res) => {
                try {
                    if (ex != null) {
                        throw ex;
                    }

                    CopyMtl(Path.Combine(cacheFolder, fileName), baseUrl, cacheFolder, cb);
                }
                catch (Exception reqEx) {
                    cb(reqEx, null);
                }
            });
        }

        /// <summary>
        /// Reads the mtllib name from the downloaded .obj. With none, the .obj path is returned at
        /// once; otherwise the .mtl is fetched relative to baseUrl, and its referenced files
        /// follow.
        /// </summary>
        private void CopyMtl(string filePath, string baseUrl, string cacheFolder, Action<Exception, string> cb) {

            try {
                string mtlFileName = new ObjParserService().FindMtlInObjFile(filePath);

                if(String.IsNullOrEmpty(mtlFileName)) {
                    UnityEngine.Debug.Log("ObjREmoteCacheService::CopyMtl(): No mtllib in " + filePath);
                    cb(null, filePath);
                }
                else {
                    // The .mtl name comes from file content, so it goes through the folder check
                    // before anything is written.
                    string mtlFilePath = GetCacheFilePath(cacheFolder, mtlFileName);
                    Request.Request req = new Request.Request().Get(baseUrl + "/" + mtlFileName)
                        .SetResponseContentHandler(new ResponseFileContentHandler(mtlFilePath));

                    RequestService.Async(req, (ex, res) => {
                        try {
                            if (ex != null) {
                                throw ex;
                            }

                            // cb receives the .obj path together with any error from
                            // CopyMaterials, not the material file name.
                            CopyMaterials(mtlFilePath, baseUrl, cacheFolder, (ex3, file) => {
                                cb(ex3, filePath);
                            });
                        }
                        catch (Exception reqEx) {
                            cb(reqEx, null);
                        }
                    });
                }
            }
            catch (Exception e) {
                cb(e, null);
            }
        }

        /// <summary>
        /// Collects the file names that the .mtl refers to and downloads them all through
        /// CopySubFiles; because they are held in a set, each name is fetched once.
        /// </summary>
        private void CopyMaterials(string filePath, string baseUrl, string cacheFolder, Action<Exception, string> cb) {

            try {
                HashSet<string> materialUrls = new MtllibParserService().FindMaterialsInMatlibFile(filePath);
                CopySubFiles(materialUrls, filePath, baseUrl, cacheFolder, cb);
            }
            catch (Exception e) {
                cb(e, null);
            }

        }

        /// <summary>
        /// Downloads every file into the cache folder and calls back once: with filePath when all
        /// are done, or with the first error.
        /// </summary>
        internal void CopySubFiles(HashSet<string> files, string filePath, string baseUrl, string cacheFolder, Action<Exception, string> cb) {

            try {
                bool failure = false;
                // iJobs counts downloads still pending. Example: with three files, the third
                // successful callback brings it to zero and triggers the single success call.
                int iJobs = files.Count;

                UnityEngine.Debug.Log("ObjRemoteCacheService::CopySubFiles() iJobs:" + iJobs);

                // An empty set succeeds at once, because no download callback would ever bring the
                // count to zero.
                if (iJobs == 0) {
                    cb(null, filePath);
                    return;
                }

                foreach(var stringToProcess in files) {
                  CopySubFile(stringToProcess, baseUrl, cacheFolder, (ex, res) => {
                      // After the first failure, later results are ignored, so cb is not called a
                      // second time. The lock guards the failure flag and the count together.
                      lock (_lockIJobs) {
                          if (!failure) {
                              if (ex != null) {
                                  failure = true;
                                  UnityEngine.Debug.Log("ObjRemoteCacheService::CopySubFiles() FAILURE" + ex);
                                  cb(ex, null);
                              }
                              else {
                                  iJobs--;
                                  UnityEngine.Debug.Log("ObjRemoteCacheService::CopySubFiles() iJobs--:" + iJobs);
                                  if (iJobs == 0) {
                                      cb(null, filePath);
                                  }
                              }
                          }
                      }
                  });
                }
            }
            catch (Exception e) {
                cb(e, null);
            }

        }

        /// <summary>
        /// Resolves the target path first, so a name escaping the cache folder fails through cb
        /// without sending a request. On success cb gets a null path, since CopySubFiles only needs
        /// to know that the download finished.
        /// </summary>
        private void CopySubFile(string file, string baseUrl, string cacheFolder, Action<Exception, string> cb) {
            string subFilePath;
            try {
                subFilePath = GetCacheFilePath(cacheFolder, file);
            }
            catch (Exception pathEx) {
                cb(pathEx, null);
                return;
            }
            Request.Request req = new Request.Request().Get(baseUrl + "/" + file)
                .SetResponseContentHandler(new ResponseFileContentHandler(subFilePath));
            RequestService.Async(req, (ex, res) => {
                try {
                    if(ex != null) {
                      throw ex;
                    }

                    cb(null, null);
                }
                catch (Exception reqEx) {
                    cb(reqEx, null);
                }
            });
        }

        /// <summary>
        /// Shared by every CopySubFiles call on this instance, so the callbacks of concurrent
        /// batches are also serialized against each other.
        /// </summary>
        private object _lockIJobs = new object();
    }
}
