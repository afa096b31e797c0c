/*
 * Immutable page of analysis history, built from JSON through the marked constructor, holding the
 * items and two counts that are stored as given and never checked against the list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WeldaTix.Model.Analysis
{
    public sealed class AnalysisHistory
    {
        public IReadOnlyList<AnalysisHistoryItem> Items { get; private set; }
        public int TotalAnalysisCount { get; private set; }
        public int ItemCount { get; private set; }


        [JsonConstructor]
        public AnalysisHistory(
            IReadOnlyList<AnalysisHistoryItem> items,
            int totalAnalysisCount,
            int itemCount)

        {

            // A null list becomes empty, so callers can enumerate Items without a null check.
            Items = items ?? new List<AnalysisHistoryItem>();
            TotalAnalysisCount = totalAnalysisCount;
            ItemCount = itemCount;
        }
    }
}
