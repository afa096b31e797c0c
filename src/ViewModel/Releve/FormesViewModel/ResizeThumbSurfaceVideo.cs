/*
 * Resizes a shape's view on the video canvas while one of its edge or corner thumbs is dragged.
 * The base class's drag-start handler sets formeVM from the DataContext and records the old
 * geometry for undo. This handler then recomputes position and size on each delta, keeps the view
 * inside the forme canvas, and copies the final top-left into the ellipse or rectangle view model.
 * On drag completion the base class resets the change counters and refreshes temperatures.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    internal class ResizeThumbSurfaceVideo : ResizeThumbVideo
    {
        #region Surface et ellipse gestion du Drag delta
        /// <summary>
        /// Runs on every DragDelta after DragStarted has set formeVM. The thumb's own
        /// VerticalAlignment and HorizontalAlignment choose which edges move, so Center or Stretch
        /// on an axis leaves that axis unchanged.
        /// </summary>
        protected override void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (formeVM != null)
            {
                // Stays zero for an axis the thumb does not drive, so the trace shows 0 for it.
                double verticalChange = 0;
                double horizontalChange = 0;

                // Starts from the current view geometry; each switch below edits only the edges
                // its alignment names.
                Point pointTopLeft = new Point(Canvas.GetLeft(formeVM.FormeVue), Canvas.GetTop(formeVM.FormeVue));
                double height = formeVM.FormeVue.Height;
                double width = formeVM.FormeVue.Width;
                switch (this.VerticalAlignment)
                {
                    // Tout en haut
                    case System.Windows.VerticalAlignment.Top:
                        // Dragging the top edge down shrinks the shape, and Math.Min caps the
                        // shrink at Height minus MinHeight. Example: Height 100, MinHeight 20 and
                        // a drag of +90 give a change of 80, so the top moves down 80 and height
                        // becomes 20. Upward drags are negative, pass uncapped and grow the shape.
                        verticalChange = Math.Min(e.VerticalChange, formeVM.FormeVue.Height - formeVM.FormeVue.MinHeight);
                        pointTopLeft.Y += verticalChange;
                        height = (formeVM.FormeVue.Height - verticalChange) > 0 ? (formeVM.FormeVue.Height - verticalChange) : 0;
                        break;
                    // Tout en bas
                    case System.Windows.VerticalAlignment.Bottom:
                        // The top stays put, so the drag sign is flipped: dragging down 30 gives
                        // -30 and height grows to 130, while dragging up is capped as for the top
                        // edge.
                        verticalChange = Math.Min(-e.VerticalChange, formeVM.FormeVue.Height - formeVM.FormeVue.MinHeight);
                        height = (formeVM.FormeVue.Height - verticalChange) > 0 ? (formeVM.FormeVue.Height - verticalChange) : 0;
                        break;
                    default:
                        break;
                }
                switch (this.HorizontalAlignment)
                {
                    // Tout à gauche
                    case System.Windows.HorizontalAlignment.Left:
                        // Same rule as the top edge, on X: the left edge follows the mouse and
                        // width shrinks by the same amount, down to MinWidth.
                        horizontalChange = Math.Min(e.HorizontalChange, formeVM.FormeVue.Width - formeVM.FormeVue.MinWidth);
                        pointTopLeft.X += horizontalChange;
                        width = (formeVM.FormeVue.Width - horizontalChange) > 0 ? (formeVM.FormeVue.Width - horizontalChange) : 0;
                        break;
                    // Tout à droite
                    case System.Windows.HorizontalAlignment.Right:
                        // Sign flipped as for the bottom edge, so dragging right widens the shape.
                        horizontalChange = Math.Min(-e.HorizontalChange, formeVM.FormeVue.Width - formeVM.FormeVue.MinWidth);
                        width = (formeVM.FormeVue.Width - horizontalChange) > 0 ? (formeVM.FormeVue.Width - horizontalChange) : 0;
                        break;
                    default:
                        break;
                }

                Trace.WriteLine($" VErtical changed : {verticalChange.ToString()} , horizontal : {horizontalChange.ToString()}");

                // When this canvas is null, no clamping happens and the computed geometry is
                // applied as is.
                Canvas canvasForme = formeVM.VideoIRVM.FormeCanvasViewModel.FormeCanvas;
                // A flag set below means that axis was already written straight to the view, so
                // the computed value must not overwrite it.
                bool hauteurValide = false;
                bool largeurValid = false;
                if (canvasForme != null)
                {
                    // Past the left side, the view is pinned at 0 and widened by its old left
                    // offset so its right edge keeps its place; left 10 and width 50 give left 0
                    // and width 60.
                    if (pointTopLeft.X < 0)
                    {
                        formeVM.FormeVue.Width = formeVM.FormeVue.Width + Canvas.GetLeft(formeVM.FormeVue);
                        Canvas.SetLeft(formeVM.FormeVue, 0);
                        largeurValid = true;
                        Trace.WriteLine("cas 1 ! ");
                    }
                    if (pointTopLeft.Y < 0)
                    {
                        formeVM.FormeVue.Height = formeVM.FormeVue.Height + Canvas.GetTop(formeVM.FormeVue);
                        Canvas.SetTop(formeVM.FormeVue, 0);
                        hauteurValide = true;
                        Trace.WriteLine("cas 2 ! ");
                    }
                    // Width is cut to reach the canvas edge from the view's current left, which
                    // the left case may already have set to 0.
                    if (pointTopLeft.X + width > canvasForme.Width)
                    {
                        formeVM.FormeVue.Width = canvasForme.Width - Canvas.GetLeft(formeVM.FormeVue);
                        largeurValid = true;
                        Trace.WriteLine("cas 3 ! ");
                    }
                    if (pointTopLeft.Y + height > canvasForme.Height)
                    {
                        formeVM.FormeVue.Height = canvasForme.Height - Canvas.GetTop(formeVM.FormeVue);
                        hauteurValide = true;
                        Trace.WriteLine("cas 4 ! ");
                    }
                }
                // Only an axis that was not clamped gets the computed size and position.
                if (!largeurValid)
                {
                    formeVM.FormeVue.Width = width;
                    Canvas.SetLeft(formeVM.FormeVue, pointTopLeft.X);
                }
                if (!hauteurValide)
                {
                    formeVM.FormeVue.Height = height;
                    Canvas.SetTop(formeVM.FormeVue, pointTopLeft.Y);
                }
                Trace.WriteLine($"hauteur : {formeVM.FormeVue.Height.ToString()} , largeur : {formeVM.FormeVue.Width.ToString()}");
                
                // The top-left is read back from the view after clamping, so it matches whichever
                // path set it; other shape types are not updated here.
                SurfaceViewModel surfaceVM = formeVM as SurfaceViewModel;
                if (surfaceVM != null)
                {
                    EllipseViewModel ellipseSurfaceVM = surfaceVM as EllipseViewModel;
                    RectangleViewModel rectangleSurfaceVM = surfaceVM as RectangleViewModel;
                    if (ellipseSurfaceVM != null)
                    {
                        ellipseSurfaceVM.EllipsePointTopLeft = new Point(Canvas.GetLeft(formeVM.FormeVue), Canvas.GetTop(formeVM.FormeVue));
                    }
                    else if (rectangleSurfaceVM != null)
                    {
                        rectangleSurfaceVM.RectanglePointTopLeft = new Point(Canvas.GetLeft(formeVM.FormeVue), Canvas.GetTop(formeVM.FormeVue));
                    }
                }
            }
        }
        #endregion
    }
}
