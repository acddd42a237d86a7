/*
 * Menu item for one configuration parameter whose choices are already held in ConfigParam.items,
 * so it makes no API request and only fetches their images through the remote cache. Each image
 * name gets a fixed base-URL prefix both when the URLs are collected and when they are looked up.
 * Each choice becomes a ConfigParamValueMenuItem that keeps a reference to this parameter. Action
 * only starts this loading.
 */
using dorrono.unity.Api.Dorrono360.Models;
using dorrono.unity.Lib;
using System;
using System.Collections.Generic;
using dorrono.unity.MessagePanel;

namespace dorrono.unity.CircleMenu.MenuItems
{
    public class ConfigParamMenuItem : MenuItem
    {
        private RemoteCacheService _remoteCacheService;
        private CallbackWrapperService _callbackWrapperService;

        public ConfigParamMenuItem()
            : base()
        {

        }

        public RemoteCacheService RemoteCacheService
        {
            get
            {
                return _remoteCacheService ?? (_remoteCacheService = new RemoteCacheService(
                    System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Remote")
                ));
            }
            set
            {
                _remoteCacheService = value;
            }
        }

        public CallbackWrapperService CallbackWrapperService
        {
            get
            {
                return _callbackWrapperService ?? (_callbackWrapperService = new CallbackWrapperService());
            }
            set
            {
                _callbackWrapperService = value;
            }
        }

        /// <summary>
        /// Must be set before Action runs, because CreateSubItems reads its items directly.
        /// </summary>
        public ConfigParam ConfigParam { get; set; }

        protected override void CreateSubItems(bool force = false)
        {
            if (!force && SubItemsStatus == ESubItemsStatus.Loaded)
            {
                return;
            }

            SubItemsStatus = ESubItemsStatus.Loading;

            var images = new HashSet<string>();
            // Items with the same image name give one set entry; for example, images "a.png",
            // "a.png" and "b.png" give two URLs to fetch.
            foreach (var item in ConfigParam.items) 
            {
                // The key is the fixed prefix plus the image name; the lookup below rebuilds the
                // same string, so the two expressions must stay identical.
                images.Add("http://data.catalog-host.example/demo/" + item.image);
            }

            RemoteCacheService.GetCaches(images,
                CallbackWrapperService.WrapLoadingIndicator(delegate(Exception ex, Dictionary<string, string> files)
            {
                if (ex != null)
                {
                    UnityEngine.Debug.LogError("ConfigParamMenuItem::CreateSubItems() " + ex);
                    MessageBox.Show(ex);
                    // Error leaves SubItems unchanged; only Loaded stops a later Action from
                    // trying again.
                    SubItemsStatus = ESubItemsStatus.Error;
                }
                else
                {
                    var newSubItems = new List<IMenuItem>();

                    foreach (var item in ConfigParam.items)
                    {
                        // Each child gets both its value and this parameter, because selecting it
                        // needs the parameter's category together with the value's id.
                        var menuItem = new ConfigParamValueMenuItem
                        {
                            Parent = this,
                            Name = item.name,
                            ConfigParamValue = item,
                            ConfigParam = ConfigParam,
                            Image = files.ContainsKey("http://data.catalog-host.example/demo/" + item.image) ? files["http://data.catalog-host.example/demo/" + item.image] : null,
                        };

                        newSubItems.Add(menuItem);
                    }

                    // The setter destroys the previous children's game objects and marks this item
                    // Loaded.
                    SubItems = newSubItems;
                }
            }, true));
        }

        public override void Action(Menu menu, UnityEngine.GameObject circleMenuPanel)
        {
            CreateSubItems(false);
        }
    }
}
