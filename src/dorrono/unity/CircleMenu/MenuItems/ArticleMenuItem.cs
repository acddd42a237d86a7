/*
 * Menu item for a catalog article. Clicking it starts an asynchronous fetch of the article's
 * configuration parameters, which become ConfigParamMenuItem children. It also loads the article's
 * file into the GenericController of the current tracking target. Both operations report failures
 * through logs and MessageBox and finish in callbacks, so the click returns before either is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dorrono.unity.Eox;
using dorrono.unity.Vuforia;
using UnityEngine;
using dorrono.unity.MessagePanel;
using dorrono.unity.CircleMenu.MenuItems;
using dorrono.unity.Api.Dorrono360;
using dorrono.unity.Api.Dorrono360.Models;
using dorrono.unity.EoxRemote;

namespace dorrono.unity.CircleMenu.MenuItems
{
    public class ArticleMenuItem : CatalogItemMenuItem
    {
       
        /// <summary>
        /// Created lazily through the property below. It can be replaced from outside.
        /// </summary>
        private EoxRemoteCacheService _eoxRemoteCacheService = null;

        public EoxRemoteCacheService EoxRemoteCacheService { 
            
            get {
                return this._eoxRemoteCacheService ?? (this._eoxRemoteCacheService = new EoxRemoteCacheService());
            }
            set
            {
                this._eoxRemoteCacheService = value;
            }
        }

        protected override void CreateSubItems(bool force = false)
        {

            // Already loaded sub-items are kept unless force is true, so repeated clicks do not
            // fetch again.
            if(!force && this.SubItemsStatus == ESubItemsStatus.Loaded)
            {
                return;
            }

            // Without a configuration, the status goes straight to Error and no request is made.
            this.SubItemsStatus = this.CatalogItem.configuration != null ? ESubItemsStatus.Loading : ESubItemsStatus.Error;

            if (this.CatalogItem.configuration != null)
            {
                Dorrono360Api.GetConfigParamList(this.CatalogItem.configuration, CallbackWrapperService.WrapDispatcher<List<ConfigParam>>((ex, configParams) =>
                {
                    
                    // A failed request leaves SubItems unchanged and marks the status as Error.
                    if (ex != null)
                    {
                        Debug.LogError("ArticleMenuItem::CreateSubItems() " + ex);
                        MessageBox.Show(ex);
                        this.SubItemsStatus = ESubItemsStatus.Error;
                    }
                    else
                    {
                        List<IMenuItem> list = new List<IMenuItem>();
                        if (configParams != null)
                        {
                            Debug.Log("ArticleMenuItem.CreateSubItems(): Count: " + configParams.Count);
                        }
                        // A null parameter list is treated as empty, so SubItems becomes an empty
                        // list. Each child keeps this item as its Parent, which lets the close
                        // button step back here.
                        foreach (ConfigParam cp in configParams ?? new List<ConfigParam>())
                        {
                            ConfigParamMenuItem item = new ConfigParamMenuItem()
                            {
                                Parent = this,
                                Name = cp.name,
                                ConfigParam = cp
                            };
                            list.Add(item);
                        }

                        // The list is assigned in a single step after it is built, so the children
                        // appear together.
                        this.SubItems = list;
                    }

                }, true)
                );
            }
            
        }

        public override void Action(Menu menu, GameObject circleMenuPanel)
        {
            // Starts fetching the sub-items without waiting. The file load below runs at the same
            // time.
            this.CreateSubItems();
            
            try
            {
                string url = this.CatalogItem.filename;

                // If the current target has no GenericController, nothing is loaded and the panel
                // stays as it is.
                GenericController gc = TargetManager.Instance.CurrentTarget.GetComponentInChildren<GenericController>();
                if (gc != null)
                {
                    gc.Load(url, CallbackWrapperService.WrapDispatcher(CallbackWrapperService.WrapLoadingIndicator<bool>((ex, loaded) =>
                    {

                         if (ex != null)
                         {
                             Debug.LogError("ArticleMenuItem::Action() " + ex);
                             MessageBox.Show(ex);
                         }
                         // The panel is hidden only after a successful load. An error shows a
                         // message and leaves the menu open.
                         if (loaded)
                         {
                             circleMenuPanel.SetActive(false);
                         }
                     }, true), true));

                }


            }
            catch (Exception ex)
            {
                // Catches exceptions thrown synchronously while starting the load, for example
                // from TargetManager; errors inside the callback are handled there instead.
                Debug.LogError("AriticleMenuItem::Action(): " + ex);
                Debug.LogError("AriticleMenuItem::Action(): stacktrace: " + ex.StackTrace);
                MessageBox.Show(ex);
                
            }
            
        }


    }
}
