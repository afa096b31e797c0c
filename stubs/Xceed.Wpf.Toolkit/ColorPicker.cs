// Stand-in for the Xceed.Wpf.Toolkit library, written from the program's calls (the isotherm window
// binds SelectedColorProperty in GestionImageEtVideoViewModel): a colour picker.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A button showing <see cref="SelectedColor"/>; it opens a palette of colours, and a click on one
    /// of them sets SelectedColor (two-way by default) and closes the palette.
    /// </summary>
    [TemplatePart(Name = "PART_Palette", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public class ColorPicker : Control
    {
        /// <summary>
        /// The Xceed picker raises SelectedColorChanged when this value changes; this stub
        /// registers no change callback and raises no such event.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The stub offers only these 24 fixed colours, whereas the Xceed picker has settable
        /// available and standard colour lists and an advanced mode.
        /// </summary>
        private static readonly Color[] Palette =
        {
            Colors.White, Colors.Silver, Colors.Gray, Colors.Black, Colors.Red, Colors.Maroon, Colors.Yellow, Colors.Olive,
            Colors.Lime, Colors.Green, Colors.Cyan, Colors.Teal, Colors.Blue, Colors.Navy, Colors.Magenta, Colors.Purple,
            Colors.Orange, Colors.Brown, Colors.Pink, Colors.Gold, Colors.SkyBlue, Colors.Violet, Colors.Coral, Colors.Chartreuse
        };

        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public Color? SelectedColor { get => (Color?)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Palette") is ItemsControl palette)
            {
                palette.ItemsSource = Palette;
                palette.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
                {
                    if (e.OriginalSource is FrameworkElement choix && choix.DataContext is Color couleur)
                    {
                        SelectedColor = couleur;
                        if (GetTemplateChild("PART_Popup") is Popup popup)
                        {
                            popup.IsOpen = false;
                        }
                    }
                }));
            }
        }
    }
}
