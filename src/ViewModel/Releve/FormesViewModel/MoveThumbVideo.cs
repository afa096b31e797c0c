/*
 * Base for thumbs that move shapes drawn over an IR video. Its constructor wires drag start, delta
 * and completion. Drag start focuses the video window and brings the shape to the front. In delete
 * mode it then deletes the shape; otherwise it deselects the others, shows the edit handles and
 * records an undo snapshot of the shape's current geometry. Subclasses move the shape in
 * DragDelta, using suppression to skip a deleted shape and xChange and yChange as the previous
 * step. Completion resets those trackers, refreshes current temperatures, drops the snapshot of a
 * click that moved nothing, and updates the temperature graph.
 */
using WeldaTix.Model.Formes;
using WeldaTix.ViewModel.HistoriqueActions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    abstract class MoveThumbVideo : Thumb
    {
        //region attribut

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

        /// <summary>
        /// Bool de suppression en cours
        /// </summary>
        protected bool suppression;

        //rendering 

        /// <summary>
        /// Evènement lors d'un déplacement
        /// </summary>
        /// <param name="sender">l'élément déplacé</param>
        /// <param name="e">Paramètres de l'évènement de déplacement</param>
        protected abstract void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e);

        //constructeur
        public MoveThumbVideo()
        {
            // Handlers are attached in the constructor, so every subclass instance reacts to drags
            // without further wiring; the abstract DragDelta is the only step each subclass must
            // provide.
            DragStarted += new DragStartedEventHandler(this.MoveThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(this.MoveThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(this.MoveThumb_DragCompleted);
        }

        /// <summary>
        /// Evènement déclenché en démmarant le déplacement
        /// </summary>
        /// <param name="sender">élément déclencheur</param>
        /// <param name="e">Paramètres de l'évènement de de drag</param>
        protected virtual void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            //Recuperation des datas
            this.formeVM = this.DataContext as FormeViewModel;
            if (formeVM != null)
            {
                //  Source devient sélectionnée
                formeVM.VideoIRVM.MdiChild.Focus();
                // Set before the delete check, so it is raised for deletions as well as for moves.
                formeVM.VideoIRVM.ScreenshotImageFormesRefresh = true;
                FormeCanvasViewModel canvasViewModel = formeVM.VideoIRVM.FormeCanvasViewModel;

                if (canvasViewModel != null)
                {
                    // Each drag gives the shape the current maximum z-index and then increments
                    // the counter. Shapes dragged with Zindexmax at 5 and then 6 end at 5 and 6,
                    // so the last one touched draws on top.
                    Panel.SetZIndex(formeVM.FormeVue, canvasViewModel.Zindexmax);
                    canvasViewModel.Zindexmax += 1;
                    // In delete mode the click removes the shape, and suppression makes the
                    // subclass DragDelta ignore the rest of this drag; no Move snapshot is
                    // recorded.
                    if (canvasViewModel.TypeForme == FormesTypes.DeleteType)
                    {
                        canvasViewModel.DeleteOneVideo(formeVM, true);
                        suppression = true;
                        return;
                    }

                    //Desélection
                    canvasViewModel.UnSelectAll();

                    //Rendering 
                    formeVM.EditableVisible = Visibility.Visible;

                    formeVM.DoGrandeursPhysiquesVideo(false);

                    //Insert undo redo
                    if (formeVM is EllipseViewModel ellipse)
                    {
                        // Snapshots hold the corner, height and width as they were at drag start,
                        // before any DragDelta changes them.
                        var change = new ChangeRepresentationRectangleEllipse();
                        change.PointTopLeft = ellipse.EllipsePointTopLeft;
                        change.Height = ellipse.EllipseHeight;
                        change.Width = ellipse.EllipseWidth;
                        change.Action = ActionType.Move;
                        change.Forme = ellipse;
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(change);
                    }
                    if (formeVM is RectangleViewModel rectangle)
                    {
                        var change = new ChangeRepresentationRectangleEllipse();
                        change.PointTopLeft = rectangle.RectanglePointTopLeft;
                        change.Height = rectangle.RectangleHeight;
                        change.Width = rectangle.RectangleWidth;
                        change.Action = ActionType.Move;
                        change.Forme = rectangle;
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(change);
                    }
                    if (formeVM is PolygoneViewModel polygone)
                    {
                        var change = new ChangeRepresentationPolylignePolygone();
                        change.Action = ActionType.Move;
                        change.Forme = polygone;
                        // The points are copied into a new collection. Point is a struct, so later
                        // edits to the live list leave the snapshot unchanged.
                        change.ListePoints = new System.Collections.ObjectModel.ObservableCollection<System.Windows.Point>(polygone.PolygonePoints);
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(change);
                    }
                    if (formeVM is PolylineViewModel polyline)
                    {
                        var change = new ChangeRepresentationPolylignePolygone();
                        change.Action = ActionType.Move;
                        change.Forme = polyline;
                        change.ListePoints = new System.Collections.ObjectModel.ObservableCollection<System.Windows.Point>(polyline.PolylinePoints);
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(change);
                    }
                    if (formeVM is PointViewModel point)
                    {
                        var change = new ChangeRepresentationPoint();
                        change.Action = ActionType.Move;
                        change.Forme = point;
                        change.Point = point.Point;
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(change);
                    }
                    // suppression is cleared only here and set only in the delete branch. When
                    // formeVM or the canvas view model is null, it keeps its value from the
                    // previous drag.
                    suppression = false;
                }
            }
        }

        /// <summary>
        /// Evènement à la fin du déplacement
        /// </summary>
        /// <param name="sender">Elément déclencheur</param>
        /// <param name="e">Paramètres de l'évènement de drag</param>
        protected virtual void MoveThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Reset so the next drag's first step is measured from zero.
            this.xChange = 0;
            this.yChange = 0;
            if (formeVM is not null)
            {
                formeVM.VideoIRVM.MAJTemperaturesActuelles();

                // A click without movement removes the undo entry added at the start; a click
                // that deleted the shape keeps its Delete entry.
                if (!suppression && e.VerticalChange == 0 && e.HorizontalChange == 0)
                { formeVM.VideoIRVM.Historique.RemoveLastInsertObject(); }

                // The temperature graph is refreshed only for shapes that have one.
                if (formeVM.modelGraphiqueForme != null)
                {
                    formeVM.MAJGraphiqueTemperatureVideo();
                }
            }
        }
    }
}
