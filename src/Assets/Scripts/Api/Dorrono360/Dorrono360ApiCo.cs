/*
 * Requests the same three lists as the callback client, but through UnityWebRequest inside
 * iterator methods that the caller drives as coroutines. Each method builds its URL, yields on
 * Send, then passes the finished request to UnityWebRequestHelper.ProcessRequestList. That helper
 * invokes the callback once, with an error or a List of parsed items. The using block disposes
 * each request only after that callback has returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Api.Base;
using dorrono.unity.Api.Dorrono360.Models;
using dorrono.unity.Request;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Json;

namespace Assets.Scripts.Api.Dorrono360
{
	/// <summary>
	/// Coroutine variant of Dorrono360Api. Start each method with StartCoroutine; its callback runs
	/// once the request completes.
	/// </summary>
	public class Dorrono360ApiCo : BaseApi
	{
		public Dorrono360ApiCo()
		{
		}

		public IEnumerator GetCatalogList(Action<Exception, List<Catalog>> callback)
		{
			string url = this.BaseUrl.ToString() + "/getCatalogList.php";
			using (var req = UnityWebRequest.Get(url))
			{
				// Yielding the send operation resumes the coroutine only once the download is
				// done, so the response is complete before it is read.
				yield return req.Send();
				UnityWebRequestHelper.ProcessRequestList<Catalog>(req, callback);
			}
		}

		public IEnumerator GetCatalogItemList(string catalog, string category, Action<Exception, List<CatalogItem>> callback)
		{
			string url = this.BaseUrl.ToString() + "/getCategory.php";
			url += "?catalog=" + Uri.EscapeDataString(catalog);
			url += "&category=" + Uri.EscapeDataString(category);
			using (var req = UnityWebRequest.Get(url))
			{
				yield return req.Send();
				UnityWebRequestHelper.ProcessRequestList<CatalogItem>(req, callback);
			}
		}

		/// <summary>
		/// The url is used whole; BaseUrl is not read here.
		/// </summary>
		public IEnumerator GetConfigParamList(string url, Action<Exception, List<ConfigParam>> callback)
		{
			Request request = new Request().Get(url);
			using (var req = UnityWebRequest.Get(url))
			{
				yield return req.Send();
				UnityWebRequestHelper.ProcessRequestList<ConfigParam>(req, callback);
			}
		}

	}
}
