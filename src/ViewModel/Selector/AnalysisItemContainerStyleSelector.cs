/*
 * Gives the history list's load-more entry LoadMoreItemStyle as its container style and every
 * other item, analyses included, NormalItemStyle; either style is null until set.
 */
using System.Windows;
using System.Windows.Controls;
using WeldaTix.Model.Analysis.History;

namespace WeldaTix.ViewModel.Selector;

public class AnalysisItemContainerStyleSelector : StyleSelector
{
    public Style NormalItemStyle { get; set; }
    public Style LoadMoreItemStyle { get; set; }

    public override Style SelectStyle(object item, DependencyObject container)
    {
        if (item is AnalysisLoadMoreItem)
            return LoadMoreItemStyle;

        return NormalItemStyle;
    }
}
