/*
 * Menu action that finds the scene's ShareImageController and calls its Share. When no such
 * controller is active, the click has no effect.
 */
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.MenuItems;
using System;
using UnityEngine;

namespace Assets.Scripts.CircleMenu.MenuItems.Actions
{
    public class ShareMenuItem : MenuItem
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
            // The lookup runs on every click, so a controller added to the scene later is still
            // found.
            dorrono.unity.Lib.ShareImageController sm = GameObject.FindObjectOfType<dorrono.unity.Lib.ShareImageController>();
            if(sm != null)
            {
                sm.Share();
            }
            
        }

    }
}
