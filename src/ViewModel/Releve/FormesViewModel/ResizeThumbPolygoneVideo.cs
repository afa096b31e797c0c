/*
 * Moves one polygon vertex by dragging, for shapes that may sit on either an IR image or a video.
 * The canvas comes from the IR image when the shape has one and otherwise from the video view
 * model. Each step clamps the vertex to that canvas and reruns the polygon's calculations. On drag
 * end the thumb is shown again at the vertex, and if the shape has a graph model the graph is
 * regenerated once.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class ResizeThumbPolygoneVideo : ResizeThumbVideo
    {
        private int tag;
        private ObservableCollection<Point> pointsPolygone;

        /*redéfinition des événements*/
        protected override void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var polygoneVM = this.formeVM as PolygoneViewModel;

            if (polygoneVM != null)
            {
                FormeCanvasViewModel formeCanvasViewModel;
                // A shape attached to an image uses that image's canvas; otherwise the video's
                // canvas bounds the vertex.
                if (this.formeVM.ImageIR !=null)
                {
                    formeCanvasViewModel = this.formeVM.ImageIR.FormeCanvasViewModel;

                }
                else
                {
                    formeCanvasViewModel = this.formeVM.VideoIRVM.FormeCanvasViewModel;

                }
                if (formeCanvasViewModel != null)
                {
                    this.pointsPolygone = polygoneVM.PolygonePoints;
                    this.tag = int.Parse(this.Tag.ToString());

                    // Adds only the change since the previous event, kept in xChange and yChange,
                    // then clamps to the canvas's ActualWidth and ActualHeight.
                    var x = Math.Min(Math.Max(this.pointsPolygone[this.tag].X + e.HorizontalChange - this.xChange, 0), formeCanvasViewModel.FormeCanvas.ActualWidth);
                    var y = Math.Min(Math.Max(this.pointsPolygone[this.tag].Y + e.VerticalChange - this.yChange, 0), formeCanvasViewModel.FormeCanvas.ActualHeight);
                    this.pointsPolygone[this.tag] = new Point(x, y);
                    // Hidden during the drag; DragCompleted restores it.
                    this.Opacity = 0;
                }
                polygoneVM.LancerCalculs();
            }

            this.xChange = e.HorizontalChange;
            this.yChange = e.VerticalChange;
        }

        protected override void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this.pointsPolygone != null)
            {
                base.ResizeThumb_DragCompleted(sender, e);
                // This offset is derived from the video frames' size in ImagesVideoIR, even when
                // the canvas came from an IR image.
                var hauteurLargeurThumbResize = (double)Application.Current.Resources["HauteurLargeurThumbResize"] * Math.Min(formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Width, formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Height) / 200;
                // The graph is rebuilt once per drag, after the vertex stops, and not on each
                // DragDelta.
                if(formeVM.modelGraphiqueForme != null)
                {
                    formeVM.DoGenererGraphique(true);
                }
                this.Opacity = 1;
                this.Margin = new Thickness(this.pointsPolygone[this.tag].X - hauteurLargeurThumbResize, this.pointsPolygone[this.tag].Y - hauteurLargeurThumbResize, 0, 0);


            }
        }
    }
}
