using System;
using System.Collections.Generic;
using LanteTra.DataProcess;

namespace LanteTra.Common
{
    /// <summary>
    /// Typed reads from a parsed JSON array by index (see DictionaryExtension).
    /// A read without a default requires the element (an index out of range throws); a read with
    /// a default answers it when the index is out of range or the element is null.
    /// Also random picks from any List&lt;T&gt; (GetRandom, ExtrudeRandom).
    /// </summary>
    public static class ListExtension
    {
        static bool TryGet(List<object> list, int index, out object value)
        {
            if (index >= 0 && index < list.Count && list[index] != null)
            {
                value = list[index];
                return true;
            }
            value = null;
            return false;
        }

        public static int GetInt(this List<object> list, int index)
        {
            return DictionaryExtension.ToInt(list[index]);
        }

        public static int GetInt(this List<object> list, int index, int defaultValue)
        {
            object value;
            return TryGet(list, index, out value) ? DictionaryExtension.ToInt(value) : defaultValue;
        }

        public static ulong GetInt64(this List<object> list, int index)
        {
            return DictionaryExtension.ToULong(list[index]);
        }

        public static ulong GetInt64(this List<object> list, int index, ulong defaultValue)
        {
            object value;
            return TryGet(list, index, out value) ? DictionaryExtension.ToULong(value) : defaultValue;
        }

        public static ulong GetUlong(this List<object> list, int index)
        {
            return DictionaryExtension.ToULong(list[index]);
        }

        public static ulong GetUlong(this List<object> list, int index, ulong defaultValue)
        {
            object value;
            return TryGet(list, index, out value) ? DictionaryExtension.ToULong(value) : defaultValue;
        }

        public static float GetFloat(this List<object> list, int index)
        {
            return DictionaryExtension.ToFloat(list[index]);
        }

        public static float GetFloat(this List<object> list, int index, float defaultValue)
        {
            object value;
            return TryGet(list, index, out value) ? DictionaryExtension.ToFloat(value) : defaultValue;
        }

        public static bool GetBool(this List<object> list, int index, bool defaultValue)
        {
            object value;
            return TryGet(list, index, out value) ? DictionaryExtension.ToBool(value) : defaultValue;
        }

        public static string GetString(this List<object> list, int index)
        {
            return DictionaryExtension.ToStr(list[index]);
        }

        public static string GetString(this List<object> list, int index, string defaultValue)
        {
            object value;
            return TryGet(list, index, out value) ? DictionaryExtension.ToStr(value) : defaultValue;
        }

        public static Dictionary<string, object> GetJSON(this List<object> list, int index)
        {
            return DictionaryExtension.ToJSON(list[index], "[" + index + "]");
        }

        /// <summary>
        /// An element out of range or null answers the parsed default JSON text (null text
        /// answers null).
        /// </summary>
        public static Dictionary<string, object> GetJSON(this List<object> list, int index, string defaultJSON)
        {
            object value;
            if (TryGet(list, index, out value))
            {
                return DictionaryExtension.ToJSON(value, "[" + index + "]");
            }
            return defaultJSON == null ? null : Json.Parse(defaultJSON) as Dictionary<string, object>;
        }

        public static List<object> GetArray(this List<object> list, int index)
        {
            return DictionaryExtension.ToArray(list[index], "[" + index + "]");
        }

        /// <summary>
        /// A random element (UnityEngine.Random, so a pushed random state applies). An empty list
        /// throws.
        /// </summary>
        public static T GetRandom<T>(this List<T> list)
        {
            if (list.Count == 0)
            {
                throw new InvalidOperationException("GetRandom from an empty list");
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Removes a random element and answers it, so repeated calls never answer the same
        /// element twice. An empty list throws.
        /// </summary>
        public static T ExtrudeRandom<T>(this List<T> list)
        {
            if (list.Count == 0)
            {
                throw new InvalidOperationException("ExtrudeRandom from an empty list");
            }
            int index = UnityEngine.Random.Range(0, list.Count);
            T item = list[index];
            list.RemoveAt(index);
            return item;
        }

        public static List<object> GetArray(this List<object> list, int index, int capacity)
        {
            object value;
            if (TryGet(list, index, out value))
            {
                return DictionaryExtension.ToArray(value, "[" + index + "]");
            }
            return capacity < 0 ? null : new List<object>(capacity);
        }
    }
}
