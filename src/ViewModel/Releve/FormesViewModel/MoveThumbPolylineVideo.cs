/*
 * Moves a whole polyline over the video canvas while its move thumb is dragged. Each DragDelta
 * shifts every vertex by the step since the previous event. If any vertex then lies outside the
 * canvas, all vertices are shifted back by the overshoot so the shape stays inside. Point handles
 * and vernier controls follow by the same net offset, and the polyline's calculations run again.
 * Drag start, the delete-mode check and the undo snapshot come from MoveThumbVideo; when that
 * start deleted the shape, suppression keeps this handler idle.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class MoveThumbPolylineVideo : MoveThumbVideo
    {
        protected override void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!suppression)
            {
                //Pour le deplacement fluide
                if (this.formeVM is PolylineViewModel)
                {
                    PolylineViewModel polyVM = (PolylineViewModel)this.formeVM;
                    ObservableCollection<Point> listPoint ;
                    listPoint = polyVM.PolylinePoints;

                    FormeCanvasViewModel canvasViewModel = polyVM.VideoIRVM.FormeCanvasViewModel;

                    if (canvasViewModel != null)
                    {
                        double distanceXNegatif, distanceYNegatif, distanceXPositif, distanceYPositif;
                        // Overshoot trackers: the negatives keep the smallest coordinate below
                        // zero, the positives the largest excess past the far edge. Their sentinel
                        // start values mean no overshoot and are turned into 0 wherever they are
                        // applied.
                        distanceXNegatif = distanceYNegatif = double.MaxValue;
                        distanceXPositif = distanceYPositif = double.MinValue;


                        // Offset between a vertex and the top-left of its handle, scaled to the
                        // smaller video dimension; for example a resource value of 2 on a 320 by
                        // 240 video gives 2 × 240 / 200 = 2.4.
                        double thumbwidth = (double)Application.Current.Resources["HauteurLargeurThumbResize"] * Math.Min(formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Width, formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Height) / 200;
                        // Stay true only while every point is inside horizontally (insideX) or
                        // vertically (insideY); one point outside triggers the second pass.
                        bool insideX = true;
                        bool insideY = true;
                        for (int i = 0; i < listPoint.Count; i++)
                        {
                            Point pt = listPoint[i];
                            // Each vertex is replaced, since Point is a value type. The step is
                            // the reported change minus the one applied at the previous call:
                            // reports of 5 then 8 move the points by 5 and then by 3, 8 in total.
                            listPoint[i] = new Point(pt.X + e.HorizontalChange - xChange, pt.Y + e.VerticalChange - yChange);
                            if (listPoint[i].X > canvasViewModel.FormeCanvas.ActualWidth)
                            {
                                if (listPoint[i].X - canvasViewModel.FormeCanvas.ActualWidth > distanceXPositif)
                                {
                                    distanceXPositif = listPoint[i].X - canvasViewModel.FormeCanvas.ActualWidth;
                                }
                                insideX = false;
                            }
                            else if (listPoint[i].X < 0)
                            {
                                if (listPoint[i].X < distanceXNegatif)
                                {
                                    distanceXNegatif = listPoint[i].X;
                                }
                                insideX = false;
                            }

                            if (listPoint[i].Y > canvasViewModel.FormeCanvas.ActualHeight)
                            {
                                if (listPoint[i].Y - canvasViewModel.FormeCanvas.ActualHeight > distanceYPositif)
                                {
                                    distanceYPositif = listPoint[i].Y - canvasViewModel.FormeCanvas.ActualHeight;
                                }
                                insideY = false;
                            }
                            else if (listPoint[i].Y < 0)
                            {
                                if (listPoint[i].Y < distanceYNegatif)
                                {
                                    distanceYNegatif = listPoint[i].Y;
                                }
                                insideY = false;
                            }


                            ((PolyligneVideoContentControlView)formeVM.FormeVue).ListePointControl[i].Margin = new Thickness(listPoint[i].X - thumbwidth, listPoint[i].Y - thumbwidth, 0, 0);
                        }

                        // The second pass undoes the overshoot. Example on a 100-wide canvas:
                        // vertices at X = -4 and 50 give distanceXNegatif = -4, so 4 is added and
                        // they land on 0 and 54. A vertex at 103 gives distanceXPositif = 3, and
                        // every vertex moves 3 to the left. When vertices overshoot on both sides,
                        // both corrections are applied.
                        if (!insideX || !insideY)
                        {
                            for (int i = 0; i < listPoint.Count; i++)
                            {
                                Point pt = listPoint[i];
                                listPoint[i] = new Point(pt.X - (distanceXNegatif == double.MaxValue ? 0 : distanceXNegatif) - (distanceXPositif == double.MinValue ? 0 : distanceXPositif), pt.Y - (distanceYPositif == double.MinValue ? 0 : distanceYPositif) - (distanceYNegatif == double.MaxValue ? 0 : distanceYNegatif));
                                ((PolyligneVideoContentControlView)formeVM.FormeVue).ListePointControl[i].Margin = new Thickness(listPoint[i].X - thumbwidth, listPoint[i].Y - thumbwidth, 0, 0);
                            }
                        }


                        //Controle des coordonnees vernier
                        for (int i = 0; i < polyVM.VernierViewModels.Count; i++)
                        {
                            // Verniers move by the same net step as the vertices, including the
                            // correction, so their offset to the line is kept.
                            Canvas.SetLeft(polyVM.VernierViewModels[i].VernierVueVideo.VernierControl, Canvas.GetLeft(polyVM.VernierViewModels[i].VernierVueVideo.VernierControl) + e.HorizontalChange - (distanceXNegatif == double.MaxValue ? 0 : distanceXNegatif) - (distanceXPositif == double.MinValue ? 0 : distanceXPositif) - xChange);
                            Canvas.SetTop(polyVM.VernierViewModels[i].VernierVueVideo.VernierControl, Canvas.GetTop(polyVM.VernierViewModels[i].VernierVueVideo.VernierControl) + e.VerticalChange - (distanceYPositif == double.MinValue ? 0 : distanceYPositif) - (distanceYNegatif == double.MaxValue ? 0 : distanceYNegatif) - yChange);
                            // The vernier's segment is taken from the first two vertices, so a
                            // polyline carrying verniers needs at least two points here.
                            polyVM.VernierViewModels[i].P1 = listPoint[0];
                            polyVM.VernierViewModels[i].P2 = listPoint[1];
                        }
                    }

                    // Recalculation runs after every step, even when the canvas view model is null
                    // and no point moved.
                    polyVM.LancerCalculs();
                }
                // Keeps this event's reported change so the next call applies only the difference.
                // This runs for any shape type, not only polylines.
                this.xChange = e.HorizontalChange;
                this.yChange = e.VerticalChange;
            }
        }

    }
}
