/*
 * Lets a nested ScrollViewer pass mouse-wheel scrolling to the nearest enclosing ScrollViewer once
 * it reaches its top or bottom. Setting BubbleMouseWheel to true hooks PreviewMouseWheel, and
 * false unhooks it. The handler acts only when the attached element is itself a ScrollViewer. Away
 * from an edge, the inner viewer scrolls as usual.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WeldaTix.ViewModel.Behaviors
{
    public static class ScrollViewerHelper
    {
        public static readonly DependencyProperty BubbleMouseWheelProperty =
            DependencyProperty.RegisterAttached(
                "BubbleMouseWheel",
                typeof(bool),
                typeof(ScrollViewerHelper),
                new UIPropertyMetadata(false, OnBubbleMouseWheelChanged));

        public static bool GetBubbleMouseWheel(DependencyObject obj) => (bool)obj.GetValue(BubbleMouseWheelProperty);
        public static void SetBubbleMouseWheel(DependencyObject obj, bool value) => obj.SetValue(BubbleMouseWheelProperty, value);

        private static void OnBubbleMouseWheelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                if ((bool)e.NewValue)
                    element.PreviewMouseWheel += Element_PreviewMouseWheel;
                else
                    element.PreviewMouseWheel -= Element_PreviewMouseWheel;
            }
        }

        private static void Element_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Attached to any other element type, the handler does nothing.
            if (sender is not ScrollViewer scrollViewer) return;

            // A positive Delta scrolls up and a negative one scrolls down. For example, with
            // ScrollableHeight 300 and VerticalOffset 300, a wheel-down of -120 is forwarded,
            // while at offset 150 it is left to the inner viewer.
            if ((e.Delta > 0 && scrollViewer.VerticalOffset == 0) ||
                (e.Delta < 0 && scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight))
            {
                // Marking the preview event handled stops the inner viewer from trying to scroll,
                // even when no outer viewer is found.
                e.Handled = true;

                var parentScrollViewer = FindParentScrollViewer(scrollViewer);
                if (parentScrollViewer != null)
                {
                    // A fresh MouseWheel event with the same device, time and delta is raised on
                    // the parent, so the parent scrolls as if the wheel were used over it.
                    var newEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                    {
                        RoutedEvent = UIElement.MouseWheelEvent
                    };
                    parentScrollViewer.RaiseEvent(newEvent);
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree, starting from the child's parent, and returns the closest
        /// ScrollViewer ancestor, or null at the root.
        /// </summary>
        private static ScrollViewer? FindParentScrollViewer(DependencyObject child)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                if (parent is ScrollViewer sv) return sv;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }
    }
}
