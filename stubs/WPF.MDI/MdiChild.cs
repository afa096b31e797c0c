// Stand-in for the WPF.MDI library, written from the program's calls (GestionImageEtVideoViewModel,
// RelViewModel, the image, video and shape view models): one window of an MdiContainer.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace WPF.MDI
{
    /// <summary>
    /// Arguments of <see cref="MdiChild.Closing"/>: setting Cancel keeps the window open.
    /// </summary>
    public class ClosingEventArgs : RoutedEventArgs
    {
        public ClosingEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A window inside an <see cref="MdiContainer"/>, placed at <see cref="Position"/>. Its title bar
    /// (icon, title, minimise and close buttons) drags it, the grip in the bottom right corner resizes
    /// it, and a click anywhere brings it to the front and gives it the focus. Minimized leaves only
    /// the title bar; Maximized is drawn as Normal.
    /// </summary>
    [TemplatePart(Name = "PART_TitleBar", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_Resize", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_Minimize", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Close", Type = typeof(ButtonBase))]
    public class MdiChild : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(MdiChild), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(ImageSource), typeof(MdiChild), new PropertyMetadata(null));

        public static readonly DependencyProperty MinimizeBoxProperty = DependencyProperty.Register(
            nameof(MinimizeBox), typeof(bool), typeof(MdiChild), new PropertyMetadata(true));

        public static readonly DependencyProperty MaximizeBoxProperty = DependencyProperty.Register(
            nameof(MaximizeBox), typeof(bool), typeof(MdiChild), new PropertyMetadata(true));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(Point), typeof(MdiChild),
            new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static readonly DependencyProperty WindowStateProperty = DependencyProperty.Register(
            nameof(WindowState), typeof(WindowState), typeof(MdiChild),
            new FrameworkPropertyMetadata(WindowState.Normal, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        private static readonly DependencyPropertyKey IsSelectedPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(IsSelected), typeof(bool), typeof(MdiChild), new PropertyMetadata(false));

        public static readonly DependencyProperty IsSelectedProperty = IsSelectedPropertyKey.DependencyProperty;

        public static readonly RoutedEvent ClosingEvent = EventManager.RegisterRoutedEvent(
            nameof(Closing), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(MdiChild));

        static MdiChild()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MdiChild), new FrameworkPropertyMetadata(typeof(MdiChild)));
        }

        /// <summary>Height of the title bar, the part left when the window is minimized.</summary>
        internal static double TitleBarHeight => SystemParameters.CaptionHeight;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }

        public bool MinimizeBox { get => (bool)GetValue(MinimizeBoxProperty); set => SetValue(MinimizeBoxProperty, value); }

        /// <summary>Kept for the callers; this stand-in has no maximise button.</summary>
        public bool MaximizeBox { get => (bool)GetValue(MaximizeBoxProperty); set => SetValue(MaximizeBoxProperty, value); }

        /// <summary>Top left corner in the container.</summary>
        public Point Position { get => (Point)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }

        public WindowState WindowState { get => (WindowState)GetValue(WindowStateProperty); set => SetValue(WindowStateProperty, value); }

        /// <summary>True for the child of the container that was activated last.</summary>
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); internal set => SetValue(IsSelectedPropertyKey, value); }

        /// <summary>Raised by <see cref="Close"/> with a <see cref="ClosingEventArgs"/>.</summary>
        public event RoutedEventHandler Closing { add => AddHandler(ClosingEvent, value); remove => RemoveHandler(ClosingEvent, value); }

        /// <summary>
        /// Raises Closing; unless a handler cancels, takes the window out of its container. A Close
        /// called again from a Closing handler does the same, and the outer call then finds the window
        /// already gone.
        /// </summary>
        public void Close()
        {
            ClosingEventArgs closing = new ClosingEventArgs(ClosingEvent, this);
            RaiseEvent(closing);
            if (closing.Cancel || !(Parent is Panel panel))
            {
                return;
            }
            panel.Children.Remove(this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_TitleBar") is Thumb titleBar)
            {
                titleBar.DragDelta += (s, e) => Position = new Point(Math.Max(0, Position.X + e.HorizontalChange), Math.Max(0, Position.Y + e.VerticalChange));
            }
            if (GetTemplateChild("PART_Resize") is Thumb resize)
            {
                resize.DragDelta += (s, e) =>
                {
                    Width = Math.Max(MinWidth, ActualWidth + e.HorizontalChange);
                    Height = Math.Max(MinHeight, ActualHeight + e.VerticalChange);
                };
            }
            if (GetTemplateChild("PART_Minimize") is ButtonBase minimize)
            {
                minimize.Click += (s, e) => WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState.Minimized;
            }
            if (GetTemplateChild("PART_Close") is ButtonBase close)
            {
                close.Click += (s, e) => Close();
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            if (!IsKeyboardFocusWithin)
            {
                Focus();
            }
            (Parent as MdiContainer)?.Activate(this);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            (Parent as MdiContainer)?.Activate(this);
        }
    }
}
