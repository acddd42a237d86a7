/*
 * Drives the right menu through taps in a fresh session and checks each entry's effect: Share
 * saves a screenshot, Camera swaps cameras and the button picture, Clean empties persistent data,
 * Impressum opens the message panel and Hilfe opens the help address.
 */
using System.IO;
using dorrono.unity.Locales;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RightMenuTests
    {
        [Fact]
        public void ShareWritesAScreenshotPng()
        {
            var session = World.NewSession();
            session.Tap("Menu", "Share");
            var folder = Path.Combine(Application.persistentDataPath, "Temp", "ScreenShots");
            // WaitUntil runs frames until exactly one png exists in the folder, up to its time
            // limit.
            Assert.True(Session.WaitUntil(() => Directory.Exists(folder) && Directory.GetFiles(folder, "*.png").Length == 1));
            var png = File.ReadAllBytes(Directory.GetFiles(folder)[0]);
            // Every PNG begins with byte 0x89 followed by the letters PNG.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[..4]);
            // Bytes 16 to 19 hold the image width from the IHDR chunk as a big-endian integer,
            // which must equal the screen width.
            Assert.Equal(Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
            Assert.True(session.Scene.Canvas.GetComponent<Canvas>().enabled);
        }

        [Fact]
        public void CameraSwapsArAndFreeCameraAndTheButtonsPicture()
        {
            var session = World.NewSession();
            session.Tap("Menu", "Camera");
            Assert.Same(session.Scene.FreeCamera, Camera.main.gameObject);
            // The button's sprite is checked by texture name, which changes between Ansicht an and
            // Ansicht aus on every tap.
            var button = session.Scene.RightMenu.Menu().Menu.GetMenuItems()[1].GameObject.GetComponent<Button>();
            Assert.Equal("Ansicht an", button.image.sprite.texture.name);
            session.Tap("Menu", "Camera");
            Assert.Same(session.Scene.ArCameraInner, Camera.main.gameObject);
            Assert.Equal("Ansicht aus", button.image.sprite.texture.name);
        }

        [Fact]
        public void CleanDeletesThePersistentData()
        {
            var session = World.NewSession();
            var cached = Path.Combine(Application.persistentDataPath, "Remote", "x.png");
            Directory.CreateDirectory(Path.GetDirectoryName(cached));
            File.WriteAllText(cached, "x");
            session.Tap("Menu", "Clean");
            Assert.False(File.Exists(cached));
            // Clean also closes the right menu.
            Assert.False(session.Scene.RightMenu.activeSelf);
        }

        [Fact]
        public void ImpressumShowsTheLocalizedImprint()
        {
            var session = World.NewSession();
            session.Tap("Menu", "Impressum");
            Assert.True(session.Scene.MessagePanel.activeSelf);
            Assert.Equal(I18n.__("ImpressumMsgBoxTitle"), session.Scene.MessagePanelController.TitleText.text);
            Assert.Equal(I18n.__("ImpressumMsgBoxBody"), session.Scene.MessagePanelController.BodyText.text);
            session.Tap("OK");
            Assert.False(session.Scene.MessagePanel.activeSelf);
        }

        [Fact]
        public void HilfeOpensTheLocalizedHelpAddress()
        {
            var session = World.NewSession();
            // In the test host Application.OpenURL shows up as a console line, so the output is
            // captured and searched for the localized address.
            var output = World.ConsoleOutput(() => session.Tap("Menu", "Hilfe"));
            Assert.Contains("Application.OpenURL(): " + I18n.__("HelpUri"), output);
        }
    }
}
