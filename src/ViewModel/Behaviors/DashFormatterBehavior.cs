/*
 * Rewrites a TextBox's text on each change: dashes are stripped, letters upper-cased and a dash
 * inserted before every fourth character, then the caret is moved. OnEnableDashFormattingChanged
 * adds FormatText to TextChanged when the attached flag turns on and removes it when it turns off.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Behaviors
{
    // comportement visant à convertir le format du code TMT (traget id ) en le plaçant en majuscule et 
    //en ajoutant un tirer après chaque groupe de 4 caractères
    // entré : 4599c1 
    // sortie : 4599-C1
    public static class DashFormatterBehavior
    {
        public static readonly DependencyProperty EnableDashFormattingProperty =
            DependencyProperty.RegisterAttached("EnableDashFormatting", typeof(bool), typeof(DashFormatterBehavior),
                new PropertyMetadata(false, OnEnableDashFormattingChanged));

        public static bool GetEnableDashFormatting(TextBox textBox)
        {
            return (bool)textBox.GetValue(EnableDashFormattingProperty);
        }

        public static void SetEnableDashFormatting(TextBox textBox, bool value)
        {
            textBox.SetValue(EnableDashFormattingProperty, value);
        }

        private static void OnEnableDashFormattingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox textBox)
            {
                if ((bool)e.NewValue)
                {
                    textBox.TextChanged += FormatText;
                }
                else
                {
                    textBox.TextChanged -= FormatText;
                }
            }
        }

        private static void FormatText(object sender, TextChangedEventArgs e)
        {
            if (sender is not TextBox textBox)
                return;

            int oldCaretIndex = textBox.SelectionStart;
            // Existing dashes are removed first so formatted text is reformatted from scratch,
            // e.g. "4599-c1" gives raw "4599C1".
            string rawText = textBox.Text.Replace("-", "").ToUpper();

            System.Text.StringBuilder formattedText = new();

            for (int i = 0; i < rawText.Length; i++)
            {
                // A dash goes before indexes 4, 8, 12 and so on, never at the start or end;
                // "12345678" becomes "1234-5678".
                if (i > 0 && i % 4 == 0)
                {
                    formattedText.Append("-");
                }
                formattedText.Append(rawText[i]);
            }

            string newText = formattedText.ToString();

            // Assigning Text raises TextChanged and reenters FormatText; on that pass the text is
            // already formatted, so this comparison ends the repetition.
            if (textBox.Text != newText)
            {
                textBox.Text = newText;
                // The caret is moved right by the count of dashes in the whole new text, capped at
                // its length. Example: typing a fifth character after "1234" gives raw "12345",
                // new "1234-5", caret 5 + 1 = 6, the end.
                textBox.SelectionStart = Math.Min(oldCaretIndex + (newText.Length - rawText.Length), newText.Length);
            }
        }
    }
}
