/*
 * Menu item for one catalog entry: when its Action runs, it fetches that entry's child entries
 * from the catalog API, downloads their images through the remote cache, and turns each child into
 * a new menu item. Loading runs in two asynchronous steps. The API callback gathers image URLs.
 * The cache callback builds the items and assigns SubItems, and that assignment also marks the
 * status Loaded. Children of type "article" become ArticleMenuItem and all others become another
 * CatalogItemMenuItem, so the tree grows by one level each time a node is opened. The API client
 * and the cache are created lazily on first use.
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
    public class CatalogItemMenuItem : MenuItem
    {
        /// <summary>
        /// Created by the Dorrono360Api getter on first read; that property has no setter, so each
        /// item builds its own client.
        /// </summary>
        private Dorrono360Api _dorrono360Api;
        /// <summary>
        /// Backing field for RemoteCacheService; the setter lets another cache instance replace the
        /// lazily built one.
        /// </summary>
        private RemoteCacheService _remoteCacheService;
        private CallbackWrapperService _callbackWrapperService;

        public CatalogItemMenuItem()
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
                // The cache lives in a "Remote" folder under Unity's persistent data path, so
                // downloaded images stay on the device between runs.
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

        /// <summary>
        /// The entry this item stands for; its name is the key sent when asking for child entries,
        /// so it must be set before CreateSubItems runs.
        /// </summary>
        public CatalogItem CatalogItem { get; set; }

        /// <summary>
        /// Without force, only a Loaded status skips the request; a call while Loading or after
        /// Error sends a new one, and force reloads even when Loaded.
        /// </summary>
        protected override void CreateSubItems(bool force = false)
        {
            if (!force && SubItemsStatus == ESubItemsStatus.Loaded)
            {
                return;
            }

            // Set before the request; Loaded is set later only by the SubItems setter, and Error
            // only by the failure branches.
            SubItemsStatus = ESubItemsStatus.Loading;

            // The callback is wrapped twice: first by WrapLoadingIndicator, then that result by
            // WrapDispatcher, so the dispatcher wrapper receives the indicator-wrapped delegate.
            // The first argument is an empty string.
            Dorrono360Api.GetCatalogItemList(string.Empty, CatalogItem.name,
                CallbackWrapperService.WrapDispatcher(
                CallbackWrapperService.WrapLoadingIndicator(
                delegate(Exception err, List<CatalogItem> catalogItems)
                {
                    if (err != null)
                    {
                        UnityEngine.Debug.LogError("CatalogItemMenuItem::CreateSubItems() " + err);
                        MessageBox.Show(err);
                        // Error leaves the old SubItems in place, and because only Loaded skips,
                        // the next Action tries the request again.
                        SubItemsStatus = ESubItemsStatus.Error;
                    }
                    else
                    {
                        var newSubItems = new List<IMenuItem>();

                        // A set, so entries that share one image URL cause a single cache lookup;
                        // for example, three entries pointing at two images ask for two files.
                        var images = new HashSet<string>();
                        foreach (var catalogItem in catalogItems)
                        {
                            images.Add(catalogItem.image);
                        }

                        // files maps each image URL to a cached local path; this inner callback is
                        // passed without the wrappers used on the API callback.
                        RemoteCacheService.GetCaches(images, delegate(Exception ex, Dictionary<string, string> files)
                        {
                            if (ex != null)
                            {
                                UnityEngine.Debug.LogError("CatalogItemMenuItem::CreateSubItems() " + ex);
                                MessageBox.Show(ex);
                                SubItemsStatus = ESubItemsStatus.Error;
                            }
                            else
                            {
                                // Items keep the API's order; an image URL with no entry in files
                                // leaves Image null instead of failing.
                                foreach (var catalogItem in catalogItems)
                                {
                                    CatalogItemMenuItem menuItem;

                                    // An ArticleMenuItem fits in a CatalogItemMenuItem variable,
                                    // so it derives from this class and keeps the CatalogItem
                                    // property.
                                    if (catalogItem.type == "article")
                                    {
                                        menuItem = new ArticleMenuItem
                                        {
                                            Parent = this,
                                            Name = catalogItem.label,
                                            CatalogItem = catalogItem,
                                            Image = files.ContainsKey(catalogItem.image) ? files[catalogItem.image] : null,
                                        };
                                    }
                                    else
                                    {
                                        menuItem = new CatalogItemMenuItem
                                        {
                                            Parent = this,
                                            Name = catalogItem.label,
                                            CatalogItem = catalogItem,
                                            Image = files.ContainsKey(catalogItem.image) ? files[catalogItem.image] : null,
                                        };
                                    }
                                            
                                    newSubItems.Add(menuItem);
                                }

                                // Assigning SubItems destroys the game objects of the previous
                                // children and sets the status to Loaded.
                                SubItems = newSubItems;
                            }
                        });
                    }   
                }, true)
                , true));
        }
    }
}
