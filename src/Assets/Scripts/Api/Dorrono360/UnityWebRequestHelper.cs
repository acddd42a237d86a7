/*
 * Turns a finished UnityWebRequest into exactly one callback call. On a network or HTTP error it
 * logs and passes an Exception built from req.error, with a default or null result. Otherwise it
 * logs the response body and passes a null error with the parsed value. Single objects are parsed
 * with JsonUtility; arrays and lists go through JsonHelper.GetJsonArray.
 */
using UnityEngine.Networking;
using System;
using Assets.Scripts.Json;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Api.Dorrono360
{
	public static class UnityWebRequestHelper
	{
		public static void ProcessRequest<T>(UnityWebRequest req, System.Action<Exception, T> cb)
		{
			// isHttpError is true for status codes of 400 and above, so such responses skip
			// parsing just like connection failures.
			if (req.isError || req.isHttpError)
			{
				Exception ex = new Exception(req.error);
				Debug.LogError("UnityWebRequestHelper.ProcessRequest<T>() Exception: " + ex);
				cb(ex, default(T));
			}
			else
			{
				Debug.Log("UnityWebRequestHelper.ProcessRequest<T>() Success: " + req.downloadHandler.text);
				// JsonUtility.FromJson expects the body to be one JSON object whose keys match T's
				// serializable fields.
				cb(null, JsonUtility.FromJson<T>(req.downloadHandler.text));
			}
		}

		public static void ProcessRequestArray<T>(UnityWebRequest req, System.Action<Exception, T[]> cb)
		{
			if (req.isError || req.isHttpError)
			{
				Exception ex = new Exception(req.error);
				Debug.LogError("UnityWebRequestHelper.ProcessRequest<T>() Exception: " + ex);
				cb(ex, null);
			}
			else
			{
				Debug.Log("UnityWebRequestHelper.ProcessRequest<T>() Success: " + req.downloadHandler.text);
				cb(null, JsonHelper.GetJsonArray<T>(req.downloadHandler.text));
			}
		}

		public static void ProcessRequestList<T>(UnityWebRequest req, System.Action<Exception, List<T>> cb)
		{
			if (req.isError || req.isHttpError)
			{
				Exception ex = new Exception(req.error);
				Debug.LogError("UnityWebRequestHelper.ProcessRequestList<T>() Exception: " + ex);
				cb(ex, null);
			}
			else
			{
				Debug.Log("UnityWebRequestHelper.ProcessRequestList<T>() Success: " + req.downloadHandler.text);
				T[] items = JsonHelper.GetJsonArray<T>(req.downloadHandler.text);
				// Copies the parsed array into a new List, as the list-typed callback requires.
				cb(null, new List<T>(items));
			}
		}
	}
}
