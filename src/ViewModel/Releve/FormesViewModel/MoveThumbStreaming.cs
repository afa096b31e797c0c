using WeldaTix.Model.Formes;
using WeldaTix.ViewModel.HistoriqueActions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// Gère le déplacement des formes sur le streaming
    /// </summary>
    abstract class MoveThumbStreaming : Thumb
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
        public MoveThumbStreaming()
        {
            // Handlers are attached once here; subclasses only override the methods.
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
            
            // A DataContext that is not a FormeViewModel leaves formeVM null, and the whole drag
            // does nothing.
            if (formeVM != null)
            {
                // Give focus to the streaming window that owns the shape before anything else is
                // changed.
                formeVM.StreamingPlayerVM.MdiChild.Focus();
                FormeCanvasViewModel canvasViewModel = formeVM.StreamingPlayerVM.FormeCanvasViewModel;

                if (canvasViewModel != null)
                {
                    // Each drag puts the shape on top by taking the next z-index from the counter.
                    Panel.SetZIndex(formeVM.FormeVue, canvasViewModel.Zindexmax);
                    canvasViewModel.Zindexmax += 1;

                    // In delete mode a click deletes the shape instead of moving it. The flag then
                    // blocks the DragDelta that follow.
                    if (canvasViewModel.TypeForme == FormesTypes.DeleteType)
                    {
                        canvasViewModel.DeleteOneStreaming(formeVM, true);
                        suppression = true;
                        return;
                    }
                    //Desélection
                    canvasViewModel.UnSelectAll();
                    //Rendering 
                    formeVM.EditableVisible = Visibility.Visible;

                    // Physical values are refreshed with false before the move starts.
                    formeVM.DoGrandeursPhysiquesStreaming(false);

                    // Only points record an undo entry in streaming. The point's position is saved
                    // before any delta is applied.
                    if (formeVM is PointViewModel point)
                    {
                        var change = new ChangeRepresentationPoint();
                        change.Action = ActionType.Move;
                        change.Forme = point;
                        change.Point = point.Point;
                        formeVM.StreamingPlayerVM.Historique.InsertObjectforUndoRedo(change);
                    }
                    // Reset here so that a shape deleted earlier does not block later drags.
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
            // Reset the totals so the next drag does not subtract stale values.
            this.xChange = 0;
            this.yChange = 0;
            if (formeVM is not null )
            {
                formeVM.StreamingPlayerVM.MiseAJoursDeTout();
                
                // A click without movement removes the undo entry just added, so an empty move
                // cannot be undone; a click that deleted the shape keeps its Delete entry. When
                // no entry was added (a shape that is not a point), this still removes the last
                // entry.
                if(!suppression && e.VerticalChange==0 && e.HorizontalChange == 0) { formeVM.StreamingPlayerVM.Historique.RemoveLastInsertObject(); }
            }
        }
    }
}
