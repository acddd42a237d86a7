/*
 * Keeps local copies of remote files in one base folder, named by the URL's MD5 hash plus its file
 * name, and downloads only files not yet present. GetCache reports one cached path. GetCaches
 * fetches a set of URLs at once and reports a URL-to-path dictionary after all succeed, or the
 * first error. Both report through callbacks; for downloads, these run when the RequestService
 * finishes.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using dorrono.unity.Request;

namespace dorrono.unity.Lib {
    public class RemoteCacheService {

        private RequestService _requestService;
        private object _filesLock = new object();
        private string _baseCachePath = string.Empty;

        public RemoteCacheService(string baseCachePath) {
            _baseCachePath = baseCachePath;
        }

        public RequestService RequestService {
            get {
                return _requestService = _requestService == null ? new RequestService() : _requestService;
            }
            set {
                _requestService = value;
            }
        }

        private string GetKey(string fileUrl) {
            HashAlgorithm algorithm = new MD5CryptoServiceProvider();
            return BitConverter.ToString(
                algorithm.ComputeHash(Encoding.UTF8.GetBytes(fileUrl))
                );

        }

        public void GetCache(string fileUrl, Action<Exception, String> cb) {
            GetCache(fileUrl, null, cb);
        }

        public void GetCache(string fileUrl, Dictionary<string, string> files, Action<Exception, String> cb) {
            try {
                string key = GetKey(fileUrl);

                // Example: a URL ending in model.png is stored as <hash>.model.png; the hash keeps
                // same-named files from different URLs apart.
                string cache = Path.Combine(_baseCachePath, key + "." + Path.GetFileName(fileUrl));

                // Any existing file counts as cached, and its age and contents are not checked.
                if (!File.Exists(cache)) {
                    if (!Directory.Exists(_baseCachePath)) {
                        Directory.CreateDirectory(_baseCachePath);
                    }

                    Request.Request req = new Request.Request().Get(fileUrl)
                        .SetResponseContentHandler(new ResponseFileContentHandler(cache));

                    RequestService.Async(req, (ex, res) => {
                        try {
                            if (ex != null) {
                                throw ex;
                            }

                            // The shared dictionary is written under _filesLock, because
                            // completions from the parallel downloads in GetCaches write to the
                            // same dictionary.
                            if (files != null) {
                                lock (_filesLock) {
                                    files[fileUrl] = cache;
                                }
                            }

                            cb(null, cache);
                        }
                        catch(Exception reqEx) {
                            UnityEngine.Debug.LogError("RemoteCacheService.GetCache() " + reqEx);
                            cb(reqEx, null);
                        }
                    });

                }
                else {
                    if (files != null) {
                        lock (_filesLock) {
                            files[fileUrl] = cache;
                        }
                    }
                    // A cache hit calls cb synchronously, before GetCache returns.
                    cb(null, cache);
                }

            }
            catch (Exception e) {
                cb(e, null);
            }

        }

        public void GetCaches(HashSet<string> fileUrls, Action<Exception, Dictionary<string, string>> cb) {
            bool failure = false;
            // iJobs counts outstanding URLs; the count and the failure flag share _filesLock with
            // the dictionary writes.
            int iJobs = fileUrls.Count;

            Dictionary<string, string> files = new Dictionary<string, string>();

            // With no URLs, cb gets the empty dictionary immediately, because no callback would
            // bring the count to zero.
            if (iJobs == 0) {
                cb(null, files);
                return;
            }

            foreach(string file in fileUrls) {
                UnityEngine.Debug.Log("RemoteCacheService.GetCaches() " + file);
            }

            foreach (string fileUrl in fileUrls) {

                UnityEngine.Debug.Log("RemoteCacheService.GetCaches() fileUrl " + fileUrl);
                GetCache(fileUrl, files, (ex, file) => {
                    lock (_filesLock) {
                        // After the first error, later results are dropped so that cb runs only
                        // once. Example: with 3 URLs where the second fails, cb gets that error
                        // and the other two completions are ignored.
                        if (!failure) {
                            if (ex != null) {
                                UnityEngine.Debug.LogError("RemoteCacheService.GetCaches() " + ex);
                                failure = true;
                                cb(ex, null);
                            }
                            else {
                                iJobs--;
                                if (iJobs == 0) {
                                    cb(null, files);
                                }
                            }
                        }
                    }
                });
            }
        }
    }
}
