/*
 * Vernier dragging for polylines drawn on a video. Movement is the same segment-constrained motion
 * as on the IR image, but it is sized from the video frames. On deletion, the video view of the
 * vernier is removed. Drag start first runs MoveThumbVideo's handler and then checks for delete
 * mode.
 */
using WeldaTix.Model.Formes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class MoveThumbVernierVideo : MoveThumbVideo
    {
        protected override void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
        {

            // In delete mode the vernier leaves the video canvas and both vernier lists of its
            // polyline, and the tool returns to NoneType.
            base.MoveThumb_DragStarted(sender, e);

            //Test la supression
            if (this.DataContext is VernierViewModel vernierVM)
            {

                Canvas? canvas = vernierVM.CanvasLigne;
                if (canvas != null)
                {
                    PolylineViewModel? polyVM = vernierVM.PolyligneViewModel;
                    if (polyVM != null)
                    {
                        FormeCanvasViewModel canvasViewModel = vernierVM.PolyligneViewModel.VideoIRVM.FormeCanvasViewModel;
                        if (canvasViewModel != null)
                        {
                            if (canvasViewModel.TypeForme == FormesTypes.DeleteType)
                            {
                                canvas.Children.Remove(vernierVM.VernierVueVideo);
                                canvasViewModel.TypeForme = FormesTypes.NoneType;

                                //Suppression
                                polyVM.VernierViewModels.Remove(vernierVM);
                                ((PolylineModel)polyVM.FormeModel).Verniers.Remove(vernierVM.VernierModel);
                            }
                        }
                    }

                }
            }
        }

        protected override void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.DataContext is VernierViewModel vernierVM)
            {
                Point p1 = vernierVM.P1;
                Point p2 = vernierVM.P2;
                Point coorMin, coorMax;
                // thumbwidth scales with the smaller video frame dimension; it is the distance
                // from the control's corner to the point it marks.
                double thumbwidth = (double)Application.Current.Resources["HauteurLargeurVernier"] * Math.Min(vernierVM.PolyligneViewModel.VideoIRVM.VideoIR.ImagesVideoIR.Width, vernierVM.PolyligneViewModel.VideoIRVM.VideoIR.ImagesVideoIR.Height)/200;
                
                double newLeft;
                double newTop;
                bool isVertical = false;

                // Endpoints are ordered by X so that coorMin is the leftmost. A vertical segment
                // keeps its given order and skips the slope.
                if (p1.X == p2.X)
                {
                    isVertical = true;
                    coorMin = p1;
                    coorMax = p2;
                }
                else if (p1.X < p2.X)
                {
                    coorMin = p1;
                    coorMax = p2;
                }
                else
                {
                    coorMin = p2;
                    coorMax = p1;
                }

                if (!isVertical)
                {
                    double pente = (coorMax.Y - coorMin.Y) / (coorMax.X - coorMin.X);
                    double ord0 = coorMin.Y - pente * coorMin.X;

                    // Slopes under 1 in magnitude follow horizontal movement. Example: P1 (20,10)
                    // and P2 (0,0) become coorMin (0,0) and coorMax (20,10), with slope 0.5,
                    // intercept 0 and thumbwidth 2. Left 6 dragged by +4 gives 10, top = 0.5 × 12
                    // − 2 = 4, and the point (12, 6) lies on y = 0.5x.
                    if (Math.Abs(pente) >= 1)
                    {
                        newTop = Math.Max(Canvas.GetTop(this) + e.VerticalChange, Math.Min(coorMin.Y - thumbwidth, coorMax.Y - thumbwidth));
                        newLeft = Math.Max((newTop + thumbwidth - ord0) / pente - thumbwidth, Math.Min(coorMin.X - thumbwidth, coorMax.X - thumbwidth));
                    }
                    else
                    {
                        newLeft = Math.Max(Canvas.GetLeft(this) + e.HorizontalChange, Math.Min(coorMin.X - thumbwidth, coorMax.X - thumbwidth));
                        newTop = Math.Max(pente * (newLeft + thumbwidth) + ord0 - thumbwidth, Math.Min(coorMin.Y - thumbwidth, coorMax.Y - thumbwidth));

                    }
                }
                else
                {
                    newTop = Math.Max(Canvas.GetTop(this) + e.VerticalChange, Math.Min(coorMin.Y - thumbwidth, coorMax.Y - thumbwidth));
                    // Vertical segments keep the control's X; only its Y changes.
                    newLeft = Canvas.GetLeft(this);
                }

                // Final clamps keep the marker inside the bounding box of the two endpoints,
                // shifted by thumbwidth.
                newLeft = Math.Min(newLeft, Math.Max(coorMin.X - thumbwidth, coorMax.X - thumbwidth));

                newTop = Math.Min(newTop, Math.Max(coorMin.Y - thumbwidth, coorMax.Y - thumbwidth));
                Canvas.SetLeft(this, newLeft);
                Canvas.SetTop(this, newTop);
                // CalculPourcentage uses this point; the control itself sits thumbwidth up and to
                // the left of it.
                vernierVM.CoordoneVernier = new Point(newLeft + thumbwidth, newTop + thumbwidth);
                vernierVM.CalculPourcentage();
            }
        }
    }
}
