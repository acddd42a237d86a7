/*
 * Menu action with no sub-items that finds the GenericController under the current tracking target
 * and calls its Explode, closing the menu on click.
 */
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.MenuItems;
using System;
using UnityEngine;

namespace Assets.Scripts.CircleMenu.MenuItems.Actions
{
    public class ExplodeMenuItem : MenuItem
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


            // GetComponentInChildren checks the target object first and then its descendants, and
            // it takes the first match.
            dorrono.unity.Eox.GenericController gc = dorrono.unity.Vuforia.TargetManager.Instance.CurrentTarget.GetComponentInChildren<dorrono.unity.Eox.GenericController>();
            gc.Explode();

        }

    }
}
