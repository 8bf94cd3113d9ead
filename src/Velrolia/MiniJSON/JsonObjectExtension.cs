/*
 * Coerces the loosely typed values a JSON parse yields into the types callers ask for. Every text
 * and number conversion uses invariant culture, so results don't depend on the device's locale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velrolia.MiniJSON
{
    /// <summary>
    /// Reads the values that Json.Deserialize gives (long, double, string, bool, lists and
    /// dictionaries) as the type the caller wants; null gives the type's empty value.
    /// </summary>
    public static class JsonObjectExtension
    {
        public static int AsInt(this object value)
        {
            // Narrows the long from AsInt64; in an unchecked context, a value outside int's range
            // keeps only its low 32 bits.
            return (int)value.AsInt64();
        }

        public static long AsInt64(this object value)
        {
            if (value == null) return 0;
            if (value is string) return (long)double.Parse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture);
            // Casting truncates toward zero, so 2.9 gives 2 and -2.9 gives -2, where
            // Convert.ToInt64 would round. Strings go through double first, so "3.7" gives 3 as
            // well.
            if (value is double || value is float) return (long)Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public static float AsFloat(this object value)
        {
            if (value == null) return 0f;
            if (value is string) return float.Parse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture);
            return Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        public static bool AsBoolean(this object value)
        {
            if (value == null) return false;
            // Only "1" and any casing of "true" count as true; "yes" or "0" give false.
            if (value is string) return (string)value == "1" || ((string)value).Equals("true", StringComparison.OrdinalIgnoreCase);
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public static string AsString(this object value)
        {
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static Guid AsGuid(this object value)
        {
            if (value is Guid) return (Guid)value;
            string text = value.AsString();
            return string.IsNullOrEmpty(text) ? Guid.Empty : new Guid(text);
        }

        public static Dictionary<string, object> AsDictionary(this object value)
        {
            var dictionary = value as IDictionary;
            // A Dictionary<string, object> comes back as the same instance. Any other IDictionary
            // is copied with its keys turned to strings, and two keys with the same text, such as
            // 1 and "1", make ToDictionary throw.
            if (dictionary == null || dictionary is Dictionary<string, object>) return value as Dictionary<string, object>;
            return dictionary.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => dictionary[k]);
        }

        public static List<object> AsList(this object value)
        {
            // A string is enumerable, so it is excluded to give null rather than a list of its
            // characters. A List<object> comes back as the same instance, and other enumerables
            // are copied into a new list.
            if (value == null || value is string || value is List<object>) return value as List<object>;
            return (value as IEnumerable)?.Cast<object>().ToList();
        }
    }
}
