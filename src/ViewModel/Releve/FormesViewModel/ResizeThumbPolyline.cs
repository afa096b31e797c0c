/*
 * Moves one point of a polyline by dragging on an image canvas and keeps the polyline's verniers
 * attached to it. Each step clamps the point to the canvas and repositions every vernier along the
 * segment between the first two points at its stored Pourcentage. It also refreshes each vernier's
 * stored coordinate and end points, then reruns the polyline calculations. On drag end the hidden
 * thumb reappears at the moved point.
 */
using System;
using System.Collections.ObjectModel;
using WeldaTix.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class ResizeThumbPolyline : ResizeThumb
    {
        private int tag;
        private ObservableCollection<Point> pointsPolyligne;

        /*Redéfinition des événements*/
        protected override void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            
            var polylineVM = this.formeVM as PolylineViewModel;
            // Computed before the type check from the IR preview size. Each vernier control is
            // placed this far left of and above its computed point.
            var hauteurLargeurVernier = (double)Application.Current.Resources["HauteurLargeurVernier"] * Math.Min(formeVM.ImageIR.ApercuImage.Width, formeVM.ImageIR.ApercuImage.Height) / 200;
            if (polylineVM != null)
            {
                var formeCanvasViewModel = this.formeVM.ImageIR.FormeCanvasViewModel;
                if (formeCanvasViewModel != null)
                {
                    this.pointsPolyligne = polylineVM.PolylinePoints;
                    // Tag must parse to an integer index into PolylinePoints.
                    this.tag = int.Parse(this.Tag.ToString());

                    // Only the change since the last event, kept in xChange, is added. Cumulative
                    // changes of 5 and 12 therefore move the point by 5 and then 7, and the result
                    // is clamped to 0..ActualWidth.
                    var x = Math.Min(Math.Max(this.pointsPolyligne[this.tag].X + e.HorizontalChange - this.xChange, 0), formeCanvasViewModel.FormeCanvas.ActualWidth);
                    var y = Math.Min(Math.Max(this.pointsPolyligne[this.tag].Y + e.VerticalChange - this.yChange, 0), formeCanvasViewModel.FormeCanvas.ActualHeight);
                    this.pointsPolyligne[this.tag] = new Point(x, y);
                    this.Opacity = 0;

                }

                if (polylineVM.VernierViewModels != null)
                {
                    // Verniers are placed from points 0 and 1 only, so the list needs at least two
                    // points whichever point is dragged.
                    for (var i = 0; i < polylineVM.VernierViewModels.Count; i++)
                    {
                        var point = Mesures.GetVernierPoint(polylineVM.PolylinePoints[0], polylineVM.PolylinePoints[1], polylineVM.VernierViewModels[i].Pourcentage);

                        Canvas.SetLeft(polylineVM.VernierViewModels[i].VernierVue.VernierControl, point.X - hauteurLargeurVernier);
                        Canvas.SetTop(polylineVM.VernierViewModels[i].VernierVue.VernierControl, point.Y - hauteurLargeurVernier);
                        // P1 and P2 are refreshed from the new end points, so each vernier holds
                        // the same segment it was just positioned on.
                        polylineVM.VernierViewModels[i].CoordoneVernier = point;
                        polylineVM.VernierViewModels[i].P1 = pointsPolyligne[0];
                        polylineVM.VernierViewModels[i].P2 = pointsPolyligne[1];
                    }
                }
                // Calculations rerun on every step, even when no canvas was found and no point
                // moved.
                polylineVM.LancerCalculs();
            }

            this.xChange = e.HorizontalChange;
            this.yChange = e.VerticalChange;
        }

        protected override void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Unlike the polygon thumb, the base handler and the opacity reset run even when no
            // point was moved; only the margin needs the point list.
            base.ResizeThumb_DragCompleted(sender, e);
            var hauteurLargeurThumbResize = (double)Application.Current.Resources["HauteurLargeurThumbResize"] * Math.Min(formeVM.ImageIR.ApercuImage.Width, formeVM.ImageIR.ApercuImage.Height) / 200;
            this.Opacity = 1;
            if (this.pointsPolyligne != null)
            {
                
                this.Margin = new Thickness(this.pointsPolyligne[this.tag].X - hauteurLargeurThumbResize, this.pointsPolyligne[this.tag].Y - hauteurLargeurThumbResize, 0, 0);
               
            }
        }
    }
}
