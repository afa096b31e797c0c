/*
 * Runs a bound command when an element loses keyboard focus to something outside itself. Setting
 * the attached LostFocusCommand property hooks the element's LostKeyboardFocus event. The handler
 * reads the command back from the same property, so changing the value later takes effect without
 * rewiring. Only FrameworkElement targets are hooked, even though the setter accepts any
 * UIElement.
 */
using System.Windows;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Behaviors
{
    public static class LostFocusBehavior
    {
        public static readonly DependencyProperty LostFocusCommandProperty =
            DependencyProperty.RegisterAttached(
                "LostFocusCommand", typeof(ICommand), typeof(LostFocusBehavior),
                new PropertyMetadata(null, OnLostFocusCommandChanged));

        public static void SetLostFocusCommand(UIElement element, ICommand value)
        {
            element.SetValue(LostFocusCommandProperty, value);
        }

        public static ICommand GetLostFocusCommand(UIElement element)
        {
            return (ICommand)element.GetValue(LostFocusCommandProperty);
        }

        private static void OnLostFocusCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                // Removing first means setting the property again never adds a second handler. A
                // null value leaves the element unhooked.
                element.LostKeyboardFocus -= Element_LostKeyboardFocus;  // Avoid duplicates
                if (e.NewValue != null)
                {
                    element.LostKeyboardFocus += Element_LostKeyboardFocus;
                }
            }
        }

        private static void Element_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // NewFocus is null when focus is cleared or leaves the window; the command then
                // runs, because only moves to a descendant are ignored.
                var newFocusedElement = e.NewFocus as DependencyObject;

                // If focus moves to a child of the element, ignore
                if (newFocusedElement != null && element.IsAncestorOf(newFocusedElement))
                {
                    return;
                }

                var command = GetLostFocusCommand(element);
                // The command is always called with a null parameter and only when
                // CanExecute(null) allows it.
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
        }
    }
}
