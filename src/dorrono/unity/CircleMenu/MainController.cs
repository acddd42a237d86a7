/*
 * Drives two circle menus and their open buttons. The right menu's items are built in Start. The
 * left menu's items are loaded asynchronously on the first click and then cached on its
 * controller. Each frame, every open button is shown only while its menu is hidden, and this
 * object's background Image is shown while either menu is open.
 */
using dorrono.unity.Lib;
using dorrono.unity.MessagePanel;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace dorrono.unity.CircleMenu
{
    public class MainController : MonoBehaviour
    {
        public string Config;

        public GameObject LeftMenuButton;

        public GameObject LeftMenu;

        public GameObject RightMenuButton;

        public GameObject RightMenu;

        private MenuService _menuService = null;

        /// <summary>
        /// Created lazily; it supplies the wrappers used around the left menu's load callback.
        /// </summary>
        private CallbackWrapperService _callbackWrapperService = null;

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

        public CallbackWrapperService CallbackWrapperService 
        {
            get
            {
                return this._callbackWrapperService ?? (this._callbackWrapperService = new CallbackWrapperService());
            }

            set
            {
                this._callbackWrapperService = value;
            }
        }

        // Use this for initialization
        void Start()
        {
            Debug.Log("MainController.Start()");
            // Each open button must carry a CircleMenuButton component, because the result of
            // GetComponent is used without a check.
            if (LeftMenuButton != null)
            {
                CircleMenuButton btn = LeftMenuButton.GetComponent<CircleMenuButton>();
                btn.Button.onClick.AddListener(() =>
                {
                    LeftMenuButtonClick();
                });
            }
            if (RightMenuButton != null)
            {
                CircleMenuButton btn = RightMenuButton.GetComponent<CircleMenuButton>();
                btn.Button.onClick.AddListener(() =>
                {
                    RightMenuButtonClick();
                });
            }


            // The right menu is built synchronously, so its controller has a Menu before it is
            // first shown.
            if (RightMenu != null)
            {
                CircleMenuController rightMenuController = RightMenu.GetComponent<CircleMenuController>();
                if (rightMenuController != null)
                {
                    Menu rightCircleMenu = new Menu();

                    rightCircleMenu.SubItems = this.MenuService.CreateSubItemsRightMenu(null);
                    rightMenuController.Menu = rightCircleMenu;
                    
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // An open button hides while its menu is active and returns when the menu closes,
            // including when the menu closes itself through an item or the close button.
            if (LeftMenu != null && LeftMenuButton != null)
            {
                LeftMenuButton.SetActive(LeftMenu.activeSelf == false);
            }
            if (RightMenu != null && RightMenuButton != null)
            {
                RightMenuButton.SetActive(RightMenu.activeSelf == false);
            }

            // The Image component is required on this object, because the result of GetComponent
            // is used without a check.
            Image gr = this.gameObject.GetComponent<Image>();
            gr.enabled = (this.LeftMenu != null && this.LeftMenu.activeSelf) || (this.RightMenu != null && this.RightMenu.activeSelf);
            
            


        }



        public void CloseAll()
        {
            if (LeftMenu != null)
            {
                LeftMenu.SetActive(false);
            }
            if (RightMenu != null)
            {
                RightMenu.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the right menu first so only one menu is open. The left menu's items are loaded
        /// only while its controller has no Menu yet.
        /// </summary>
        public void LeftMenuButtonClick()
        {
            if(RightMenu != null)
            {
                RightMenu.SetActive(false);
            }

            if (LeftMenu != null)
            {
                CircleMenuController leftMenuController = LeftMenu.GetComponent<CircleMenuController>();
                if (leftMenuController != null)
                {
                    // The Menu is assigned only inside the callback, so the panel is activated
                    // only once the items exist.
                    if (leftMenuController.Menu == null)
                    {
                        Menu leftCircleMenu = new Menu();


                        this.MenuService.CreateSubItemsLeftMenu(null, CallbackWrapperService.WrapDispatcher(CallbackWrapperService.WrapLoadingIndicator<System.Collections.Generic.List<MenuItems.IMenuItem>>((err, list) =>
                        {

                            try
                            {
                                // Rethrowing the callback's error sends it to the same catch as
                                // any failure while assigning, where it is logged and shown in a
                                // message box.
                                if(err != null)
                                {
                                    throw err;
                                }

                                leftCircleMenu.SubItems = list;
                                leftMenuController.Menu = leftCircleMenu;
                                LeftMenu.SetActive(true);
                            }
                            catch(Exception ex)
                            {
                                Debug.LogError("MainController.LeftMenuButtonClick()" + ex);
                                MessageBox.Show(ex);
                            }
                        }, true), true)
                        );

                    }
                    else
                    {
                        // Later clicks reuse the already loaded menu without fetching again.
                        LeftMenu.SetActive(true);
                    }
                }
            }

        }

        /// <summary>
        /// Nothing changes when RightMenu is missing; otherwise the right menu opens and the left
        /// menu closes.
        /// </summary>
        public void RightMenuButtonClick()
        {
            if (RightMenu != null)
            {
                RightMenu.SetActive(true);
                if (LeftMenu != null)
                {
                    LeftMenu.SetActive(false);
                }
            }
        }

    }
}
