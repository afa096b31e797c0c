/*
 * Resizes a surface shape's view on its canvas when a thumb placed on one of its edges or corners
 * is dragged. The thumb's alignment picks the edges that move, and a candidate top-left point,
 * width and height are computed and then checked against the canvas bounds. If an edge would leave
 * the canvas, that axis is pinned to the canvas edge instead, and the candidate values for that
 * axis are dropped for this step. Finally an ellipse or rectangle view model gets its top-left
 * point copied from the view's new canvas position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using WeldaTix.ViewModel.Releve.ImagesViewModel;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class ResizeThumbSurface : ResizeThumb
    {
        /// <summary>
        /// Works on FormeVue directly through Canvas.Left, Canvas.Top, Width and Height.
        /// HorizontalChange and VerticalChange are used as they arrive, with no earlier value
        /// subtracted.
        /// </summary>
        protected override void ResizeThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            //si forme n'est pas null
            if(this.formeVM != null)
            {
                //Initialisation
                var deltaVertical = 0d;
                var deltaHorizontal = 0d;
                // Starts from the view's current canvas position; only the Top and Left cases move
                // it.
                Point newPointTopLeftForme = new Point(Canvas.GetLeft(this.formeVM.FormeVue),Canvas.GetTop(this.formeVM.FormeVue));
                double height = this.formeVM.FormeVue.Height;
                double width = this.formeVM.FormeVue.Width;

                switch (VerticalAlignment)
                {
                    // Top edge: a downward drag shrinks the height by the delta and moves the top
                    // by the same amount, and the cap keeps the height at MinHeight or more.
                    // Example: height 80, MinHeight 10 and a change of 100 give a delta of 70 and
                    // a height of 10.
                    case VerticalAlignment.Top:
                        deltaVertical = Math.Min(e.VerticalChange, this.formeVM.FormeVue.Height - this.formeVM.FormeVue.MinHeight);
                        newPointTopLeftForme.Y += deltaVertical;

                        height = this.formeVM.FormeVue.Height - deltaVertical > 0 ? this.formeVM.FormeVue.Height - deltaVertical : 0;
                        break;
                    // Bottom edge: the sign is flipped so a downward drag grows the height while
                    // the top stays.
                    case VerticalAlignment.Bottom:
                        deltaVertical = Math.Min(-e.VerticalChange, this.formeVM.FormeVue.Height - this.formeVM.FormeVue.MinHeight);
                        height = this.formeVM.FormeVue.Height - deltaVertical > 0 ? this.formeVM.FormeVue.Height - deltaVertical : 0;
                        break;
                }

                // Center or Stretch alignments match no case, leaving that axis's width and
                // position as read.
                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        deltaHorizontal = Math.Min(e.HorizontalChange, this.formeVM.FormeVue.Width - this.formeVM.FormeVue.MinWidth);
                        newPointTopLeftForme.X += deltaHorizontal;
                        width = this.formeVM.FormeVue.Width - deltaHorizontal > 0 ? this.formeVM.FormeVue.Width - deltaHorizontal : 0;
                        break;
                    case HorizontalAlignment.Right:
                        deltaHorizontal = Math.Min(-e.HorizontalChange, this.formeVM.FormeVue.Width - this.formeVM.FormeVue.MinWidth);
                        width = this.formeVM.FormeVue.Width - deltaHorizontal > 0 ? this.formeVM.FormeVue.Width - deltaHorizontal : 0;
                        break;
                }
                System.Diagnostics.Trace.WriteLine(" VErtical changed : " + deltaVertical.ToString() + " , horizontal : " + deltaHorizontal.ToString());
                //Vérification de si l'on resize pas en dehors du canevas
                var formeCanvas = this.formeVM.ImageIR.FormeCanvasViewModel.FormeCanvas;
                // Set when a bound check has already written that axis to the view; the candidate
                // size and position for that axis are then skipped.
                bool hautEchec = false;
                bool gaucheEchec = false;

                if (formeCanvas != null)
                {
                    // Left overflow widens the view by its current left and moves it to 0, which
                    // keeps the right edge in place. Example: left 10, width 50 and a Left thumb
                    // dragged by -15 give a candidate X of -5 and width of 65. The check sets
                    // width 60 at left 0 instead.
                    if (newPointTopLeftForme.X < 0)
                    {
                        this.formeVM.FormeVue.Width += Canvas.GetLeft(this.formeVM.FormeVue);
                        Canvas.SetLeft(this.formeVM.FormeVue, 0);
                        gaucheEchec = true;
                        System.Diagnostics.Trace.WriteLine("cas 1 ! ");
                    }
                    // The same rule applies vertically: the height absorbs the current top, the
                    // view moves to 0 and the bottom edge stays.
                    if (newPointTopLeftForme.Y < 0)
                    {
                        this.formeVM.FormeVue.Height += Canvas.GetTop(this.formeVM.FormeVue);
                        Canvas.SetTop(this.formeVM.FormeVue, 0);
                        hautEchec = true;
                        System.Diagnostics.Trace.WriteLine("cas 2 ! ");
                    }
                    // The right bound uses the new left position, and trims
                    // the width so the shape ends at the canvas edge.
                    if (newPointTopLeftForme.X + width > formeCanvas.Width)
                    {
                        this.formeVM.FormeVue.Width = formeCanvas.Width - Canvas.GetLeft(this.formeVM.FormeVue);
                        gaucheEchec = true;
                        System.Diagnostics.Trace.WriteLine("cas 3 ! ");
                    }
                    // The height is trimmed so the shape ends at the canvas's Height, measured
                    // from the view's current top rather than the candidate one.
                    if (newPointTopLeftForme.Y + height > formeCanvas.Height)
                    {
                        this.formeVM.FormeVue.Height = formeCanvas.Height - Canvas.GetTop(this.formeVM.FormeVue);
                        hautEchec = true;
                        System.Diagnostics.Trace.WriteLine("cas 4 ! ");
                    }
                }
                // Candidate values apply only when no bound check fired on that axis, so a bound
                // correction is never overwritten by the unchecked values.
                if (!gaucheEchec)
                {
                    this.formeVM.FormeVue.Width = width;
                    Canvas.SetLeft(this.formeVM.FormeVue, newPointTopLeftForme.X);
                }
                if (!hautEchec)
                {
                    this.formeVM.FormeVue.Height = height;
                    Canvas.SetTop(this.formeVM.FormeVue, newPointTopLeftForme.Y);
                }
                System.Diagnostics.Trace.WriteLine("hauteur : " + this.formeVM.FormeVue.Height.ToString() + " , largeur : " + this.formeVM.FormeVue.Width.ToString());
                //traitement spécifique à la forme associée
                //surfacique
                var surface = this.formeVM as SurfaceViewModel;
                if (surface != null)
                {
                    //Initialisations des formes surfaciques
                    EllipseViewModel ellipse = surface as EllipseViewModel;
                    RectangleViewModel rectangle = surface as RectangleViewModel;
                    if (ellipse != null)
                    {
                        // The view model's top-left point is read back from the view after all
                        // corrections, so it matches the view's final position.
                        ellipse.EllipsePointTopLeft = new Point(Canvas.GetLeft(this.formeVM.FormeVue), Canvas.GetTop(this.formeVM.FormeVue));
                    }
                    else if (rectangle != null)
                    {
                        rectangle.RectanglePointTopLeft = new Point(Canvas.GetLeft(this.formeVM.FormeVue), Canvas.GetTop(this.formeVM.FormeVue));
                    }
                }

            }
        }
    }
}
