/*
 * Watches the intent the Android activity was launched with and turns its link into a model load.
 * Update reads the intent's data string each frame and passes it to Load. Load rewrites the custom
 * schemes to http or https and, when the result differs from the last link, shows it in Text. It
 * then asks the GenericController under TargetManager's current target to load it. Errors from
 * that load are logged and shown in a message box.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using dorrono.unity.Lib;
using dorrono.unity.Vuforia;

namespace dorrono.unity.Eox {
    public class IntentController : MonoBehaviour {
        private string _url = string.Empty;

        private CallbackWrapperService _callbackWrapperService;

        public CallbackWrapperService CallbackWrapperService {
            get {
                return _callbackWrapperService ?? (_callbackWrapperService = new CallbackWrapperService());
            }
            set {
                _callbackWrapperService = value;
            }
        }

        public GameObject Generic;
        public Text Text;

        private void Start() {
        }

        /// <summary>
        /// Only Android reads the intent; the same link returned on every later frame is dropped by
        /// the _url check in Load.
        /// </summary>
        private void Update() {
            try {
                if (Application.platform == RuntimePlatform.Android) {
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    using (AndroidJavaObject intent = jo.Call<AndroidJavaObject>("getIntent")) {
                        if (intent != null) {
                            string appUrl = intent.Call<string>("getDataString");
                            Load(appUrl);
                        }
                    }
                }
            } catch (Exception ex) {
                Debug.LogWarning("Exception: " + ex);
            }
        }

        /// <summary>
        /// Maps the custom link schemes to web schemes; https-dorrono3d must be replaced before
        /// dorrono3d, which is a substring of it.
        /// </summary>
        public void Load(string appUrl) {
            Debug.Log("IntentController.Load() " + appUrl);
            var url = appUrl.Replace("imosviewer://", "http://");
            url = url.Replace("http-dorrono3d://", "http://");
            url = url.Replace("https-dorrono3d://", "https://");
            url = url.Replace("dorrono3d://", "http://");
            Debug.Log("IntentController.Load(): " + appUrl + " -> " + url);
            // _url is updated before the load runs and whatever its outcome, so a link that failed
            // is not tried again until a different link has come in between.
            if (_url != url) {
                _url = url;
                if (Text != null) {
                    Text.text = url;
                }

                GenericController ownGeneric = TargetManager.Instance.CurrentTarget.GetComponentInChildren<GenericController>();
                ownGeneric.Load(url, CallbackWrapperService.WrapDispatcher<bool>(CallbackWrapperService.WrapLoadingIndicator<bool>((ex, loaded) => {
                    Debug.Log("IntentController.Load(): Loaded");
                    if (ex != null) {
                        Debug.LogError("IntentController.Load() " + ex);
                        MessagePanel.MessageBox.Show(ex);
                    }
                }, true), true));
            }
        }
    }
}
