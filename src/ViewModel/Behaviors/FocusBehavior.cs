/*
 * Moves keyboard focus to an element when its attached IsFocused becomes true. An element that is
 * not yet loaded gets a one-shot Loaded handler that focuses it later; a loaded one is focused
 * right away. FocusElement queues the work on the dispatcher at Input priority, so focus is set
 * after queued work of higher priority such as layout, rendering and Loaded.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Input = System.Windows.Input;

namespace WeldaTix.ViewModel.Behaviors
{
    public static class FocusBehavior
    {

        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusBehavior), new PropertyMetadata(false, OnIsFocusedChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true acts; since an unchanged value raises no callback, the
            // property must go back to false before true can refocus.
            if (d is FrameworkElement element && (bool)e.NewValue)
            {
                if (!element.IsLoaded)
                {

                    // Declared as null first so the lambda can refer to itself and detach after
                    // its first run.
                    RoutedEventHandler? handler = null;
                    handler = (s, args) =>
                    {
                        element.Loaded -= handler!;
                        FocusElement(element);
                    };
                    element.Loaded += handler;
                }
                else
                {
                    FocusElement(element);
                }
            }
        }

        private static void FocusElement(FrameworkElement element)
        {
            element.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                element.Focus();
                // Focus sets logical focus and keyboard focus when it can; Keyboard.Focus then
                // asks for keyboard focus directly.
                Input.Keyboard.Focus(element);
            }));
        }
    }
}
