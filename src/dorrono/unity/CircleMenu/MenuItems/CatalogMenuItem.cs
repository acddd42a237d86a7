/*
 * Menu item for one whole catalog: when its Action runs, it requests the catalog's top-level
 * entries, fetches their images through the remote cache, and replaces its SubItems with one item
 * per entry. It differs from CatalogItemMenuItem in two ways. The request key is the catalog's
 * name. The API error and any exception thrown while preparing the image request end in one catch
 * block. Entries of type "article" become ArticleMenuItem and the rest become CatalogItemMenuItem,
 * and each of these loads its own children on demand. Both the API callback and the cache callback
 * pass through WrapLoadingIndicator.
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
    public class CatalogMenuItem : MenuItem
    {
        /// <summary>
        /// Backing fields for the lazily built services below; the API client has no setter, so
        /// each instance creates its own.
        /// </summary>
        private Dorrono360Api _dorrono360Api;
        private RemoteCacheService _remoteCacheService;
        private CallbackWrapperService _callbackWrapperService;

        public CatalogMenuItem()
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
                // Images are cached in a "Remote" folder under Unity's persistent data path, the
                // same folder the other catalog menu items use.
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
        /// The catalog being shown; its name selects the entries to fetch, so it must be set before
        /// the first CreateSubItems.
        /// </summary>
        public Catalog Catalog { get; set; }

        protected override void CreateSubItems(bool force = false)
        {
            // Without force, only a Loaded status skips the request; a call while Loading or after
            // Error sends a new one.
            if (!force && SubItemsStatus == ESubItemsStatus.Loaded)
            {
                return;
            }

            SubItemsStatus = ESubItemsStatus.Loading;

            // Logs the start of each load with the item's Name, once for each request sent.
            UnityEngine.Debug.Log("CatalogMenuItem.CreateSubItems() START FOR " + Name);
            Dorrono360Api.GetCatalogItemList(string.Empty, Catalog.name,
                CallbackWrapperService.WrapDispatcher(
                CallbackWrapperService.WrapLoadingIndicator(
                delegate(Exception err, List<CatalogItem> catalogItems)
                {
                    // The try covers the API error and anything thrown synchronously while
                    // gathering images or starting the cache request; all of these are reported
                    // the same way in the catch.
                    try
                    {
                        if (err != null)
                        {
                            // Rethrowing sends the API error into the shared catch below instead
                            // of a separate branch.
                            throw err;
                        }

                        var newSubItems = new List<IMenuItem>();

                        // Duplicate image URLs collapse, so ten entries that share one image cause
                        // one cache lookup.
                        var images = new HashSet<string>();
                        foreach (var catalogItem in catalogItems)
                        {
                            images.Add(catalogItem.image);
                        }

                        // Unlike the API callback, this one gets only the loading-indicator
                        // wrapper.
                        RemoteCacheService.GetCaches(images, CallbackWrapperService.WrapLoadingIndicator(delegate(Exception ex, Dictionary<string, string> files)
                        {
                            if (ex != null)
                            {
                                UnityEngine.Debug.LogError("CatalogMenuItem::CreateSubItems() " + ex);
                                MessageBox.Show(ex);
                                // Error keeps the old SubItems; the next Action tries again
                                // because only Loaded skips.
                                SubItemsStatus = ESubItemsStatus.Error;
                            }
                            else
                            {
                                // One item per entry, in API order; Image is the cached local
                                // path, or null when the URL has no file in the result.
                                foreach (var catalogItem in catalogItems)
                                {
                                    // Typed as CatalogItemMenuItem so both branches fit, which
                                    // means ArticleMenuItem derives from it.
                                    CatalogItemMenuItem menuItem;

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

                                // The SubItems setter destroys the previous children's game
                                // objects and sets the status to Loaded.
                                SubItems = newSubItems;
                            }
                        }, true));
                    }
                    catch (Exception ex)
                    {
                        // The error is logged, shown to the user and marked Error, so a later
                        // Action can try again.
                        UnityEngine.Debug.LogError("CatalogMenuItem::CreateSubItems() " + ex);
                        MessageBox.Show(ex);
                        SubItemsStatus = ESubItemsStatus.Error;
                    }
                }, true)
                , true));
        }
    }
}
