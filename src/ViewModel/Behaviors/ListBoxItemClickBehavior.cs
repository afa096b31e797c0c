/*
 * On a left button release inside a ListBox, either triggers a load-more button or passes the
 * clicked AnalysisHistoryItem to Command. The handler climbs the visual tree from the original
 * source. If a StackPanel named LoadMore is an ancestor, the first Button inside it has its
 * command run and the click is marked handled. Otherwise the nearest ListBoxItem's DataContext is
 * sent to Command when it is an AnalysisHistoryItem; FindVisualParent and FindVisualChild are the
 * tree walkers used for both searches.
 */
using Microsoft.Xaml.Behaviors;
using WeldaTix.Model.Analysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WeldaTix.ViewModel.Behaviors
{
    public class ListBoxItemClickBehavior : Behavior<ListBox>
    {
        // Dépendance pour une commande XAML
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                nameof(Command),
                typeof(ICommand),
                typeof(ListBoxItemClickBehavior),
                new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseLeftButtonUp -= OnMouseLeftButtonUp;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Retrouver la visualisation de l'élément cliqué
            var source = e.OriginalSource as DependencyObject;

            if (source == null) return;

            // LoadMore is checked first, so a release inside that panel never reaches the item
            // command, even when the panel lies inside a ListBoxItem.
            var loadMore = FindVisualParent<System.Windows.Controls.StackPanel>(source, "LoadMore");

            if (loadMore != null)
            {
                // The first Button met in a depth-first search, at any depth, is the one whose
                // command runs.
                var button = FindVisualChild<System.Windows.Controls.Button>(loadMore);

                if (button is not null && button.Command is not null && button.Command.CanExecute(button.CommandParameter))
                {
                    button.Command.Execute(button.CommandParameter);
                    // Handled is set only when the button's command ran; the return below applies
                    // either way.
                    e.Handled = true;
                }
                return;
            }

            //  Coordonné nécessaire à l'intéraction avec l'élément cliqué
            var item = FindVisualParent<ListBoxItem>(source);
            if (item == null)
                return;

            // A ListBoxItem whose DataContext is of another type is ignored.
            if (item.DataContext is not AnalysisHistoryItem analysis)
                return;

            if (Command is not null && Command.CanExecute(analysis))
            {
                Command.Execute(analysis);
            }
        }

        // Methode d'aide à la navigation dans le visual tree
        private T FindVisualParent<T>(DependencyObject child, string? name = null) where T : DependencyObject
        {
            while (child != null)
            {
                if (child is T t)
                {
                    // With a name given, a match must be a FrameworkElement with that exact Name;
                    // other elements of type T are passed over and the climb goes on.
                    if (!string.IsNullOrEmpty(name) && (t is not FrameworkElement fe || fe.Name != name))
                    {
                        child = VisualTreeHelper.GetParent(child);
                        continue;
                    }
                    return t;
                }
                child = VisualTreeHelper.GetParent(child);
            }
            // Reaching the root without a match returns null.
            return null;
        }

        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            // Each child is tested and then its whole subtree is searched before the next sibling,
            // so the first match in that order wins.
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                    return result;

                var descendant = FindVisualChild<T>(child);
                if (descendant != null)
                    return descendant;
            }
            return null;
        }
    }
}
