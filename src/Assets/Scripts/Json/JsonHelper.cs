/*
 * Wraps a bare JSON array as the "array" field of an object, so that JsonUtility can fill the
 * serializable Wrapper and return its array.
 */
using UnityEngine;

namespace Assets.Scripts.Json{
    public class JsonHelper {
        public static T[] GetJsonArray<T>(string json) {
            string newJson = "{ \"array\": " + json + "}";

            Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(newJson);
            return wrapper.array;
        }

        [System.Serializable]
        private class Wrapper<T> {
            public T[] array;
        }
    }
}
