/*
 * Offers null-tolerant helpers for collections and a JSON round trip through Newtonsoft.Json that
 * shares one converter set, so both directions handle dates and enums the same way.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Newtonsoft.Json;

namespace Plugin.NormalizerGeocoder.Core {
    public static class Extensions
    {
        /// <summary>
        /// Shared by ToJSON and FromJSON: dates use ISO 8601, a date string without an offset is
        /// read as UTC, and enums are written as their names rather than their numbers.
        /// </summary>
        private static readonly JsonConverter[] JSON_CONVERTERS = new JsonConverter[]{
            new Newtonsoft.Json.Converters.IsoDateTimeConverter
            {
                DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal
            },
            new Newtonsoft.Json.Converters.StringEnumConverter()
        };

        public static bool IsNullOrEmpty<T>(this ICollection<T> col)
        {
            return col == null || col.Count == 0;
        }

        public static void ForEach<T>(this IEnumerable<T> self, Action<T> actor)
        {
            if (actor == null) throw new ArgumentNullException("actor");
            if (self == null) return;

            foreach (var item in self)
                actor(item);
        }

        public static string ToJSON(this object o)
        {
            string result = null;
            if (o != null) 
                result = JsonConvert.SerializeObject(o, Newtonsoft.Json.Formatting.Indented, JSON_CONVERTERS);

            // A null object gives an empty string, never null.
            return result ?? string.Empty;
        }

        public static T FromJSON<T>(this string json)
        {
            T item = default(T);
            // Null, empty or whitespace input returns default(T), e.g. null for a class or 0 for
            // int, without calling the parser.
            if (!string.IsNullOrWhiteSpace(json)) 
                item = JsonConvert.DeserializeObject<T>(json, JSON_CONVERTERS);

            return item;
        }
    }
}
