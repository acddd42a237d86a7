/*
 * Lays out the current level of a Menu as round buttons on a circle inside CircleMenuPanelInner,
 * and recomputes the layout every frame from Update through Render. Buttons and toggles are
 * instantiated lazily and cached on each item's GameObject; Render only activates the current
 * level's items, so any code that changes levels must deactivate the old buttons itself. Dragging
 * rotates the ring through _rotation, and CorrectRotation keeps it within limits. A central close
 * button steps back to the parent level or hides the panel. Item clicks go to MenuItemDispatcher,
 * which changes Menu.SelectedItem and so the level that Render draws next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace dorrono.unity.CircleMenu
{
    public class CircleMenuController : MonoBehaviour
    {

        public GameObject Button;

        public GameObject Toggle;

        public GameObject CloseButton;


        /// <summary>
        /// When true, GetPositon mirrors each angle so items advance in the opposite direction
        /// around the ring.
        /// </summary>
        public bool Clockwise = true;

        public float ButtonSizeScale = 0.69f;

        /// <summary>
        /// Defines the angular step 2π/ButtonsPerCircle between neighbouring items, and through it
        /// the button size. It must be non-zero.
        /// </summary>
        public int ButtonsPerCircle = 6;

        /// <summary>
        /// The visible arc runs from RotationViewPortStart (0) to this value (π), so only about
        /// half the ring is shown at once.
        /// </summary>
        private float RotationViewPortEnd = Mathf.PI;

        public bool Open = false;

        public int RotationSpeed = 120;

        /// <summary>
        /// Rotates the whole layout. The default of -π/2 shifts the start of the arc by a quarter
        /// turn.
        /// </summary>
        public float AngleOffset = -0.5f * Mathf.PI;

        public GameObject OpenButton;

        /// <summary>
        /// If this is set, its RectTransform size drives ResizePanel; otherwise the screen size
        /// does.
        /// </summary>
        public GameObject RealParent;

        /// <summary>
        /// The fraction of the visible arc that the ring may be dragged past its limits before it
        /// is stopped. With 0.1 and an arc of π, that is about 0.314 radians.
        /// </summary>
        public float SoftStop = 0.1f;

        /// <summary>
        /// Parent of every created button. Its size sets the ring radius and its position sets the
        /// ring centre.
        /// </summary>
        public GameObject CircleMenuPanelInner;

        private VectorService _vectorService = null;

        private MenuService _menuService = null;

        /// <summary>
        /// Created lazily on first use. It can be replaced to change what a click does.
        /// </summary>
        private Dispatcher.IMenuItemDispatcher _menuItemDispatcher = null;

        /// <summary>
        /// Render dereferences this, so it must be assigned before Update runs while the object is
        /// active.
        /// </summary>
        private Menu _menu = null;

        private float Radius { get { return this.GetRadius(); } }

        public VectorService VectorService
        {
            get
            {
                return this._vectorService ?? (this._vectorService = new VectorService());
            }
            set
            {
                this._vectorService = value;
            }
        }

        public MenuService MenuService
        {
            get
            {
                return this._menuService ?? (this._menuService = new MenuService());
            }
            set
            {
                this._menuService = value;
            }
        }

        public Dispatcher.IMenuItemDispatcher MenuItemDispatcher
        {
            get
            {
                return this._menuItemDispatcher ?? (this._menuItemDispatcher = new Dispatcher.MenuItemDispatcher());
            }
            set
            {
                this._menuItemDispatcher = value;
            }
        }

        public Menu Menu
        {
            get
            {
                return this._menu;
            }

            set
            {
                this._menu = value;
            }
        }

        // Use this for initialization
        void Start()
        {


        }

        // Update is called once per frame
        void Update()
        {
            // The full layout is rebuilt every frame, so panel size changes and drag rotation take
            // effect at once.
            this.Render();

        }

        private float RotationViewPortStart = 0;

        /// <summary>
        /// Makes the inner panel square, with a side equal to the smaller dimension of RealParent
        /// or the screen. For example, 1080x1920 gives 1080x1080.
        /// </summary>
        public void ResizePanel()
        {
            RectTransform rt = this.CircleMenuPanelInner.GetComponent<RectTransform>();
            float width = 100;
            float height = 100;

            if (this.RealParent != null)
            {
                RectTransform rtParent = this.RealParent.transform.gameObject.GetComponent<RectTransform>();
                width = rtParent.sizeDelta.x;
                height = rtParent.sizeDelta.y;
            }
            else
            {
                width = Screen.width;
                height = Screen.height;
            }

            float min = Math.Min(width, height);
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, min);
            rt.sizeDelta = new Vector2(min, rt.sizeDelta.y);

        }

        public void Awake()
        {
            this.ResizePanel();

        }

        public void Render()
        {
            // Resizing comes first because Radius, and every value derived from it, reads the
            // inner panel's size.
            this.ResizePanel();

            // Clamping every frame is what snaps the ring back inside its limits once the mouse
            // button is released.
            this._rotation = this.CorrectRotation(this._rotation);
            Vector2 startPosition = this.GetStartPosition();
            var buttonDiameter = this.GetCircleButtonRadiusInner() * 2;


            // The close button sits at the panel centre and is re-activated on each frame.
            GameObject closeButton = this.CircleMenuCloseButton;
            this.TransformCircleMenuButton(closeButton, new Vector2(this.CircleMenuPanelInner.transform.position.x, this.CircleMenuPanelInner.transform.position.y), buttonDiameter);

            List<MenuItems.IMenuItem> circleMenuItems = this.Menu.GetMenuItems();

            for (var i = 0; i < circleMenuItems.Count; i++)
            {
                var menuItem = circleMenuItems[i];

                var btnAngle = this.GetPositonAngle(i, startPosition);

                Vector2 position = this.GetPositon(btnAngle, startPosition);
                // The item's IsToggle flag selects a Toggle prefab instead of a Button prefab.
                // Either one is created only once and then reused.
                var button = (menuItem.IsToggle ? this.CreateCircleMenuToggle(menuItem) : this.CreateCircleMenuButton(menuItem));
                // Items whose raw angle falls outside the visible arc plus one step are
                // deactivated, but they are still positioned.
                button.SetActive(this.PositionInViewPort(btnAngle));

                this.TransformCircleMenuButton(button, position, buttonDiameter);
            }

        }

        /// <summary>
        /// Sets the world position and makes the RectTransform a square of the given diameter, if
        /// there is one.
        /// </summary>
        private void TransformCircleMenuButton(GameObject button, Vector2 position, float diameter)
        {
            button.transform.position = new Vector3(position.x, position.y);

            RectTransform rt = button.GetComponent<RectTransform>();
            if (rt != null)
            {
                rt.sizeDelta = new Vector2(diameter, diameter);
            }


        }

        /// <summary>
        /// Created on first access with a click handler. After that, each access only re-activates
        /// it.
        /// </summary>
        public GameObject CircleMenuCloseButton
        {
            get
            {

                if (this._circleMenuCloseButton == null)
                {
                    this._circleMenuCloseButton = GameObject.Instantiate(this.CloseButton);
                    CircleMenuButton circleMenuButton = this._circleMenuCloseButton.GetComponent<CircleMenuButton>();
                    if (circleMenuButton != null)
                    {
                        circleMenuButton.NameText.text = string.Empty;
                        circleMenuButton.Button.onClick.AddListener(() =>
                        {
                            // Hides the selected container's own button and the current level's
                            // buttons, because Render only re-activates the items of the level
                            // being shown.
                            if (this.Menu.SelectedItem != null && this.Menu.SelectedItem.GameObject != null)
                            {
                                this.Menu.SelectedItem.GameObject.SetActive(false);
                            }
                            var list = this.Menu.GetMenuItems();
                            foreach (var subItem in list)
                            {
                                if (subItem.GameObject != null)
                                {
                                    subItem.GameObject.SetActive(false);
                                }
                            }

                            // At the root level the whole menu panel is hidden. Otherwise the
                            // selection moves to the parent, so the next Render draws that level.
                            if (this.Menu.SelectedItem == null)
                            {
                                this.gameObject.SetActive(false);
                            }
                            else
                            {
                                this.Menu.SelectedItem = this.Menu.SelectedItem.Parent;
                            }
                        });
                    }
                    this._circleMenuCloseButton.transform.SetParent(this.CircleMenuPanelInner.transform);
                }
                this._circleMenuCloseButton.SetActive(true);
                return this._circleMenuCloseButton;
            }
        }

        /// <summary>
        /// Reuses menuItem.GameObject if it exists; otherwise it instantiates the Button prefab,
        /// wires its click to the dispatcher, and caches the result on the item.
        /// </summary>
        private GameObject CreateCircleMenuButton(MenuItems.IMenuItem menuItem)
        {
            if(menuItem.GameObject == null)
            {
                GameObject button = GameObject.Instantiate(this.Button);

                CircleMenuButton circleMenuButton = button.GetComponent<CircleMenuButton>();
                if (circleMenuButton != null)
                {
                    // The text label only shows when the item has no image.
                    circleMenuButton.NameText.text = (menuItem.Image == null) ? menuItem.Name : string.Empty;
                    circleMenuButton.Button.onClick.AddListener(() =>
                    {

                        this.MenuItemDispatcher.Dispatch(menuItem, this.Menu, this.gameObject);

                    });

                    if (menuItem.Image != null)
                    {
                        circleMenuButton.Button.image.sprite = this.CreateSprite(menuItem.Image);
                    }
                    else
                    {
                        // Items without an image get the "CircleMenu/EMPTY" resource as their
                        // sprite.
                        circleMenuButton.Button.image.sprite = this.CreateSprite(Resources.Load("CircleMenu/EMPTY") as Texture2D);
                    }
                    
                    // Both sprites are stored on the item so an action such as the camera toggle
                    // can switch between them later.
                    if (menuItem.Image2 != null)
                    {
                        menuItem.ImageSprite = circleMenuButton.Button.image.sprite;
                        menuItem.Image2Sprite = this.CreateSprite(menuItem.Image2);
                    }
                }

                button.transform.SetParent(this.CircleMenuPanelInner.transform);
                menuItem.GameObject = button;
            }
            menuItem.GameObject.SetActive(true);
            return menuItem.GameObject;
        }

        /// <summary>
        /// Same caching as CreateCircleMenuButton, but with the Toggle prefab and no second sprite.
        /// </summary>
        private GameObject CreateCircleMenuToggle(MenuItems.IMenuItem menuItem)
        {
            if (menuItem.GameObject == null)
            {
                GameObject toggle = GameObject.Instantiate(this.Toggle);

                CircleMenuToggle circleMenuToggle = toggle.GetComponent<CircleMenuToggle>();
                if (circleMenuToggle != null)
                {
                    circleMenuToggle.NameText.text = (menuItem.Image == null) ? menuItem.Name : string.Empty;
                    // onValueChanged fires for every change, so dispatch happens whether the
                    // toggle turns on or off. The new value is ignored.
                    circleMenuToggle.Toggle.onValueChanged.AddListener((bool a) =>
                    {
                        this.MenuItemDispatcher.Dispatch(menuItem, this.Menu, this.gameObject);

                    });

                    if (menuItem.Image != null)
                    {
                        circleMenuToggle.Toggle.image.sprite = this.CreateSprite(menuItem.Image);
                    }
                    else
                    {
                        circleMenuToggle.Toggle.image.sprite = this.CreateSprite(Resources.Load("CircleMenu/EMPTY") as Texture2D);
                    }
                }

                toggle.transform.SetParent(this.CircleMenuPanelInner.transform);
                menuItem.GameObject = toggle;
            }
            menuItem.GameObject.SetActive(true);
            return menuItem.GameObject;
        }

        public Sprite CreateSprite(string imagePath)
        {
            Texture2D texture;
            if(imagePath.IndexOf("Resources://") == 0)
            {
                texture = (Resources.Load(imagePath.Substring(12, imagePath.Length - 12))) as Texture2D;
            }
            else
            {
                // The 2x2 size is a placeholder, because LoadImage replaces the texture's size
                // with the decoded image's size.
                texture = new Texture2D(2, 2);
                texture.LoadImage(System.IO.File.ReadAllBytes(imagePath));
            }
            return this.CreateSprite(texture);
        }

        /// <summary>
        /// Uses the full texture with a centre pivot.
        /// </summary>
        public Sprite CreateSprite(Texture2D texture)
        {
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            return sprite;
        }

        /// <summary>
        /// The inner radius is outer × sin(π/4), about 0.707 × outer. For an outer radius of 66.7,
        /// that gives about 47.1, and Render uses twice this value as the button diameter.
        /// </summary>
        private float GetCircleButtonRadiusInner()
        {
            var outerRadius = this.GetCircleButtonRadiusOuter();
            var innerRadiusPercent = Mathf.Sin(0.25f * Mathf.PI);
            var innerRadius = innerRadiusPercent * outerRadius;
            return innerRadius;
        }

        /// <summary>
        /// Uses half the angular step between items, π/N, in a triangle with 45° corners. For N=6
        /// and R=200: side = sin(30°)·200/sin(45°) ≈ 141.4, and radius = cos(45°)·141.4 = 100.
        /// </summary>
        private float GetCircleButtonRadiusOuter()
        {
            var angleTriangle = 2 * Mathf.PI / (this.ButtonsPerCircle * 2);
            var angleCornerA = 0.25f * Mathf.PI;
            var angleCornerC = Mathf.PI - angleCornerA - angleTriangle;
            var circleRadius = this.Radius;


            var side = Mathf.Sin(angleTriangle) * circleRadius / Mathf.Sin(angleCornerA);
            var radius = Mathf.Cos(angleCornerA) * side;

            // The radius is capped at a third of the ring radius, so the N=6, R=200 case ends at
            // 66.7.
            if (radius > this.Radius / 3)
            {
                radius = this.Radius / 3;
            }

            return radius;

        }

        /// <summary>
        /// Half of the smaller side of the inner panel. A 400-wide panel gives 200.
        /// </summary>
        private float GetRadius()
        {
            RectTransform rt = this.CircleMenuPanelInner.GetComponent<RectTransform>();
            var width = Mathf.Min(rt.sizeDelta.x, rt.sizeDelta.y);
            var radius = width/2;
            return radius;
        }

        /// <summary>
        /// The unrotated centre of the first button, placed so that its outer edge touches the rim:
        /// x = R − outer radius, which is 200 − 66.7 = 133.3.
        /// </summary>
        private Vector2 GetStartPosition()
        {
            var r = this.Radius;
            var l = this.GetCircleButtonRadiusOuter();
            var x = r - l;
            var y = 0;

            var startPosition = new Vector2(x, y);
            return startPosition;
        }

        /// <summary>
        /// Item i sits at i·2π/N plus the drag rotation. With N=6 and rotation 0, item 2 is at
        /// 2π/3.
        /// </summary>
        private float GetPositonAngle(int btnIdx, Vector2 startPosition)
        {
            var positionAngle = 2 * Mathf.PI / this.ButtonsPerCircle * btnIdx;
            positionAngle += this._rotation;
            return positionAngle;
        }

        /// <summary>
        /// Adds AngleOffset and a half step, mirrors the angle when Clockwise is set, rotates the
        /// start vector, and then shifts the result by the panel's world position. For example,
        /// item 0 with N=6 gives −π/2 + π/6 = −π/3, which mirrors to 7π/3.
        /// </summary>
        private Vector2 GetPositon(float angle, Vector2 startPosition)
        {
            angle += this.AngleOffset;

            angle += 2 * Mathf.PI / this.ButtonsPerCircle / 2;

            if (this.Clockwise)
            {
                angle = 2 * Mathf.PI - angle;
            }

            var position = this.VectorService.Rotate(startPosition, angle);

            position.x += this.CircleMenuPanelInner.transform.position.x;
            position.y += this.CircleMenuPanelInner.transform.position.y;

            return position;
        }

        private float _rotation = 0;

        private GameObject _circleMenuCloseButton;

        /// <summary>
        /// Tests the raw angle from GetPositonAngle with one step of margin on each side. For N=6
        /// that range is −π/3 to 4π/3, so at rotation 0 items 0 to 4 are active and item 5 is not.
        /// </summary>
        private bool PositionInViewPort(float angle)
        {
            var rotationStep = 2 * Mathf.PI / this.ButtonsPerCircle;

            return (angle >= RotationViewPortStart - rotationStep 
                && angle <= RotationViewPortEnd + rotationStep);
        }

        /// <summary>
        /// Called by Unity while the mouse drags over this object's collider. Vertical mouse
        /// movement turns the ring.
        /// </summary>
        public void OnMouseDrag()
        {

            // The delta is scaled by RotationSpeed/1000 and negated. An axis value of 0.5 at speed
            // 120 gives −0.06 radians.
            var curve = Input.GetAxis("Mouse Y") * this.RotationSpeed / 1000;
            curve *= -1;

            var newRotation = this._rotation + curve;

            this._rotation = this.CorrectRotation(newRotation);
            Debug.Log("CircleMenuController.OnMouseDrag(): _rotation:" + this._rotation);
            Debug.Log("Event.current: " + Event.current);
        }

        /// <summary>
        /// Limits rotation to the range that lets the last item reach the visible arc. While the
        /// left mouse button is held, a soft-stop overshoot beyond that range is allowed.
        /// </summary>
        private float CorrectRotation(float rotation)
        {
            float min = 0;
            float max = 0;

            // The visible arc minus the span of all items. For N=6 with 5 items, rest = π − 5π/3 =
            // −2π/3, giving min −2π/3 and max 0. With 2 items, rest = π/3, giving min 0 and max
            // π/3.
            var rest = this.RotationViewPortEnd - (2 * Mathf.PI / this.ButtonsPerCircle) * this.Menu.GetMenuItems().Count;

            

            if (rest > 0)
            {
                max = rest;
            }
            else
            {
                min = rest ;
            }

            // The overshoot is applied first as a hard bound, whether or not the button is
            // pressed.
            float maxOvershoot = (this.RotationViewPortEnd - this.RotationViewPortStart) * this.SoftStop;
            if (rotation < min - maxOvershoot)
            {
                rotation = min - maxOvershoot;
            }
            else if (rotation > max + maxOvershoot)
            {
                rotation = max + maxOvershoot;
            }


            // Once the left button is released, the rotation is pulled back to the exact limits,
            // which makes the ring spring back.
            if (Input.GetMouseButton(0) == false)
            {
                if (rotation < min)
                {
                    rotation = min;
                }
                else if (rotation > max)
                {
                    rotation = max;
                }
            }


            return rotation;

        }

    }
}
