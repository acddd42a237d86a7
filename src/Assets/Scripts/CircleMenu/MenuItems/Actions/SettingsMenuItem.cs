/*
 * Menu action that shows the settings screen through the SettingsController found in the scene,
 * closing the menu on click.
 */
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.MenuItems;
using System;
using UnityEngine;

namespace Assets.Scripts.CircleMenu.MenuItems.Actions
{
    public class SettingsMenuItem : MenuItem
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
            // FindObjectOfType only returns active objects by default. If the settings controller
            // is inactive or absent, sc is null and nothing happens.
            SettingsController sc = GameObject.FindObjectOfType<SettingsController>();
            if(sc != null)
            {
                sc.Show();
            }
            
        }

    }
}
