// Stand-in for UniLinq (namespace UniLinq, a LINQ for Unity): the Enumerable methods that
// src calls, each handing on to System.Linq.Enumerable. OrderBy and OrderByDescending hand back
// IOrderedEnumerable<T>, the ordered sequence type that src names.
using System;
using System.Collections;
using System.Collections.Generic;
using Linq = System.Linq.Enumerable;

namespace UniLinq
{
    public static class Enumerable
    {
        public static IEnumerable<int> Range(int start, int count) { return Linq.Range(start, count); }

        public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) { return Linq.Select(source, selector); }

        public static IEnumerable<TResult> SelectMany<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TResult>> selector) { return Linq.SelectMany(source, selector); }

        public static int Count<TSource>(this IEnumerable<TSource> source) { return Linq.Count(source); }

        public static TSource First<TSource>(this IEnumerable<TSource> source) { return Linq.First(source); }

        public static TSource Last<TSource>(this IEnumerable<TSource> source) { return Linq.Last(source); }

        public static IEnumerable<TSource> Skip<TSource>(this IEnumerable<TSource> source, int count) { return Linq.Skip(source, count); }

        public static IEnumerable<TSource> Take<TSource>(this IEnumerable<TSource> source, int count) { return Linq.Take(source, count); }

        public static int Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, int> selector) { return Linq.Sum(source, selector); }

        public static TSource[] ToArray<TSource>(this IEnumerable<TSource> source) { return Linq.ToArray(source); }

        public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source) { return Linq.ToList(source); }

        public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return new OrderedEnumerable<TSource>(Linq.OrderBy(source, keySelector));
        }

        public static IOrderedEnumerable<TSource> OrderByDescending<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return new OrderedEnumerable<TSource>(Linq.OrderByDescending(source, keySelector));
        }
    }

    /// <summary>A sequence in sorted order, as OrderBy and OrderByDescending hand it back.</summary>
    public interface IOrderedEnumerable<T> : IEnumerable<T>
    {
    }

    /// <summary>
    /// Keeps only the sorted items, not their keys, so this stub offers no ThenBy on the result,
    /// unlike the library.
    /// </summary>
    sealed class OrderedEnumerable<T> : IOrderedEnumerable<T>
    {
        readonly IEnumerable<T> items;

        internal OrderedEnumerable(IEnumerable<T> items) { this.items = items; }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
