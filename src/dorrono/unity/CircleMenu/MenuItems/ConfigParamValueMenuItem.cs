/*
 * Leaf menu item for one value of a configuration parameter; selecting it tells the current
 * target's GenericController to change the material to that value.
 */
using dorrono.unity.Api.Dorrono360.Models;
using dorrono.unity.Eox;
using dorrono.unity.Vuforia;
using System;

namespace dorrono.unity.CircleMenu.MenuItems
{
    public class ConfigParamValueMenuItem : MenuItem
    {
        public ConfigParamValueMenuItem()
            : base()
        {

        }

        /// <summary>
        /// Returning false makes IsLeaf true, so this item holds no children.
        /// </summary>
        public override bool IsContainer
        {
            get
            {
                return false;
            }
        }

        public ConfigParamValue ConfigParamValue { get; set; }
        public Api.Dorrono360.Models.ConfigParam ConfigParam { get; set; }

        protected override void CreateSubItems(bool force = false)
        {
            if (!force && SubItemsStatus == ESubItemsStatus.Loaded)
            {
                return;
            }
        }

        public override void Action(Menu menu, UnityEngine.GameObject circleMenuPanel)
        {
            // Needs a current target with a GenericController on the target itself or on one of
            // its children; otherwise these calls dereference null.
            var genericController = TargetManager.Instance.CurrentTarget.GetComponentInChildren<GenericController>();
            // The parameter's category picks what to change, and the value's id picks the
            // material.
            genericController.ChangeMaterial(ConfigParam.category, ConfigParamValue.id);
        }
    }
}
