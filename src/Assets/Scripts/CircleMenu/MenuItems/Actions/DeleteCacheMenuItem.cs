/*
 * Menu action that deletes the directory PathHelper.Combine builds from
 * Application.persistentDataPath, with all of its contents, and then lets the menu close.
 */
using dorrono.unity.CircleMenu;
using dorrono.unity.CircleMenu.MenuItems;
using System;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.CircleMenu.MenuItems.Actions
{
    public class DeleteCacheMenuItem : MenuItem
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

            string dir = dorrono.unity.Lib.PathHelper.Combine(Application.persistentDataPath);

            // The existence check avoids the exception Directory.Delete throws for a missing
            // directory. The true flag removes files and subdirectories recursively.
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            

        }

    }
}
