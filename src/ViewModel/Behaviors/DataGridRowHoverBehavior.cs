/*
 * Tracks the data item of the DataGrid row under the mouse pointer and publishes it through
 * HoveredItem, which binds two-way by default. The MouseMove handler is added in OnAttached and
 * removed in OnDetaching; each move hit-tests the pointer position and maps the hit element to the
 * row that contains it.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Behaviors
{
    public class DataGridRowHoverBehavior : Behavior<System.Windows.Controls.DataGrid>
    {
        /// <summary>
        /// A regular dependency property on the behavior instance, so each attached grid keeps its
        /// own hovered item.
        /// </summary>
        public static readonly DependencyProperty HoveredItemProperty =
            DependencyProperty.Register(
                nameof(HoveredItem),
                typeof(object),
                typeof(DataGridRowHoverBehavior),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object HoveredItem
        {
            get { return GetValue(HoveredItemProperty); }
            set { SetValue(HoveredItemProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.MouseMove += OnMouseMove;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseMove -= OnMouseMove;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // The row under the pointer provides its item. When no row with an item is hit,
            // HoveredItem keeps its last value and is never reset to null.
            var hit = AssociatedObject.InputHitTest(e.GetPosition(AssociatedObject)) as FrameworkElement;
            // ContainerFromElement goes from the hit element to the row holding it; a hit outside
            // any row gives null.
            var row = hit != null ? AssociatedObject.ContainerFromElement(hit) as DataGridRow : null;

            // Rows whose Item is null are skipped as well.
            if (row != null && row.Item != null)
            {
                HoveredItem = row.Item;
            }
        }
    }
}
