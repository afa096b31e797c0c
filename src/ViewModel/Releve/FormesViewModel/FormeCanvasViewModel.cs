/*
 * Attaches to a WPF Canvas and turns its mouse and keyboard events into drawing, finishing and
 * deleting shapes over one host, an IR image view model, an IR video view model or a streaming
 * player view model, depending on which constructor was used. Handlers test the image host first,
 * then video, then streaming, and call the matching Image, Video or Streaming variant of each
 * shape operation. TypeForme holds the selected tool, and the public Forme field holds the shape
 * being drawn between a press, the following moves and the release or right-click that completes
 * it. Completed shapes are passed to the host's AjouterForme. Deletions take the view off the
 * canvas, call SupprimerForme, close any MDI window tied to the shape and can push a Delete record
 * into the host's undo/redo history. createMinMax and createMinMaxVideo build the two marker views
 * whose canvas position and visibility are bound to the host's extreme-temperature points.
 */
using WeldaTix.Model;
using WeldaTix.ViewModel.Converter;
using WeldaTix.ViewModel.HistoriqueActions;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.StreamingViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WPF.MDI;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// Shape-editing controller for one canvas; exactly one of the three host fields is set by its
    /// constructor and the others stay null, which is how every handler picks its branch.
    /// </summary>
    internal class FormeCanvasViewModel : ViewModelBase
    {
        /// <summary>
        /// Canvas the shapes are drawn on; assigned through FormeCanvas, which must happen before
        /// any handler, the TypeForme setter or a delete method runs, because they all dereference
        /// it.
        /// </summary>
        private Canvas formeCanvas;
        /// <summary>
        /// Maximum-temperature marker for the image host, built by createMinMax with this view
        /// model as its DataContext.
        /// </summary>
        private PointMaxContentControlView max;
        private PointMinContentControlView min;

        /// <summary>
        /// Marker pair for the video host; they stay null until createMinMaxVideo is called, since
        /// the video constructor does not build them.
        /// </summary>
        private PointMaxContentVideoControlView maxVideo;
        private PointMinContentVideoControlView minVideo;
        /// <summary>
        /// Tool currently selected; NoneType means a click only clears selection, and the drawing
        /// cases in OnMouseDown act on this value.
        /// </summary>
        private FormesTypes typeForme;
        private int zindexmax;

        /// <summary>
        /// Set to 0 by OnMouseDown for the image host and to 1 for the video host; UnSelectAll uses
        /// it to decide which host's shapes to hide.
        /// </summary>
        private int _type;

        /// <summary>
        /// Shape under construction, or null when no drawing is in progress; while it is non-null
        /// the TypeForme setter ignores new values, so it must be cleared before the tool is reset.
        /// </summary>
        public FormeViewModel Forme;
        private ImageIRViewModel imageIRViewModel;
        private VideoIRViewModel videoIRViewModel;
        private StreamingPlayerViewModel streamingIRViewModel;

        /// <summary>
        /// Assigning a canvas subscribes this view model's five mouse and key handlers to it, so
        /// events on that canvas start flowing into the drawing logic.
        /// </summary>
        public Canvas FormeCanvas
        {
            get => formeCanvas;
            set
            {
                formeCanvas = value;
                // The Preview handler runs in the tunnelling phase, before the MouseDown handler
                // below, which lets a pending ellipse or rectangle be completed before the new
                // press is interpreted.
                formeCanvas.PreviewMouseDown += OnPreviewMouseDown;
                formeCanvas.PreviewKeyDown += OnPreviewKeyDown;
                formeCanvas.MouseUp += OnMouseUp;
                formeCanvas.MouseMove += OnMouseMove;
                formeCanvas.MouseDown += OnMouseDown;
                OnPropertyChanged();
            }
        }

        public PointMaxContentControlView Max
        {
            get => max;
            set => max = value;
        }

        public PointMaxContentVideoControlView MaxVideo
        {
            get => maxVideo;
            set => maxVideo = value;
        }

        public PointMinContentVideoControlView MinVideo
        {
            get => minVideo;
            set => minVideo = value;
        }

        public PointMinContentControlView Min
        {
            get => min;
            set => min = value;
        }

        /// <summary>
        /// Read-only view of _type: 0 after a mouse press on an image host, 1 after one on a video
        /// host.
        /// </summary>
        public int Type => _type;

        public ImageIRViewModel ImageIRViewModel
        {
            get => imageIRViewModel;
            set
            {
                imageIRViewModel = value;
                OnPropertyChanged();
            }
        }

        public VideoIRViewModel VideoIRViewModel
        {
            get => videoIRViewModel;
            set
            {
                videoIRViewModel = value;
                OnPropertyChanged();
            }
        }

        public StreamingPlayerViewModel StreamingPlayerViewModel
        {
            get => streamingIRViewModel;
            set
            {
                streamingIRViewModel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Changing the tool is refused while a shape is in progress (Forme non-null), so a
        /// half-drawn shape cannot be continued with a different tool.
        /// </summary>
        public FormesTypes TypeForme
        {
            get => typeForme;
            set
            {
                if (Forme == null)
                {
                    typeForme = value;
                    OnPropertyChanged();
                    // Focus goes to the canvas so the Delete key is routed to OnPreviewKeyDown
                    // after a tool is picked.
                    formeCanvas.Focus();
                }
            }
        }

        public int Zindexmax
        {
            get => zindexmax;
            set => zindexmax = value;
        }

        /// <summary>
        /// Image-host constructor; it builds the min/max markers at once, so
        /// ImageIRViewModel.ImageIR.ApercuImage must already be available.
        /// </summary>
        public FormeCanvasViewModel(ImageIRViewModel imageIRViewModel)
        {
            typeForme = FormesTypes.NoneType;
            ImageIRViewModel = imageIRViewModel;
            createMinMax();
        }

        /// <summary>
        /// Video-host constructor; it does not build the markers, so createMinMaxVideo has to be
        /// called separately before MaxVideo and MinVideo are used.
        /// </summary>
        public FormeCanvasViewModel(VideoIRViewModel videoIRViewModel)
        {
            typeForme = FormesTypes.NoneType;
            this.videoIRViewModel = videoIRViewModel;
        }

        /// <summary>
        /// Streaming-host constructor; in this mode OnMouseDown only handles the Point tool.
        /// </summary>
        public FormeCanvasViewModel(StreamingPlayerViewModel streamingPlayerViewModel)
        {
            typeForme = FormesTypes.NoneType;
            streamingIRViewModel = streamingPlayerViewModel;
        }

        /// <summary>
        /// Builds the two image markers and binds their Canvas.Left, Canvas.Top and Visibility to
        /// the image host, so they follow TempMaxPoint, TempMinPoint, MaxVisible and MinVisible
        /// without further code here.
        /// </summary>
        public void createMinMax()
        {
            this.max = new PointMaxContentControlView();
            this.max.DataContext = this;
            this.min = new PointMinContentControlView();
            this.min.DataContext = this;
            // Offset taken off each coordinate so the marker is placed relative to the point:
            // resource HauteurLargeurPoint times the smaller image side over 200, minus 0.5; for
            // example with a resource of 2 and a 640×480 preview, 2 × 480 / 200 − 0.5 = 4.3. The
            // resource must be a boxed double, or the cast throws.
            double largeurPoint = (double)System.Windows.Application.Current.Resources["HauteurLargeurPoint"] * Math.Min(this.ImageIRViewModel.ImageIR.ApercuImage.Width, this.ImageIRViewModel.ImageIR.ApercuImage.Height) / (2 * 100) - 0.5;
            // Left and Top bindings pass the negated offset as the MathAdditionConverter
            // parameter, one binding per axis and per marker.
            Binding transMax1 = new Binding("TempMaxPoint.X");
            transMax1.Source = this.imageIRViewModel;
            transMax1.Converter = new MathAdditionConverter();
            transMax1.ConverterParameter = -largeurPoint;
            this.Max.SetBinding(Canvas.LeftProperty, transMax1);
            Binding transMin1 = new Binding("TempMinPoint.X");
            transMin1.Source = this.imageIRViewModel;
            transMin1.Converter = new MathAdditionConverter();
            transMin1.ConverterParameter = -largeurPoint;
            this.Min.SetBinding(Canvas.LeftProperty, transMin1);
            Binding transMax2 = new Binding("TempMaxPoint.Y");
            transMax2.Source = this.imageIRViewModel;
            transMax2.Converter = new MathAdditionConverter();
            transMax2.ConverterParameter = -largeurPoint;
            this.Max.SetBinding(Canvas.TopProperty, transMax2);
            Binding transMin2 = new Binding("TempMinPoint.Y");
            transMin2.Source = this.imageIRViewModel;
            transMin2.Converter = new MathAdditionConverter();
            transMin2.ConverterParameter = -largeurPoint;
            this.Min.SetBinding(Canvas.TopProperty, transMin2);
            // WPF's BooleanToVisibilityConverter maps true to Visible and false to Collapsed, so a
            // hidden marker also takes no layout space.
            Binding bindingMinVisible = new Binding("MinVisible");
            bindingMinVisible.Source = this.imageIRViewModel;
            bindingMinVisible.Converter = new BooleanToVisibilityConverter();
            this.Min.SetBinding(UIElement.VisibilityProperty, bindingMinVisible);
            Binding bindingMaxVisible = new Binding("MaxVisible");
            bindingMaxVisible.Source = this.imageIRViewModel;
            bindingMaxVisible.Converter = new BooleanToVisibilityConverter();
            this.Max.SetBinding(UIElement.VisibilityProperty, bindingMaxVisible);
        }

        /// <summary>
        /// Video counterpart of createMinMax: the same bindings, built against the video host and
        /// sized from VideoIR.ImagesVideoIR instead of the image preview.
        /// </summary>
        public void createMinMaxVideo()
        {
            this.maxVideo = new PointMaxContentVideoControlView();
            this.maxVideo.DataContext = this;
            this.minVideo = new PointMinContentVideoControlView();
            this.minVideo.DataContext = this;
            // Same offset formula as the image markers, using the video frame's smaller side; for
            // example a resource of 2 and a 320×240 frame give 2 × 240 / 200 − 0.5 = 1.9.
            double largeurPoint = (double)System.Windows.Application.Current.Resources["HauteurLargeurPoint"] * Math.Min(this.videoIRViewModel.VideoIR.ImagesVideoIR.Width, this.videoIRViewModel.VideoIR.ImagesVideoIR.Height) / (2 * 100) - 0.5;
            Binding transMax1 = new Binding("TempMaxPoint.X");
            transMax1.Source = this.videoIRViewModel;
            transMax1.Converter = new MathAdditionConverter();
            transMax1.ConverterParameter = -largeurPoint;
            this.MaxVideo.SetBinding(Canvas.LeftProperty, transMax1);
            Binding transMin1 = new Binding("TempMinPoint.X");
            transMin1.Source = this.videoIRViewModel;
            transMin1.Converter = new MathAdditionConverter();
            transMin1.ConverterParameter = -largeurPoint;
            this.MinVideo.SetBinding(Canvas.LeftProperty, transMin1);
            Binding transMax2 = new Binding("TempMaxPoint.Y");
            transMax2.Source = this.videoIRViewModel;
            transMax2.Converter = new MathAdditionConverter();
            transMax2.ConverterParameter = -largeurPoint;
            this.MaxVideo.SetBinding(Canvas.TopProperty, transMax2);
            Binding transMin2 = new Binding("TempMinPoint.Y");
            transMin2.Source = this.videoIRViewModel;
            transMin2.Converter = new MathAdditionConverter();
            transMin2.ConverterParameter = -largeurPoint;
            this.MinVideo.SetBinding(Canvas.TopProperty, transMin2);
            Binding bindingMinVisible = new Binding("MinVisible");
            bindingMinVisible.Source = this.videoIRViewModel;
            bindingMinVisible.Converter = new BooleanToVisibilityConverter();
            this.MinVideo.SetBinding(UIElement.VisibilityProperty, bindingMinVisible);
            Binding bindingMaxVisible = new Binding("MaxVisible");
            bindingMaxVisible.Source = this.videoIRViewModel;
            bindingMaxVisible.Converter = new BooleanToVisibilityConverter();
            this.MaxVideo.SetBinding(UIElement.VisibilityProperty, bindingMaxVisible);
        }

        /// <summary>
        /// Completes an ellipse or rectangle still in progress when a new press arrives, that is
        /// when no left-button release has already run StopForme on it.
        /// </summary>
        protected void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (imageIRViewModel != null)
            {
                formeCanvas.Focus();
                // Forme is cleared before the tool is reset because the TypeForme setter ignores
                // values while Forme is non-null; reversed, the tool would stay on Ellipse or
                // Rectangle.
                if ((TypeForme == FormesTypes.EllipseType || TypeForme == FormesTypes.RectangleType) && Forme != null)
                {
                    Forme.CreateFormeUp(e);
                    imageIRViewModel.AjouterForme(Forme);
                    Forme = null;
                    // With the tool back at NoneType, the MouseDown handler that follows for this
                    // same press takes its NoneType branch and clears the selection.
                    TypeForme = FormesTypes.NoneType;
                }
            }
            else
            {
                formeCanvas.Focus();
                if (TypeForme == FormesTypes.EllipseType || TypeForme == FormesTypes.RectangleType)
                {
                    if (Forme != null)
                    {
                        Forme.CreateFormeUpVideo(e);
                        videoIRViewModel.AjouterForme(Forme);
                        Forme = null;
                        TypeForme = FormesTypes.NoneType;
                    }
                }
            }
        }

        /// <summary>
        /// Starts, extends or completes shapes depending on TypeForme and the button pressed; this
        /// is where Forme is created for each drawing tool.
        /// </summary>
        protected void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            formeCanvas.Focus();
            if (imageIRViewModel != null)
            {
                // Focusing the host's MDI window makes the document being edited the active one.
                imageIRViewModel.MdiChild.Focus();
                _type = 0;
                switch (TypeForme)
                {
                    case FormesTypes.EllipseType:
                        // Ellipse, rectangle and line shapes start only on a left press with no
                        // shape in progress; the move and release handlers then size and complete
                        // them.
                        if (Forme == null && e.LeftButton == MouseButtonState.Pressed)
                        {
                            Forme = new EllipseViewModel(ImageIRViewModel);
                            Forme.CreateFormeDown(e, TypeForme);
                            Forme.CreateFormeContentTemplate();
                        }

                        break;
                    case FormesTypes.RectangleType:
                        if (Forme == null && e.LeftButton == MouseButtonState.Pressed)
                        {
                            Forme = new RectangleViewModel(ImageIRViewModel);
                            Forme.CreateFormeDown(e,
                                TypeForme);
                            Forme.CreateFormeContentTemplate();
                        }

                        break;
                    case FormesTypes.LigneType:
                        if (Forme == null && e.LeftButton == MouseButtonState.Pressed)
                        {
                            Forme = new PolylineViewModel(ImageIRViewModel);
                            Forme.CreateFormeDown(e, TypeForme);
                            Forme.CreateFormeContentTemplate();
                        }

                        break;
                    case FormesTypes.PolylineType:
                        // Polyline and polygon take one vertex per left click, creating the shape
                        // on the first click, and are completed by a right click through
                        // StopForme.
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            if (Forme == null) Forme = new PolylineViewModel(ImageIRViewModel);

                            Forme.CreateFormeDown(e, TypeForme);
                        }
                        else if (e.RightButton == MouseButtonState.Pressed)
                        {
                            if (Forme != null)
                                StopForme();
                        }

                        break;
                    case FormesTypes.PolygoneType:
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            if (Forme == null) Forme = new PolygoneViewModel(ImageIRViewModel);

                            Forme.CreateFormeDown(e,
                                TypeForme);
                        }
                        else if (e.RightButton == MouseButtonState.Pressed)
                        {
                            if (Forme != null)
                                StopForme();
                        }

                        break;
                    case FormesTypes.PointType:
                        // A point is created, added and released in the same click, so Forme is
                        // back to null afterwards and the tool stays on Point for the next click.
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            Forme = new PointViewModel(ImageIRViewModel);
                            Forme.CreateFormeDown(e,
                                TypeForme);
                            // Equals is used because NaN == NaN is false; when the point's mean
                            // temperature is NaN the host's NbPoint counter is decremented.
                            if (Forme.TempMoy.Equals(float.NaN)) ImageIRViewModel.NbPoint--;
                            imageIRViewModel.AjouterForme(Forme);
                            Forme = null;
                        }

                        break;
                    // The Delete tool has no click action on the canvas; a click just returns to
                    // NoneType.
                    case FormesTypes.DeleteType:
                        TypeForme = FormesTypes.NoneType;
                        break;
                    case FormesTypes.NoneType:
                        // A click with no tool hides every shape's edit handles, then has the host
                        // run DoGrandeursPhysiques.
                        UnSelectAll();
                        ImageIRViewModel.DoGrandeursPhysiques();
                        break;
                    case FormesTypes.VernierType:
                        break;
                }
            }
            else if (videoIRViewModel != null)
            {
                videoIRViewModel.MdiChild.Focus();
                _type = 1;
                switch (TypeForme)
                {
                    // Same tool handling as the image branch, but shapes are built against the
                    // video host and use the Video variants of the creation calls.
                    case FormesTypes.EllipseType:
                        if (Forme == null && e.LeftButton == MouseButtonState.Pressed)
                        {
                            Forme = new EllipseViewModel(VideoIRViewModel);
                            Forme.CreateFormeDownVideo(e, TypeForme);
                            Forme.CreateFormeContentTemplate();
                        }

                        break;
                    case FormesTypes.RectangleType:
                        if (Forme == null && e.LeftButton == MouseButtonState.Pressed)
                        {
                            Forme = new RectangleViewModel(VideoIRViewModel);
                            Forme.CreateFormeDownVideo(e,
                                TypeForme);
                            Forme.CreateFormeContentTemplate();
                        }

                        break;
                    case FormesTypes.LigneType:
                        if (Forme == null && e.LeftButton == MouseButtonState.Pressed)
                        {
                            Forme = new PolylineViewModel(VideoIRViewModel);
                            Forme.CreateFormeDownVideo(e, TypeForme);
                            Forme.CreateFormeContentTemplate();
                        }

                        break;
                    case FormesTypes.PolylineType:
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            if (Forme == null) Forme = new PolylineViewModel(VideoIRViewModel);

                            Forme.CreateFormeDownVideo(e, TypeForme);
                        }
                        else if (e.RightButton == MouseButtonState.Pressed)
                        {
                            if (Forme != null)
                                StopFormeVideo();
                        }

                        break;
                    case FormesTypes.PolygoneType:
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            if (Forme == null) Forme = new PolygoneViewModel(VideoIRViewModel);

                            Forme.CreateFormeDownVideo(e,
                                TypeForme);
                        }
                        else if (e.RightButton == MouseButtonState.Pressed)
                        {
                            if (Forme != null)
                                StopFormeVideo();
                        }

                        break;
                    case FormesTypes.PointType:
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            Forme = new PointViewModel(VideoIRViewModel);
                            Forme.CreateFormeDownVideo(e,
                                TypeForme);
                            if (Forme.TempMoy.Equals(float.NaN)) VideoIRViewModel.NbPoint--;
                            videoIRViewModel.AjouterForme(Forme);
                            Forme = null;
                        }

                        break;
                    case FormesTypes.DeleteType:
                        TypeForme = FormesTypes.NoneType;
                        break;
                    case FormesTypes.NoneType:
                        UnSelectAll();
                        VideoIRViewModel.DoGrandeursPhysiques();
                        break;
                    case FormesTypes.VernierType:

                        break;
                }
            }
            else if (streamingIRViewModel != null)
            {
                // A streaming host supports only the Point tool; any other tool is reset to
                // NoneType on the next press.
                switch (TypeForme)
                {
                    case FormesTypes.PointType:
                        // At most two shapes are allowed: with 0 shapes a click adds one and the
                        // tool stays on Point; with 1 a click adds the second, the count reaches 2
                        // and the tool resets; with 2 nothing is added and the tool resets.
                        if (e.LeftButton == MouseButtonState.Pressed && streamingIRViewModel.ListeFormeViewModel.Count < 2)
                        {
                            Forme = new PointViewModel(streamingIRViewModel);
                            Forme.CreateFormeDownStreaming(e,TypeForme);
                            if (Forme.TempMoy.Equals(float.NaN)) streamingIRViewModel.NbPoint--;
                            streamingIRViewModel.AjouterForme(Forme);
                            Forme = null;
                            if (streamingIRViewModel.ListeFormeViewModel.Count < 2)
                            {
                                // This break exits the switch, skipping the tool reset while there
                                // is still room for another point.
                                break;
                            }
                        }
                        TypeForme = FormesTypes.NoneType;
                        break;
                    case FormesTypes.NoneType:
                    case FormesTypes.EllipseType:
                    case FormesTypes.RectangleType:
                    case FormesTypes.LigneType:
                    case FormesTypes.PolylineType:
                    case FormesTypes.PolygoneType:
                    case FormesTypes.VernierType:
                    case FormesTypes.DeleteType:
                    default:
                        TypeForme = FormesTypes.NoneType;
                        break;
                }
            }
        }


        /// <summary>
        /// Completes the image shape held in Forme according to the tool and then clears Forme,
        /// leaving the tool selected; it is called on left release for ellipse, rectangle and line
        /// and on right click for polyline and polygon.
        /// </summary>
        public void StopForme()
        {
            if (Forme != null)
            {
                switch (TypeForme)
                {
                    case FormesTypes.EllipseType:
                    case FormesTypes.RectangleType:
                        // A synthetic MouseEventArgs on the primary mouse with timestamp 0 stands
                        // in for a release event so CreateFormeUp can run outside a real mouse-up.
                        Forme.CreateFormeUp(
                            new MouseEventArgs(Mouse.PrimaryDevice, 0));
                        imageIRViewModel.AjouterForme(Forme);
                        break;
                    case FormesTypes.PolylineType:
                    case FormesTypes.PolygoneType:
                        // CreateFormeContentTemplate reports whether the shape can be kept; on
                        // false the view is removed from the canvas, the shape is dropped from the
                        // host and ImageIR.NbPolyline is decremented.
                        if (Forme.CreateFormeContentTemplate())
                        {
                            imageIRViewModel.AjouterForme(Forme);
                        }
                        else
                        {
                            formeCanvas.Children.Remove(Forme.FormeVue);
                            ImageIRViewModel.SupprimerForme(Forme);
                            imageIRViewModel.ImageIR.NbPolyline--;
                        }

                        break;
                    case FormesTypes.LigneType:
                        if (Forme.CreateFormeContentTemplate())
                        {
                            imageIRViewModel.AjouterForme(Forme);
                        }
                        else
                        {
                            formeCanvas.Children.Remove(Forme.FormeVue);
                            ImageIRViewModel.SupprimerForme(Forme);
                            imageIRViewModel.ImageIR.NbPolyline--;
                        }

                        break;
                }

                // Cleared in every case, including when the tool matched no case, so the next
                // press starts a new shape.
                Forme = null;
            }
        }

        /// <summary>
        /// Video counterpart of StopForme; on a failed polyline, polygon or line it decrements
        /// NbPolyline on the video view model itself rather than on an inner model.
        /// </summary>
        public void StopFormeVideo()
        {
            if (Forme != null)
            {
                switch (TypeForme)
                {
                    case FormesTypes.EllipseType:
                    case FormesTypes.RectangleType:
                        Forme.CreateFormeUpVideo(
                            new MouseEventArgs(Mouse.PrimaryDevice, 0));
                        videoIRViewModel.AjouterForme(Forme);
                        break;
                    case FormesTypes.PolylineType:
                    case FormesTypes.PolygoneType:
                        if (Forme.CreateFormeContentTemplate())
                        {
                            videoIRViewModel.AjouterForme(Forme);
                        }
                        else
                        {
                            formeCanvas.Children.Remove(Forme.FormeVue);
                            VideoIRViewModel.SupprimerForme(Forme);
                            videoIRViewModel.NbPolyline--;
                        }
                        break;
                    case FormesTypes.LigneType:
                        if (Forme.CreateFormeContentTemplate())
                        {
                            videoIRViewModel.AjouterForme(Forme);
                        }
                        else
                        {
                            formeCanvas.Children.Remove(Forme.FormeVue);
                            VideoIRViewModel.SupprimerForme(Forme);
                            videoIRViewModel.NbPolyline--;
                        }

                        break;
                }

                Forme = null;
            }
        }

        /// <summary>
        /// While a shape is in progress, moves are forwarded so the shape can follow the cursor;
        /// the Point, Delete, Vernier and None tools ignore movement.
        /// </summary>
        protected void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (ImageIRViewModel != null)
            {
                if (Forme != null)
                    switch (TypeForme)
                    {
                        case FormesTypes.EllipseType:
                        case FormesTypes.RectangleType:
                        case FormesTypes.LigneType:
                        case FormesTypes.PolylineType:
                        case FormesTypes.PolygoneType:
                            Forme.CreateFormeMove(e);
                            break;
                    }
            }
            else
            {
                if (Forme != null)
                    switch (TypeForme)
                    {
                        case FormesTypes.EllipseType:
                        case FormesTypes.RectangleType:
                        case FormesTypes.LigneType:
                        case FormesTypes.PolylineType:
                        case FormesTypes.PolygoneType:
                            Forme.CreateFormeMoveVideo(e);
                            break;
                    }
            }
        }


        /// <summary>
        /// Only left-button releases complete a shape, and only for ellipse, rectangle and line;
        /// polyline and polygon remain open until a right click.
        /// </summary>
        protected void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ImageIRViewModel != null)
            {
                switch (TypeForme)
                {
                    case FormesTypes.EllipseType:
                    case FormesTypes.RectangleType:
                    case FormesTypes.LigneType:
                        if (e.ChangedButton == MouseButton.Left) StopForme();

                        break;
                }

                // Handled is left false so the release keeps routing to other listeners.
                e.Handled = false;
            }
            else
            {
                switch (TypeForme)
                {
                    case FormesTypes.EllipseType:
                    case FormesTypes.RectangleType:
                    case FormesTypes.LigneType:
                        if (e.ChangedButton == MouseButton.Left) StopFormeVideo();

                        break;
                }

                e.Handled = false;
            }
        }

        /// <summary>
        /// Hides the edit handles of every shape on the host indicated by _type; if _type does not
        /// match the host that is set, nothing is hidden.
        /// </summary>
        public void UnSelectAll()
        {
            if (_type == 0 && imageIRViewModel != null)
                foreach (var forme in imageIRViewModel.ListeFormeViewModel)
                    forme.EditableVisible = Visibility.Hidden;
            else if (_type == 1 && videoIRViewModel != null)
                foreach (var forme in videoIRViewModel.ListeFormeViewModel)
                    forme.EditableVisible = Visibility.Hidden;
            else if (_type == 2 && streamingIRViewModel != null)
                foreach (var forme in streamingIRViewModel.ListeFormeViewModel)
                    forme.EditableVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Deletes every shape of the active host, each with an undo record; each call also tries
        /// to reset the tool to NoneType.
        /// </summary>
        public void DeleteAll()
        {
            if (imageIRViewModel != null)
            {
                // The index runs from Count − 1 down to 0, so removing the entry at i does not
                // shift the entries still to visit.
                for (var i = imageIRViewModel.ListeFormeViewModel.Count - 1; i >= 0; i--)
                    DeleteOne(imageIRViewModel.ListeFormeViewModel[i]);
            }
            else if (videoIRViewModel != null)
            {
                for (var i = videoIRViewModel.ListeFormeViewModel.Count - 1; i >= 0; i--)
                    DeleteOneVideo(videoIRViewModel.ListeFormeViewModel[i]);
            }
            else if (streamingIRViewModel != null)
            {
                for (var i = streamingIRViewModel.ListeFormeViewModel.Count - 1; i >= 0; i--)
                    DeleteOneStreaming(streamingIRViewModel.ListeFormeViewModel[i]);
            }
        }

        /// <summary>
        /// Deletes one image shape: the view leaves the canvas, the shape leaves the host, current
        /// temperatures are refreshed, any MDI window linked to the shape is closed, physical
        /// quantities are recomputed and, if sauvegarderForme is true, a Delete record is pushed
        /// into the image's undo/redo history.
        /// </summary>
        public void DeleteOne(FormeViewModel formeVM,bool sauvegarderForme=true)
        {
            if (formeVM != null)
            {
                formeCanvas.Children.Remove(formeVM.FormeVue);
                imageIRViewModel.SupprimerForme(formeVM);
                formeVM.ImageIR.MAJTemperaturesActuelles();
                // A shape with its own MDI window has it focused, passed to the host's DoFermer,
                // closed, and passed to the shape's DoFermerGraphique, in that order.
                var mdchild = formeVM.MdiChild;
                if (mdchild != null)
                {
                    mdchild.Focus();
                    formeVM.ImageIR.MainViewModel.RelViewModel.GestionImageEtVideoViewModel.DoFermer(mdchild,
                        new RoutedEventArgs());
                    mdchild.Close();
                    formeVM.DoFermerGraphique(mdchild, new RoutedEventArgs());
                }

                ImageIRViewModel.DoGrandeursPhysiques();
                // Passing false removes the shape without creating a history record.
                if (sauvegarderForme)
                {
                    // Ellipses and rectangles share one change type and polylines and polygons
                    // another; each record carries ActionType.Delete and the deleted shape.
                    if (formeVM is EllipseViewModel ellipseDel)
                    {
                        var change = new ChangeRepresentationRectangleEllipse();
                        change.Action = ActionType.Delete;
                        change.Forme = ellipseDel;
                        formeVM.ImageIR.Historique.InsertObjectforUndoRedo(change);
                    }

                    if (formeVM is RectangleViewModel rectangleDel)
                    {
                        var change = new ChangeRepresentationRectangleEllipse();
                        change.Action = ActionType.Delete;
                        change.Forme = rectangleDel;
                        formeVM.ImageIR.Historique.InsertObjectforUndoRedo(change);
                    }

                    if (formeVM is PolygoneViewModel polygone)
                    {
                        var change = new ChangeRepresentationPolylignePolygone();
                        change.Action = ActionType.Delete;
                        change.Forme = polygone;
                        formeVM.ImageIR.Historique.InsertObjectforUndoRedo(change);
                    }

                    if (formeVM is PolylineViewModel polyline)
                    {
                        var change = new ChangeRepresentationPolylignePolygone();
                        change.Action = ActionType.Delete;
                        change.Forme = polyline;
                        formeVM.ImageIR.Historique.InsertObjectforUndoRedo(change);
                    }

                    if (formeVM is PointViewModel point)
                    {
                        var change = new ChangeRepresentationPoint();
                        change.Action = ActionType.Delete;
                        change.Forme = point;
                        formeVM.ImageIR.Historique.InsertObjectforUndoRedo(change);
                    }
                }
            }

            // Runs even when formeVM is null; the setter applies it only when no shape is in
            // progress.
            TypeForme = FormesTypes.NoneType;
        }

        /// <summary>
        /// Video counterpart of DeleteOne, reaching temperatures, the main view model and the
        /// history through the shape's VideoIRVM.
        /// </summary>
        public void DeleteOneVideo(FormeViewModel formeVM, bool sauvegarderForme = true)
        {
            if (formeVM != null)
            {
                formeCanvas.Children.Remove(formeVM.FormeVue);
                videoIRViewModel.SupprimerForme(formeVM);
                formeVM.VideoIRVM.MAJTemperaturesActuelles();
                var mdchild = formeVM.MdiChild;
                if (mdchild != null)
                {
                    mdchild.Focus();
                    formeVM.VideoIRVM.MainViewModel.RelViewModel.GestionImageEtVideoViewModel.DoFermer(mdchild,
                        new RoutedEventArgs());
                    mdchild.Close();
                    formeVM.DoFermerGraphique(mdchild, new RoutedEventArgs());
                }
                VideoIRViewModel.DoGrandeursPhysiques();
                if (sauvegarderForme)
                {
                    if (formeVM is EllipseViewModel ellipseDel)
                    {
                        var change = new ChangeRepresentationRectangleEllipse();
                        change.Action = ActionType.Delete;
                        change.Forme = ellipseDel;
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(change);
                    }

                    if (formeVM is RectangleViewModel rectangleDel)
                    {
                        var change = new ChangeRepresentationRectangleEllipse();
                        change.Action = ActionType.Delete;
                        change.Forme = rectangleDel;
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(change);
                    }

                    if (formeVM is PolygoneViewModel polygone)
                    {
                        var change = new ChangeRepresentationPolylignePolygone();
                        change.Action = ActionType.Delete;
                        change.Forme = polygone;
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(change);
                    }

                    if (formeVM is PolylineViewModel polyline)
                    {
                        var change = new ChangeRepresentationPolylignePolygone();
                        change.Action = ActionType.Delete;
                        change.Forme = polyline;
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(change);
                    }

                    if (formeVM is PointViewModel point)
                    {
                        var change = new ChangeRepresentationPoint();
                        change.Action = ActionType.Delete;
                        change.Forme = point;
                        formeVM.VideoIRVM.Historique.InsertObjectforUndoRedo(change);
                    }
                }
            }

            TypeForme = FormesTypes.NoneType;
        }

        /// <summary>
        /// Streaming counterpart of DeleteOne; it refreshes the player with MiseAJoursDeTout and
        /// records history only for points, the one shape type the streaming host creates here.
        /// </summary>
        public void DeleteOneStreaming(FormeViewModel formeVM, bool sauvegarderForme = true)
        {
            if (formeVM != null)
            {
                formeCanvas.Children.Remove(formeVM.FormeVue);
                streamingIRViewModel.SupprimerForme(formeVM);
                formeVM.StreamingPlayerVM.MiseAJoursDeTout();
                var mdchild = formeVM.MdiChild;
                if (mdchild != null)
                {
                    mdchild.Focus();
                    formeVM.StreamingPlayerVM.MainViewModel.RelViewModel.GestionImageEtVideoViewModel.DoFermer(mdchild,
                        new RoutedEventArgs());
                    mdchild.Close();
                    formeVM.DoFermerGraphique(mdchild, new RoutedEventArgs());
                }

                streamingIRViewModel.DoGrandeursPhysiques();
                if (sauvegarderForme)
                {
                    if (formeVM is PointViewModel point)
                    {
                        var change = new ChangeRepresentationPoint();
                        change.Action = ActionType.Delete;
                        change.Forme = point;
                        formeVM.StreamingPlayerVM.Historique.InsertObjectforUndoRedo(change);
                    }
                }
            }

            TypeForme = FormesTypes.NoneType;
        }

        /// <summary>
        /// Adds an existing shape's view to the canvas and registers it with the image host; this
        /// is the reverse of the removal done by DeleteOne.
        /// </summary>
        public void OpenOne(FormeViewModel forme)
        {
            formeCanvas.Children.Add(forme.FormeVue);
            imageIRViewModel.AjouterForme(forme);
        }

        /// <summary>
        /// Same as OpenOne for the video host.
        /// </summary>
        public void OpenOneVideo(FormeViewModel forme)
        {
            formeCanvas.Children.Add(forme.FormeVue);
            videoIRViewModel.AjouterForme(forme);
        }

        /// <summary>
        /// Same as OpenOne for the streaming host.
        /// </summary>
        public void OpenOneStreaming(FormeViewModel forme)
        {
            formeCanvas.Children.Add(forme.FormeVue);
            streamingIRViewModel.AjouterForme(forme);
        }

        /// <summary>
        /// The Delete key removes every shape whose edit handles are visible, that is the currently
        /// selected ones, on whichever host is set.
        /// </summary>
        protected void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (imageIRViewModel != null)
                {
                    // The index runs backwards so that removing the shape at i leaves the indices
                    // of the shapes still to check unchanged.
                    for (var i = imageIRViewModel.ListeFormeViewModel.Count - 1; i >= 0; i--)
                        if (imageIRViewModel.ListeFormeViewModel[i].EditableVisible == Visibility.Visible)
                        {
                            // The shape's MDI window is closed here before DeleteOne runs, using
                            // the same focus, DoFermer, Close and DoFermerGraphique sequence.
                            var mdchild = imageIRViewModel.ListeFormeViewModel[i].MdiChild;
                            if (mdchild != null)
                            {
                                mdchild.Focus();
                                imageIRViewModel.ListeFormeViewModel[i].ImageIR.MainViewModel.RelViewModel
                                    .GestionImageEtVideoViewModel.DoFermer(mdchild, new RoutedEventArgs());
                                mdchild.Close();
                                imageIRViewModel.ListeFormeViewModel[i].DoFermerGraphique(
                                    mdchild, new RoutedEventArgs());
                            }

                            DeleteOne(imageIRViewModel.ListeFormeViewModel[i]);
                        }
                }
                else if (videoIRViewModel != null)
                {
                    for (var i = videoIRViewModel.ListeFormeViewModel.Count - 1; i >= 0; i--)
                        if (videoIRViewModel.ListeFormeViewModel[i].EditableVisible == Visibility.Visible)
                        {
                            var mdchild = videoIRViewModel.ListeFormeViewModel[i].MdiChild;
                            if (mdchild != null)
                            {
                                mdchild.Focus();
                                videoIRViewModel.ListeFormeViewModel[i].VideoIRVM.MainViewModel.RelViewModel
                                    .GestionImageEtVideoViewModel.DoFermer(mdchild, new RoutedEventArgs());
                                mdchild.Close();
                                videoIRViewModel.ListeFormeViewModel[i].DoFermerGraphique(
                                    mdchild, new RoutedEventArgs());
                            }

                            DeleteOneVideo(videoIRViewModel.ListeFormeViewModel[i]);
                        }
                }
                else if (streamingIRViewModel != null)
                {
                    for (var i = streamingIRViewModel.ListeFormeViewModel.Count - 1; i >= 0; i--)
                        if (streamingIRViewModel.ListeFormeViewModel[i].EditableVisible == Visibility.Visible)
                        {
                            // In streaming mode the window is focused, passed to DoFermer and
                            // closed here, and DoFermerGraphique is left to DeleteOneStreaming.
                            var mdchild = streamingIRViewModel.ListeFormeViewModel[i].MdiChild;
                            if (mdchild != null)
                            {
                                mdchild.Focus();
                                streamingIRViewModel.ListeFormeViewModel[i].StreamingPlayerVM.MainViewModel.RelViewModel
                                    .GestionImageEtVideoViewModel.DoFermer(mdchild, new RoutedEventArgs());
                                mdchild.Close();
                            }

                            DeleteOneStreaming(streamingIRViewModel.ListeFormeViewModel[i]);
                        }
                }
            }
        }

        /// <summary>
        /// Rebuilds the visual of a shape that already exists, with its edit handles hidden; it
        /// does not add the view to the canvas or the shape to a host list.
        /// </summary>
        public void AjouterFormeExistanteAuCanvas(FormeViewModel formeVM)
        {
            formeVM.EditableVisible = Visibility.Hidden;
            // Each type check is separate, so the shape's runtime type decides which CreerVisuel
            // calls run.
            if (imageIRViewModel != null)
            {
                if (formeVM is EllipseViewModel ellipse) ellipse.CreerVisuel();

                if (formeVM is RectangleViewModel rectangle) rectangle.CreerVisuel();

                if (formeVM is PolygoneViewModel polygone) polygone.CreerVisuel();

                if (formeVM is PolylineViewModel polyline) polyline.CreerVisuel();

                if (formeVM is PointViewModel point) point.CreerVisuel();
            }
            else
            {
                if (formeVM is EllipseViewModel ellipse) ellipse.CreerVisuelVideo();

                if (formeVM is RectangleViewModel rectangle) rectangle.CreerVisuelVideo();

                if (formeVM is PolygoneViewModel polygone) polygone.CreerVisuelVideo();

                if (formeVM is PolylineViewModel polyline) polyline.CreerVisuelVideo();

                if (formeVM is PointViewModel point) point.CreerVisuelVideo();
            }
        }
    }
}
