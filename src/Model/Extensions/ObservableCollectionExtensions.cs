/*
 * Adds items one at a time, so each addition raises its own change notification; a null items
 * sequence throws.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WeldaTix.Model.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(
            this ObservableCollection<T> collection,
            IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
