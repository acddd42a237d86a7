/*
 * Menu action that shows a localized title and body in the shared message panel and closes the
 * menu on click.
 */
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.MenuItems;
using dorrono.unity.Locales;
using dorrono.unity.MessagePanel;
using System;
using UnityEngine;

namespace Assets.Scripts.CircleMenu.MenuItems.Actions
{
    public class ImpressumMenuItem : MenuItem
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
            MessagePanelController mp = MessagePanelController.GetInstance();
            // If GetInstance returns null, no panel exists and the click does nothing.
            if(mp != null)
            {
                // Each lookup that returns null falls back to the built-in literal through ??, so
                // a missing translation still produces text.
                mp.Show(I18n.__("ImpressumMsgBoxTitle") ?? "Impressum", I18n.__("ImpressumMsgBoxBody") ?? "Dies ist ein Impressum");
            }
            
        }

    }
}
