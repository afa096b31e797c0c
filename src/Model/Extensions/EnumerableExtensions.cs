/*
 * Splits a sequence into lists of batchSize items, lazily, with the last list holding the
 * remainder.
 */
using System;
using System.Collections.Generic;

namespace WeldaTix.Model.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// As an iterator, the argument checks run only when enumeration starts. For example, five
        /// items with size 2 give [a,b], [c,d], [e].
        /// </summary>
        public static IEnumerable<List<T>> Batch<T>(
            this IEnumerable<T> source,
            int batchSize)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (batchSize <= 0)
                throw new ArgumentOutOfRangeException(nameof(batchSize));

            var batch = new List<T>(batchSize);
            foreach (var item in source)
            {
                batch.Add(item);
                if (batch.Count == batchSize)
                {
                    yield return batch;
                    // A fresh list after each yield lets callers keep earlier batches without them
                    // being changed.
                    batch = new List<T>(batchSize);
                }
            }

            if (batch.Count > 0)
                yield return batch;
        }
    }
}
