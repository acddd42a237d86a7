/*
 * Callback-based client for three JSON list endpoints. Each method builds a GET Request and hands
 * it to the inherited RequestService to run asynchronously, together with a RequestJsonHelper
 * callback that delivers either an error or the parsed list. BaseUrl must be set before the first
 * two methods are called, since its ToString result starts their URLs.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Api.Base;
using dorrono.unity.Api.Dorrono360.Models;
using dorrono.unity.Request;
using UnityEngine;

namespace Assets.Scripts.Api.Dorrono360
{
	public class Dorrono360Api : BaseApi
	{
		public Dorrono360Api()
		{
		}

		public void GetCatalogList(Action<Exception, List<Catalog>> callback)
		{
			// The endpoint path is appended to the base URI's string form as is, with no escaping
			// or query.
			string url = this.BaseUrl.ToString() + "/getCatalogList.php";
			Request req = new Request().Get(url);
			this.RequestService.Async(req, RequestJsonHelper.CreateResponseListCallback<Catalog>(req, callback));
		}

		public void GetCatalogItemList(string catalog, string category, Action<Exception, List<CatalogItem>> callback)
		{
			string url = this.BaseUrl.ToString() + "/getCategory.php";
			// Values are escaped, e.g. "chairs" and "red & blue" give
			// getCategory.php?catalog=chairs&category=red%20%26%20blue.
			url += "?catalog=" + Uri.EscapeDataString(catalog);
			url += "&category=" + Uri.EscapeDataString(category);
			Request req = new Request().Get(url);
			this.RequestService.Async(req, RequestJsonHelper.CreateResponseListCallback<CatalogItem>(req, callback));
		}

		/// <summary>
		/// Unlike the other methods, url is used exactly as given: BaseUrl is not read and nothing
		/// is escaped.
		/// </summary>
		public void GetConfigParamList(string url, Action<Exception, List<ConfigParam>> callback)
		{
			Request req = new Request().Get(url);
			this.RequestService.Async(req, RequestJsonHelper.CreateResponseListCallback<ConfigParam>(req, callback));
		}

	}
}
