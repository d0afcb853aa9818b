/*
 * Converts values from a parsed JSON object tree into typed results. The internal To* helpers
 * accept the shapes the parser and saved data produce, namely long, ulong, double, bool, string
 * and nested Dictionary or List, and fall back to Convert with the invariant culture. Each public
 * Get* extension picks either Required or TryGet to fetch the raw value and then passes it to the
 * matching helper. Containers and curves stored as text are parsed again on every read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using LanteTra.DataProcess;

namespace LanteTra.Common
{
    /// <summary>
    /// Typed reads from a parsed JSON object (see LanteTra.DataProcess.Json).
    /// A read without a default requires the key: a missing key throws KeyNotFoundException.
    /// A read with a default answers the default when the key is missing or null.
    /// Containers (GetJSON, GetArray) answer null for a missing key, unless a capacity &gt;= 0
    /// is given (a new empty container of that capacity) or a JSON text to parse instead.
    /// </summary>
    public static class DictionaryExtension
    {
        #region Conversions (shared with ListExtension)
        internal static int ToInt(object value)
        {
            // Integer JSON numbers arrive as long and are cast down; doubles are truncated toward
            // zero, so 2.9 gives 2 and -2.9 gives -2.
            if (value is long l) return (int)l;
            if (value is int i) return i;
            if (value is ulong u) return (int)u;
            if (value is double d) return (int)d;
            // Numeric text is parsed as a double first, so "1.5e3" gives 1500 and "7.8" gives 7;
            // any other text throws FormatException.
            if (value is string s) return (int)double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            // Other types, such as bool or float, go through Convert; a present null value reaches
            // this line and gives 0.
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        internal static long ToLong(object value)
        {
            if (value is long l) return l;
            // A ulong above long.MaxValue wraps to a negative number instead of throwing.
            if (value is ulong u) return unchecked((long)u);
            if (value is double d) return (long)d;
            if (value is string s)
            {
                long r;
                // Integer text is tried first, so large values keep every digit; only text that
                // fails this parse is read as a double and truncated.
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r)) return r;
                return (long)double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        internal static ulong ToULong(object value)
        {
            // The explicit unchecked keeps the bit pattern: -1 becomes ulong.MaxValue.
            if (value is long l) return unchecked((ulong)l);
            if (value is ulong u) return u;
            if (value is double d) return (ulong)d;
            if (value is string s)
            {
                ulong r;
                if (ulong.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out r)) return r;
                // Text that is not an unsigned integer goes through ToLong and is reinterpreted:
                // "-1" becomes ulong.MaxValue and "2.5" becomes 2.
                return unchecked((ulong)ToLong(s));
            }
            return Convert.ToUInt64(value, CultureInfo.InvariantCulture);
        }

        internal static float ToFloat(object value)
        {
            if (value is double d) return (float)d;
            // There is no int branch; an int goes through Convert.ToSingle below.
            if (value is long l) return l;
            if (value is string s) return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            return Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        internal static bool ToBool(object value)
        {
            if (value is bool b) return b;
            if (value is string s)
            {
                bool r;
                // Text other than "true" or "false" (in any case) falls through to the numeric
                // rule, so "1" is true, "0" is false and any other text throws.
                if (bool.TryParse(s, out r)) return r;
            }
            // A number is true when it is non-zero after ToLong, so a double such as 0.5 truncates
            // to 0 and reads as false.
            return ToLong(value) != 0;
        }

        internal static string ToStr(object value)
        {
            if (value == null) return null;
            if (value is string s) return s;
            // "R" keeps a double's full precision, so the text reads back to the same value.
            if (value is double d) return d.ToString("R", CultureInfo.InvariantCulture);
            // Other primitives, such as long and bool, are written with the invariant culture,
            // independent of the device's locale.
            if (value is IConvertible c) return c.ToString(CultureInfo.InvariantCulture);
            return value.ToString();
        }

        internal static Dictionary<string, object> ToJSON(object value, string key)
        {
            if (value == null) return null;
            var dict = value as Dictionary<string, object>;
            if (dict != null) return dict;
            var text = value as string;
            if (text != null)
            {
                // Some saves keep a nested object as JSON text.
                dict = Json.Parse(text) as Dictionary<string, object>;
                if (dict != null) return dict;
            }
            // Any other value, and any text that parses to something other than an object, throws
            // with the key named in the message.
            throw new InvalidCastException("JSON value '" + key + "' is not an object");
        }

        internal static List<object> ToArray(object value, string key)
        {
            if (value == null) return null;
            var list = value as List<object>;
            if (list != null) return list;
            var text = value as string;
            if (text != null)
            {
                list = Json.Parse(text) as List<object>;
                if (list != null) return list;
            }
            throw new InvalidCastException("JSON value '" + key + "' is not an array");
        }

        /// <summary>
        /// A curve as text: keys "time:value:inTangent:outTangent" joined by ';' (the form
        /// LanteTra.Tools.Unity.Common.CurveSerilize writes), or as an array of such keys
        /// (each a string or an array [time, value, inTangent, outTangent]).
        /// </summary>
        internal static AnimationCurve ToCurve(object value)
        {
            if (value == null) return null;
            var keys = new List<Keyframe>();
            var text = value as string;
            if (text != null)
            {
                // Empty parts are dropped, so a trailing ';' adds no key.
                foreach (var part in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Example: "0:0:0:0;1:1:2:2" gives two keys, the second at time 1 with value 1
                    // and both tangents 2.
                    keys.Add(ParseKey(part.Split(':')));
                }
            }
            else
            {
                var list = value as List<object>;
                if (list == null)
                {
                    throw new InvalidCastException("JSON value is not a curve");
                }
                foreach (var item in list)
                {
                    var itemList = item as List<object>;
                    if (itemList != null)
                    {
                        // In the array form, each element is turned into text with ToStr and
                        // parsed like the text form, so numbers and numeric strings both work.
                        var parts = new string[itemList.Count];
                        for (int i = 0; i < parts.Length; i++)
                        {
                            parts[i] = ToStr(itemList[i]);
                        }
                        keys.Add(ParseKey(parts));
                    }
                    else
                    {
                        // An item that is not an array is read as one colon-separated key.
                        keys.Add(ParseKey(ToStr(item).Split(':')));
                    }
                }
            }
            return new AnimationCurve(keys.ToArray());
        }

        static Keyframe ParseKey(string[] parts)
        {
            float[] v = new float[4];
            // Missing parts stay 0 and parts beyond the fourth are ignored: "1:2" gives time 1,
            // value 2 and tangents 0.
            for (int i = 0; i < parts.Length && i < 4; i++)
            {
                // A part that is not a number throws FormatException.
                v[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return new Keyframe(v[0], v[1], v[2], v[3]);
        }

        static object Required(Dictionary<string, object> root, string key)
        {
            object value;
            if (!root.TryGetValue(key, out value))
            {
                throw new KeyNotFoundException("JSON key '" + key + "' is missing");
            }
            return value;
        }

        static bool TryGet(Dictionary<string, object> root, string key, out object value)
        {
            // A key that is present but holds null counts as absent, so reads with a default
            // answer the default for it.
            return root.TryGetValue(key, out value) && value != null;
        }
        #endregion

        public static int GetInt(this Dictionary<string, object> root, string key)
        {
            // A present null is not caught here; it reaches ToInt, where Convert gives 0.
            return ToInt(Required(root, key));
        }

        public static int GetInt(this Dictionary<string, object> root, string key, int defaultValue)
        {
            object value;
            return TryGet(root, key, out value) ? ToInt(value) : defaultValue;
        }

        /// <summary>
        /// A 64-bit unsigned value (ids, codes, bit masks).
        /// </summary>
        public static ulong GetInt64(this Dictionary<string, object> root, string key)
        {
            // Same conversion as GetUlong; the result is unsigned.
            return ToULong(Required(root, key));
        }

        public static ulong GetInt64(this Dictionary<string, object> root, string key, ulong defaultValue)
        {
            object value;
            return TryGet(root, key, out value) ? ToULong(value) : defaultValue;
        }

        public static ulong GetUlong(this Dictionary<string, object> root, string key)
        {
            return ToULong(Required(root, key));
        }

        public static ulong GetUlong(this Dictionary<string, object> root, string key, ulong defaultValue)
        {
            object value;
            return TryGet(root, key, out value) ? ToULong(value) : defaultValue;
        }

        public static float GetFloat(this Dictionary<string, object> root, string key)
        {
            return ToFloat(Required(root, key));
        }

        public static float GetFloat(this Dictionary<string, object> root, string key, float defaultValue)
        {
            object value;
            return TryGet(root, key, out value) ? ToFloat(value) : defaultValue;
        }

        public static bool GetBool(this Dictionary<string, object> root, string key)
        {
            return ToBool(Required(root, key));
        }

        public static bool GetBool(this Dictionary<string, object> root, string key, bool defaultValue)
        {
            object value;
            return TryGet(root, key, out value) ? ToBool(value) : defaultValue;
        }

        public static string GetString(this Dictionary<string, object> root, string key)
        {
            // A key that is present but holds null answers null.
            return ToStr(Required(root, key));
        }

        public static string GetString(this Dictionary<string, object> root, string key, string defaultValue)
        {
            object value;
            return TryGet(root, key, out value) ? ToStr(value) : defaultValue;
        }

        public static Dictionary<string, object> GetJSON(this Dictionary<string, object> root, string key)
        {
            object value;
            // Unlike the scalar reads, a missing key here answers null instead of throwing.
            return TryGet(root, key, out value) ? ToJSON(value, key) : null;
        }

        /// <summary>
        /// A missing key answers a new empty object of the given capacity, or null when the
        /// capacity is negative.
        /// </summary>
        public static Dictionary<string, object> GetJSON(this Dictionary<string, object> root, string key, int capacity)
        {
            object value;
            if (TryGet(root, key, out value))
            {
                return ToJSON(value, key);
            }
            return capacity < 0 ? null : new Dictionary<string, object>(capacity);
        }

        /// <summary>
        /// A missing key answers the parsed default JSON text (null text answers null).
        /// </summary>
        public static Dictionary<string, object> GetJSON(this Dictionary<string, object> root, string key, string defaultJSON)
        {
            object value;
            if (TryGet(root, key, out value))
            {
                return ToJSON(value, key);
            }
            // Default text that parses to something other than an object answers null; a stored
            // value of the same kind throws instead.
            return defaultJSON == null ? null : Json.Parse(defaultJSON) as Dictionary<string, object>;
        }

        public static List<object> GetArray(this Dictionary<string, object> root, string key)
        {
            object value;
            return TryGet(root, key, out value) ? ToArray(value, key) : null;
        }

        /// <summary>
        /// A missing key answers a new empty list of the given capacity, or null when the
        /// capacity is negative.
        /// </summary>
        public static List<object> GetArray(this Dictionary<string, object> root, string key, int capacity)
        {
            object value;
            if (TryGet(root, key, out value))
            {
                return ToArray(value, key);
            }
            return capacity < 0 ? null : new List<object>(capacity);
        }

        public static AnimationCurve GetCurve(this Dictionary<string, object> root, string key)
        {
            // A key that is present but holds null answers null instead of throwing.
            return ToCurve(Required(root, key));
        }

        /// <summary>
        /// A missing key answers the curve parsed from the default text.
        /// </summary>
        public static AnimationCurve GetCurve(this Dictionary<string, object> root, string key, string defaultCurve)
        {
            object value;
            // The stored value and the default go through the same parser; a null default for a
            // missing key answers null.
            return ToCurve(TryGet(root, key, out value) ? value : defaultCurve);
        }
    }
}
