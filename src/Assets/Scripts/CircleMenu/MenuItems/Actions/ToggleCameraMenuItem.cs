/*
 * Menu action that switches cameras through the scene's ToggleCameraController and then swaps this
 * item's button sprite to match the camera that is now active.
 */
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.MenuItems;
using System;
using UnityEngine;

namespace Assets.Scripts.CircleMenu.MenuItems.Actions
{
    public class ToggleCameraMenuItem : MenuItem
    {
        public override bool IsContainer
        {
            get
            {
                return false;
            }
        }

        public override bool CloseOnClick
        {
            get
            {
                return true;
            }
        }

        public override void Action(Menu menu, GameObject circleMenuPanel)
        {
            dorrono.unity.Lib.ToggleCameraController tc = GameObject.FindObjectOfType<dorrono.unity.Lib.ToggleCameraController>();
            if(tc != null)
            {
                tc.Toggle();
                // this.GameObject is the button CircleMenuController created for this item, so the
                // sprite change shows on that menu button.
                dorrono.unity.CircleMenu.CircleMenuButton smb = this.GameObject.GetComponent<dorrono.unity.CircleMenu.CircleMenuButton>();
                if(smb != null)
                {
                    // ImageSprite and Image2Sprite are only filled when the item has an Image2. An
                    // active AR camera shows the first sprite and an active main camera the
                    // second. If neither camera reports active, the sprite stays as it is.
                    if(tc.IsArCameraActive() && smb.Button != null)
                    {
                        smb.Button.image.sprite = this.ImageSprite;
                    }
                    else if(tc.IsMainCameraActive() && smb.Button != null)
                    {
                        smb.Button.image.sprite = this.Image2Sprite;
                    }
                }
            }
            
        }

    }
}
