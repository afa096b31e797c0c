/*
 * Moves an ellipse or rectangle on the IR image canvas. Each drag step repositions the shape's
 * view inside the canvas and writes the new top-left corner back to its view model. Nothing moves
 * while the inherited suppression flag is set.
 */
using System;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class MoveThumbSurface : MoveThumb
    {
        protected override void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            //Recuperation des datas
            if (!suppression)
            {
                if (formeVM != null)
                {
                    FormeCanvasViewModel canvasViewModel = formeVM.ImageIR.FormeCanvasViewModel;

                    if (canvasViewModel != null)
                    {
                        int epaisseur = 0;
                        // Clamps the new position between 0 and the canvas size minus the thumb's
                        // own size. Example: canvas 400 wide, thumb 50, left 340 dragged by +30
                        // gives min(370, 350) = 350. epaisseur adds no margin while it is 0.
                        double left = Math.Min(Math.Max(Canvas.GetLeft(formeVM.FormeVue) + e.HorizontalChange, 0 - epaisseur), canvasViewModel.FormeCanvas.ActualWidth - epaisseur - this.ActualWidth);
                        double top = Math.Min(Math.Max(Canvas.GetTop(formeVM.FormeVue) + e.VerticalChange, 0 - epaisseur), canvasViewModel.FormeCanvas.ActualHeight - epaisseur - this.ActualHeight);
                        Canvas.SetLeft(formeVM.FormeVue, left);
                        Canvas.SetTop(formeVM.FormeVue, top);

                        // Only ellipses and rectangles store the corner; other shapes just move
                        // their view.
                        if (formeVM is SurfaceViewModel)
                        {
                            SurfaceViewModel surfaceVM = (SurfaceViewModel)formeVM;
                            if (surfaceVM is EllipseViewModel)
                            {
                                EllipseViewModel ellipseVM = (EllipseViewModel)surfaceVM;
                                ellipseVM.EllipsePointTopLeft = new Point(left, top);
                            }
                            else if (surfaceVM is RectangleViewModel)
                            {
                                RectangleViewModel rectangleVM = (RectangleViewModel)surfaceVM;
                                rectangleVM.RectanglePointTopLeft = new Point(left, top);
                            }
                        }
                    }
                }
            }
        }
    }
}
