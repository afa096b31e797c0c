/*
 * Video variant of the polyline point thumb. Dragging moves the point indexed by Tag within the
 * video's shape canvas and re-places each vernier on the segment between the first two points. It
 * also updates each vernier's stored coordinate and end points, then reruns calculations. When the
 * drag ends, the graph is regenerated once if the shape has a graph model, and the thumb is shown
 * again at the point.
 */
using System;
using System.Collections.ObjectModel;
using WeldaTix.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class ResizeThumbPolylineVideo : ResizeThumbVideo
    {
        private int tag;
        private ObservableCollection<Point> pointsPolyligne;

        /*Redéfinition des événements*/
        protected override void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            
            var polylineVM = this.formeVM as PolylineViewModel;
            // The offset scales with the smaller side of the video frames. Example: a resource of
            // 8 and frames of 640 by 480 give 8 * 480 / 200 = 19.2.
            var hauteurLargeurVernier = (double)System.Windows.Application.Current.Resources["HauteurLargeurVernier"] * Math.Min(formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Width, formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Height) / 200;

            if (polylineVM != null)
            {
                // Unlike the polygon video thumb, this one always takes the canvas from the video
                // view model and never from an IR image.
                var formeCanvasViewModel = this.formeVM.VideoIRVM.FormeCanvasViewModel;
                if (formeCanvasViewModel != null)
                {
                    this.pointsPolyligne = polylineVM.PolylinePoints;
                    this.tag = int.Parse(this.Tag.ToString());

                    // Only the step since the previous event, kept in xChange, is added; the
                    // result is clamped to the canvas's ActualWidth.
                    var x = Math.Min(Math.Max(this.pointsPolyligne[this.tag].X + e.HorizontalChange - this.xChange, 0), formeCanvasViewModel.FormeCanvas.ActualWidth);
                    var y = Math.Min(Math.Max(this.pointsPolyligne[this.tag].Y + e.VerticalChange - this.yChange, 0), formeCanvasViewModel.FormeCanvas.ActualHeight);
                    this.pointsPolyligne[this.tag] = new Point(x, y);
                    // Hidden until DragCompleted puts the thumb back on the moved point.
                    this.Opacity = 0;
                }

                if (polylineVM.VernierViewModels != null)
                {
                    for (int i = 0; i < polylineVM.VernierViewModels.Count; i++)
                    {
                        var point = Mesures.GetVernierPoint(polylineVM.PolylinePoints[0], polylineVM.PolylinePoints[1], polylineVM.VernierViewModels[i].Pourcentage);

                        // The video view of each vernier, VernierVueVideo, is moved rather than
                        // the image view, and only points 0 and 1 define its segment.
                        Canvas.SetLeft(polylineVM.VernierViewModels[i].VernierVueVideo.VernierControl, point.X - hauteurLargeurVernier);
                        Canvas.SetTop(polylineVM.VernierViewModels[i].VernierVueVideo.VernierControl, point.Y - hauteurLargeurVernier);
                        polylineVM.VernierViewModels[i].CoordoneVernier = point;
                        polylineVM.VernierViewModels[i].P1 = pointsPolyligne[0];
                        polylineVM.VernierViewModels[i].P2 = pointsPolyligne[1];
                    }
                }
                polylineVM.LancerCalculs();
            }

            // Stored after every event, including ones that moved nothing, so the next step
            // measures from this event's change.
            this.xChange = e.HorizontalChange;
            this.yChange = e.VerticalChange;
        }

        protected override void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            base.ResizeThumb_DragCompleted(sender, e);
            var hauteurLargeurThumbResize = (double)Application.Current.Resources["HauteurLargeurThumbResize"] * Math.Min(formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Width, formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Height) / 200;
            // The graph is rebuilt once per drag here rather than on each DragDelta step.
            if (formeVM.modelGraphiqueForme != null)
            {
                formeVM.DoGenererGraphique(true);
            }
            this.Opacity = 1;
            if (this.pointsPolyligne != null)
            {
                
                this.Margin = new Thickness(this.pointsPolyligne[this.tag].X - hauteurLargeurThumbResize, this.pointsPolyligne[this.tag].Y - hauteurLargeurThumbResize, 0, 0);
               
            }
            
        }
    }
}
