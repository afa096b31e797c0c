/*
 * Drag controls for moving shapes and an overlaid infrared image with the mouse. The abstract
 * MoveThumb hooks DragStarted, DragDelta and DragCompleted. Drag start takes the shape from
 * DataContext, raises it to the front, and either deletes it or pushes an undo snapshot of its
 * geometry. Subclasses move the shape on each delta and keep it inside the canvas. Completion
 * clears the delta bookkeeping, recalculates temperatures once and drops the undo entry when the
 * click did not move. The point and polygon variants for images, videos and streams differ mainly
 * in where they read the canvas and the image size.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;


using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.HistoriqueActions;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;

namespace WeldaTix.ViewModel.Releve.FormesViewModel {
    #region MoveThumbImageFusionnee

    /// <summary>
    /// Moves the infrared layer of a fused view over the visible image. It handles only DragDelta,
    /// with no undo entry and no start or completion step.
    /// </summary>
    internal  class MoveThumbImageFusionnee : Thumb {


        /// <summary>
        /// Read again from DataContext on every delta, so it always follows the view model bound at
        /// that moment.
        /// </summary>
        private ImageFusionneeViewModel imageFusionneeViewModel;
        public MoveThumbImageFusionnee() {
            DragDelta += MoveThumb_DragDelta;
        }

        /// <summary>
        /// Clamps the new top-left so the infrared image can overhang the visible preview by at
        /// most half the preview's size on each side. Example: a 640-wide preview and a 320-wide
        /// infrared image give X in [-320, 640]; at 640 the infrared right edge sits at 960, which
        /// is 320 past the preview.
        /// </summary>
        protected void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e) {
           imageFusionneeViewModel = DataContext as ImageFusionneeViewModel;     
            // DragDelta is a bubbling routed event, so this test ignores deltas raised by other
            // thumbs nested inside this one.
            if (sender == this) {
                var image = imageFusionneeViewModel.MdiChild.Content;
                double minX = -imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelWidth * 0.5;
                double minY = -imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelHeight * 0.5;
                double maxX = imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelWidth * 1.50 - imageFusionneeViewModel.LargeurImageIR;
                double maxY = imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelHeight * 1.5 - imageFusionneeViewModel.HauteurImageIR;
                // The previous top-left plus this delta is limited with Max first and then Min, so
                // when maxX is below minX the upper bound wins.
                double nouvX = Math.Min(Math.Max(imageFusionneeViewModel.PositionImgIRTopLeft.X + e.HorizontalChange, minX), maxX);
                double nouvY = Math.Min(Math.Max(imageFusionneeViewModel.PositionImgIRTopLeft.Y + e.VerticalChange, minY), maxY);
                this.Cursor = Cursors.SizeAll;
                Point nouvPositionTopLeft = new Point(nouvX, nouvY);
                imageFusionneeViewModel.PositionImgIRTopLeft = nouvPositionTopLeft;
            }
        }
    }
    #endregion

    #region MoveThumb

    /// <summary>
    /// Base for thumbs that move a shape on the image canvas. The fields below carry state from
    /// DragStarted through each DragDelta to DragCompleted of a single drag.
    /// </summary>
    internal abstract class MoveThumb : Thumb {

        #region Attributs
        /// <summary>
        /// Shape being dragged, taken from DataContext at drag start; when the DataContext is not a
        /// shape it is null, and the start and completion handlers do nothing.
        /// </summary>
        protected FormeViewModel formeVM;
        /// <summary>
        /// Offsets reported by the previous DragDelta of this drag. The polygon and polyline
        /// handlers subtract them so each call applies only the movement since the last call;
        /// DragCompleted sets them back to 0.
        /// </summary>
        protected double xChange;
        protected double yChange;
        /// <summary>
        /// Set when drag start deleted the shape; every delta handler shown then ignores the rest
        /// of the drag, and completion keeps the delete's undo entry.
        /// </summary>
        protected bool suppression;
        #endregion

        #region Constructeur
        public MoveThumb() {
            DragStarted += MoveThumb_DragStarted;
            DragDelta += MoveThumb_DragDelta;
            DragCompleted += MoveThumb_DragCompleted;
        }
        #endregion

        #region Méthodes

        /// <summary>
        /// Called for each mouse move during a drag; every implementation shown first checks
        /// suppression and then moves its shape by the reported offset.
        /// </summary>
        protected abstract void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e);

        /// <summary>
        /// Prepares a drag: focuses the shape's window, marks the shapes screenshot for refresh and
        /// raises the shape above the others. It then either deletes the shape or clears other
        /// selections, shows this shape's edit box and records its geometry for undo before
        /// anything moves.
        /// </summary>
        protected virtual void MoveThumb_DragStarted(object sender, DragStartedEventArgs e) {
            formeVM = DataContext as FormeViewModel;
            if (formeVM != null) {
                formeVM.ImageIR.MdiChild.Focus();
                formeVM.ImageIR.ScreenshotImageFormesRefresh = true;

                FormeCanvasViewModel formeCanvasViewModel = formeVM.ImageIR.FormeCanvasViewModel;
                if (formeCanvasViewModel != null) {

                    // Zindexmax is used and then incremented, which places this shape above every
                    // shape raised earlier and keeps the counter ahead for the next one.
                    Canvas.SetZIndex(formeVM.FormeVue, formeCanvasViewModel.Zindexmax);
                    formeCanvasViewModel.Zindexmax++;

                    // With the delete tool active, pressing on a shape removes it instead of
                    // starting a move.
                    if (formeCanvasViewModel.TypeForme == FormesTypes.DeleteType) {
                        formeCanvasViewModel.DeleteOne(formeVM, true);
                        suppression = true;
                    }
                    else {
                        //Apparition boite de dialogue modification
                        formeCanvasViewModel.UnSelectAll();
                        formeVM.EditableVisible = Visibility.Visible;

                        formeVM.DoGrandeursPhysiques(false);

                        //Initialiser l'historique
                        if (formeVM as EllipseViewModel != null) {
                            EllipseViewModel formeEllipse = (EllipseViewModel)formeVM;
                            ChangeRepresentationRectangleEllipse changeRepresentationEllipse = new ChangeRepresentationRectangleEllipse();
                            // Point is a struct, so the stored top-left is a copy that later moves
                            // do not change.
                            changeRepresentationEllipse.PointTopLeft = formeEllipse.EllipsePointTopLeft;
                            changeRepresentationEllipse.Height = formeEllipse.EllipseHeight;
                            changeRepresentationEllipse.Width = formeEllipse.EllipseWidth;
                            changeRepresentationEllipse.Action = ActionType.Move;
                            changeRepresentationEllipse.Forme = formeEllipse;
                            formeVM.ImageIR.Historique.InsertObjectforUndoRedo(changeRepresentationEllipse);
                        }
                        if (formeVM as RectangleViewModel != null) {
                            RectangleViewModel formeRectangle = (RectangleViewModel)formeVM;
                            ChangeRepresentationRectangleEllipse changeRepresentationRectangle = new ChangeRepresentationRectangleEllipse();
                            changeRepresentationRectangle.PointTopLeft = formeRectangle.RectanglePointTopLeft;
                            changeRepresentationRectangle.Height = formeRectangle.RectangleHeight;
                            changeRepresentationRectangle.Width = formeRectangle.RectangleWidth;
                            changeRepresentationRectangle.Action = ActionType.Move;
                            changeRepresentationRectangle.Forme = formeRectangle;
                            formeVM.ImageIR.Historique.InsertObjectforUndoRedo(changeRepresentationRectangle);
                        }
                        if (formeVM as PolygoneViewModel != null) {
                            PolygoneViewModel formePolygone = (PolygoneViewModel)formeVM;
                            ChangeRepresentationPolylignePolygone changeRepresentationPolygone = new ChangeRepresentationPolylignePolygone();
                            changeRepresentationPolygone.Action = ActionType.Move;
                            changeRepresentationPolygone.Forme = formePolygone;
                            // A new collection is filled from the current points, and because
                            // Point is a struct, the snapshot keeps its values when the delta
                            // handler overwrites entries of PolygonePoints.
                            changeRepresentationPolygone.ListePoints = new ObservableCollection<Point>(formePolygone.PolygonePoints);
                            formeVM.ImageIR.Historique.InsertObjectforUndoRedo(changeRepresentationPolygone);
                        }
                        if (formeVM as PolylineViewModel != null) {
                            PolylineViewModel formePolyligne = (PolylineViewModel)formeVM;
                            ChangeRepresentationPolylignePolygone changeRepresentationPolyligne = new ChangeRepresentationPolylignePolygone();
                            changeRepresentationPolyligne.Action = ActionType.Move;
                            changeRepresentationPolyligne.Forme = formePolyligne;
                            changeRepresentationPolyligne.ListePoints = new ObservableCollection<Point>(formePolyligne.PolylinePoints);
                            formeVM.ImageIR.Historique.InsertObjectforUndoRedo(changeRepresentationPolyligne);
                        }
                        if (formeVM as PointViewModel != null) {
                            PointViewModel formePoint = (PointViewModel)formeVM;
                            ChangeRepresentationPoint changeRepresentationPoint = new ChangeRepresentationPoint();
                            changeRepresentationPoint.Action = ActionType.Move;
                            changeRepresentationPoint.Forme = formePoint;
                            changeRepresentationPoint.Point = formePoint.Point;
                            formeVM.ImageIR.Historique.InsertObjectforUndoRedo(changeRepresentationPoint);
                        }
                        // Cleared for an ordinary drag, so a delete in an earlier drag does not
                        // block the moves of this one.
                        suppression = false;
                    }
                }
            }
        }

        protected virtual void MoveThumb_DragCompleted(object sender, DragCompletedEventArgs e) {
            // Dernier "delta" envoyé n'est pas exactement le dernier déplacement
            xChange = 0;
            yChange = 0;

            // Runs even after a delete at drag start, because formeVM is still set.
            if (formeVM != null) {
                // Calculer le tableau de température quand l'utilisateur a relâché la forme
                formeVM.ImageIR.MAJTemperaturesActuelles();

                // A click without movement removes the undo entry pushed at drag start, so no
                // empty move is kept; a click that deleted the shape keeps its Delete entry.
                if(!suppression && e.VerticalChange == 0 && e.HorizontalChange == 0) {
                    formeVM.ImageIR.Historique.RemoveLastInsertObject();
                }
            }
        }
        #endregion
    }

    #endregion

    #region MoveThumbPoint

    /// <summary>
    /// Moves a single point shape and repositions the thumb on the canvas with it, so the thumb
    /// stays over the point.
    /// </summary>
    internal class MoveThumbPoint : MoveThumb {
            /// <summary>
            /// Each delta is added to the point's current position, then clamped to [0, ActualWidth
            /// - 0.001] horizontally and [0, ActualHeight - 0.001] vertically on the shape canvas.
            /// </summary>
            protected override void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e) {
                if(suppression == false) {
                    // The cast unboxes the resource, so it must hold a double. The value is scaled
                    // by the smaller preview dimension over 200: for example, 10 on a 640×480
                    // preview gives 10 × 480 / 200 = 24.
                    double diametreThumbPoint = (double)Application.Current.Resources["HauteurLargeurPoint"];
                    double coeff = System.Math.Min(formeVM.ImageIR.ApercuImage.Width, formeVM.ImageIR.ApercuImage.Height);
                    diametreThumbPoint = (diametreThumbPoint * coeff) / 200.0;

                    PointViewModel pointVM = formeVM as PointViewModel;

                    if (pointVM != null) {
                        FormeCanvasViewModel formeCanvasViewModel = pointVM.ImageIR.FormeCanvasViewModel;

                        if (formeCanvasViewModel != null) {
                        System.Windows.Point pointFinal = pointVM.Point;

                        // Nouvelle position
                        double posPointX = pointVM.Point.X + e.HorizontalChange;
                        double posPointY = pointVM.Point.Y + e.VerticalChange;

                        // The upper bounds stop just short of the canvas size, so the point never
                        // sits on the far edge: a width of 320 allows X up to 319.999.
                        pointFinal.X = Math.Min(Math.Max(posPointX, 0), formeCanvasViewModel.FormeCanvas.ActualWidth - 0.001);
                        pointFinal.Y = Math.Min(Math.Max(posPointY, 0), formeCanvasViewModel.FormeCanvas.ActualHeight - 0.001);

                        // The thumb's left and top are the point minus the scaled size computed
                        // above.
                        Canvas.SetLeft(this, pointFinal.X - diametreThumbPoint);
                        Canvas.SetTop(this, pointFinal.Y - diametreThumbPoint);
                        // Point is a struct, so the edited copy has to be assigned back for the
                        // view model to change.
                        pointVM.Point = pointFinal;
                    }
                }
            }
        }
    }
    #endregion

    #region MoveThumbPointStreaming

    /// <summary>
    /// Same point move as MoveThumbPoint, except that the scale comes from the streaming client's
    /// last image and the canvas from the streaming player.
    /// </summary>
    internal class MoveThumbPointStreaming : MoveThumbStreaming {
        protected override void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e) {
            if (suppression == false) {
                double diametreThumbPoint = (double)System.Windows.Application.Current.Resources["HauteurLargeurPoint"];
                // LastImage is dereferenced on every delta, so an image must have been received
                // before a point can be dragged.
                double coeff = System.Math.Min(formeVM.StreamingPlayerVM.StreamingClient.LastImage.Width, formeVM.StreamingPlayerVM.StreamingClient.LastImage.Height);
                diametreThumbPoint = (diametreThumbPoint * coeff) / 200.0;
                PointViewModel pointVM = formeVM as PointViewModel;

                if (pointVM != null) {
                    FormeCanvasViewModel formeCanvasViewModel = pointVM.StreamingPlayerVM.FormeCanvasViewModel;

                    if (formeCanvasViewModel != null) {
                        System.Windows.Point pointFinal = pointVM.Point;

                        // Nouvelle position
                        double posPointX = pointVM.Point.X + e.HorizontalChange;
                        double posPointY = pointVM.Point.Y + e.VerticalChange;

                        pointFinal.X = Math.Min(Math.Max(posPointX, 0), formeCanvasViewModel.FormeCanvas.ActualWidth - 0.001);
                        pointFinal.Y = Math.Min(Math.Max(posPointY, 0), formeCanvasViewModel.FormeCanvas.ActualHeight - 0.001);

                        Canvas.SetLeft(this, pointFinal.X - diametreThumbPoint);
                        Canvas.SetTop(this, pointFinal.Y - diametreThumbPoint);
                        pointVM.Point = pointFinal;
                    }
                }
            }
        }
    }
    #endregion

    #region MoveThumbPointVideo

    /// <summary>
    /// Video form of the point move: the scale comes from the video frame size and the canvas from
    /// the video view model.
    /// </summary>
    internal class MoveThumbPointVideo : MoveThumbVideo {
        protected override void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e) {
            if (suppression == false) {
                double diametreThumbPoint = (double)Application.Current.Resources["HauteurLargeurPoint"];
                // Same scaling rule as for images, using the smaller of the frame width and height
                // divided by 200.
                double coeff = System.Math.Min(formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Width, formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Height);
                diametreThumbPoint = (diametreThumbPoint * coeff) / 200.0;

                PointViewModel pointVM = formeVM as PointViewModel;

                if (pointVM != null) {
                    FormeCanvasViewModel formeCanvasViewModel = pointVM.VideoIRVM.FormeCanvasViewModel;

                    if (formeCanvasViewModel != null) {
                        System.Windows.Point pointFinal = pointVM.Point;

                        // Nouvelle position
                        double posPointX = pointVM.Point.X + e.HorizontalChange;
                        double posPointY = pointVM.Point.Y + e.VerticalChange;

                        pointFinal.X = Math.Min(Math.Max(posPointX, 0), formeCanvasViewModel.FormeCanvas.ActualWidth - 0.001);
                        pointFinal.Y = Math.Min(Math.Max(posPointY, 0), formeCanvasViewModel.FormeCanvas.ActualHeight - 0.001);

                        Canvas.SetLeft(this, pointFinal.X - diametreThumbPoint);
                        Canvas.SetTop(this, pointFinal.Y - diametreThumbPoint);
                        pointVM.Point = pointFinal;
                    }
                }
            }
        }
    }
    #endregion

    #region MoveThumbPolygone

    /// <summary>
    /// Moves every vertex of a polygon by the movement since the last delta and moves each vertex
    /// handle with it. If any vertex leaves the canvas, the whole polygon is pushed back inside.
    /// LancerCalculs runs on every delta.
    /// </summary>
    internal  class MoveThumbPolygone : MoveThumb {

            protected override void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e) {
                if (suppression == false) {
                    PolygoneViewModel polygoneVM = formeVM as PolygoneViewModel;

                    if (polygoneVM != null) {
                        // Points du polygone
                        ObservableCollection<System.Windows.Point> polygonePoints = polygoneVM.PolygonePoints;

                        FormeCanvasViewModel formeCanvasViewModel = formeVM.ImageIR.FormeCanvasViewModel;
                        if (formeCanvasViewModel != null) {

                            double posMinOutsideX = double.MaxValue;
                            double posMinOutsideY = double.MaxValue;
                            double posMaxOutsideX = double.MinValue;
                            double posMaxOutsideY = double.MinValue;
                            double diametreThumbResize = (double)Application.Current.Resources["HauteurLargeurThumbResize"];

                            double coeff = System.Math.Min(formeVM.ImageIR.ApercuImage.Width, formeVM.ImageIR.ApercuImage.Height);
                            diametreThumbResize = (diametreThumbResize * coeff) / 200.0;

                            bool insideX = true;
                            bool insideY = true;
                            // First pass: moves each vertex and records the largest overshoot past
                            // the right and bottom edges and the most negative X and Y. MaxValue
                            // and MinValue mean no overshoot on that side; a vertex exactly on the
                            // width or height counts as inside.
                            for (int i = 0; i < polygonePoints.Count; ++i) {
                                // On calcule la prochaine position de chaque point
                                Point pointPolygone = polygonePoints[i];
                                // HorizontalChange is treated as the offset since drag start, so
                                // the previous offset is subtracted: deltas of 5 and then 8 move
                                // the vertices by 5 and then by 3.
                                polygonePoints[i] = new Point(pointPolygone.X + e.HorizontalChange - xChange, pointPolygone.Y + e.VerticalChange - yChange);

                                // Puis on vérifie que les nouvelles positions ne sont pas en dehors du canvas
                                if (polygonePoints[i].X > formeCanvasViewModel.FormeCanvas.ActualWidth) {
                                    if (polygonePoints[i].X - formeCanvasViewModel.FormeCanvas.ActualWidth > posMaxOutsideX) {
                                        posMaxOutsideX = polygonePoints[i].X - formeCanvasViewModel.FormeCanvas.ActualWidth;
                                    }
                                    insideX = false;
                                }
                                else if (polygonePoints[i].X < 0) {
                                    if (polygonePoints[i].X < posMinOutsideX) {
                                        posMinOutsideX = polygonePoints[i].X;
                                    }
                                    insideX = false;
                                }
                                if (polygonePoints[i].Y > formeCanvasViewModel.FormeCanvas.ActualHeight) {
                                    if (polygonePoints[i].Y - formeCanvasViewModel.FormeCanvas.ActualHeight > posMaxOutsideY) {
                                        posMaxOutsideY = polygonePoints[i].Y - formeCanvasViewModel.FormeCanvas.ActualHeight;
                                    }
                                    insideY = false;
                                }
                                else if (polygonePoints[i].Y < 0) {
                                    if (polygonePoints[i].Y < posMinOutsideY) {
                                        posMinOutsideY = polygonePoints[i].Y;
                                    }
                                    insideY = false;
                                }

                                // Déplace le thumb pour placer la poignée à la position correcte
                                ((PolygoneContentControlView)polygoneVM.FormeVue).ListePointControl[i].Margin =
                                    new Thickness(polygonePoints[i].X - diametreThumbResize, polygonePoints[i].Y - diametreThumbResize, 0, 0);
                            }
                            // Second pass, only when some vertex is out: every vertex is shifted
                            // by the same amount, so the shape keeps its form. Example: on a
                            // canvas 200 wide, vertices at X 190 and 206 give an overshoot of 6
                            // and end at 184 and 200; a vertex at -4 instead shifts all vertices
                            // by +4.
                            if (insideX == false || insideY == false) {
                                for (int i = 0; i < polygonePoints.Count; ++i) {
                                    Point polygone = polygonePoints[i];
                                    // On each axis both corrections are subtracted, and a side
                                    // with no overshoot adds 0. The handles are moved again to
                                    // follow the corrected vertices.
                                    polygonePoints[i] = new Point(polygone.X -
                                        (posMinOutsideX == double.MaxValue ? 0 : posMinOutsideX) -
                                        (posMaxOutsideX == double.MinValue ? 0 : posMaxOutsideX),
                                        polygone.Y -
                                        (posMaxOutsideY == double.MinValue ? 0 : posMaxOutsideY) -
                                        (posMinOutsideY == double.MaxValue ? 0 : posMinOutsideY));
                                    ((PolygoneContentControlView)polygoneVM.FormeVue).ListePointControl[i].Margin =
                                        new Thickness(polygonePoints[i].X - diametreThumbResize, polygonePoints[i].Y - diametreThumbResize, 0, 0);
                                }
                            }
                        }
                        // Runs on every delta, even when the canvas view model is null, so its
                        // results follow the shape during the drag; the temperature array is
                        // recalculated only at DragCompleted.
                        polygoneVM.LancerCalculs();
                    }
                    // The raw offset is stored, not the clamped position. The next increment is
                    // therefore measured from where the mouse was, even if the edge correction
                    // held the shape back.
                    xChange = e.HorizontalChange;
                    yChange = e.VerticalChange;
                }
            }
        }
    #endregion

    #region MoveThumbPolygoneVideo

    /// <summary>
    /// Same algorithm as MoveThumbPolygone, but it reads the canvas and frame size from the video
    /// view model and the vertex handles from the video polygon view.
    /// </summary>
    internal class MoveThumbPolygoneVideo : MoveThumbVideo {

        protected override void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e) {
            if (suppression == false) {
                PolygoneViewModel polygoneVM = formeVM as PolygoneViewModel;

                if (polygoneVM != null) {
                    // Points du polygone
                    ObservableCollection<System.Windows.Point> polygonePoints = polygoneVM.PolygonePoints;

                    // The canvas comes from the video view model; when it is null the points stay
                    // where they are, but LancerCalculs still runs below.
                    FormeCanvasViewModel formeCanvasViewModel = formeVM.VideoIRVM.FormeCanvasViewModel;

                    if (formeCanvasViewModel != null) {
                        double posMinOutsideX = double.MaxValue;
                        double posMinOutsideY = double.MaxValue;
                        double posMaxOutsideX = double.MinValue;
                        double posMaxOutsideY = double.MinValue;
                        double diametreThumbResize = (double)Application.Current.Resources["HauteurLargeurThumbResize"];

                        // Handle size uses the smaller video frame dimension over 200, as the
                        // image version does with the preview size.
                        double coeff = System.Math.Min(formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Width, formeVM.VideoIRVM.VideoIR.ImagesVideoIR.Height);
                        diametreThumbResize = (diametreThumbResize * coeff) / 200.0;

                        bool insideX = true;
                        bool insideY = true;
                        for (int i = 0; i < polygonePoints.Count; ++i) {
                            // On calcule la prochaine position de chaque point
                            Point pointPolygone = polygonePoints[i];
                            // Same incremental move: the current offset minus the previous one, so
                            // vertices shift only by the movement since the last delta.
                            polygonePoints[i] = new Point(pointPolygone.X + e.HorizontalChange - xChange, pointPolygone.Y + e.VerticalChange - yChange);

                            // Puis on vérifie que les nouvelles positions ne sont pas en dehors du canvas
                            if (polygonePoints[i].X > formeCanvasViewModel.FormeCanvas.ActualWidth) {
                                if (polygonePoints[i].X - formeCanvasViewModel.FormeCanvas.ActualWidth > posMaxOutsideX) {
                                    posMaxOutsideX = polygonePoints[i].X - formeCanvasViewModel.FormeCanvas.ActualWidth;
                                }
                                insideX = false;
                            }
                            else if (polygonePoints[i].X < 0) {
                                if (polygonePoints[i].X < posMinOutsideX) {
                                    posMinOutsideX = polygonePoints[i].X;
                                }
                                insideX = false;
                            }
                            if (polygonePoints[i].Y > formeCanvasViewModel.FormeCanvas.ActualHeight) {
                                if (polygonePoints[i].Y - formeCanvasViewModel.FormeCanvas.ActualHeight > posMaxOutsideY) {
                                    posMaxOutsideY = polygonePoints[i].Y - formeCanvasViewModel.FormeCanvas.ActualHeight;
                                }
                                insideY = false;
                            }
                            else if (polygonePoints[i].Y < 0) {
                                if (polygonePoints[i].Y < posMinOutsideY) {
                                    posMinOutsideY = polygonePoints[i].Y;
                                }
                                insideY = false;
                            }

                            // Déplace le thumb pour placer la poignée à la position correcte
                            ((PolygoneVideoContentControlView)polygoneVM.FormeVue).ListePointControl[i].Margin =
                                new Thickness(polygonePoints[i].X - diametreThumbResize, polygonePoints[i].Y - diametreThumbResize, 0, 0);
                        }
                        // Every vertex gets the same shift back inside the canvas, built from the
                        // overshoots recorded in the first pass.
                        if (insideX == false || insideY == false) {
                            for (int i = 0; i < polygonePoints.Count; ++i) {
                                Point polygone = polygonePoints[i];
                                polygonePoints[i] = new Point(polygone.X -
                                    (posMinOutsideX == double.MaxValue ? 0 : posMinOutsideX) -
                                    (posMaxOutsideX == double.MinValue ? 0 : posMaxOutsideX),
                                    polygone.Y -
                                    (posMaxOutsideY == double.MinValue ? 0 : posMaxOutsideY) -
                                    (posMinOutsideY == double.MaxValue ? 0 : posMinOutsideY));
                                ((PolygoneVideoContentControlView)polygoneVM.FormeVue).ListePointControl[i].Margin =
                                    new Thickness(polygonePoints[i].X - diametreThumbResize, polygonePoints[i].Y - diametreThumbResize, 0, 0);
                            }
                        }
                    }

                    // Called whenever the shape is a polygon, whether or not the canvas was
                    // available.
                    polygoneVM.LancerCalculs();
                }
                // Kept for the next delta and cleared by DragCompleted.
                xChange = e.HorizontalChange;
                yChange = e.VerticalChange;
            }
        }
    }
    #endregion

    #region MoveThumbPolyligne

    /// <summary>
    /// Moves a polyline the way MoveThumbPolygone moves a polygon, and also carries its vernier
    /// controls along so they keep their place on the line.
    /// </summary>
    internal class MoveThumbPolyline : MoveThumb {
        protected override void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e) {
            if (suppression == false) {
                PolylineViewModel polylineVM = formeVM as PolylineViewModel;

                if (polylineVM != null) {
                    // Points du polylignee
                    ObservableCollection<System.Windows.Point> polylignePoints = polylineVM.PolylinePoints;
                    // Vertex and vernier movement happen only when this canvas view model exists.
                    FormeCanvasViewModel formeCanvasViewModel = formeVM.ImageIR.FormeCanvasViewModel;

                    if (formeCanvasViewModel != null) {
                        double posMinOutsideX = double.MaxValue;
                        double posMinOutsideY = double.MaxValue;
                        double posMaxOutsideX = double.MinValue;
                        double posMaxOutsideY = double.MinValue;
                        double diametreThumbResize = (double)Application.Current.Resources["HauteurLargeurThumbResize"];

                        // Handle size follows the same rule as the polygon: the resource times the
                        // smaller preview dimension over 200.
                        double coeff = System.Math.Min(formeVM.ImageIR.ApercuImage.Width, formeVM.ImageIR.ApercuImage.Height);
                        diametreThumbResize = (diametreThumbResize * coeff) / 200.0;

                        bool insideX = true;
                        bool insideY = true;
                        for (int i = 0; i < polylignePoints.Count; ++i) {
                            // On calcule la prochaine position de chaque point
                            Point pointPolylignee = polylignePoints[i];
                            // Applies only the movement since the previous delta to each vertex,
                            // as the polygon handlers do.
                            polylignePoints[i] = new Point(pointPolylignee.X + e.HorizontalChange - xChange, pointPolylignee.Y + e.VerticalChange - yChange);

                            // Puis on vérifie que les nouvelles positions ne sont pas en dehors du canvas
                            if (polylignePoints[i].X > formeCanvasViewModel.FormeCanvas.ActualWidth) {
                                if (polylignePoints[i].X - formeCanvasViewModel.FormeCanvas.ActualWidth > posMaxOutsideX) {
                                    posMaxOutsideX = polylignePoints[i].X - formeCanvasViewModel.FormeCanvas.ActualWidth;
                                }
                                insideX = false;
                            }
                            else if (polylignePoints[i].X < 0) {
                                if (polylignePoints[i].X < posMinOutsideX) {
                                    posMinOutsideX = polylignePoints[i].X;
                                }
                                insideX = false;
                            }
                            if (polylignePoints[i].Y > formeCanvasViewModel.FormeCanvas.ActualHeight) {
                                if (polylignePoints[i].Y - formeCanvasViewModel.FormeCanvas.ActualHeight > posMaxOutsideY) {
                                    posMaxOutsideY = polylignePoints[i].Y - formeCanvasViewModel.FormeCanvas.ActualHeight;
                                }
                                insideY = false;
                            }
                            else if (polylignePoints[i].Y < 0) {
                                if (polylignePoints[i].Y < posMinOutsideY) {
                                    posMinOutsideY = polylignePoints[i].Y;
                                }
                                insideY = false;
                            }

                            // Déplace le thumb pour placer la poignée à la position correcte
                            ((PolylineContentControlView)polylineVM.FormeVue).ListePointControl[i].Margin =
                                new Thickness(polylignePoints[i].X - diametreThumbResize, polylignePoints[i].Y - diametreThumbResize, 0, 0);
                        }
                        // When any vertex is out of the canvas, all vertices move back by the same
                        // correction, so the line keeps its shape.
                        if (insideX == false || insideY == false) {
                            for (int i = 0; i < polylignePoints.Count; ++i) {
                                Point polylignee = polylignePoints[i];
                                polylignePoints[i] = new Point(polylignee.X -
                                    (posMinOutsideX == double.MaxValue ? 0 : posMinOutsideX) -
                                    (posMaxOutsideX == double.MinValue ? 0 : posMaxOutsideX),
                                    polylignee.Y -
                                    (posMaxOutsideY == double.MinValue ? 0 : posMaxOutsideY) -
                                    (posMinOutsideY == double.MaxValue ? 0 : posMinOutsideY));
                                ((PolylineContentControlView)polylineVM.FormeVue).ListePointControl[i].Margin =
                                    new Thickness(polylignePoints[i].X - diametreThumbResize, polylignePoints[i].Y - diametreThumbResize, 0, 0);
                            }
                        }

                        // Déplace le vernier pour suivre la ligne avec lui
                        for(int i = 0; i < polylineVM.VernierViewModels.Count; ++i) {
                            // Each vernier control is shifted by the same increment and the same
                            // edge correction as the vertices, so it stays fixed relative to the
                            // line.
                            Canvas.SetLeft(polylineVM.VernierViewModels[i].VernierVue.VernierControl, Canvas.GetLeft(polylineVM.VernierViewModels[i].VernierVue.VernierControl) 
                                                                                                                            + e.HorizontalChange 
                                                                                                                            - (posMinOutsideX == double.MaxValue ? 0: posMinOutsideX) 
                                                                                                                            - (posMaxOutsideX == double.MinValue ? 0: posMaxOutsideX) 
                                                                                                                            - xChange);
                            Canvas.SetTop(polylineVM.VernierViewModels[i].VernierVue.VernierControl, Canvas.GetTop(polylineVM.VernierViewModels[i].VernierVue.VernierControl) 
                                                                                                                            + e.VerticalChange 
                                                                                                                            - (posMinOutsideY == double.MaxValue ? 0: posMinOutsideY) 
                                                                                                                            - (posMaxOutsideY == double.MinValue ? 0: posMaxOutsideY) 
                                                                                                                            - yChange);
                            // The verniers are anchored to the first two vertices, so the polyline
                            // needs at least two points whenever it has verniers; indexing throws
                            // otherwise.
                            polylineVM.VernierViewModels[i].P1 = polylignePoints[0];
                            polylineVM.VernierViewModels[i].P2 = polylignePoints[1];
                            
                        }
                    }
                    // Runs on every delta, after the vertices and verniers have reached their
                    // final positions for this call.
                    polylineVM.LancerCalculs();
                }
                // The raw offset is stored for the next delta's subtraction, and DragCompleted
                // resets it.
                xChange = e.HorizontalChange;
                yChange = e.VerticalChange;
            }
        }
    }
}
    #endregion
