// The player's part of the Unity scene: builds it from the project's real classes, wired as their
// public fields say, as the Unity scene would. Stand-in for the scene file; no art, no renderer.
using System.Collections.Generic;
using dorrono.unity.CircleMenu;
using dorrono.unity.Eox;
using dorrono.unity.Lib;
using dorrono.unity.Locales;
using dorrono.unity.MessagePanel;
using dorrono.unity.Vuforia;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Holds the objects and controllers that Session reads and drives; BuildAll sets each public
    /// field.
    /// </summary>
    public class Scene
    {
        public GameObject Canvas;
        public GameObject LeftMenuButton;
        public GameObject LeftMenu;
        public GameObject RightMenuButton;
        public GameObject RightMenu;
        public GameObject MessagePanel;
        public GameObject SettingsPanel;
        public GameObject SettingsArea;
        /// <summary>
        /// Session.IsLoading reads this object's active state as the loading flag.
        /// </summary>
        public GameObject LoadingBase;
        /// <summary>
        /// The status light; Session.Show names its Image colour while it is active.
        /// </summary>
        public GameObject Ampel;
        public GameObject ImageTarget;
        public GameObject Generic;
        public GameObject ArCamera;
        public GameObject ArCameraInner;
        public GameObject FreeCamera;
        public GameObject Prefabs;
        public MainController MainController;
        public SettingsController SettingsController;
        public GenericController GenericController;
        public Vuforia.TrackableBehaviour Trackable;
        public IntentController IntentController;
        public LoadingIndicatorController LoadingIndicator;
        public MessagePanelController MessagePanelController;
        public LogController LogController;
        public ShareImageController ShareImageController;

        /// <summary>
        /// Top-level objects in creation order, recorded by Make; Build activates them after all
        /// wiring is done.
        /// </summary>
        private readonly List<GameObject> _roots = new List<GameObject>();

        /// <summary>
        /// Clears whatever scene the process held, builds this one with every root inactive so
        /// that Awake sees the wired fields, then activates the roots.
        /// </summary>
        public static Scene Build()
        {
            Host.Reset();
            // The target manager's current target is cleared too, so no target from an earlier
            // scene carries over.
            TargetManager.Instance.CurrentTarget = null;
            var scene = new Scene();
            scene.BuildAll();
            foreach (var root in scene._roots)
            {
                // Prefabs and the free camera stay inactive: the templates never appear in
                // Session's listing, and only the AR camera's inner camera is an active MainCamera
                // at the start.
                if (root != scene.Prefabs && root != scene.FreeCamera)
                {
                    root.SetActive(true);
                }
            }
            return scene;
        }

        private GameObject Make(string name, GameObject parent = null, bool ui = false)
        {
            var go = new GameObject(name);
            if (parent == null)
            {
                // Roots start inactive and are recorded for Build to activate; children follow
                // their root, so nothing in the hierarchy wakes before it is wired.
                go.SetActive(false);
                _roots.Add(go);
            }
            if (ui)
            {
                // UI objects get a RectTransform, which replaces the plain Transform, before they
                // are parented.
                go.AddComponent<RectTransform>();
            }
            if (parent != null)
            {
                // Passing false keeps the child's local position, rotation and scale instead of
                // keeping its world placement.
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }

        private GameObject Rect(string name, GameObject parent, float width, float height, float x = 640, float y = 360)
        {
            var go = Make(name, parent, true);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            // The position is set in world space after parenting, so it does not depend on where
            // the parent sits.
            go.transform.position = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// The text sits on a child named Text; Session.Label finds it through
        /// GetComponentInChildren, and Show does not list it separately because its parent is a
        /// control.
        /// </summary>
        private Text Label(GameObject parent, string text)
        {
            var label = Make("Text", parent, true).AddComponent<Text>();
            label.text = text;
            return label;
        }

        private Button MakeButton(string name, GameObject parent, string label)
        {
            var go = Rect(name, parent, 80, 40);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            Label(go, label);
            return button;
        }

        private CircleMenuButton MakeCircleMenuButton(string name, GameObject parent, string label)
        {
            var button = MakeButton(name, parent, label);
            var circleMenuButton = button.gameObject.AddComponent<CircleMenuButton>();
            circleMenuButton.Button = button;
            // The search includes inactive objects, so it finds the label child that MakeButton
            // added.
            circleMenuButton.NameText = button.GetComponentInChildren<Text>(true);
            return circleMenuButton;
        }

        private T Control<T>(string name, GameObject parent) where T : Selectable
        {
            var go = Rect(name, parent, 300, 30);
            go.AddComponent<Image>();
            // Each control is labelled with its own name, so Session lists and finds settings
            // controls by names such as ShowArStatus.
            Label(go, name);
            return go.AddComponent<T>();
        }

        private Dropdown MakeDropdown(string name, GameObject parent, params string[] options)
        {
            var dropdown = Control<Dropdown>(name, parent);
            // Options keep the order given, so index 0 is the first string.
            dropdown.AddOptions(new List<string>(options));
            return dropdown;
        }

        private CircleMenuController MakeMenu(string name, GameObject parent, GameObject openButton, float x, CircleMenuButton button, CircleMenuToggle toggle, GameObject closeButton)
        {
            var menu = Rect(name, parent, 640, 720, x);
            var inner = Rect("Inner", menu, 640, 720, x);
            inner.AddComponent<ResizeCircleMenuController>();
            var controller = menu.AddComponent<CircleMenuController>();
            controller.Button = button.gameObject;
            controller.Toggle = toggle.gameObject;
            controller.CloseButton = closeButton;
            controller.OpenButton = openButton;
            controller.RealParent = menu;
            controller.CircleMenuPanelInner = inner;
            // Menus start inactive, so Session's listing skips them and their items until
            // something activates them.
            menu.SetActive(false);
            return controller;
        }

        private void BuildAll()
        {
            // Templates live under the Prefabs root, which Build never activates, so they can be
            // wired but are never listed or tapped.
            Prefabs = Make("Prefabs");
            var buttonPrefab = MakeCircleMenuButton("CircleMenuButton", Prefabs, string.Empty);
            var toggleObject = Rect("CircleMenuToggle", Prefabs, 80, 80);
            toggleObject.AddComponent<Image>();
            var togglePrefab = toggleObject.AddComponent<CircleMenuToggle>();
            togglePrefab.Toggle = toggleObject.AddComponent<Toggle>();
            togglePrefab.NameText = Label(toggleObject, string.Empty);
            // The close template carries both CircleMenuButton and CircleMenuCloseButton, sharing
            // one Button and one label text; Session.Label shows any object with
            // CircleMenuCloseButton as close.
            var closePrefab = MakeCircleMenuButton("CircleMenuCloseButton", Prefabs, string.Empty);
            var closeButton = closePrefab.gameObject.AddComponent<CircleMenuCloseButton>();
            closeButton.Button = closePrefab.Button;
            closeButton.NameText = closePrefab.NameText;
            // A bare part with a mesh filter and renderer, handed to GenericController below as
            // its EmptyPrefab.
            var emptyPart = Make("EmptyPart", Prefabs);
            emptyPart.AddComponent<MeshFilter>();
            emptyPart.AddComponent<MeshRenderer>();
            emptyPart.AddComponent<ExampleClass>();

            Canvas = Make("Canvas", null, true);
            // The canvas is sized to the screen and centred on it.
            Canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            Canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Canvas.AddComponent<Canvas>();
            Canvas.AddComponent<TextScaleController>();
            Canvas.AddComponent<Tt>();
            // The title is a GUIText, not a UI Text, so Session.Show's text listing leaves it out.
            var title = Make("Title", Canvas).AddComponent<GUIText>();
            title.text = "AR Viewer";
            title.fontSize = 14;

            SettingsArea = Rect("SettingsArea", Canvas, 200, 100, 1180, 670);
            SettingsArea.AddComponent<Image>();
            SettingsArea.AddComponent<SettingsOpenController>();

            // A full-screen panel holds both menu buttons, both menus and MainController, which is
            // given all four.
            var mainPanel = Rect("MainPanel", Canvas, Screen.width, Screen.height);
            mainPanel.AddComponent<Image>();
            LeftMenuButton = MakeCircleMenuButton("LeftMenuButton", mainPanel, "Catalog").gameObject;
            RightMenuButton = MakeCircleMenuButton("RightMenuButton", mainPanel, "Menu").gameObject;
            LeftMenu = MakeMenu("LeftMenu", mainPanel, LeftMenuButton, 320, buttonPrefab, togglePrefab, closePrefab.gameObject).gameObject;
            RightMenu = MakeMenu("RightMenu", mainPanel, RightMenuButton, 640, buttonPrefab, togglePrefab, closePrefab.gameObject).gameObject;
            RightMenu.AddComponent<MoveToRightBorderController>();
            MainController = mainPanel.AddComponent<MainController>();
            MainController.LeftMenuButton = LeftMenuButton;
            MainController.LeftMenu = LeftMenu;
            MainController.RightMenuButton = RightMenuButton;
            MainController.RightMenu = RightMenu;

            // The controller sits on a parent object, so it stays active while its MessagePanel
            // child is hidden.
            var messagePanelController = Make("MessagePanelController", Canvas, true);
            MessagePanel = Rect("MessagePanel", messagePanelController, 800, 500);
            MessagePanelController = messagePanelController.AddComponent<MessagePanelController>();
            MessagePanelController.MessagePanel = MessagePanel;
            MessagePanelController.TitleText = Make("Title", MessagePanel, true).AddComponent<Text>();
            MessagePanelController.BodyText = Make("Body", MessagePanel, true).AddComponent<Text>();
            // The OK button has an empty label, so Session lists and finds it by its object name,
            // OK.
            MessagePanelController.OkButton = MakeButton("OK", MessagePanel, string.Empty);
            // A Scrollbar is a Selectable, so it is listed as a numbered control whenever its
            // panel is shown.
            Make("Scrollbar", MessagePanel, true).AddComponent<Scrollbar>();
            MessagePanel.SetActive(false);

            var settings = Make("Settings", Canvas, true);
            SettingsPanel = Rect("SettingsPanel", settings, 800, 600);
            SettingsController = settings.AddComponent<SettingsController>();
            SettingsController.SettingsPanel = SettingsPanel;
            SettingsController.ShowArStatusToggle = Control<Toggle>("ShowArStatus", SettingsPanel);
            // ShowArStatus is switched on explicitly; the other settings controls keep their
            // component defaults.
            SettingsController.ShowArStatusToggle.isOn = true;
            SettingsController.ShowLiveBuildingToggle = Control<Toggle>("ShowLiveBuilding", SettingsPanel);
            SettingsController.NextYieldDeltaInputField = Control<InputField>("NextYieldDelta", SettingsPanel);
            SettingsController.ScalingSpeedInputField = Control<InputField>("ScalingSpeed", SettingsPanel);
            SettingsController.ScalingSpeed2Slider = Control<Slider>("ScalingSpeed2", SettingsPanel);
            // The slider starts at 0.3, with a lower bound of 0.05.
            SettingsController.ScalingSpeed2Slider.minValue = 0.05f;
            SettingsController.ScalingSpeed2Slider.value = 0.3f;
            // QualityLevel gets no options here, so Session describes it with "-" until options
            // are added.
            SettingsController.QualityLevelDropdown = Control<Dropdown>("QualityLevel", SettingsPanel);
            SettingsController.TextureQualityDropdown = MakeDropdown("TextureQuality", SettingsPanel, "Full Res", "Half Res", "Quarter Res", "Eighth Res");
            SettingsController.AntialiasingDropdown = MakeDropdown("Antialiasing", SettingsPanel, "Disabled", "2x", "4x", "8x");
            SettingsController.VSyncDropdown = MakeDropdown("VSync", SettingsPanel, "Don't Sync", "Every V Blank", "Every Second V Blank");
            SettingsController.ShadowDistance = Control<InputField>("ShadowDistance", SettingsPanel);
            SettingsController.MultiShadowToggle = Control<Toggle>("MultiShadow", SettingsPanel);
            SettingsController.OkButton = MakeButton("SettingsOK", SettingsPanel, "OK");
            SettingsController.ResetButton = MakeButton("SettingsReset", SettingsPanel, "Reset");
            Make("Scrollbar", SettingsPanel, true).AddComponent<Scrollbar>();
            // The panel starts hidden, while its controller stays on the active Settings parent.
            SettingsPanel.SetActive(false);

            var loading = Make("LoadingIndicator", Canvas, true);
            LoadingBase = Rect("Base", loading, 100, 100);
            LoadingIndicator = loading.AddComponent<LoadingIndicatorController>();
            LoadingIndicator.Base = LoadingBase;
            LoadingIndicator.Image = Make("Spinner", LoadingBase, true);
            LoadingIndicator.Image.AddComponent<Image>();
            LoadingIndicator.FramesPerSecond = 8;
            var frames = new List<Texture2D>();
            for (int i = 0; i < 4; i++)
            {
                // The frames are loaded from the paths frame0 to frame3 under LoadingIndicator, to
                // play at 8 per second.
                frames.Add(Resources.Load<Texture2D>("LoadingIndicator/frame" + i));
            }
            LoadingIndicator.Frames = frames.ToArray();
            // Hidden at start, so Session reports "Loading: no" until something activates the
            // base.
            LoadingBase.SetActive(false);

            var i18n = Make("I18n", Canvas).AddComponent<I18nController>();
            // I18nController is wired to the OK button's label and to the message panel's title
            // text.
            i18n.MsgBoxOkBtn = MessagePanelController.OkButton.GetComponentInChildren<Text>(true);
            i18n.ImpressumMsgBoxTitle = MessagePanelController.TitleText;

            var log = Make("Log", Canvas, true);
            LogController = log.AddComponent<LogController>();
            // The log text sits on the log object itself, not on a child.
            LogController.Text = log.AddComponent<Text>();

            Ampel = Rect("Ampel", Canvas, 30, 30, 20, 700);
            Ampel.AddComponent<Image>();
            // The status light is an Image plus a Button: the Button goes to
            // TrackingStateAmpelController, while Session reads the Image colour.
            var ampelButton = Ampel.AddComponent<Button>();
            var intentText = Make("IntentUrl", Canvas, true).AddComponent<Text>();

            ArCamera = Make("ARCamera");
            ArCamera.AddComponent<Vuforia.VuforiaBehaviour>();
            ArCameraInner = Make("Camera", ArCamera);
            // Two cameras are tagged MainCamera, but the free camera's root stays inactive after
            // Build, so Camera.main starts on the AR camera's inner camera.
            ArCameraInner.tag = "MainCamera";
            ArCameraInner.AddComponent<Camera>();
            FreeCamera = Make("MainCamera");
            FreeCamera.tag = "MainCamera";
            FreeCamera.AddComponent<Camera>();
            FreeCamera.AddComponent<PinchZoomController>();

            ImageTarget = Make("ImageTarget");
            Trackable = ImageTarget.AddComponent<Vuforia.TrackableBehaviour>();
            ImageTarget.AddComponent<CurrentTargetTrackableEventHandler>();
            ImageTarget.AddComponent<EnableableTrackableEventHandler>();
            // The status controller on the image target is given the status light's Button.
            ImageTarget.AddComponent<TrackingStateAmpelController>().Ampel = ampelButton;
            var noTrackingLookAt = ImageTarget.AddComponent<NoTrackingLookAtController>();
            // NoTrackingLookAtController gets the AR camera and the image target itself.
            noTrackingLookAt.Camera = ArCamera;
            noTrackingLookAt.Target = ImageTarget;
            // The model root hangs under the image target, with an Anchor child, and carries
            // GenericController plus the scale, move, rotation and reset controllers.
            Generic = Make("Generic", ImageTarget);
            Make("Anchor", Generic);
            GenericController = Generic.AddComponent<GenericController>();
            GenericController.EmptyPrefab = emptyPart;
            Generic.AddComponent<ObjectScaleController>();
            Generic.AddComponent<ObjectMoveController>();
            Generic.AddComponent<ObjectRotationController>();
            Generic.AddComponent<ObjectResetController>();
            // LookAtController is pointed at the free camera, not the AR one.
            Generic.AddComponent<LookAtController>().Camera = FreeCamera;

            // ToggleCameraController gets both cameras, the AR camera's inner camera and the model
            // root.
            var toggleCamera = Make("CameraToggle").AddComponent<ToggleCameraController>();
            toggleCamera.MainCamera = FreeCamera;
            toggleCamera.ArCamera = ArCamera;
            toggleCamera.ArCameraInner = ArCameraInner;
            toggleCamera.Generic = Generic;
            ShareImageController = Make("Share").AddComponent<ShareImageController>();
            ShareImageController.UiCanvas = Canvas;
            // IntentController gets the model root and the IntentUrl text; Session's link command
            // calls its Load.
            IntentController = Make("Intent").AddComponent<IntentController>();
            IntentController.Generic = Generic;
            IntentController.Text = intentText;
            // These last roots are activated along with the rest when Build finishes.
            Make("ThreadHelper").AddComponent<UnityThreadHelperController>();
            Make("Directional Light").AddComponent<Light>();
            Make("Directional Light 2").AddComponent<Light>();
        }
    }
}
