using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Util.Extensions
{
    public static class ListExtension
    {
        /// <summary>
        /// Puts the list's items in a random order, in place.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Shared.Next(i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
