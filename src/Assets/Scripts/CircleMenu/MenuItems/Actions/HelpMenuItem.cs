/*
 * Menu action that opens the localized "HelpUri" text as a URL through Application.OpenURL and
 * closes the menu.
 */
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.MenuItems;
using dorrono.unity.Locales;
using System;
using UnityEngine;

namespace Assets.Scripts.CircleMenu.MenuItems.Actions
{
    public class HelpMenuItem : MenuItem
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
            // The link is looked up on each click, so it follows whichever locale is active at
            // that moment.
            Application.OpenURL(I18n.__("HelpUri"));
            
        }

    }
}
