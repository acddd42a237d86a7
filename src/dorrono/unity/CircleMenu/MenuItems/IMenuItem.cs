/*
 * One entry of a menu tree: its name, parent, child items with their load status, container,
 * toggle and close-on-click flags, two image strings with settable sprites, a settable GameObject,
 * and an Action that takes the menu and the panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace dorrono.unity.CircleMenu.MenuItems
{
    public interface IMenuItem
    {
        string Name { get; }

        List<IMenuItem> SubItems { get; }

        ESubItemsStatus SubItemsStatus { get; }

        bool IsContainer { get; }

        bool IsToggle { get; }

        bool CloseOnClick { get; }

        IMenuItem Parent { get; }

        GameObject GameObject { get; set; }

        string Image { get; }

        string Image2 { get; }

        Sprite ImageSprite { get; set; }

        Sprite Image2Sprite { get; set; }

        void Action(Menu menu, GameObject circleMenuPanel);
    }
}
