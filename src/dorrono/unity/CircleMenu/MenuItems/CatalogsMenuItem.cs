/*
 * Root-level menu item that lists all catalogs. Its CreateSubItems requests the full catalog list,
 * fetches the catalogs' images through the remote cache, and replaces SubItems with one
 * CatalogMenuItem per catalog. Each CatalogMenuItem then loads its own entries when its Action
 * runs, so the tree fills one level each time a node is opened. An error at either step is logged,
 * shown in a message box and leaves the status at Error.
 */
using dorrono.unity.Api.Dorrono360.Models;
using dorrono.unity.Lib;
using System;
using System.Collections.Generic;
using Assets.Scripts.Api.Dorrono360;
using Assets.Scripts.CircleMenu.MenuItems.Actions;
using System.IO;
using dorrono.unity.MessagePanel;

namespace dorrono.unity.CircleMenu.MenuItems
{
    public class CatalogsMenuItem : MenuItem
    {
        /// <summary>
        /// Backing fields for the lazily created services; each instance builds its own API client
        /// because that property has no setter.
        /// </summary>
        private Dorrono360Api _dorrono360Api;
        private RemoteCacheService _remoteCacheService;
        private CallbackWrapperService _callbackWrapperService;

        public CatalogsMenuItem()
            : base()
        {

        }

        public Dorrono360Api Dorrono360Api
        {
            get
            {
                return _dorrono360Api ?? (_dorrono360Api = new Dorrono360Api
                {
                    BaseUrl = new Uri("http://data.catalog-host.example/demo")
                });
            }
        }

        public RemoteCacheService RemoteCacheService
        {
            get
            {
                return _remoteCacheService ?? (_remoteCacheService = new RemoteCacheService(
                    Path.Combine(UnityEngine.Application.persistentDataPath, "Remote")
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

        protected override void CreateSubItems(bool force = false)
        {
            // Without force, only Loaded skips the request, so Loading or Error leads to a new
            // call.
            if (!force && SubItemsStatus == ESubItemsStatus.Loaded)
            {
                return;
            }

            SubItemsStatus = ESubItemsStatus.Loading;

            // Unlike the per-catalog items, this call passes no name and asks for every catalog.
            Dorrono360Api.GetCatalogList(
                CallbackWrapperService.WrapDispatcher(
                CallbackWrapperService.WrapLoadingIndicator(
                delegate(Exception err, List<Catalog> catalogs)
                {
                    if (err != null)
                    {
                        UnityEngine.Debug.LogError("CatalogsMenuItem::CreateSubItems() " + err);
                        MessageBox.Show(err);
                        SubItemsStatus = ESubItemsStatus.Error;
                        // Returning early skips the image step, so SubItems keep their previous
                        // content.
                        return;
                    }

                    var newSubItems = new List<IMenuItem>();

                    // Collected as a set, so catalogs that share an image are fetched once.
                    var images = new HashSet<string>();
                    foreach (var catalog in catalogs)
                    {
                        images.Add(catalog.image);
                    }

                    RemoteCacheService.GetCaches(images, CallbackWrapperService.WrapLoadingIndicator(delegate(Exception ex, Dictionary<string, string> files)
                    {
                        if (ex != null)
                        {
                            UnityEngine.Debug.LogError("CatalogsMenuItem::CreateSubItems() " + ex);
                            MessageBox.Show(ex);
                            SubItemsStatus = ESubItemsStatus.Error;
                        }
                        else
                        {
                            // Each catalog's Image is its cached path, or null if that URL
                            // produced no file.
                            foreach (var catalog in catalogs)
                            {
                                var menuItem = new CatalogMenuItem
                                {
                                    Parent = this,
                                    Name = catalog.label,
                                    Catalog = catalog,
                                    Image = files.ContainsKey(catalog.image) ? files[catalog.image] : null,
                                };
                                newSubItems.Add(menuItem);
                            }

                            // Setting SubItems destroys the old children's game objects and marks
                            // the item Loaded.
                            SubItems = newSubItems;
                        }
                    }, true));
                }, true)
                , true));
        }
    }
}
