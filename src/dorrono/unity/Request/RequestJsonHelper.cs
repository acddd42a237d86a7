/*
 * Builds a Response callback that parses Content as a JSON array through JsonHelper and passes the
 * items to the caller as a List.
 */
using Assets.Scripts.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace dorrono.unity.Request
{
    public static class RequestJsonHelper
    {
        public static Action<Exception, Response> CreateResponseListCallback<TItem> (Request req,
            Action<Exception, List<TItem>> callback)
        {
            return (ex, res) =>
            {
                try 
                {
                    if(ex != null)
                    {
                        // Rethrowing sends a transport error through the same catch as a parse
                        // error, so both reach callback logged and with a null list.
                        throw ex;
                    }
					Debug.Log("RequestJsonHelper.CreateResponseListCallback(): Content: " + res.Content);
                    TItem[] items = JsonHelper.GetJsonArray<TItem>(res.Content);
                    callback(ex, new List<TItem>(items));
                }
                catch(Exception exception)
                {
                    Debug.LogError("RequestJsonHelper.CreateResponseListCallback(): Exception: " + exception);
                    callback(exception, null);
                }
				
            };
        }
    }
}
