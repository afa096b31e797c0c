/*
 * Drags a vernier marker along one segment of a polyline on the IR image. On drag start in delete
 * mode, the vernier is removed from its canvas, from its polyline's view model list and from the
 * polyline model. During the drag the marker is projected onto the line through P1 and P2 and
 * clamped to the segment's bounding box. Its point and percentage are then recomputed.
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
    class MoveThumbVernier : MoveThumb
    {
        /// <summary>
        /// The base start runs first. The delete branch then resets the tool to NoneType, so one
        /// click removes only this vernier.
        /// </summary>
        protected override void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            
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
                        FormeCanvasViewModel canvasViewModel = vernierVM.PolyligneViewModel.ImageIR.FormeCanvasViewModel;
                        if (canvasViewModel != null)
                        {
                            if (canvasViewModel.TypeForme == FormesTypes.DeleteType)
                            {
                                canvas.Children.Remove(vernierVM.VernierVue);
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
                // Offset between the control's top-left and the vernier point, scaled to the
                // smaller dimension of the preview image.
                double thumbwidth = (double)Application.Current.Resources["HauteurLargeurVernier"] * Math.Min(vernierVM.PolyligneViewModel.ImageIR.ApercuImage.Width, vernierVM.PolyligneViewModel.ImageIR.ApercuImage.Height)/200;

                double newLeft;
                double newTop;
                bool isVertical = false;

                // Equal X means a vertical segment, where a slope would divide by zero; only
                // vertical movement is used then.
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

                    // Steep segments follow the vertical mouse movement and derive X from it; the
                    // others follow X and derive Y, so the marker tracks the dominant axis.
                    // Example: P1 (0,0), P2 (10,20), thumbwidth 1, slope 2, intercept 0. Top 4
                    // dragged by +3 gives 7, left = (7 + 1 − 0) / 2 − 1 = 3, and the vernier point
                    // becomes (4, 8), which lies on y = 2x.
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
                    newLeft = Canvas.GetLeft(this);
                }

                // Upper limits of the segment's bounding box, applied after the line projection;
                // the lower limits were applied above.
                newLeft = Math.Min(newLeft, Math.Max(coorMin.X - thumbwidth, coorMax.X - thumbwidth));

                newTop = Math.Min(newTop, Math.Max(coorMin.Y - thumbwidth, coorMax.Y - thumbwidth));
                Canvas.SetLeft(this, newLeft);
                Canvas.SetTop(this, newTop);
                // Stores the point on the line, not the control's corner, before the percentage is
                // recalculated from it.
                vernierVM.CoordoneVernier = new Point(newLeft + thumbwidth, newTop + thumbwidth);
                vernierVM.CalculPourcentage();
            }
        }
    }
}
