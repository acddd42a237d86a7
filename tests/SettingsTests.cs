/*
 * Checks how the player loads, applies and saves settings: defaults written on first start, saved
 * values read back into the controls, the tap gesture that opens the settings panel, and
 * translation fallbacks. Saved reads settings.json from the current persistent data path, so each
 * check sees what the app last wrote.
 */
using System.IO;
using dorrono.unity.CircleMenu;
using dorrono.unity.Locales;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        private static Settings Saved()
        {
            return JsonUtility.FromJson<Settings>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "settings.json")));
        }

        [Fact]
        public void StartRunsTheThreadHelperChoosesTheLanguageAndLoadsSavedSettingsElseTheDefaults()
        {
            World.NewSession();
            Assert.NotNull(Object.FindObjectOfType<UnityThreadHelper>());
            Assert.Equal(0.2f, SettingsController.GetInstance().Settings.NextYieldDelta);
            Assert.Equal(0.2f, Saved().NextYieldDelta);
            Assert.True(PlayerPrefs.HasKey("Language"));

            // A new data path makes the next session start from a settings file written by hand,
            // with language and quality level already set.
            World.NewDataPath();
            PlayerPrefs.SetString("Language", "de");
            QualitySettings.SetQualityLevel(5);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "settings.json"), "{\"NextYieldDelta\": 0.5, \"Antialiasing\": 8, \"ShowArStatus\": false, \"ScalingSpeed2\": 0.5}");
            var session = new Session();
            Assert.False(session.Scene.Ampel.activeSelf);
            Assert.Equal(0.5f, SettingsController.GetInstance().Settings.NextYieldDelta);
            Assert.Equal(0.5f, SettingsController.GetInstance().ScalingSpeed2Slider.value);
            // Quality level 5 set beforehand is back at 0 after loading, and the saved 8 shows as
            // the 8x dropdown entry.
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            var antialiasing = SettingsController.GetInstance().AntialiasingDropdown;
            Assert.Equal("8x", antialiasing.options[antialiasing.value].text);
            Assert.Equal("de", PlayerPrefs.GetString("Language"));
        }

        [Fact]
        public void EightQuickTapsOpenThePanelWhoseControlsApplyAtOnceAndResetRestoresTheDefaults()
        {
            var session = World.NewSession();
            // Seven taps are not enough; after ten frames pass, eight taps open the panel.
            session.Execute("tap SettingsArea 7");
            Assert.False(session.Scene.SettingsPanel.activeSelf);
            session.Execute("frames 10");
            session.Execute("tap SettingsArea 8");
            Assert.True(session.Scene.SettingsPanel.activeSelf);

            session.Execute("choose Antialiasing 3");
            // Dropdown index 3 selects 8x antialiasing, applied to QualitySettings and saved at
            // once.
            Assert.Equal(8, QualitySettings.antiAliasing);
            Assert.Equal(8, Saved().Antialiasing);
            session.Execute("type ShadowDistance 42.5");
            Assert.Equal(42.5f, QualitySettings.shadowDistance);
            session.Execute("tap ShowLiveBuilding");
            Assert.True(Saved().ShowLiveBuilding);

            session.Execute("tap SettingsReset");
            // Reset writes the defaults back to the file: antialiasing 4, shadow distance 150,
            // live building off.
            Assert.Equal(4, Saved().Antialiasing);
            Assert.Equal(150f, Saved().ShadowDistance);
            Assert.False(Saved().ShowLiveBuilding);
            session.Execute("tap SettingsOK");
            Assert.False(session.Scene.SettingsPanel.activeSelf);
        }

        [Fact]
        public void TranslationsFallBackToTheDefaultLocale()
        {
            var session = World.NewSession();
            Assert.Equal("OK", session.Scene.MessagePanelController.OkButton.GetComponentInChildren<UnityEngine.UI.Text>(true).text);
            I18n.SetLocale("en");
            Assert.Equal("Imprint", I18n.__("ImpressumMsgBoxTitle"));
            I18n.SetLocale("fr");
            // fr has no entry, so the default locale's text Impressum is returned, and an unknown
            // key gives null.
            Assert.Equal("Impressum", I18n.__("ImpressumMsgBoxTitle"));
            Assert.Null(I18n.__("NoSuchKey"));
        }
    }
}
