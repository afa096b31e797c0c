/*
 * Behavior for a row of TextBoxes that share one Panel. Filling a box to its MaxLength moves focus
 * forward, and Backspace in an empty box steps back and removes the previous box's last character.
 * Pasting digits spreads them one per TextBox across the panel's children. OnAttached hooks the
 * handlers and OnDetaching removes them.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace WeldaTix.ViewModel.Behaviors
{
    public class FocusNextOnTextInput : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            AssociatedObject.TextChanged += OnTextChanged;
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
            DataObject.AddPastingHandler(AssociatedObject, OnPaste);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // With MaxLength 1, each typed character moves focus on. MaxLength 0 means no
                // limit, so any change passes this check, even one that leaves the box empty.
                if (textBox.Text.Length >= textBox.MaxLength)
                {
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // An empty box has nothing to delete, so the key acts on the previous box instead.
                // Handled is set even when focus cannot move, so the Backspace goes no further.
                if (e.Key == Key.Back && string.IsNullOrEmpty(textBox.Text))
                {
                    if (textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous)))
                    {
                        if (Keyboard.FocusedElement is TextBox previousTextBox)
                        {
                            previousTextBox.CaretIndex = previousTextBox.Text.Length;

                            // Example: if the previous box holds "7", it becomes empty with the
                            // caret at 0, as if Backspace had been pressed there.
                            if (previousTextBox.Text.Length > 0)
                            {
                                previousTextBox.Text = previousTextBox.Text.Substring(0, previousTextBox.Text.Length - 1);
                                previousTextBox.CaretIndex = previousTextBox.Text.Length;
                            }
                        }
                    }

                    e.Handled = true;
                }
            }
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (sender is not TextBox textBox) return;

            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                string pasteText = e.DataObject.GetData(DataFormats.Text) as string;

                // Non-digits are dropped, so pasting "12-34" yields "1234". Text with no digits
                // skips the block below, and the paste then proceeds normally.
                pasteText = new string(pasteText.Where(char.IsDigit).ToArray());

                if (!string.IsNullOrEmpty(pasteText))
                {
                    e.CancelCommand();

                    // If the box's parent is not a Panel, the paste is still cancelled and nothing
                    // is inserted.
                    if (textBox.Parent is Panel panel)
                    {
                        int index = 0;
                        TextBox lastTextBox = null;

                        // Boxes are filled in panel order with one digit each, and non-TextBox
                        // children are skipped. With six boxes and "1234", the first four get
                        // digits and the last two keep their text.
                        foreach (var child in panel.Children)
                        {
                            if (child is TextBox tb && index < pasteText.Length)
                            {
                                tb.Text = pasteText[index].ToString();
                                lastTextBox = tb;
                                index++;
                            }
                        }

                        // Queued at Input priority so that focus is set after the paste event and
                        // after the TextChanged handlers fired by the assignments above, which can
                        // themselves move focus.
                        lastTextBox?.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lastTextBox.Focus();
                            lastTextBox.CaretIndex = lastTextBox.Text.Length;
                        }), DispatcherPriority.Input);
                    }
                }
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.TextChanged -= OnTextChanged;
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            DataObject.RemovePastingHandler(AssociatedObject, OnPaste);
        }
    }
}
