/*
 * Counts the elements of a sequence, optionally only those that satisfy a predicate, and counts
 * matching characters in a string; the unfiltered overload reads a collection's own Count when it
 * can and enumerates only otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Sharelink.Infrastructure.Toolkit.Extensions
{
    public static class Extensions
    {
        public static int Count<TSource>(this IEnumerable<TSource> source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            // Generic collections are tried before non-generic ones; arrays and lists pass the
            // first test, so counting them costs no enumeration.
            ICollection<TSource> c1 = source as ICollection<TSource>;
            if (c1 != null)
                return c1.Count;
            ICollection c2 = source as ICollection;
            if (c2 != null)
                return c2.Count;
            int num = 0;
            using (IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                // The checked increment throws OverflowException past int.MaxValue instead of
                // wrapping to a negative count.
                while (enumerator.MoveNext())
                    checked { ++num; }
            }
            return num;
        }

        public static int Count<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (predicate == null)
                throw new ArgumentNullException(nameof(predicate));
            int num = 0;
            foreach (TSource arg in source)
            {
                if (predicate(arg))
                    checked { ++num; }
            }
            return num;
        }

        /// <summary>
        /// IPExtensions calls this overload to count the dots in an address string.
        /// </summary>
        public static int Count(this string source, Func<char, bool> predicate)
        {
            int count = 0;
            foreach (char c in source)
            {
                if (predicate(c))
                    checked { ++count; }
            }
            return count;
        }
    }
}
