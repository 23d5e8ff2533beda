using System;
using System.Collections.Generic;
using System.Linq;

namespace TordeRel
{
    public static class EnumerableHelper
    {
        /// <summary>
        /// All calls share one generator, so calls in quick succession do not each start from a
        /// fresh time-based seed.
        /// </summary>
        private static Random random = new Random();

		public static T TakeRandom<T>(this IEnumerable<T> enumerable)
		{
            // The sequence is enumerated exactly once, so the length and the picked element come
            // from the same pass.
            T[] content = enumerable.ToArray();
            if (content.Length == 0)
            {
                throw new InvalidOperationException("Enumeration object is empty");
            }

		    // The upper bound of Next is exclusive, so the index stays within 0 to Length - 1.
		    return content[random.Next (0, content.Length)];
		}

        /// <summary>
        /// Returns default(T) on an empty sequence instead of throwing. A caller cannot tell that
        /// apart from picking an element equal to default(T).
        /// </summary>
        public static T TakeRandomOrDefault<T>(this IEnumerable<T> enumerable)
        {
            T[] content = enumerable.ToArray();
            if (content.Length == 0)
            {
                return default(T);
            }

            return content[random.Next(0, content.Length)];
        }

        /// <summary>
        /// Filters first and picks among the matches only. It throws InvalidOperationException when
        /// nothing matches.
        /// </summary>
        public static T TakeRandom<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            return enumerable.Where(predicate).TakeRandom();
        }

        public static T TakeRandomOrDefault<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            return enumerable.Where(predicate).TakeRandomOrDefault();
        }

        /// <summary>
        /// Checks whether the enumerable contains duplicates.
        /// </summary>
        /// <typeparam name="T">The type of the elements.</typeparam>
        /// <param name="enumerable">The enmuerable to check.</param>
        /// <returns>true when the enumerable has duplicates, false if not.</returns>
        public static bool HasDuplicates<T>(this IEnumerable<T> enumerable)
        {
            return enumerable.HasDuplicates(EqualityComparer<T>.Default);
        }

        /// <summary>
        /// Checks whether the enumerable contains duplicates by using a custom comparer.
        /// </summary>
        /// <typeparam name="T">The type of the elements.</typeparam>
        /// <param name="enumerable">The enmuerable to check.</param>
        /// <param name="comparer">The comparer to use for comparing the elements.</param>
        /// <returns>true when the enumerable has duplicates, false if not.</returns>
        public static bool HasDuplicates<T>(this IEnumerable<T> enumerable, IEqualityComparer<T> comparer)
        {
            if (enumerable == null)
                throw new ArgumentNullException("enumerable");
            if (comparer == null)
                throw new ArgumentNullException("comparer");

            // Add returns false for an element already in the set, so the scan stops at the first
            // repeat. Null elements are counted like any other value.
            HashSet<T> set = new HashSet<T>(comparer);
            foreach (T element in enumerable)
            {
                if (!set.Add(element))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Searches for the specified element and returns the index of the first occurrence in the collection.
        /// </summary>
        /// <typeparam name="T">The type of the element.</typeparam>
        /// <param name="enumerable">An enumerable object.</param>
        /// <param name="predicate">Element.</param>
        /// <returns>The index of the first occurrence of value, if value is found; otherwise, -1.</returns>
        public static int IndexOf<T>(this IEnumerable<T> enumerable, Predicate<T> predicate)
        {
            // Indices follow enumeration order. Enumeration stops at the first match, and -1 means
            // an empty sequence or no match.
            int i = 0;
            foreach (var element in enumerable)
            {
                if (predicate(element))
                {
                    return i;
                }

                i++;
            }

            return -1;
        }

        /// <summary>
        /// Searches for the specified element and returns the index of the first occurrence in the collection.
        /// </summary>
        /// <typeparam name="T">The type of the element.</typeparam>
        /// <param name="enumerable">An enumerable object.</param>
        /// <param name="predicate">Element.</param>
        /// <param name="t">The element or default if the element isn't found.</param>
        /// <returns>The index of the first occurrence of value, if value is found; otherwise, -1.</returns>
        public static int IndexOf<T>(this IEnumerable<T> enumerable, Predicate<T> predicate, out T t)
        {
            // Same as the overload above, but also hands back the matched element, or default(T)
            // when the result is -1.
            int i = 0;
            foreach (var element in enumerable)
            {
                if (predicate(element))
                {
                    t = element;
                    return i;
                }

                i++;
            }

            t = default(T);
            return -1;
        }
    }
}
