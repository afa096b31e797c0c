/*
 * Publishes the data item of the ListBoxItem under the pointer through HoveredItem, which binds
 * two-way by default. The MouseMove and MouseLeave handlers are added in OnAttached and removed in
 * OnDetaching. On each move the hit element is walked up the visual tree until a ListBoxItem is
 * found, and its DataContext is stored.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WeldaTix.ViewModel.Behaviors
{
    public class ListBoxItemHoverBehavior : Behavior<ListBox>
    {
        /// <summary>
        /// A regular dependency property, so each behavior instance keeps its own hovered item.
        /// </summary>
        public static readonly DependencyProperty HoveredItemProperty =
            DependencyProperty.Register(
                nameof(HoveredItem),
                typeof(object),
                typeof(ListBoxItemHoverBehavior),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object HoveredItem
        {
            get => GetValue(HoveredItemProperty);
            set => SetValue(HoveredItemProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.MouseMove += OnMouseMove;
            AssociatedObject.MouseLeave += OnMouseLeave;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseMove -= OnMouseMove;
            AssociatedObject.MouseLeave -= OnMouseLeave;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Récupérer l'élément survolé
            var hit = AssociatedObject.InputHitTest(e.GetPosition(AssociatedObject));
            var container = hit as DependencyObject;

            // The walk stops at the first ListBoxItem ancestor, or at the root where container
            // becomes null.
            while (container != null && container is not ListBoxItem)
            {
                container = VisualTreeHelper.GetParent(container);
            }

            // When the pointer is over no item, such as empty space, HoveredItem keeps its
            // previous value.
            if (container is ListBoxItem item)
            {
                HoveredItem = item.DataContext;
            }
        }


    }
}
