/*
 * Drives tracking states and touch gestures against a session with the table model loaded, and
 * checks how ScaleService derives fit and aspect scales from a mesh's bounds, the camera's field
 * of view and the screen shape. AngleTo measures in degrees how far an object's facing is from
 * looking straight at a point.
 */
using System.Linq;
using dorrono.unity.Lib;
using dorrono.unity.Vuforia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TrackingAndGestureTests
    {
        private static float AngleTo(GameObject eye, Vector3 point)
        {
            return Quaternion.Angle(eye.transform.rotation, Quaternion.LookRotation(point - eye.transform.position));
        }

        [Fact]
        public void TrackingShowsOrHidesTheModelSetsGesturesAndColoursTheLight()
        {
            var session = World.WithTable();
            var scene = session.Scene;
            var renderers = scene.GenericController.GenericObject.GetComponentsInChildren<MeshRenderer>();
            var light = scene.Ampel.GetComponent<Image>();

            session.Execute("track TRACKED");
            Assert.Same(scene.ImageTarget, TargetManager.Instance.CurrentTarget);
            Assert.All(renderers, r => Assert.True(r.enabled));
            Assert.Equal(new Color(0, 255, 0), light.color);
            Assert.True(scene.Generic.GetComponent<ObjectMoveController>().IsMoveAllowed);
            Assert.False(scene.Generic.GetComponent<ObjectScaleController>().IsScaleAllowed);
            Assert.False(scene.Generic.GetComponent<ObjectRotationController>().IsXRotationAllowed);

            session.Execute("track EXTENDED_TRACKED");
            Assert.Equal(new Color(255, 255, 0), light.color);

            session.Execute("track LOST");
            Assert.All(renderers, r => Assert.False(r.enabled));
            Assert.Equal(new Color(255, 0, 0), light.color);
            Assert.False(scene.Generic.GetComponent<ObjectMoveController>().IsMoveAllowed);
            Assert.True(scene.Generic.GetComponent<ObjectScaleController>().IsScaleAllowed);
            // After losing the target the AR camera is turned to look at the image target, within
            // a tenth of a degree.
            Assert.True(AngleTo(scene.ArCamera, scene.ImageTarget.transform.position) < 0.1f);
        }

        [Fact]
        public void GesturesScaleRotateMoveAndDoubleTapResetsTheModel()
        {
            var session = World.WithTable();
            var model = session.Scene.GenericController.GenericObject.transform;
            var scale = model.localScale.x;
            var position = model.position;
            var rotation = model.localRotation;

            session.Execute("scroll -0.1");
            // Scrolling by -0.1 shrinks the scale by a factor of 0.85.
            Assert.Equal(0.85f, model.localScale.x / scale, 3);
            session.Execute("drag Generic 100 0");
            Assert.True(Quaternion.Angle(rotation, model.localRotation) > 1);
            var turned = model.position;
            session.Execute("frames 10");
            session.Execute("tap Generic");
            session.Execute("drag Generic 0 50");
            Assert.True((model.position - turned).magnitude > 1);

            session.Execute("frames 10");
            session.Execute("tap Generic 2");
            Assert.Equal(scale, model.localScale.x, 3);
            // Positions are compared through ToString, so they need only match at its rounding.
            Assert.Equal(position.ToString(), model.position.ToString());
            Assert.True(Quaternion.Angle(rotation, model.localRotation) < 0.01f);
        }

        [Fact]
        public void ScalingStopsAtItsLimitsATenthApart()
        {
            var session = World.WithTable();
            var model = session.Scene.GenericController.GenericObject.transform;
            session.Execute("scroll 100");
            var max = model.localScale.x;
            session.Execute("scroll 100");
            // A second large scroll leaves the scale unchanged, so the first already reached the
            // upper limit.
            Assert.Equal(max, model.localScale.x);
            session.Execute("scroll -100");
            Assert.Equal(max * 0.1f, model.localScale.x, 3);
        }

        [Fact]
        public void FitAndLimitScalesComeFromTheModelsOwnSizeAndTheSideItFits()
        {
            World.NewSession();
            var model = new GameObject("box");
            // The 2 by 2 by 2 box sits 11 units from the camera along z; less its half size of 1,
            // that is the distance of 10 used below.
            model.AddComponent<MeshFilter>().mesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(2, 2, 2)) };
            model.AddComponent<MeshRenderer>();
            model.transform.position = Camera.main.transform.position + new Vector3(0, 0, 11);
            var service = new ScaleService();
            // fieldOfView * PI / 360 is half the vertical field of view in radians, so fit is the
            // half-height visible at distance 10.
            var fit = Mathf.Tan(Camera.main.fieldOfView * Mathf.PI / 360) * 10;

            Assert.Equal(fit, service.GetOptScale(model), 3);
            Assert.Equal(fit, service.GetAspectScale(model), 3);
            Host.SetScreenSize(720, 1280);
            try
            {
                // On a 720 by 1280 portrait screen the aspect scale shrinks by 720 / 1280 =
                // 0.5625, while the checks above ran in landscape.
                Assert.Equal(fit * 720 / 1280, service.GetAspectScale(model), 3);
            }
            finally
            {
                // Restoring landscape in finally keeps the screen size right for later tests even
                // when the assert fails.
                Host.SetScreenSize(1280, 720);
            }
        }

        [Fact]
        public void PinchZoomsTheFreeCameraWhichLooksAtTheModel()
        {
            var session = World.WithTable();
            session.Tap("Menu", "Camera");
            var camera = session.Scene.FreeCamera.GetComponent<Camera>();
            var fieldOfView = camera.fieldOfView;
            session.Execute("pinch 40");
            // A pinch of 40 narrows the field of view by 20 degrees, and the free camera keeps
            // looking at the model.
            Assert.Equal(fieldOfView - 20, camera.fieldOfView, 3);
            Assert.True(AngleTo(session.Scene.FreeCamera, session.Scene.GenericController.GenericObject.transform.position) < 0.1f);
        }
    }
}
