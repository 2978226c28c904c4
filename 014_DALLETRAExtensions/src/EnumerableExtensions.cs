namespace DALLETRA.Extensions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Provides enumerable extension methods.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Counts the elements of a non-generic sequence.
        /// </summary>
        public static int Count(this IEnumerable source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            var collection = source as ICollection;
            if (collection != null)
            {
                return collection.Count;
            }
            int count = 0;
            var enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    count++;
                }
            }
            finally
            {
                var disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return count;
        }

        /// <summary>
        /// Gets the standard deviation of the values.
        /// </summary>
        /// <param name="sample">If true the sample standard deviation (divided by n - 1) is given, else the population one (divided by n).</param>
        public static double StdDev(this IEnumerable<double> values, bool sample)
        {
            var list = values.ToList();
            int divisor = sample ? list.Count - 1 : list.Count;
            double mean = list.Average();
            double sumOfSquares = list.Sum(v => (v - mean) * (v - mean));
            return Math.Sqrt(sumOfSquares / divisor);
        }

        /// <summary>
        /// Gets the standard deviation of the values picked from the items by the selector.
        /// </summary>
        /// <param name="sample">If true the sample standard deviation (divided by n - 1) is given, else the population one (divided by n).</param>
        public static double StdDev<T>(this IEnumerable<T> items, Func<T, double> selector, bool sample)
        {
            return items.Select(selector).StdDev(sample);
        }

        /// <summary>
        /// Splits the sequence into runs of adjacent items; an item joins the run of the item before it while predicate(previous, item) is true.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> GroupAdjacentBy<T>(this IEnumerable<T> source, Func<T, T, bool> predicate)
        {
            List<T> group = null;
            T previous = default(T);
            foreach (var item in source)
            {
                if (group != null && predicate(previous, item))
                {
                    group.Add(item);
                }
                else
                {
                    if (group != null)
                    {
                        yield return group;
                    }
                    group = new List<T> { item };
                }
                previous = item;
            }
            if (group != null)
            {
                yield return group;
            }
        }
    }
}
