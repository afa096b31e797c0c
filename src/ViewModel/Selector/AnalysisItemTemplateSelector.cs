/*
 * Returns LoadMoreTemplate for the history list's load-more entry and AnalysisTemplate for every
 * other item; both come from settable properties and are null until assigned.
 */
using System.Windows;
using System.Windows.Controls;
using WeldaTix.Model.Analysis.History;

namespace WeldaTix.ViewModel.Selector;

public class AnalysisItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate AnalysisTemplate { get; set; }
    public DataTemplate LoadMoreTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is AnalysisLoadMoreItem)
            return LoadMoreTemplate;

        return AnalysisTemplate;
    }
}
