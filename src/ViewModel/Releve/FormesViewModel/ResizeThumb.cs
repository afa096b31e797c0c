/*
 * Base for thumbs that resize shapes on an IR image. The constructor hooks the subclass DragDelta
 * plus start and completion handlers. Start focuses the image window, raises the shape's z-order
 * and records an undo snapshot of its geometry before any resize step. Completion clears the step
 * trackers and refreshes the image's current temperatures. xChange and yChange are left for
 * subclasses to track the previous step of a drag.
 */
using WeldaTix.ViewModel.HistoriqueActions;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// Gère les resizes de forme sur image IR
    /// </summary>
    abstract class ResizeThumb : Thumb
    {
        //attributs

        /// <summary>
        /// FormeViewModel déplacée
        /// </summary>
        protected FormeViewModel? formeVM;

        /// <summary>
        /// Différence de coordonnées en x de deux points
        /// </summary>
        protected double xChange;

        /// <summary>
        /// Différence de coordonnées en y de deux points
        /// </summary>
        protected double yChange;

        //rendering 

        /// <summary>
        /// Evènement de déplacement
        /// </summary>
        /// <param name="sender">élément de déplacement</param>
        /// <param name="e">Paramètres de l'évènement de déplacement</param>
        protected abstract void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e);


        /// <summary>
        /// Contructeur
        /// </summary>
        public ResizeThumb() {
            // DragDelta is attached first, then start and completion. A Thumb still raises them in
            // the order start, deltas, completion, regardless of attachment order.
            DragDelta += new DragDeltaEventHandler(this.ResizeThumb_DragDelta);
            //Les deux suivants pour undo redo
            this.DragStarted += new DragStartedEventHandler(this.ResizeThumb_DragStarted);
            this.DragCompleted += new DragCompletedEventHandler(this.ResizeThumb_DragCompleted);
        }

        /// <summary>
        /// Not virtual, so subclasses keep this start behaviour; no delete-mode check is made here.
        /// </summary>
        protected void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            //Recuperation des datas
            this.formeVM = this.DataContext as FormeViewModel;
            if (formeVM != null)
            {
                //  Source devient sélectionnée
                formeVM.ImageIR.MdiChild.Focus();

                FormeCanvasViewModel canvasViewModel = formeVM.ImageIR.FormeCanvasViewModel;
                if (canvasViewModel != null)
                {
                    // The shape gets the current top z-index and the counter grows by one, so the
                    // resized shape draws above the others.
                    Panel.SetZIndex(formeVM.FormeVue, canvasViewModel.Zindexmax);
                    canvasViewModel.Zindexmax += 1;

                    //Insert undo redo
                    if (formeVM is EllipseViewModel ellipse)
                    {
                        // Ellipse and rectangle snapshots hold the corner, height and width as
                        // they were before the resize.
                        var change = new ChangeRepresentationRectangleEllipse();
                        change.PointTopLeft = ellipse.EllipsePointTopLeft;
                        change.Height = ellipse.EllipseHeight;
                        change.Width = ellipse.EllipseWidth;
                        change.Action = ActionType.Resize;
                        change.Forme = ellipse;
                        formeVM.ImageIR.Historique.InsertObjectforUndoRedo(change);
                    }
                    if (formeVM is RectangleViewModel rectangle)
                    {
                        var change = new ChangeRepresentationRectangleEllipse();
                        change.PointTopLeft = rectangle.RectanglePointTopLeft;
                        change.Height = rectangle.RectangleHeight;
                        change.Width = rectangle.RectangleWidth;
                        change.Action = ActionType.Resize;
                        change.Forme = rectangle;
                        formeVM.ImageIR.Historique.InsertObjectforUndoRedo(change);
                    }
                    if (formeVM is PolygoneViewModel polygone)
                    {
                        var change = new ChangeRepresentationPolylignePolygone();
                        change.Action = ActionType.Move;
                        change.Forme = polygone;
                        // Polygon and polyline snapshots copy the full vertex list, so a change to
                        // any vertex during the resize leaves the recorded list as it was. These
                        // entries carry ActionType.Move.
                        change.ListePoints = new ObservableCollection<Point>(polygone.PolygonePoints);
                        formeVM.ImageIR.Historique.InsertObjectforUndoRedo(change);
                    }
                    if (formeVM is PolylineViewModel polyline)
                    {
                        var change = new ChangeRepresentationPolylignePolygone();
                        change.Action = ActionType.Move;
                        change.Forme = polyline;
                        change.ListePoints = new ObservableCollection<Point>(polyline.PolylinePoints);
                        formeVM.ImageIR.Historique.InsertObjectforUndoRedo(change);
                    }
                }
            }
        }

        protected virtual void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.xChange = 0;
            this.yChange = 0;
            // Depends on formeVM having been set by ResizeThumb_DragStarted of this drag, so the
            // DataContext must be a FormeViewModel.
            formeVM.ImageIR.MAJTemperaturesActuelles();
        }
    }
}
