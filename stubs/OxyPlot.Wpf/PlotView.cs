// Stand-in for the OxyPlot.Wpf library, written from the program's calls (the graph, adjustment and
// report views bind Model; the view models call PlotModel.InvalidatePlot): shows a plot model.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    /// <summary>
    /// Shows <see cref="Model"/> as a picture drawn at the control's size (see <see cref="PngExporter"/>),
    /// drawn again after each InvalidatePlot or resize. Mouse buttons, moves and the wheel go to the
    /// model through a default PlotController, so annotations with mouse handlers can be dragged and
    /// axes panned and zoomed; the tracker and zoom rectangle are not shown.
    /// </summary>
    public class PlotView : Control, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView),
            new PropertyMetadata(null, (d, e) => ((PlotView)d).OnModelChanged((PlotModel)e.OldValue)));

        private readonly PlotController controller = new PlotController();
        private BitmapSource image;
        private bool renduDemande;

        public PlotView()
        {
            Background = Brushes.Transparent;
            SizeChanged += (s, e) => InvalidatePlot(false);
            Loaded += (s, e) =>
            {
                Attacher();
                InvalidatePlot();
            };
            Unloaded += (s, e) => Detacher(Model);
        }

        public PlotModel Model { get => (PlotModel)GetValue(ModelProperty); set => SetValue(ModelProperty, value); }

        public PlotModel ActualModel => Model;

        Model IView.ActualModel => Model;

        public IController ActualController => controller;

        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        /// <summary>Draws the model again, on the UI thread, once per burst of calls.</summary>
        public void InvalidatePlot(bool updateData = true)
        {
            if (renduDemande)
            {
                return;
            }
            renduDemande = true;
            // The updateData argument is ignored in this stub, unlike OxyPlot, which passes it to
            // the model's update before drawing again.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(Dessiner));
        }

        public void HideTracker()
        {
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }

        public void SetCursorType(CursorType cursorType)
        {
            // OxyPlot by default gives SizeNWSE for the zoom rectangle, SizeWE and SizeNS for
            // horizontal and vertical zoom, and Arrow for Default; this stub gives Cross, SizeAll
            // for both axis zooms, and null for Default.
            Cursor = cursorType == CursorType.Pan ? Cursors.Hand
                : cursorType == CursorType.ZoomRectangle ? Cursors.Cross
                : cursorType == CursorType.Default ? null
                : Cursors.SizeAll;
        }

        public void SetClipboardText(string text)
        {
            Clipboard.SetText(text);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
            if (image != null)
            {
                drawingContext.DrawImage(image, new Rect(0, 0, image.PixelWidth, image.PixelHeight));
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Handled || Model == null)
            {
                return;
            }
            Focus();
            CaptureMouse();
            OxyMouseButton bouton = e.ChangedButton == MouseButton.Left ? OxyMouseButton.Left
                : e.ChangedButton == MouseButton.Right ? OxyMouseButton.Right
                : e.ChangedButton == MouseButton.Middle ? OxyMouseButton.Middle : OxyMouseButton.None;
            e.Handled = controller.HandleMouseDown(this, new OxyMouseDownEventArgs
            {
                ChangedButton = bouton,
                ClickCount = e.ClickCount,
                Position = Position(e),
                ModifierKeys = Touches()
            });
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!e.Handled && Model != null)
            {
                e.Handled = controller.HandleMouseMove(this, new OxyMouseEventArgs { Position = Position(e), ModifierKeys = Touches() });
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            ReleaseMouseCapture();
            if (!e.Handled && Model != null)
            {
                e.Handled = controller.HandleMouseUp(this, new OxyMouseEventArgs { Position = Position(e), ModifierKeys = Touches() });
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!e.Handled && Model != null)
            {
                e.Handled = controller.HandleMouseWheel(this, new OxyMouseWheelEventArgs { Delta = e.Delta, Position = Position(e), ModifierKeys = Touches() });
            }
        }

        private void OnModelChanged(PlotModel ancien)
        {
            Detacher(ancien);
            Attacher();
            InvalidatePlot();
        }

        /// <summary>
        /// Attaches the model so that its InvalidatePlot reaches this view. A model already attached to
        /// another view that is still loaded is drawn here too, but only refreshed on resize.
        /// </summary>
        private void Attacher()
        {
            // Where OxyPlot throws InvalidOperationException for a model already used by another
            // view, this stub leaves the model with that view and raises no error.
            if (Model != null && Model.PlotView == null && IsLoaded)
            {
                ((IPlotModel)Model).AttachPlotView(this);
            }
        }

        private void Detacher(PlotModel model)
        {
            if (model != null && model.PlotView == this)
            {
                ((IPlotModel)model).AttachPlotView(null);
            }
        }

        private void Dessiner()
        {
            renduDemande = false;
            PlotModel model = Model;
            int largeur = (int)ActualWidth;
            int hauteur = (int)ActualHeight;
            image = model != null && largeur > 0 && hauteur > 0 ? PngExporter.Rendu(model, largeur, hauteur) : null;
            InvalidateVisual();
        }

        private ScreenPoint Position(MouseEventArgs e)
        {
            Point point = e.GetPosition(this);
            return new ScreenPoint(point.X, point.Y);
        }

        private static OxyModifierKeys Touches()
        {
            OxyModifierKeys touches = OxyModifierKeys.None;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0) touches |= OxyModifierKeys.Shift;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0) touches |= OxyModifierKeys.Control;
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0) touches |= OxyModifierKeys.Alt;
            return touches;
        }
    }
}
