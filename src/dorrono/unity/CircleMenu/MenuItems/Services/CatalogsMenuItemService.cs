/*
 * Builds the list of catalog menu items for a given parent and hands it to a callback instead of
 * storing it on a menu item. It requests all catalogs from the API, fetches their images through
 * the remote cache, and creates one CatalogMenuItem per catalog, with the supplied parent as its
 * Parent. A failure thrown before the request, reported by the API or reported by the cache ends
 * in cb(exception, null); success ends in cb(null, items). It sets no SubItemsStatus and applies
 * no callback wrappers, leaving both to the caller.
 */
using Assets.Scripts.Api.Dorrono360;
using System;
using System.Collections.Generic;
using Assets.Scripts.CircleMenu.MenuItems.Actions;
using dorrono.unity.Api.Dorrono360.Models;
using dorrono.unity.CircleMenu.MenuItems;
using dorrono.unity.Lib;

namespace dorrono.unity.CircleMenu.MenuItems.Services
{
    public class CatalogsMenuItemService
    {
        private Dorrono360Api _dorrono360Api;
        private RemoteCacheService _remoteCacheService;
        private CallbackWrapperService _callbackWrapperService;

        public CatalogsMenuItemService()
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
        /// The callback receives either an exception with a null list, or null with the item list.
        /// </summary>
        public void GetCatalogList(IMenuItem parent, Action<Exception, List<IMenuItem>> cb)
        {
            try
            {
                if (RemoteCacheService == null) {
                    throw new Exception("No Cache Service");
                }

                Dorrono360Api.GetCatalogList(
                    delegate(Exception err, List<Catalog> catalogs)
                {
                    try
                    {
                        if (err != null)
                        {
                            // Rethrowing sends the API error to the catch below, which reports it
                            // through cb.
                            throw err;
                        }

                        var menuItems = new List<IMenuItem>();

                        // A set, so catalogs that share an image URL are fetched once.
                        var images = new HashSet<string>();
                        foreach (var catalog in catalogs)
                        {
                            images.Add(catalog.image);
                        }

                        RemoteCacheService.GetCaches(images, delegate(Exception ex, Dictionary<string, string> files)
                        {
                            try
                            {
                                if (ex != null)
                                {
                                    throw ex;
                                }

                                // Items follow the API's order; a catalog whose image URL has no
                                // entry in files gets a null Image.
                                foreach (var catalog in catalogs)
                                {
                                    // Parent comes from the argument, so the caller decides where
                                    // in the tree the items are placed.
                                    var menuItem = new CatalogMenuItem
                                    {
                                        Parent = parent,
                                        Name = catalog.label,
                                        Catalog = catalog,
                                        Image = files.ContainsKey(catalog.image) ? files[catalog.image] : null,
                                    };

                                    menuItems.Add(menuItem);
                                }

                                // The list is delivered only after the images are cached, so each
                                // item's Image is already set when cb sees it.
                                cb(null, menuItems);
                            }
                            catch (Exception ex2)
                            {
                                cb(ex2, null);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        cb(ex, null);
                    }

                });
            }
            catch (Exception ex)
            {
                cb(ex, null);
            }


        }
    }
}
