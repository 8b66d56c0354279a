using System;
using System.Collections.ObjectModel;

namespace BrineRio.Utils
{
    public static class ExtensionMethods
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return String.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Returns fallback when value is null, empty or white space.
        /// </summary>
        public static string IfNullOrWhitespace(this string value, string fallback)
        {
            return String.IsNullOrWhiteSpace(value) ? fallback : value;
        }

        /// <summary>
        /// Inserts item before the first element that compares greater, keeping the collection sorted.
        /// </summary>
        public static void InsertInPlace<T>(this ObservableCollection<T> collection, T item, Comparison<T> comparison)
        {
            var index = 0;
            while (index < collection.Count && comparison(collection[index], item) <= 0)
                index++;
            collection.Insert(index, item);
        }
    }
}
