// Stand-in for the Xceed.Wpf.Toolkit library, written from the program's calls (StreamingPlayerViewModel
// reads and sets Value and IsEnabled of the IpAddr1..4 fields): a whole-number field with up/down buttons.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A text box holding <see cref="Value"/> (null when empty) with up and down buttons; Up/Down keys and
    /// the mouse wheel step too. Typed text is read on Enter or when the box loses the focus: a value out of
    /// Minimum..Maximum is clamped, text that is not a number is replaced by the current value.
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Up", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Down", Type = typeof(ButtonBase))]
    public class IntegerUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((IntegerUpDown)d).AfficherValeur(), (d, v) => ((IntegerUpDown)d).Borner((int?)v)));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(int), typeof(IntegerUpDown),
            new PropertyMetadata(int.MinValue, (d, e) => d.CoerceValue(ValueProperty)));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(int), typeof(IntegerUpDown),
            new PropertyMetadata(int.MaxValue, (d, e) => d.CoerceValue(ValueProperty)));

        private TextBox textBox;

        static IntegerUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IntegerUpDown), new FrameworkPropertyMetadata(typeof(IntegerUpDown)));
        }

        public int? Value { get => (int?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public int Minimum { get => (int)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public int Maximum { get => (int)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (textBox != null)
            {
                textBox.LostKeyboardFocus += (s, e) => LireTexte();
                textBox.KeyDown += (s, e) =>
                {
                    if (e.Key == Key.Enter) LireTexte();
                };
            }
            if (GetTemplateChild("PART_Up") is ButtonBase up)
            {
                up.Click += (s, e) => Pas(1);
            }
            if (GetTemplateChild("PART_Down") is ButtonBase down)
            {
                down.Click += (s, e) => Pas(-1);
            }
            AfficherValeur();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                LireTexte();
                Pas(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsKeyboardFocusWithin && !e.Handled)
            {
                Pas(Math.Sign(e.Delta));
                e.Handled = true;
            }
        }

        /// <summary>
        /// This stub always steps by 1. The Xceed control steps by its Increment property, which
        /// defaults to 1 and can be changed.
        /// </summary>
        private void Pas(int sens)
        {
            long valeur = (long)(Value ?? Math.Max(0, Minimum)) + sens;
            Value = (int)Math.Max(Minimum, Math.Min(Maximum, valeur));
        }

        private object Borner(int? valeur)
        {
            return valeur.HasValue ? Math.Max(Minimum, Math.Min(Maximum, valeur.Value)) : valeur;
        }

        private void LireTexte()
        {
            if (textBox == null)
            {
                return;
            }
            string texte = textBox.Text.Trim();
            if (texte.Length == 0)
            {
                Value = null;
            }
            else if (long.TryParse(texte, out long valeur))
            {
                Value = (int)Math.Max(Minimum, Math.Min(Maximum, valeur));
            }
            AfficherValeur();
        }

        private void AfficherValeur()
        {
            if (textBox != null)
            {
                textBox.Text = Value?.ToString() ?? string.Empty;
            }
        }
    }
}
