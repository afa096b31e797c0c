/*
 * Scrolls a ScrollViewer back to its top each time the attached integer ScrollToTopTrigger changes
 * value.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Behaviors
{
    /// <summary>
    /// Ce comportement sert à remonter la scroolview jusqu'à son sommet
    /// </summary>
    public static class ScrollToTopBehavior
    {
        /// <summary>
        /// The number only acts as a trigger: the callback runs only when the new value differs
        /// from the old one, so a view model must change it, e.g. increment it, to request each
        /// scroll.
        /// </summary>
        public static readonly DependencyProperty ScrollToTopTriggerProperty =
            DependencyProperty.RegisterAttached("ScrollToTopTrigger", typeof(int), typeof(ScrollToTopBehavior),
                new PropertyMetadata(0, OnScrollToTopChanged));

        public static int GetScrollToTopTrigger(DependencyObject obj)
        {
            return (int)obj.GetValue(ScrollToTopTriggerProperty);
        }

        public static void SetScrollToTopTrigger(DependencyObject obj, int value)
        {
            obj.SetValue(ScrollToTopTriggerProperty, value);
        }

        private static void OnScrollToTopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On other element types the value is stored and has no effect.
            if (d is ScrollViewer scrollViewer)
            {
                scrollViewer.ScrollToTop();
            }
        }
    }
}
