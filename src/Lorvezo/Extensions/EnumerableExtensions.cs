using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lorvezo.Extensions
{
    /// <summary>
    /// Utility class with static methods for sequences
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on every element, eagerly and in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var element in source)
            {
                action(element);
            }
        }

        /// <summary>
        /// True when the sequence has no elements.
        /// </summary>
        public static bool None<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        /// <summary>
        /// True when no element matches the predicate.
        /// </summary>
        public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return !source.Any(predicate);
        }

        /// <summary>
        /// The elements rendered into one string, e.g. "[a, b]".
        /// </summary>
        public static string ToStringElementWise<T>(this IEnumerable<T> source)
        {
            return "[" + string.Join(", ", source.Select(e => e == null ? "null" : e.ToString())) + "]";
        }

        /// <summary>
        /// True when both sequences hold the same elements, regardless of order and repetition.
        /// </summary>
        public static bool SetEquals<T>(this IEnumerable<T> source, IEnumerable<T> other)
        {
            return new HashSet<T>(source).SetEquals(other);
        }

        /// <summary>
        /// Logs an error when the sequence is empty.
        /// </summary>
        public static void ValidateNonEmpty<T>(this IEnumerable<T> source)
        {
            if (source.None())
            {
                Debug.LogError($"Sequence of {typeof(T).Name} is empty.");
            }
        }

        /// <summary>
        /// Logs an error for every null entry; a destroyed or missing Unity object counts as null.
        /// </summary>
        public static void ValidateNoNullEntries<T>(this IEnumerable<T> source)
        {
            var index = 0;
            foreach (var element in source)
            {
                if (element is UnityEngine.Object unityObject ? unityObject == null : element == null)
                {
                    Debug.LogError($"Sequence of {typeof(T).Name} has a null entry at index {index}.");
                }

                index++;
            }
        }

        /// <summary>
        /// True when all elements are equal to each other; an empty sequence counts as equal.
        /// </summary>
        public static bool HasOnlyEqualValues<T>(this IEnumerable<T> source)
        {
            return source.Distinct().Count() <= 1;
        }

        /// <summary>
        /// True when no element appears twice.
        /// </summary>
        public static bool HasOnlyUniqueValues<T>(this IEnumerable<T> source)
        {
            var seen = new HashSet<T>();
            return source.All(seen.Add);
        }
    }
}
