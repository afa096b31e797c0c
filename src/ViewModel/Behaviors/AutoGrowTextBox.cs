/*
 * Sizes a TextBox's Height to fit its lines of text once the attached IsEnabled flag is set to
 * true. OnChanged hooks Loaded, IsEnabledChanged, SizeChanged and changes of the Text value, and
 * each of them calls Resize. Resize forces a layout pass so LineCount is current, then derives the
 * height from the line count, the font's line spacing and size, padding and borders, and keeps it
 * between MinHeight and MaxHeight.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Behaviors
{
    // Ce comportement redimensionne automatiquement la hauteur d'une textbox en fonction de son contenu
    public static class AutoGrowTextBox
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(AutoGrowTextBox), new PropertyMetadata(false, OnChanged));

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a switch to true on a TextBox acts; a later false does nothing here, so
            // handlers added earlier stay attached.
            if (d is TextBox textBox && (bool)e.NewValue)
            {
                textBox.Loaded += (sender, args) => Resize(textBox);
                textBox.IsEnabledChanged += (sender, args) => Resize(textBox);
                textBox.SizeChanged += (sender, args) => Resize(textBox);

                // Reacts to every change of the Text property value, including values pushed by a
                // binding.
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextBox.TextProperty, typeof(TextBox))
                    .AddValueChanged(textBox, (sender, args) => Resize(textBox));
            }
        }

        private static void Resize(TextBox textBox)
        {
            // UpdateLayout runs first so LineCount reflects the current text and width; without
            // layout LineCount can be -1, which Math.Max below lifts to 1.
            textBox.UpdateLayout();

            int lineCount = Math.Max(textBox.LineCount, 1);
            double lineHeight = textBox.FontFamily.LineSpacing * textBox.FontSize;
            double padding = textBox.Padding.Top + textBox.Padding.Bottom;
            double borders = textBox.BorderThickness.Top + textBox.BorderThickness.Bottom;

            // Example: 3 lines, LineSpacing 1.2 and FontSize 10 give 36, plus padding 2, borders 2
            // and the extra 2 gives 42, then kept within MinHeight and MaxHeight.
            double height = Math.Min(Math.Max((lineCount * lineHeight) + padding + borders + 2, textBox.MinHeight), textBox.MaxHeight);
            textBox.Height = height;
        }
    }
}
