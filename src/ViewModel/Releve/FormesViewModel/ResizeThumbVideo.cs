using WeldaTix.ViewModel.HistoriqueActions;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// Classe de gestion du redimenssionnement de la forme 
    /// </summary>
    internal abstract class ResizeThumbVideo : Thumb
    {
        #region Attributs
        /// <summary>
        /// Set at drag start from the DataContext. DragCompleted dereferences it without a null
        /// check.
        /// </summary>
        protected FormeViewModel formeVM;
        /// <summary>
        /// Modifications de la position de la souris en X
        /// </summary>
        protected double xChange;
        /// <summary>
        /// Modifications de la position de la souris en Y
        /// </summary>
        protected double yChange;
        #endregion

        #region Constructeur
        /// <summary>
        /// Constructeur de la classe permet d'instancier les évènements d'un 
        /// thumb , à savoir le drag delta , le drag start et le drag end 
        /// </summary>
        public ResizeThumbVideo()
        {
            DragDelta += ResizeThumb_DragDelta;
            DragStarted += ResizeThumb_DragStarted;
            DragCompleted += ResizeThumb_DragCompleted;
        }
        #endregion

        #region Gestion du ResizeThumb_DragDelta
        /// <summary>
        /// Méthode abstraite permettant de différencier le drag delta selon le type de forme.
        /// </summary>
        protected abstract void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e);
        #endregion

        #region Gestion du Drag event starting / finished
        /// <summary>
        /// ResizeThumb_DragStarted event est déclenché à chaque fois qu'un dragstart se lance
        /// </summary>
        protected void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The DataContext is read again at every drag start, so a handle reused for another
            // shape acts on the current one.
            formeVM = this.DataContext as FormeViewModel;
            if (formeVM != null)
            {
                // Focuses the window that holds the shape, so the drag applies to the active
                // video.
                formeVM.VideoIRVM.MdiChild.Focus();
                /// On récupère la forme dans le canvas
                FormeCanvasViewModel canvasVM = formeVM.VideoIRVM.FormeCanvasViewModel;
                if (canvasVM != null)
                {
                    /// On gère les Zindex
                    Canvas.SetZIndex(formeVM.FormeVue, canvasVM.Zindexmax);
                    canvasVM.Zindexmax++;
                    EllipseViewModel ellipseSurfaceVM = formeVM as EllipseViewModel;
                    /// Si on modifier la reprensentation de la forme alors on change l'historique 
                    if (ellipseSurfaceVM != null)
                    {
                        ChangeRepresentationRectangleEllipse nouvRepresentation = new ChangeRepresentationRectangleEllipse();
                        nouvRepresentation.PointTopLeft = ellipseSurfaceVM.EllipsePointTopLeft;
                        nouvRepresentation.Height = ellipseSurfaceVM.EllipseHeight;
                        nouvRepresentation.Width = ellipseSurfaceVM.EllipseWidth;
                        nouvRepresentation.Action = ActionType.Resize;
                        nouvRepresentation.Forme = ellipseSurfaceVM;
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(nouvRepresentation);
                    }
                    RectangleViewModel rectangleSurfaceVM = formeVM as RectangleViewModel;
                    if (rectangleSurfaceVM != null)
                    {
                        ChangeRepresentationRectangleEllipse nouvRepresentation = new ChangeRepresentationRectangleEllipse();
                        nouvRepresentation.PointTopLeft = rectangleSurfaceVM.RectanglePointTopLeft;
                        nouvRepresentation.Height = rectangleSurfaceVM.RectangleHeight;
                        nouvRepresentation.Width = rectangleSurfaceVM.RectangleWidth;
                        nouvRepresentation.Action = ActionType.Resize;
                        nouvRepresentation.Forme = rectangleSurfaceVM;
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(nouvRepresentation);
                    }
                    PolygoneViewModel polygoneSurfaceVM = formeVM as PolygoneViewModel;
                    if (polygoneSurfaceVM != null)
                    {
                        /// On stocke les Points du dessin avant le déplacement 
                        ChangeRepresentationPolylignePolygone nouvRepresentation = new ChangeRepresentationPolylignePolygone();
                        nouvRepresentation.Action = ActionType.Move;
                        nouvRepresentation.Forme = polygoneSurfaceVM;
                        // Copies the points into a new collection. Point is a value type, so later
                        // edits to the live shape do not change this snapshot.
                        nouvRepresentation.ListePoints = new ObservableCollection<Point>(polygoneSurfaceVM.PolygonePoints);
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(nouvRepresentation);
                    }
                    PolylineViewModel polylineSurfaceVM = formeVM as PolylineViewModel;
                    if (polylineSurfaceVM != null)
                    {
                        /// On stocke les points du Dessin avant le déplacement
                        ChangeRepresentationPolylignePolygone nouvRepresentation = new ChangeRepresentationPolylignePolygone();
                        nouvRepresentation.Action = ActionType.Move;
                        nouvRepresentation.Forme = polylineSurfaceVM;
                        nouvRepresentation.ListePoints = new ObservableCollection<Point>(polylineSurfaceVM.PolylinePoints);
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(nouvRepresentation);
                    }
                }
            }
        }

        /// <summary>
        /// Evènement de la fin du drag delta , sert surtout à calculer les températures dans la forme
        /// </summary>
        protected virtual void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            /// On remet les valeurs à zéro
            xChange = 0;
            yChange = 0;
            formeVM.VideoIRVM.MAJTemperaturesActuelles();
            // The temperature graph is refreshed only for shapes that have one.
            if (formeVM.modelGraphiqueForme != null)
            {
                formeVM.MAJGraphiqueTemperatureVideo();
            }
        }
        #endregion
    }
}
