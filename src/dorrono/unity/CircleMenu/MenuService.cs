/*
 * Builds the contents of the circle menu. CreateMenu produces a generated tree of numbered
 * placeholder items. CreateSubItemsLeftMenu passes catalog loading to CatalogsMenuItemService and
 * returns the result through a callback. CreateSubItemsRightMenu returns a fixed list of five
 * action items whose images come from Unity resource paths.
 */
using dorrono.unity.CircleMenu.MenuItems;
using System;
using System.Collections.Generic;
using Assets.Scripts.CircleMenu.MenuItems.Actions;
using dorrono.unity.Api.Dorrono360.Models;
using System.Runtime.Serialization.Json;
using dorrono.unity.CircleMenu.MenuItems.Services;

namespace dorrono.unity.CircleMenu
{
    public class MenuService
    {
        /// <summary>
        /// Backing field for the lazily created service; the setter allows another instance to be
        /// supplied.
        /// </summary>
        public CatalogsMenuItemService _catalogsMenuItemService;

        public MenuService()
        {

        }

        public CatalogsMenuItemService CatalogsMenuItemService
        {
            get
            {
                return _catalogsMenuItemService ?? (_catalogsMenuItemService = new CatalogsMenuItemService());
            }
            set
            {
                _catalogsMenuItemService = value;
            }
        }

        /// <summary>
        /// Starting at level 3 gives four levels of ten items per node: 10 + 100 + 1000 + 10000 =
        /// 11110 items in total.
        /// </summary>
        public Menu CreateMenu()
        {
            return new Menu
            {
                SubItems = CreateSubItems(null, string.Empty, 3)
            };
        }

        /// <summary>
        /// Names carry the path: under the prefix "2." the items are "2.0" to "2.9", and while
        /// level is above zero, "2.3" gets children "2.3.0" to "2.3.9".
        /// </summary>
        private List<IMenuItem> CreateSubItems(IMenuItem parent, string gliederung, int level)
        {
            var subMenus = new List<IMenuItem>();
            for (var i = 0; i < 10; i++)
            {
                var subMenu = new MenuItem
                {
                    Name = string.Format("{0}{1}", gliederung, i),
                    Parent = parent
                };

                if (level > 0)
                {
                    // Assigning SubItems also marks the child Loaded; items at level 0 keep their
                    // empty list instead.
                    subMenu.SubItems = CreateSubItems(subMenu, string.Format("{0}{1}.", gliederung, i), level - 1);
                }

                subMenus.Add(subMenu);
            }

            return subMenus;
        }

        public void CreateSubItemsLeftMenu(IMenuItem parent, Action<Exception, List<IMenuItem>> cb)
        {
            // Passes the callback straight through, so errors and results arrive exactly as the
            // service reports them.
            CatalogsMenuItemService.GetCatalogList(parent, cb);
        }

        public List<IMenuItem> CreateSubItemsRightMenu(IMenuItem parent = null)
        {
            var subMenus = new List<IMenuItem>();

            // Items appear in this order; only the camera toggle also gets an Image2.
            subMenus.Add(new ShareMenuItem
            {
                Name = "Share", Parent = parent,
                Image = "Resources://CircleMenu/Teilen"
            });

            subMenus.Add(new ToggleCameraMenuItem
            {
                Name = "Camera", Parent = parent,
                Image = "Resources://CircleMenu/Ansicht aus",
                Image2 = "Resources://CircleMenu/Ansicht an"
            });

            subMenus.Add(new DeleteCacheMenuItem
            {
                Name = "Clean", Parent = parent,
                Image = "Resources://CircleMenu/Cache bereinigen",
            });

            subMenus.Add(new ImpressumMenuItem
            {
                Name = "Impressum", Parent = parent,
                Image = "Resources://CircleMenu/Impressum",
            });

            subMenus.Add(new HelpMenuItem
            {
                Name = "Hilfe", Parent = parent,
                Image = "Resources://CircleMenu/Hilfe",
            });

            return subMenus;
        }

        public List<IMenuItem> CreateSubItemsByJson(IMenuItem parent, string json)
        {
            var subMenus = new List<IMenuItem>();
            return subMenus;
        }

        public List<IMenuItem> CreateSubItems(IMenuItem parent)
        {
            List<IMenuItem> subMenus = new List<IMenuItem>();

            return subMenus;
        }
    }
}
