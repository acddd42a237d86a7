/*
 * Unity component that keeps its panel square inside its parent, resizing on Awake and again on
 * every Update. It also exposes lazily created services, and a Menu that is built by
 * MenuService.CreateMenu on first access.
 */
using System;
using Assets.Scripts.CircleMenu;
using dorrono.unity.CircleMenu.Dispatcher;
using UnityEngine;
using UnityEngine.UI;

namespace dorrono.unity.CircleMenu
{
    public class ResizeCircleMenuController : MonoBehaviour
    {
        private VectorService _vectorService;
        private MenuService _menuService;
        private IMenuItemDispatcher _menuItemDispatcher;
        /// <summary>
        /// Built on the first read of Menu, which creates the whole generated tree at once.
        /// </summary>
        private Menu _menu;

        public ResizeCircleMenuController() : base() 
        {
        }

        public VectorService VectorService {
            get {
                return _vectorService ?? (_vectorService = new VectorService());
            }
            set {
                _vectorService = value;
            }
        }

        public MenuService MenuService
        {
            get
            {
                return _menuService ?? (_menuService = new MenuService());
            }
            set
            {
                _menuService = value;
            }
        }

        public IMenuItemDispatcher MenuItemDispatcher
        {
            get
            {
                return _menuItemDispatcher ?? (_menuItemDispatcher = new MenuItemDispatcher());
            }
            set
            {
                _menuItemDispatcher = value;
            }
        }

        public Menu Menu
        {
            get
            {
                return _menu ?? (_menu = MenuService.CreateMenu());
            }
            set
            {
                _menu = value;
            }
        }

        // Use this for initialization
        void Start()
        {
           
        }

        // Update is called once per frame
        void Update()
        {
            // Resizing every frame keeps the panel square whenever the parent's size changes.
            Render();
        }

        public void ResizePanel()
        {
            // Requires a RectTransform on this object and on its parent; the parent is reached
            // through transform.parent, so this object cannot be a root.
            var rt = gameObject.GetComponent<RectTransform>();
            var rtParent = transform.parent.transform.gameObject.GetComponent<RectTransform>();
            // sizeDelta equals the size only when the anchors meet at one point; with stretched
            // anchors these values are offsets from the anchor rectangle.
            var parentWidth = rtParent.sizeDelta.x;
            var parentHeight = rtParent.sizeDelta.y;

            // Worked example: a parent of 800 by 600 gives a min of 600, so the panel becomes 600
            // by 600.
            var min = Math.Min(parentWidth, parentHeight);
            // Height is set first, then width, each step keeping the other component, so after
            // both lines the panel is min by min.
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, min);
            rt.sizeDelta = new Vector2(min, rt.sizeDelta.y);
        }

        public void Awake()
        {
            ResizePanel();
        }

        public void Render()
        {
            ResizePanel();
        }
    }
}
