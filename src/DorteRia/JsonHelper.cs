/*
 * Lets Unity's JsonUtility, which only reads and writes objects at the top level, handle bare JSON
 * arrays by passing them through a one-field wrapper.
 */
using System;
using UnityEngine;

namespace DorteRia
{
    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            string newJson = "{ \"array\": " + json + "}";
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
            return wrapper.array;
        }

        public static string arrayToJson<T>(T[] array)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.array = array;
            string newJson = JsonUtility.ToJson(wrapper);

            // Strips the wrapper: {"array":[1,2]} is cut after the first colon to [1,2]} and then
            // before the last brace to [1,2].
            int startIndex = newJson.IndexOf(":");
            newJson = newJson.Substring(startIndex + 1);

            int lastIndex = newJson.LastIndexOf('}');
            newJson = newJson.Substring(0, lastIndex);
            return newJson;
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] array;
        }
    }
}
