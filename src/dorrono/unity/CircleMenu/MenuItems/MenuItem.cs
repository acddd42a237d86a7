/*
 * Base menu node for circle-menu items. It holds the name, image strings, sprites, parent link,
 * game object and child list, and it tracks whether the children are loaded. Subclasses override
 * CreateSubItems to fill SubItems, often asynchronously. The SubItems setter is what marks an item
 * Loaded. By default, Action only triggers CreateSubItems.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace dorrono.unity.CircleMenu.MenuItems
{

    /// <summary>
    /// Only Name, SubItems and IsContainer are data members; Parent is left out, so serialization
    /// follows the tree downward and not back up through the parent link.
    /// </summary>
    [DataContract]
    public class MenuItem : IMenuItem
    {
        private MenuService _menuService;


        private string _image;
        private string _image2;

        /// <summary>
        /// Sprites are stored beside the image strings; nothing here builds a sprite from those
        /// strings.
        /// </summary>
        private Sprite _imageSprite;
        private Sprite _image2Sprite;

        /// <summary>
        /// Starts as an empty list rather than null, so the setter's first loop has something to
        /// walk.
        /// </summary>
        private List<IMenuItem> _subItems = new List<IMenuItem>();

        public MenuItem()
        {

        }

        public MenuService MenuService 
        {
            get { 
                return _menuService ?? (_menuService = new MenuService());
            }
            set 
            {
                _menuService = value;
            }
        }

        [DataMember(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Name = "SubItems")]
        public List<IMenuItem> SubItems 
        { 
            get
            {
                return _subItems;
            }
            // Replacing the children first destroys the old ones' game objects and then marks the
            // item Loaded, so any assignment, even of an empty list, counts as a finished load.
            set
            {
                foreach (var subItem in _subItems)
                {
                    if (subItem.GameObject != null)
                    {
                        UnityEngine.Object.Destroy(subItem.GameObject);
                    }                   
                }
                SubItemsStatus = ESubItemsStatus.Loaded;
                _subItems = value;
            }
        }

        /// <summary>
        /// Read by CreateSubItems: unless force is set, only Loaded skips a reload.
        /// </summary>
        public ESubItemsStatus SubItemsStatus { get; set; }

        [DataMember(Name = "IsContainer")]
        public virtual bool IsContainer { get { return true; } }


        /// <summary>
        /// Derived from IsContainer, so a subclass only needs to override IsContainer to become a
        /// leaf.
        /// </summary>
        public virtual bool IsLeaf { get { return !IsContainer; } }

        public virtual bool IsToggle { get { return false; } }

        public virtual bool CloseOnClick { get { return false; } }

        // Back Reference
        public IMenuItem Parent { get; set; }

        public GameObject GameObject { get; set; }


        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        public string Image2
        {
            get
            {
                return _image2;
            }
            set
            {
                _image2 = value;
            }
        }

        public Sprite ImageSprite
        {
            get
            {
                return _imageSprite;
            }
            set
            {
                _imageSprite = value;
            }
        }

        public Sprite Image2Sprite
        {
            get
            {
                return _image2Sprite;
            }
            set
            {
                _image2Sprite = value;
            }
        }

        protected virtual void CreateSubItems(bool force = false)
        {
            if (!force && SubItemsStatus == ESubItemsStatus.Loaded)
            {
                return;
            }

            // The base item has no remote data, so a call marks it Loaded straight away.
            SubItemsStatus = ESubItemsStatus.Loaded;
        }

        public virtual void Action(Menu menu, GameObject circleMenuPanel)
        {
            CreateSubItems(false);
        }
    }
}
