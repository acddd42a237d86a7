/*
 * Tests of user feedback and layout: the loading indicator, exception text in the message box when
 * settings.json asks for it, a log that keeps five entries newest first, screen-size layout
 * helpers, the circle masks of TextureCircleService, and a line logged at startup.
 */
using System;
using System.IO;
using dorrono.unity.Lib;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FeedbackAndLayoutTests
    {
        [Fact]
        public void LoadingShowsTheIndicatorErrorsShowTheExceptionWhenSetAndTheLogKeepsFive()
        {
            _ = World.Server;
            // A fresh data path gets a settings.json with ShowExceptionsInMsgBox set to true. The
            // file is written before the Player.Session is created.
            World.NewDataPath();
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "settings.json"), "{\"ShowExceptionsInMsgBox\": true}");
            var session = new Player.Session();
            session.Execute("tap Catalog");
            // IsLoading must be true straight after the tap and false once Wait returns.
            Assert.True(session.IsLoading);
            session.Wait();
            Assert.False(session.IsLoading);

            session.Execute("tap close");
            using var empty = new TempFolder();
            // A server over an empty folder that is stopped at once makes the link fail; with the
            // setting on, the box body includes the exception type.
            World.ServeFrom(empty.Path).Stop();
            session.Scene.IntentController.Load("dorrono3d://data.catalog-host.example/demo/models/none.eox");
            session.Wait();
            Assert.Contains("WebException", session.Scene.MessagePanelController.BodyText.text);

            for (int i = 1; i <= 6; i++)
            {
                LogManager.Instance.Log("line " + i);
            }
            Assert.StartsWith("6: line 6\n\n5: line 5", session.Scene.LogController.Text.text);
            Assert.DoesNotContain("line 1", session.Scene.LogController.Text.text);
        }

        [Fact]
        public void LayoutHelpersSquareTheRingMoveTheRightMenuAndScaleTexts()
        {
            // At 2400×1440 the inner ring is 640×640, the right menu sits at x 960 and GUIText
            // uses size 28. The finally block restores 1280×720 so other tests see the default
            // screen.
            Host.SetScreenSize(2400, 1440);
            try
            {
                var session = World.NewSession();
                session.Execute("tap Menu");
                var inner = session.Scene.RightMenu.transform.GetChild(0).GetComponent<RectTransform>();
                Assert.Equal(new Vector2(640, 640), inner.sizeDelta);
                Assert.Equal(640 + 320, session.Scene.RightMenu.transform.position.x);
                Assert.Equal(28, UnityEngine.Object.FindObjectOfType<GUIText>().fontSize);
            }
            finally
            {
                Host.SetScreenSize(1280, 720);
            }
        }

        [Fact]
        public void TextureCircleServiceKeepsTheInnerCircleAndClearsTheCorners()
        {
            // The source is an 8×8 texture filled with red.
            var source = new Texture2D(8, 8);
            for (int x = 0; x < 8; x++)
            {
                for (int y = 0; y < 8; y++)
                {
                    source.SetPixel(x, y, Color.red);
                }
            }
            // The inner circle keeps the centre pixel (4,4) red and clears the corner (0,0).
            var circle = new TextureCircleService().CreateInnerCircle(source);
            Assert.Equal(Color.red, circle.GetPixel(4, 4));
            Assert.Equal(Color.clear, circle.GetPixel(0, 0));
            var outer = new TextureCircleService().CreateOuterCircle(source);
            // The outer texture's width is 2·(int)(√128/2) = 2·(int)5.657 = 10, wider than the
            // 8-pixel source; its corner is clear and (2,2) is red.
            Assert.Equal(2 * (int)(Math.Sqrt(128) / 2), outer.width);
            Assert.Equal(Color.clear, outer.GetPixel(0, 0));
            Assert.Equal(Color.red, outer.GetPixel(2, 2));
        }

        [Fact]
        public void TtLogsAtStart()
        {
            // Captures console output while a new session is created and requires that text in it.
            Assert.Contains("asdf", World.ConsoleOutput(() => World.NewSession()));
        }
    }
}
