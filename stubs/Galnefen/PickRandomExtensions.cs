// Stand-in for the studio's shared library: PickRandom extensions (uniform picks from UnityEngine.Random).
using System;
using System.Collections.Generic;

namespace Galnefen
{
    public static class PickRandomExtensions
    {
        /// <summary>A uniformly random element, or default when the list is empty.</summary>
        public static T PickRandom<T>(this IList<T> list)
        {
            if (list.Count == 0) return default;
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>A uniformly random element among those matching, or default when none matches.</summary>
        public static T PickRandom<T>(this IList<T> list, Func<T, bool> predicate)
        {
            var matches = new List<T>();
            foreach (var item in list)
            {
                if (predicate(item)) matches.Add(item);
            }
            return matches.PickRandom();
        }

        public static T PickRandomFromArray<T>(this T[] array) => PickRandom<T>(array);
    }
}
