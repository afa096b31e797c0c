/*
 * Moves one vertex of a polygon while its thumb is dragged over an image canvas. The thumb's Tag
 * gives the vertex index, the new position is clamped to the canvas and written into
 * PolygonePoints, and the polygon's calculations are rerun. On drag end the hidden thumb reappears
 * at the vertex.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class ResizeThumbPolygone : ResizeThumb
    {
        private int tag;
        private ObservableCollection<Point> pointsPolygone;

        /*redéfinition des événements*/
        protected override void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var polygoneVM = this.formeVM as PolygoneViewModel;

            if (polygoneVM != null)
            {
                var formeCanvasViewModel = this.formeVM.ImageIR.FormeCanvasViewModel;
                if (formeCanvasViewModel != null)
                {
                    this.pointsPolygone = polygoneVM.PolygonePoints;
                    // Tag must parse to an integer index into PolygonePoints.
                    this.tag = int.Parse(this.Tag.ToString());

                    // Only the difference from the previous event's change, kept in xChange, is
                    // added; the result is then clamped to 0..ActualWidth. Example: changes of 5
                    // and then 12 move the vertex by 5 and then 7.
                    var x = Math.Min(Math.Max(this.pointsPolygone[this.tag].X + e.HorizontalChange - this.xChange, 0), formeCanvasViewModel.FormeCanvas.ActualWidth);
                    var y = Math.Min(Math.Max(this.pointsPolygone[this.tag].Y + e.VerticalChange - this.yChange, 0), formeCanvasViewModel.FormeCanvas.ActualHeight);
                    this.pointsPolygone[this.tag] = new Point(x, y);
                    this.Opacity = 0;
                }
                polygoneVM.LancerCalculs();
            }

            this.xChange = e.HorizontalChange;
            this.yChange = e.VerticalChange;
        }

        protected override void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // pointsPolygone is set only by a DragDelta that found a canvas. A drag that moved no
            // vertex skips everything here, the base handler included.
            if (this.pointsPolygone != null)
            {
                base.ResizeThumb_DragCompleted(sender, e);
                // The offset scales with the smaller preview side. Example: a resource of 10 and a
                // 400 by 300 preview give 15, so a vertex at (100, 50) yields a margin of (85,
                // 35).
                var hauteurLargeurThumbResize = (double)Application.Current.Resources["HauteurLargeurThumbResize"] * Math.Min(formeVM.ImageIR.ApercuImage.Width, formeVM.ImageIR.ApercuImage.Height) / 200;
                this.Opacity = 1;
                this.Margin = new Thickness(this.pointsPolygone[this.tag].X - hauteurLargeurThumbResize, this.pointsPolygone[this.tag].Y - hauteurLargeurThumbResize, 0, 0);

            
            }
        }
    }
}
