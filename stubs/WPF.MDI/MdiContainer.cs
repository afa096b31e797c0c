// Stand-in for the WPF.MDI library, written from the program's calls (MainReleveView.xaml,
// GestionImageEtVideoViewModel): the workspace that shows the MdiChild windows.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WPF.MDI
{
    /// <summary>
    /// Workspace panel: each <see cref="MdiChild"/> added to <see cref="Panel.Children"/> is shown at its
    /// Position with its own size, clipped to the workspace. A new child gets the focus once loaded;
    /// when the selected child leaves, the front-most remaining one gets it.
    /// </summary>
    public class MdiContainer : Panel
    {
        private int zIndexMax;

        static MdiContainer()
        {
            BackgroundProperty.OverrideMetadata(typeof(MdiContainer), new FrameworkPropertyMetadata(SystemColors.AppWorkspaceBrush));
            ClipToBoundsProperty.OverrideMetadata(typeof(MdiContainer), new FrameworkPropertyMetadata(true));
        }

        /// <summary>Brings the child to the front and marks it as the selected one.</summary>
        internal void Activate(MdiChild child)
        {
            if (GetZIndex(child) != zIndexMax)
            {
                SetZIndex(child, ++zIndexMax);
            }
            foreach (MdiChild other in InternalChildren.OfType<MdiChild>())
            {
                other.IsSelected = other == child;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                Size size = child.DesiredSize;
                Point position = new Point();
                if (child is MdiChild mdiChild)
                {
                    position = mdiChild.Position;
                    if (mdiChild.WindowState == WindowState.Minimized)
                    {
                        size.Height = Math.Min(size.Height, MdiChild.TitleBarHeight);
                    }
                }
                child.Arrange(new Rect(position, size));
            }
            return finalSize;
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (visualAdded is MdiChild added)
            {
                SetZIndex(added, ++zIndexMax);
                RoutedEventHandler focusOnLoad = null;
                focusOnLoad = (s, e) =>
                {
                    added.Loaded -= focusOnLoad;
                    added.Focus();
                    Activate(added);
                };
                added.Loaded += focusOnLoad;
            }
            if (visualRemoved is MdiChild removed && removed.IsSelected)
            {
                removed.IsSelected = false;
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    MdiChild next = InternalChildren.OfType<MdiChild>().OrderBy(GetZIndex).LastOrDefault();
                    if (next != null && !InternalChildren.OfType<MdiChild>().Any(c => c.IsSelected))
                    {
                        next.Focus();
                        Activate(next);
                    }
                }));
            }
        }
    }
}
