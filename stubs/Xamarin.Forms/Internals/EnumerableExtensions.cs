// Stand-in for Xamarin.Forms.Internals.EnumerableExtensions (public helpers the app uses through `using Xamarin.Forms.Internals`).
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Internals
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration) action(item);
        }

        public static int IndexOf<T>(this IEnumerable<T> enumerable, T item)
        {
            int i = 0;
            foreach (T element in enumerable) { if (Equals(element, item)) return i; i++; }
            return -1;
        }

        public static int IndexOf<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            int i = 0;
            foreach (T element in enumerable) { if (predicate(element)) return i; i++; }
            return -1;
        }
    }
}
