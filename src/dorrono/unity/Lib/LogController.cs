/*
 * Keeps the five most recent numbered messages, newest first, and shows them in a UI Text; without
 * one, it writes the newest message to the Unity log. LogManager is a lazily created singleton
 * that finds the scene's LogController on first use and forwards messages to it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace dorrono.unity.Lib {

    public class LogController : MonoBehaviour {

        public Text Text;

        private int _count;
        private List<string> _msgList = new List<string>();

        void Start() {
        }

        public void Log(string txt) {
            // The counter keeps rising, so after 7 messages the list holds messages 7 down to 3.
            _msgList.Insert(0, ++_count + ": " + txt + "\n");
            if (_msgList.Count > 5) {
                _msgList.RemoveAt(5);
            }

            if (Text != null) {
                Text.text = string.Join("\n", _msgList.ToArray());
            }
            else if (_msgList.Count > 0) {
                Debug.Log(_msgList[0]);
            }
        }
    }

    public class LogManager {
        private static LogManager _instance;
        
        private LogController _logController;

        public static LogManager GetInstance() {
            if (_instance == null) {
                _instance = new LogManager();
            }

            return _instance;
        }

        public static LogManager Instance {
            get {
                return GetInstance();
            }
        }

        public LogController LogController {
            get {
                // The lookup is cached once a LogController is found; while none exists, it is
                // searched for again on each call.
                return _logController == null ? _logController = GameObject.FindObjectOfType<LogController>() : _logController;
            }
        }

        public void Log(string txt) {
            this.LogController.Log(txt);
        }
    }
}
