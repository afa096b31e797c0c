/*
 * Marker item with a private constructor, so Instance is the only object; IsLoadMore is always
 * true.
 */
namespace WeldaTix.Model.Analysis.History
{
    public sealed class AnalysisLoadMoreItem
    {
        public static readonly AnalysisLoadMoreItem Instance =
            new AnalysisLoadMoreItem();

        private AnalysisLoadMoreItem() { }

        public bool IsLoadMore => true;
    }
}
