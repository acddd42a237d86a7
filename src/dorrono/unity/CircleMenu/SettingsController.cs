/*
 * Backs a settings panel whose toggles, input fields, slider and dropdowns edit one Settings
 * object. Each change applies its value to rendering quality, lights or scene components, then
 * writes the whole object as JSON to settings.json under the persistent data path. Start wires
 * every control's change event to a handler, fills the quality dropdown, and calls LoadSettings.
 * LoadSettings reads the saved file, or the bundled defaults on reset or first run, pushes the
 * values into the controls and re-runs the apply handlers.
 */
using dorrono.unity.Vuforia;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace dorrono.unity.CircleMenu
{
    public class SettingsController : MonoBehaviour
    {
        /// <summary>
        /// Close and Show do nothing while this is unassigned.
        /// </summary>
        public GameObject SettingsPanel;

        // Buttons
        public Button OkButton;

        public Button ResetButton;

        // Toggle
        public Toggle ShowArStatusToggle;

        public Toggle ShowLiveBuildingToggle;

        // Text
        public InputField NextYieldDeltaInputField;

        public InputField ScalingSpeedInputField;

        public Slider ScalingSpeed2Slider;

        // Dropdown
        public Dropdown QualityLevelDropdown;

        public Dropdown TextureQualityDropdown;

        public Dropdown AntialiasingDropdown;

        public Dropdown VSyncDropdown;

        public InputField ShadowDistance;

        public Toggle MultiShadowToggle;

        /// <summary>
        /// Replaced wholesale by LoadSettings and serialized in full by every SaveSettings call.
        /// </summary>
        public Settings Settings;

        private static SettingsController _instance;

        /// <summary>
        /// Assigned only at the end of Start, so this returns null until that Start has run.
        /// </summary>
        public static SettingsController GetInstance()
        {
            return _instance;
        }

        // Use this for initialization
        private void Start()
        {
            Settings = new Settings();

            // Listeners are attached before LoadSettings, so restoring the controls there fires
            // the handlers that apply each value and save again. A control whose value does not
            // change fires nothing, so LoadSettings applies each value once more itself.
            ShowArStatusToggle.onValueChanged.AddListener((a) => OnShowArStatusToggle());
            ShowLiveBuildingToggle.onValueChanged.AddListener((a) => OnShowLiveBuildingToggle());
            NextYieldDeltaInputField.onValueChanged.AddListener((a) => OnNextYieldDeltaChange());
            ScalingSpeedInputField.onValueChanged.AddListener((a) => OnScalingSpeedChange());
            ScalingSpeed2Slider.onValueChanged.AddListener((a) => OnScalingSpeed2Change());
            QualityLevelDropdown.onValueChanged.AddListener((a) => OnQualityLevelChange());
            TextureQualityDropdown.onValueChanged.AddListener((a) => OnTextureQualityChange());
            AntialiasingDropdown.onValueChanged.AddListener((a) => OnAntialiasingChange());
            VSyncDropdown.onValueChanged.AddListener((a) => OnVSyncChange());
            ShadowDistance.onValueChanged.AddListener((a) => OnShadowDistanceChange());
            MultiShadowToggle.onValueChanged.AddListener((a) => OnMultiShadowToggle());

            OkButton.onClick.AddListener(() => Close());
            // Reset reads the bundled defaults instead of the saved file, and the handlers it
            // triggers then save those defaults over the file.
            ResetButton.onClick.AddListener(() => LoadSettings(true));

            // Options follow the project's quality level names in order, so dropdown index equals
            // quality level index. They are added before LoadSettings so the restored index has an
            // entry to select.
            var qualityLevels = new List<Dropdown.OptionData>();
            foreach (var name in QualitySettings.names)
            {
                qualityLevels.Add(new Dropdown.OptionData(name));
            }
            QualityLevelDropdown.AddOptions(qualityLevels);

            LoadSettings();

            _instance = this;
        }

        public void Close()
        {
            if (SettingsPanel != null)
            {
                SettingsPanel.SetActive(false);
            }
        }

        public void Show()
        {
            if (SettingsPanel != null)
            {
                SettingsPanel.SetActive(true);
                // Looked up after activation because GetComponentsInChildren skips inactive
                // objects by default; every scrollbar found is set to value 1 each time the panel
                // opens.
                var scrollBars = SettingsPanel.GetComponentsInChildren<Scrollbar>();
                foreach (var scrollBar in scrollBars)
                {
                    scrollBar.value = 1;
                }
            }
        }

        public void OnShowArStatusToggle()
        {
            var controller = FindObjectOfType<TrackingStateAmpelController>();
            if (controller != null)
            {
                controller.Show(ShowArStatusToggle.isOn);
            }
            Settings.ShowArStatus = ShowArStatusToggle.isOn;
            SaveSettings();
        }

        public void OnShowLiveBuildingToggle()
        {
            Settings.ShowLiveBuilding = ShowLiveBuildingToggle.isOn;
            SaveSettings();
        }

        public void OnNextYieldDeltaChange()
        {
            // An empty field keeps the previous value and saves nothing. Text that float.Parse
            // cannot read in invariant culture throws before Settings changes.
            if (string.IsNullOrEmpty(NextYieldDeltaInputField.text))
            {
                return;
            }
            Settings.NextYieldDelta = float.Parse(NextYieldDeltaInputField.text, CultureInfo.InvariantCulture);
            SaveSettings();
        }

        public void OnScalingSpeedChange()
        {
            if (string.IsNullOrEmpty(ScalingSpeedInputField.text))
            {
                return;
            }
            Settings.ScalingSpeed = float.Parse(ScalingSpeedInputField.text, CultureInfo.InvariantCulture);
            // Both scaling handlers write the same ScaleSpeed, so the last one to run wins.
            // LoadSettings calls this one after OnScalingSpeed2Change, leaving ScalingSpeed in
            // effect.
            var scaler = FindObjectOfType<ObjectScaleController>();
            if (scaler != null)
            {
                scaler.ScaleSpeed = Settings.ScalingSpeed;
            }
            SaveSettings();
        }

        public void OnScalingSpeed2Change()
        {
            Settings.ScalingSpeed2 = ScalingSpeed2Slider.value;
            var scaler = FindObjectOfType<ObjectScaleController>();
            if (scaler != null)
            {
                scaler.ScaleSpeed = Settings.ScalingSpeed2;
            }
            SaveSettings();
        }

        public void OnQualityLevelChange()
        {
            // Passing true also applies the level's expensive changes, such as antialiasing.
            QualitySettings.SetQualityLevel(QualityLevelDropdown.value, true);
            Settings.QualityLevel = QualityLevelDropdown.value;
            SaveSettings();
        }

        public void OnTextureQualityChange()
        {
            // The dropdown index is used directly as masterTextureLimit: 0 is full resolution, 1
            // half.
            Settings.TextureQuality = QualitySettings.masterTextureLimit = TextureQualityDropdown.value;
            SaveSettings();
        }

        public void OnAntialiasingChange()
        {
            // Index i maps to 2^i samples: 0→1, 1→2, 2→4, 3→8; LoadSettings reverses this with
            // log2.
            Settings.Antialiasing = QualitySettings.antiAliasing = (int)Mathf.Pow(2, AntialiasingDropdown.value);
            SaveSettings();
        }

        public void OnVSyncChange()
        {
            // The index is the vSyncCount itself: 0 off, 1 every frame, 2 every second frame.
            Settings.VSync = QualitySettings.vSyncCount = VSyncDropdown.value;
            SaveSettings();
        }

        public void OnShadowDistanceChange()
        {
            if (string.IsNullOrEmpty(ShadowDistance.text))
            {
                return;
            }
            Settings.ShadowDistance = QualitySettings.shadowDistance = float.Parse(ShadowDistance.text, CultureInfo.InvariantCulture);
            SaveSettings();
        }

        public void OnMultiShadowToggle()
        {
            // Gathers every active Light in the scene, of any type.
            var directLights = FindObjectsOfType<Light>();
            if (directLights.Length > 0)
            {
                // The first light in the returned array keeps soft shadows whatever the toggle
                // says; the toggle decides only for the rest. With no lights, only the setting is
                // stored.
                directLights[0].shadows = LightShadows.Soft;
            }
            for (int i = 1; i < directLights.Length; i++)
            {
                directLights[i].shadows = MultiShadowToggle.isOn ? LightShadows.Soft : LightShadows.None;
            }
            Settings.MultiShadow = MultiShadowToggle.isOn;
            SaveSettings();
        }

        public void SaveSettings()
        {
            var json = JsonUtility.ToJson(Settings, true);
            // Overwrites the file each time; an I/O failure propagates to the calling handler.
            File.WriteAllText(Application.persistentDataPath + "/settings.json", json);
        }

        public void LoadSettings(bool reset = false)
        {
            // On reset or first run, the Settings/settings text asset from Resources supplies the
            // values; if that asset is missing, jsonFile is null and .text throws.
            if (!reset && File.Exists(Application.persistentDataPath + "/settings.json"))
            {
                var json = File.ReadAllText(Application.persistentDataPath + "/settings.json");
                Settings = JsonUtility.FromJson<Settings>(json);
            }
            else
            {
                var jsonFile = Resources.Load("Settings/settings") as TextAsset;
                Settings = JsonUtility.FromJson<Settings>(jsonFile.text);
            }
            ShowArStatusToggle.isOn = Settings.ShowArStatus;
            ShowLiveBuildingToggle.isOn = Settings.ShowLiveBuilding;
            NextYieldDeltaInputField.text = Settings.NextYieldDelta.ToString(CultureInfo.InvariantCulture);
            ScalingSpeed2Slider.value = Settings.ScalingSpeed2;
            ScalingSpeedInputField.text = Settings.ScalingSpeed.ToString(CultureInfo.InvariantCulture);
            QualityLevelDropdown.value = Settings.QualityLevel;
            TextureQualityDropdown.value = Settings.TextureQuality;
            // Example: stored 4 gives log2 4 = 2. A stored 0 or less maps to index 0, which
            // OnAntialiasingChange then reapplies as 1.
            AntialiasingDropdown.value = Settings.Antialiasing > 0 ? Mathf.RoundToInt(Mathf.Log(Settings.Antialiasing, 2)) : 0;
            VSyncDropdown.value = Settings.VSync;
            ShadowDistance.text = Settings.ShadowDistance.ToString(CultureInfo.InvariantCulture);
            MultiShadowToggle.isOn = Settings.MultiShadow;

            // ShowLiveBuilding and NextYieldDelta are not re-run because their handlers only store
            // the value. OnQualityLevelChange precedes the texture, antialiasing, vSync and shadow
            // handlers so the stored values override the level's own.
            OnShowArStatusToggle();
            OnScalingSpeed2Change();
            OnScalingSpeedChange();
            OnQualityLevelChange();
            OnTextureQualityChange();
            OnAntialiasingChange();
            OnVSyncChange();
            OnShadowDistanceChange();
            OnMultiShadowToggle();
        }
    }
}
