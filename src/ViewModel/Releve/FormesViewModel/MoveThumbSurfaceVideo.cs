/*
 * Video-canvas counterpart of the surface mover. Each drag step keeps the shape's view within its
 * video's canvas and copies the clamped corner into the ellipse or rectangle view model.
 * MoveThumbVideo supplies drag start, the undo snapshot and suppression.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class MoveThumbSurfaceVideo : MoveThumbVideo
    {
        protected override void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            //Recuperation des datas
            if (!suppression)
            {
                if (this.formeVM != null)
                {
                    FormeCanvasViewModel canvasViewModel = this.formeVM.VideoIRVM.FormeCanvasViewModel;

                    if (canvasViewModel != null)
                    {
                        int epaisseur = 0;
                        // The clamp uses this thumb's ActualWidth and ActualHeight as the shape's
                        // extent, so the far edge stops at the canvas border. If the canvas is
                        // smaller than the thumb, the upper limit wins and the position goes
                        // negative.
                        double left = Math.Min(Math.Max(Canvas.GetLeft(formeVM.FormeVue) + e.HorizontalChange, 0 - epaisseur), canvasViewModel.FormeCanvas.ActualWidth - epaisseur - this.ActualWidth);
                        double top = Math.Min(Math.Max(Canvas.GetTop(formeVM.FormeVue) + e.VerticalChange, 0 - epaisseur), canvasViewModel.FormeCanvas.ActualHeight - epaisseur - this.ActualHeight);
                        Canvas.SetLeft(formeVM.FormeVue, left);
                        Canvas.SetTop(formeVM.FormeVue, top);

                        if (formeVM is SurfaceViewModel surfaceVM)
                        {
                            if (surfaceVM is EllipseViewModel ellipseVM)
                            {
                                ellipseVM.EllipsePointTopLeft = new Point(left, top);
                            }
                            else if (surfaceVM is RectangleViewModel rectangleVM)
                            {
                                rectangleVM.RectanglePointTopLeft = new Point(left, top);
                            }
                        }
                    }
                }
            }
        }
    }
}
