/*
 * Opens an editable ComboBox's drop-down whenever its inner text box gets keyboard focus, and
 * moves focus away from that text box when the drop-down closes. The text box is looked up on
 * Loaded through the template part PART_EditableTextBox. The _ignoreFocus flag keeps the focus
 * moves made on close from opening the list again.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace WeldaTix.ViewModel.Behaviors
{
    public class OpenComboBoxOnTextBoxFocusBehavior : Behavior<ComboBox>
    {
        /// <summary>
        /// Set on Loaded; stays null when the template has no such part, and then only the close
        /// handler is wired.
        /// </summary>
        private TextBox? _editableTextBox;
        /// <summary>
        /// True only while AssociatedObject_DropDownClosed is moving focus.
        /// </summary>
        private bool _ignoreFocus = false;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object? sender, RoutedEventArgs e)
        {
            // On récupère le TextBox interne de la ComboBox
            _editableTextBox = AssociatedObject.Template.FindName("PART_EditableTextBox", AssociatedObject) as TextBox;

            if (_editableTextBox != null)
            {
                _editableTextBox.GotKeyboardFocus += Tb_GotKeyboardFocus;
            }

            AssociatedObject.DropDownClosed += AssociatedObject_DropDownClosed;
        }

        private void Tb_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_ignoreFocus) return;

            // Opening is posted at Input priority, not done inline, so the focus change completes
            // first.
            AssociatedObject.Dispatcher.BeginInvoke(new Action(() =>
            {
                AssociatedObject.IsDropDownOpen = true;
            }), DispatcherPriority.Input);
        }

        private void AssociatedObject_DropDownClosed(object? sender, EventArgs e)
        {
            // Si le TextBox a encore le focus, on le retire
            if (_editableTextBox != null && _editableTextBox.IsFocused)
            {
                // Set before focus moves so any GotKeyboardFocus raised during them returns early.
                _ignoreFocus = true;
                // Focus goes to the ComboBox, then keyboard focus is cleared, leaving no element
                // with keyboard focus.
                AssociatedObject.Focus();
                Keyboard.ClearFocus();
                _ignoreFocus = false;
            }
        }

        protected override void OnDetaching()
        {
            // The text box is null when Loaded never ran or found no part.
            if (_editableTextBox != null)
            {
                _editableTextBox.GotKeyboardFocus -= Tb_GotKeyboardFocus;
            }

            AssociatedObject.DropDownClosed -= AssociatedObject_DropDownClosed;
            AssociatedObject.Loaded -= AssociatedObject_Loaded;

            base.OnDetaching();
        }
    }
}
