/*
 * Handles drawing a polygon over an infrared image or a video frame, one mouse click per vertex,
 * and then turns that drawing into an editable shape. The first click on the bare canvas creates a
 * Polyline that holds two copies of the click point. The last point of that line is the
 * construction point, which follows the mouse, and each later click on it fixes it and appends a
 * new construction point. CreateFormeContentTemplate ends the drawing: it drops the construction
 * point, copies the vertices into the model, adds move and resize thumbs, runs the calculations
 * and records an undo entry. CreerVisuel and CreerVisuelVideo rebuild the same visuals for a model
 * that already has points, and most methods branch on whether the shape belongs to an image or a
 * video.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WeldaTix.Model.Formes;
using WeldaTix.ViewModel.HistoriqueActions;
using WeldaTix.Ressources;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    internal class PolygoneViewModel : SurfaceViewModel
    {
        //point de création du polygone (ligne de construction)
        public int numeroPoint;

        /// <summary>
        /// Live point list of the underlying PolygoneModel; the name label binds to its first
        /// element, and the resize thumbs are created in the same order as these points.
        /// </summary>
        public ObservableCollection<Point> PolygonePoints
        {
            get { return ((PolygoneModel)formeModel).PolygonePoints; }
        }

        //pour éviter les doublons
        public int nbLeftButtonPressed;

        /// <summary>
        /// With no model given, a new PolygoneModel is created and the base receives false as its
        /// third argument. A name is generated when the model is new or has an empty name:
        /// NbPolygone is read and then incremented, so each generated name uses the current count
        /// and the next polygon gets a higher one.
        /// </summary>
        public PolygoneViewModel(ImageIRViewModel imageIR, FormeModel forme = null)
            : base(forme == null ? new PolygoneModel() : forme, imageIR, forme != null)
        {
            FormeVue = new PolygoneContentControlView();
            FormeVue.DataContext = this;

            if (forme == null || this.Nom == null || this.Nom.Length == 0)
            {
                this.Nom = "P" + imageIR.NbPolygone++;
            }

            urlIcon = @"pack://application:,,,/CamReport;component/Ressources/Icones/Polygone.png";
        }

        /// <summary>
        /// Same as the image constructor, but uses the video view and the video's own NbPolygone
        /// counter, so image and video polygons are numbered separately.
        /// </summary>
        public PolygoneViewModel(VideoIRViewModel videoIR, FormeModel forme = null)
            : base(forme == null ? new PolygoneModel() : forme, videoIR, forme != null)
        {
            FormeVue = new PolygoneVideoContentControlView();
            FormeVue.DataContext = this;

            if (forme == null || this.Nom == null || this.Nom.Length == 0)
            {
                this.Nom = "P" + videoIR.NbPolygone++;
            }

            urlIcon = @"pack://application:,,,/CamReport;component/Ressources/Icones/Polygone.png";
        }

        /// <summary>
        /// Recomputes the covered points and notifies the bindings. The temperature notifications
        /// and the screenshot refresh flag apply only to image-based polygons.
        /// </summary>
        public void LancerCalculs()
        {
            CalculPointsRecouvert();
            OnPropertyChanged("CalculPoints");
            OnPropertyChanged("PolygonePoints");

            if (ImageIR != null)
            {
                OnPropertyChanged("TempMin");
                OnPropertyChanged("TempMax");
                OnPropertyChanged("TempMoy");
                

                ImageIR.ScreenshotImageFormesRefresh = true;
            }
        }

        /// <summary>
        /// Mouse-down while drawing on an image. Only clicks whose source is the canvas itself
        /// count, so a click on another shape's visual neither starts nor extends this polygon.
        /// </summary>
        public override void CreateFormeDown(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            ImageIR.FormeCanvasViewModel.UnSelectAll();

            

            Point position = e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas);

            if (e.Source == ImageIR.FormeCanvasViewModel.FormeCanvas)
            {

                // No polyline yet, so this is the first click. Both points start at the click
                // position, and index 1 becomes the construction point that CreateFormeMove drags
                // around.
                if (((PolygoneContentControlView)FormeVue).Polyligne == null)
                {
                    //premier clic pour créer la polyligne

                    Point point = position;

                    ((PolygoneContentControlView)FormeVue).Polyligne = new Polyline();
                    ((PolygoneContentControlView)FormeVue).Polyligne.Points.Add(position);
                    ((PolygoneContentControlView)FormeVue).Polyligne.Points.Add(point);

                    ((PolygoneContentControlView)FormeVue).Polyligne.Style = Application.Current.Resources["FormeCreationStyle"] as Style;
                    ((PolygoneContentControlView)FormeVue).CanvasForme.Children.Add(((PolygoneContentControlView)FormeVue).Polyligne);

                    // The view has to be in the canvas, and the label built, before later clicks
                    // and moves can update the polyline on screen.
                    PositionnementFormeVue();

                    GestionNomForme();

                    // numeroPoint now points at index 1, the construction point, not at the vertex
                    // just placed.
                    numeroPoint++;
                    e.Handled = true;
                }
                else
                {
                    // A click adds a vertex only when it lands where the construction point
                    // already is, which holds after CreateFormeMove has moved that point to the
                    // cursor. For example, with points [A, B] and numeroPoint 1, a click at B
                    // gives [A, B, B] and numeroPoint 2. nbLeftButtonPressed is reset only by a
                    // move, so a second click with no motion in between adds nothing.
                    if (position == ((PolygoneContentControlView)FormeVue).Polyligne.Points[numeroPoint] && nbLeftButtonPressed == 0)
                    {
                        //on ajoute un point qui sera le point de construction
                        ((PolygoneContentControlView)FormeVue).Polyligne.Points.Add(position);

                        numeroPoint++;
                        this.nbLeftButtonPressed += 1;
                        e.Handled = true;
                    }

                }
            }
        }

        /// <summary>
        /// Video counterpart of CreateFormeDown, with the same click logic run against the video
        /// canvas, view type and creation style.
        /// </summary>
        public override void CreateFormeDownVideo(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            VideoIRVM.FormeCanvasViewModel.UnSelectAll();

            Point position = e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas);

            if (e.Source == VideoIRVM.FormeCanvasViewModel.FormeCanvas)
            {

                if (((PolygoneVideoContentControlView)FormeVue).Polyligne == null)
                {
                    //premier clic pour créer la polyligne

                    Point point = position;

                    ((PolygoneVideoContentControlView)FormeVue).Polyligne = new Polyline();
                    ((PolygoneVideoContentControlView)FormeVue).Polyligne.Points.Add(position);
                    ((PolygoneVideoContentControlView)FormeVue).Polyligne.Points.Add(point);

                    ((PolygoneVideoContentControlView)FormeVue).Polyligne.Style = Application.Current.Resources["FormeCreationStyleVideo"] as Style;
                    ((PolygoneVideoContentControlView)FormeVue).CanvasForme.Children.Add(((PolygoneVideoContentControlView)FormeVue).Polyligne);

                    PositionnementFormeVueVideo();

                    GestionNomForme();

                    numeroPoint++;
                    e.Handled = true;
                }
                else
                {
                    if (position == ((PolygoneVideoContentControlView)FormeVue).Polyligne.Points[numeroPoint] && nbLeftButtonPressed == 0)
                    {
                        //on ajoute un point qui sera le point de construction
                        ((PolygoneVideoContentControlView)FormeVue).Polyligne.Points.Add(position);

                        numeroPoint++;
                        this.nbLeftButtonPressed += 1;
                        e.Handled = true;
                    }

                }
            }
        }

        /// <summary>
        /// Places the view at 0,0 of the shape canvas, so polyline coordinates inside CanvasForme
        /// match canvas coordinates. The view takes the current Zindexmax, which is then
        /// incremented, so each new shape stacks above the earlier ones.
        /// </summary>
        private void PositionnementFormeVue()
        {
            FormeVue.Content = ((PolygoneContentControlView)FormeVue).CanvasForme;
            
            Canvas.SetLeft(FormeVue, 0);
            Canvas.SetTop(FormeVue, 0);
            Panel.SetZIndex(FormeVue, ImageIR.FormeCanvasViewModel.Zindexmax);

            ImageIR.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);
            ImageIR.FormeCanvasViewModel.Zindexmax++;
        }

        /// <summary>
        /// Video counterpart of PositionnementFormeVue, using the video canvas and its Zindexmax
        /// counter.
        /// </summary>
        private void PositionnementFormeVueVideo()
        {
            FormeVue.Content = ((PolygoneVideoContentControlView)FormeVue).CanvasForme;
            
            Canvas.SetLeft(FormeVue, 0);
            Canvas.SetTop(FormeVue, 0);
            Panel.SetZIndex(FormeVue, VideoIRVM.FormeCanvasViewModel.Zindexmax);

            VideoIRVM.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);
            VideoIRVM.FormeCanvasViewModel.Zindexmax++;
        }

        /// <summary>
        /// Builds the name label and anchors it to the first vertex by binding Canvas.Left and
        /// Canvas.Top to PolygonePoints[0], so the label follows that vertex when it moves. It has
        /// to run before any point exists; the binding only resolves once the model has a first
        /// point.
        /// </summary>
        private void GestionNomForme()
        {
            Border border = AjoutDesignNomForme();

            //Set coordinates
            Binding binding = new Binding("PolygonePoints[0].X");
            binding.Source = this;
            border.SetBinding(Canvas.LeftProperty, binding);

            binding = new Binding("PolygonePoints[0].Y");
            binding.Source = this;
            border.SetBinding(Canvas.TopProperty, binding);

            //Set Texte formé
            binding = new Binding("NomAvecTemperature");
            binding.Source = this;
            if (imageIR != null)
            {
                ((PolygoneContentControlView)FormeVue).NomForme.SetBinding(TextBlock.TextProperty, binding);
            }
            else
            {
                ((PolygoneVideoContentControlView)FormeVue).NomForme.SetBinding(TextBlock.TextProperty, binding);
            }

            // Applies the current name position setting to the label once its bindings are in
            // place.
            DoChangerPositionNom(Position_Nom);
        }

        /// <summary>
        /// Wraps the view's NomForme text block in a styled Border, using the image or video
        /// styles, and adds it to CanvasForme. The border is returned so the caller can bind its
        /// position.
        /// </summary>
        private Border AjoutDesignNomForme()
        {
            Border border = new Border();

            if (imageIR != null)
            {
                border.Style = Application.Current.Resources["ContourNomFormeStyle"] as Style;
                ((PolygoneContentControlView)FormeVue).NomForme.Style = Application.Current.Resources["TextBlockNomFormeStyle"] as Style;

                border.Child = ((PolygoneContentControlView)FormeVue).NomForme;
                ((PolygoneContentControlView)FormeVue).CanvasForme.Children.Add(border);
            }
            else
            {
                border.Style = Application.Current.Resources["ContourNomFormeStyleVideo"] as Style;
                ((PolygoneVideoContentControlView)FormeVue).NomForme.Style = Application.Current.Resources["TextBlockNomFormeStyleVideo"] as Style;

                border.Child = ((PolygoneVideoContentControlView)FormeVue).NomForme;
                ((PolygoneVideoContentControlView)FormeVue).CanvasForme.Children.Add(border);
            }

            return border;
        }

        /// <summary>
        /// Mouse-move while drawing on an image. Before the first click there is no polyline and
        /// the move is ignored. Otherwise the construction point follows the cursor, and resetting
        /// nbLeftButtonPressed lets the next click fix it as a vertex.
        /// </summary>
        public override void CreateFormeMove(MouseEventArgs e)
        {
            //pour le mouvement du point de construction
            if (((PolygoneContentControlView)FormeVue).Polyligne == null)
            {
                return;
            }

            nbLeftButtonPressed = 0;

            ((PolygoneContentControlView)FormeVue).Polyligne.Points[numeroPoint] = e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas);
            
            e.Handled = true;
        }

        /// <summary>
        /// Video counterpart of CreateFormeMove, reading the cursor position against the video
        /// canvas.
        /// </summary>
        public override void CreateFormeMoveVideo(MouseEventArgs e)
        {
            //pour le mouvement du point de construction
            if (((PolygoneVideoContentControlView)FormeVue).Polyligne == null)
            {
                return;
            }

            nbLeftButtonPressed = 0;

            ((PolygoneVideoContentControlView)FormeVue).Polyligne.Points[numeroPoint] = e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas);
            
            e.Handled = true;
        }

        /// <summary>
        /// Finishes the drawing. The last point is always the unfixed construction point, so
        /// countMinusOne is the number of real vertices. For example, [A, B, C, D] gives
        /// countMinusOne 3 &gt; 2: D is removed and triangle ABC is kept. [A, B, C] gives 2, so a
        /// message is shown and false is returned.
        /// </summary>
        public override bool CreateFormeContentTemplate()
        {
            base.CreateFormeContentTemplate();
            
            if (imageIR != null)
            {
                int count = ((PolygoneContentControlView)FormeVue).Polyligne.Points.Count;
            int countMinusOne = count - 1;
            
            if (countMinusOne > 2)
            {
                ((PolygoneContentControlView)FormeVue).Polyligne.Points.RemoveAt(countMinusOne);
                ((PolygoneContentControlView)FormeVue).CanvasForme.Children.Remove(((PolygoneContentControlView)FormeVue).Polyligne);


                // Passing true copies each remaining polyline point into the model while the
                // thumbs are created. The temporary polyline has already been removed from
                // CanvasForme at this point.
                AjoutResizeMoveThumb(true, ((PolygoneContentControlView)FormeVue).Polyligne.Points);

                // The calculations run after the copy because they read the model's points. The
                // undo entry is saved last, once the shape is complete.
                LancerCalculs();
                DoGrandeursPhysiques(false);
                SauvegarderEtat();

                return true;
            }

            // On too few points the message is looked up by resource key and the polyline stays in
            // place, so the user can keep adding vertices.
            MessageBox.Show(StringsReleve.ResourceManager.GetString("NombreDePointsInsuffisant"));
            return false;
            }
            else
            {
                int count = ((PolygoneVideoContentControlView)FormeVue).Polyligne.Points.Count;

                int countMinusOne = count - 1;

                if (countMinusOne > 2)
                {
                    ((PolygoneVideoContentControlView)FormeVue).Polyligne.Points.RemoveAt(countMinusOne);
                    ((PolygoneVideoContentControlView)FormeVue).CanvasForme.Children.Remove(((PolygoneVideoContentControlView)FormeVue).Polyligne);


                    AjoutResizeMoveThumb(true, ((PolygoneVideoContentControlView)FormeVue).Polyligne.Points);

                    LancerCalculs();
                    DoGrandeursPhysiques(false);
                    SauvegarderEtat();

                    return true;
                }

                MessageBox.Show(StringsReleve.ResourceManager.GetString("NombreDePointsInsuffisant"));
                return false;
            }
        }

        /// <summary>
        /// Adds one move thumb for the whole shape and one resize thumb per point in liste. Each
        /// resize thumb's Tag holds its point index, matching the order in PolygonePoints. A thumb
        /// is added to the canvas only when its style resource is found. construction is true only
        /// when the points come from a fresh drawing and still need to be copied into the model.
        /// </summary>
        private void AjoutResizeMoveThumb(bool construction, PointCollection liste)
        {
            if (imageIR != null)
            {
               ((PolygoneContentControlView)FormeVue).MoveControl = new MoveThumbPolygone();
            ((PolygoneContentControlView)FormeVue).MoveControl.DataContext = this;
            if (Application.Current.TryFindResource(typeof(MoveThumbPolygone)) is Style moveThumbStyle)
            {
                ((PolygoneContentControlView)FormeVue).MoveControl.Style = moveThumbStyle;
                ((PolygoneContentControlView)FormeVue).MoveControl.Cursor = Cursors.SizeAll;
                ((PolygoneContentControlView)FormeVue).CanvasForme.Children.Add(((PolygoneContentControlView)FormeVue).MoveControl);
            }

            int i = 0;
            if (Application.Current.TryFindResource(typeof(ResizeThumbPolygone)) is Style style)
            {
                ObservableCollection<Point> polygonePoints = PolygonePoints;
                foreach (Point point in liste)
                {
                    if (construction)
                    {
                        polygonePoints.Add(point);
                    }

                    // Thumb size scales with the smaller side of the preview image. For example, a
                    // resource value of 10 on a 400 by 300 image gives 10 * 300 / 200 = 15. The
                    // margin then shifts the thumb up and left of the point by that amount.
                    double dim = (double)Application.Current.Resources["HauteurLargeurThumbResize"] * Math.Min(ImageIR.ApercuImage.Width, ImageIR.ApercuImage.Height) / 200;

                    ResizeThumbPolygone resizeThumb = new ResizeThumbPolygone();
                    resizeThumb.Tag = i;
                    resizeThumb.Margin = new Thickness(point.X - dim, point.Y - dim, 0, 0);
                    resizeThumb.Style = style;
                    ((PolygoneContentControlView)FormeVue).ListePointControl.Add(resizeThumb);
                    ((PolygoneContentControlView)FormeVue).CanvasForme.Children.Add(resizeThumb);

                    i++;
                }
            }
            }
            else
            {
                ((PolygoneVideoContentControlView)FormeVue).MoveControl = new MoveThumbPolygoneVideo();
                ((PolygoneVideoContentControlView)FormeVue).MoveControl.DataContext = this;
                if (Application.Current.TryFindResource(typeof(MoveThumbPolygoneVideo)) is Style moveThumbStyle)
                {
                    ((PolygoneVideoContentControlView)FormeVue).MoveControl.Style = moveThumbStyle;
                    ((PolygoneVideoContentControlView)FormeVue).MoveControl.Cursor = Cursors.SizeAll;
                    ((PolygoneVideoContentControlView)FormeVue).CanvasForme.Children.Add(((PolygoneVideoContentControlView)FormeVue).MoveControl);
                }

                int i = 0;
                if (Application.Current.TryFindResource(typeof(ResizeThumbPolygoneVideo)) is Style style)
                {
                    ObservableCollection<Point> polygonePoints = PolygonePoints;
                    foreach (Point point in liste)
                    {
                        if (construction)
                        {
                            polygonePoints.Add(point);
                        }

                        // Same sizing rule as for images, but based on the video frame's width and
                        // height.
                        double dim = (double)Application.Current.Resources["HauteurLargeurThumbResize"] * Math.Min(VideoIRVM.VideoIR.ImagesVideoIR.Width, VideoIRVM.VideoIR.ImagesVideoIR.Height) / 200;

                        ResizeThumbPolygoneVideo resizeThumb = new ResizeThumbPolygoneVideo();
                        resizeThumb.Tag = i;
                        resizeThumb.Margin = new Thickness(point.X - dim, point.Y - dim, 0, 0);
                        resizeThumb.Style = style;
                        ((PolygoneVideoContentControlView)FormeVue).ListePointControl.Add(resizeThumb);
                        ((PolygoneVideoContentControlView)FormeVue).CanvasForme.Children.Add(resizeThumb);

                        i++;
                    }
                }
            }
            
        }

        /// <summary>
        /// Records an Insert action for this polygon in the history of whichever image or video
        /// owns it, for undo and redo.
        /// </summary>
        private void SauvegarderEtat()
        {
            ChangeRepresentationPolylignePolygone ch = new ChangeRepresentationPolylignePolygone();

            ch.Action = ActionType.Insert;
            ch.Forme = this;

            if (imageIR != null)
            {
                this.ImageIR.Historique.InsertObjectforUndoRedo(ch);
            }
            else if (videoIRVM != null)
            {
                this.VideoIRVM.Historique.InsertObjectforUndoRedo(ch);
            }
        }

        #region Inutile
        /// <summary>
        /// Mouse-up does nothing for polygons, because vertices are added on mouse-down.
        /// </summary>
        public override void CreateFormeUp(MouseEventArgs e)
        {

        }

        public override void CreateFormeUpVideo(MouseEventArgs e)
        {
            
        }
        #endregion

        /// <summary>
        /// Rebuilds the visuals of an image polygon whose points already live in the model, such as
        /// one passed to the constructor.
        /// </summary>
        public override void CreerVisuel()
        {
            PositionnementFormeVue();
            GestionNomForme();

            // construction is false because the points already come from the model. The copy into
            // a new PointCollection keeps the thumb loop off the model's own collection.
            AjoutResizeMoveThumb(false, new PointCollection(this.PolygonePoints));

            SauvegarderEtat();

            // Reopens the associated graph when the model marks it as open.
            if (formeModel.GrapheAssocieOuvert)
            {
                DoGenererGraphique(true);
            }
        }

        /// <summary>
        /// Video counterpart of CreerVisuel. There is no graph step.
        /// </summary>
        public override void CreerVisuelVideo()
        {
            PositionnementFormeVueVideo();
            GestionNomForme();

            AjoutResizeMoveThumb(false, new PointCollection(this.PolygonePoints));

            SauvegarderEtat();
        }
    }
}
