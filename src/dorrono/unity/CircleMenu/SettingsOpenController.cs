/*
 * Opens the settings panel after a rapid series of taps on this UI element. Each tap within 0.3 s
 * of the previous one raises a counter, a slower tap restarts it at 1, and taps while more than
 * one finger touches are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace dorrono.unity.CircleMenu
{
    public class SettingsOpenController : MonoBehaviour, IPointerClickHandler
    {
        private int doubleClickCount = 0;
        private float doubleClickStart = 0;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Input.touchCount <= 1)
            {
                if ((Time.time - doubleClickStart) < 0.3f)
                {
                    // The count reaches 7 on the seventh quick tap, so the eighth opens the panel;
                    // a start of -1 forces the next tap to restart.
                    if (doubleClickCount > 6)
                    {
                        OpenSettings();
                        doubleClickStart = -1;
                        doubleClickCount = 0;
                    }
                    else
                    {
                        doubleClickCount++;
                        doubleClickStart = Time.time;
                        Debug.Log("OpenSettings count: " + doubleClickCount);
                    }
                }
                else
                {
                    doubleClickCount = 1;
                    doubleClickStart = Time.time;
                    Debug.Log("OpenSettings count: " + doubleClickCount);
                }
            }
        }

        void OpenSettings()
        {
            Debug.Log("OnDoubleClick");
            var settings = FindObjectOfType<SettingsController>();
            if (settings != null)
            {
                settings.Show();
            }
        }
    }
}
