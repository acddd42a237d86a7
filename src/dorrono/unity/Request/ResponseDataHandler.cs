/*
 * Turns response text into a T with Unity's JsonUtility after logging the raw text; JsonUtility
 * needs a JSON object at the root, not an array.
 */
using UnityEngine;

namespace dorrono.unity.Request
{
    public class ResponseDataHandler
    {
        public ResponseDataHandler() { }

        public T GetData<T> (string content, Request req, Response res) where T: class
        {
			Debug.Log("ResponseDataHandler.GetData(): " + content);
            return JsonUtility.FromJson<T>(content);
        }
    }
}
