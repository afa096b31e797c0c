/*
 * Manages a point marker placed on an infrared image, an infrared video or a live stream, and
 * keeps its position, name, drawing and temperature readouts in step. Each of the three
 * constructors ties the instance to one host (ImageIR, VideoIRVM or StreamingPlayerVM), builds the
 * matching view, gives a default name and fills the table of displayed properties. A left click on
 * the host canvas stores the clicked position in the model, and then the host's CreerVisuel
 * variant draws the name label and drag thumb, stacks them above earlier shapes and records an
 * insert in the host's undo history. On video hosts, DoGenererGraphique builds an OxyPlot chart of
 * the point's temperature across frames by reading raw values from the video file stream, and
 * MAJGraphiqueTemperatureVideo rebuilds that data later. Setting Point recomputes the covered
 * points and raises the notifications for the derived temperature values.
 */
using Infralution.Localization.Wpf;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using WeldaTix.ViewModel.HistoriqueActions;
using WeldaTix.Model;
using WeldaTix.Model.Formes;
using WeldaTix.Model.Images;
using WeldaTix.View.ReleveView;
using WeldaTix.ViewModel.Converter;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.StreamingViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using WeldaTix.Model.Video;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// View model for a point-shaped measurement. The model is always a PointModel, so the casts of
    /// formeModel below rely on the constructors passing either a new PointModel or an existing one
    /// of that type.
    /// </summary>
    internal class PointViewModel : FormeViewModel
    {
        /// <summary>
        /// Position of the point in canvas coordinates, read from and written to the shared
        /// PointModel.
        /// </summary>
        public Point Point
        {
            get => ((PointModel)formeModel).Point;
            set
            {
                ((PointModel)formeModel).Point = value;
                OnPropertyChanged(nameof(Point));
                // The covered points are recalculated before the notifications below are raised,
                // so any binding that rereads CalculPoints or the temperature values does so after
                // the recalculation.
                CalculPointsRecouvert();
                OnPropertyChanged(nameof(CalculPoints));
                OnPropertyChanged(nameof(TempMin));
                OnPropertyChanged(nameof(TempMax));
                OnPropertyChanged(nameof(TempMoy));
                if (ImageIR != null)
                {
                    // Only an image host keeps a screenshot of its shapes. Flagging it tells that
                    // host that the screenshot no longer matches the new position.
                    ImageIR.ScreenshotImageFormesRefresh = true;
                }
            }
        }

        /// <summary>
        /// Image-host constructor. A null forme creates a fresh PointModel and passes false as the
        /// base's third argument; an existing model passes true.
        /// </summary>
        public PointViewModel(ImageIRViewModel imageIR, FormeModel forme = null) : base(forme == null ? new PointModel() : forme, imageIR, forme != null)
        {
            FormeVue = new PointContentControlView();
            FormeVue.DataContext = this;
            // A default name is given to new points and to loaded points whose name is null or
            // empty. NbPoint is post-incremented, so if the counter is 3 the point becomes "Pt3"
            // and the counter moves to 4.
            if (forme == null || Nom == null || Nom.Length == 0)
            {
                Nom = "Pt" + imageIR.NbPoint++;
            }
            urlIcon = "pack://application:,,,/CamReport;component/Ressources/Icones/Point.png";
            // Fills the property rows using the image host's resource strings.
            CreeListeProprieteAAfficher();
        }

        /// <summary>
        /// Video-host constructor. It follows the same rules as the image one, but uses the video
        /// view and the video's own NbPoint counter.
        /// </summary>
        public PointViewModel(VideoIRViewModel videoIR, FormeModel forme = null) : base(forme == null ? new PointModel() : forme, videoIR, forme != null)
        {
            FormeVue = new PointVideoContentControlView();
            FormeVue.DataContext = this;
            if (forme == null || Nom == null || Nom.Length == 0)
            {
                Nom = "Pt" + videoIR.NbPoint++;
            }
            urlIcon = "pack://application:,,,/CamReport;component/Ressources/Icones/Point.png";
            creeListeProprieteVideoAAfficher();
        }

        /// <summary>
        /// Streaming-host constructor. It follows the same rules, with the streaming view and the
        /// stream's NbPoint counter.
        /// </summary>
        public PointViewModel(StreamingPlayerViewModel streamingIR, FormeModel forme = null) : base(forme == null ? new PointModel() : forme, streamingIR, forme != null)
        {
            FormeVue = new PointStreamingContentControlView();
            FormeVue.DataContext = this;
            if (forme == null || Nom == null || Nom.Length == 0)
            {
                Nom = "Pt" + streamingIR.NbPoint++;
            }
            urlIcon = "pack://application:,,,/CamReport;component/Ressources/Icones/Point.png";
            creeListeProprieteStreamingAAfficher();
        }
        /// <summary>
        /// The temperature-over-frames chart exists only when this point belongs to a video host.
        /// </summary>
        protected override bool CanDoGenererGraphique()
        {
            return VideoIRVM != null;
        }

        /// <summary>
        /// The plot model is built only if none exists yet, so later calls reuse it. If a chart
        /// window is already open it just gets focus instead of a second window being opened.
        /// </summary>
        public override void DoGenererGraphique(bool propertyChanged)
        {
            if (ImageIR != null)
                return;

            if (modelGraphiqueForme == null)
                GenererPlotDistributionTemperature(propertyChanged);

            if (MdiChild == null)
                OuvrirFenetrePlotDistributionTemperature();
            else MdiChild.Focus();
        }

        private void OuvrirFenetrePlotDistributionTemperature()
        {
            // Passes this view model to the host, which opens a child window for its chart.
            VideoIRVM.MainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChildVideoIR(this);
        }

        /// <summary>
        /// Builds or refreshes the chart. A new single-entry list with a blank PlotModel at index 0
        /// is created when there is none, or when propertyChanged is false. When propertyChanged is
        /// true and a model exists, the same PlotModel is reused and only a change notification
        /// tells bindings about it.
        /// </summary>
        public void GenererPlotDistributionTemperature(bool propertyChanged)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            if (modelGraphiqueForme == null || !propertyChanged)
            {
                modelGraphiqueForme = new List<PlotModel>();
                modelGraphiqueForme.Add(null);
                modelGraphiqueForme[0] = new PlotModel();
            }
            // The axes must be added before the data. The series generation and
            // MAJGraphiqueTemperatureVideo both reach into modelGraphiqueForme[0].
            GenererPlotDistributionTemperature_Axes();
            GenererPlotDistributionTemperature_Donnees();

            if (propertyChanged)
                OnPropertyChanged(nameof(ModelGraphiqueForme));

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Adds two linear axes to plot 0. The temperature axis goes in first, so it is Axes[0],
        /// which MAJGraphiqueTemperatureVideo relies on when it retitles it.
        /// </summary>
        private void GenererPlotDistributionTemperature_Axes()
        {
            //// Create the first axis
            var axisTemperature = new LinearAxis();
            // The title joins a localized label with the video host's current temperature unit,
            // for example the label followed by " °C".
            axisTemperature.Title = VideoIRVM.MainViewModel.RmReleve.GetString("TempGraphique") + " °" + videoIRVM.TemperatureUnit.ToString();
            // AbsoluteMinimum 0 stops panning below zero, and MinimumPadding 0 lets the axis start
            // right at the lowest value instead of leaving a margin under it.
            axisTemperature.AbsoluteMinimum = 0.0;
            axisTemperature.MinimumPadding = 0.0;
            // IntervalLength 30 asks OxyPlot for major ticks about 30 device-independent units
            // apart. Zoom is turned off on both axes.
            axisTemperature.IntervalLength = 30;
            axisTemperature.TickStyle = TickStyle.Outside;
            axisTemperature.Position = AxisPosition.Left;
            axisTemperature.MajorGridlineStyle = LineStyle.Solid;
            axisTemperature.MinorGridlineStyle = LineStyle.Dot;
            axisTemperature.IsZoomEnabled = false;
            
            this.modelGraphiqueForme[0].Axes.Add(axisTemperature);

            // Create the second axis
            LinearAxis  axisNumImage = new LinearAxis();
            axisNumImage.Title = VideoIRVM.MainViewModel.RmReleve.GetString("NuméroImage");
            axisNumImage.AbsoluteMinimum = 0.0;
            axisNumImage.MinimumPadding = 0.0;
            axisNumImage.Position = AxisPosition.Bottom;
            axisNumImage.TickStyle = TickStyle.Outside;
            axisNumImage.MajorGridlineStyle = LineStyle.Solid;
            axisNumImage.MinorGridlineStyle = LineStyle.Dot;
            axisNumImage.IsZoomEnabled = false;

            this.modelGraphiqueForme[0].Axes.Add(axisNumImage);
        }

        /// <summary>
        /// Rebuilds the single line series from the video file. Clearing first means repeated calls
        /// replace the data instead of adding to it.
        /// </summary>
        private void GenererPlotDistributionTemperature_Donnees()
        {
            float temperatureK = 0.0f;
            float temperatureC = 0.0f;

            this.modelGraphiqueForme[0].Series.Clear();
            // Nothing is plotted when there are no covered points or when the model's minimum or
            // maximum temperature is NaN. In that case the chart is left with no series at all.
            if (ListePoint.Count > 0 && !Single.IsNaN(formeModel.TempMin) && !Single.IsNaN(formeModel.TempMax))
            {
                var _lineSerie = new LineSeries();
                Temperature temperature;
                for (int i = 0; i < ListePoint.Count; i++)
                {
                    // Only points with X and Y above zero and within the current temperature
                    // matrix are read. X is checked against dimension 1 (columns) and Y against
                    // dimension 0 (rows).
                    if (ListePoint[i].X > 0 && ListePoint[i].Y > 0 && ListePoint[i].X < this.TemperaturesActuelles.GetLength(1) && ListePoint[i].Y < this.TemperaturesActuelles.GetLength(0))
                    {
                        // For each valid point, one value is read per frame, from frame 0 up to
                        // ImageNb - 1.
                        for (int j = 0; j < videoIRVM.VideoIR.ImageNb; j++)
                        {
                            // Byte offset is file header + per-frame header + j whole frames + 4
                            // bytes per pixel at row-major index Y*Width+X. For example, with
                            // HeaderSize 100, HEADER_SIZE 50, ImageSize 1000, Width 10, point
                            // (2,3) and j=1, the offset is 100+50+1000+(3*10+2)*4 = 1278.
                            long positionTemp = videoIRVM.VideoIR.HeaderSize + ImageVideoIR.HEADER_SIZE + j * videoIRVM.VideoIR.ImageSize + (ListePoint[i].Y * videoIRVM.VideoIR.ImagesVideoIR.Width + ListePoint[i].X) * 4;
                            // Reads 4 bytes at that offset from the open video stream and decodes
                            // them as a float into temperatureK.
                            temperatureK = WeldaTix.Model.LectureFichier.ValeurChampFloat(WeldaTix.Model.LectureFichier.getByteTabFromFileStream(videoIRVM.VideoIR.FsVideo, 4, positionTemp), 0, 4, true);
                            // Both values are passed by ref: temperatureC is filled from
                            // temperatureK using the point's current physical quantities.
                            WeldaTix.Model.Images.GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles.GrandeursPhysiquesModel, ref temperatureK, ref temperatureC);
                            temperature = new Temperature((decimal)temperatureC);
                            // Stores the Celsius value per frame whatever the display unit is.
                            // When ListePoint holds several valid points, each later point writes
                            // to the same index j again.
                            videoIRVM.TemperatureGraphique[j] = temperatureC;
                            // The plotted unit comes from the application-wide setting, not from
                            // videoIRVM.TemperatureUnit used in the axis title. A unit other than
                            // C, K or F adds no point.
                            if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.C)
                            {
                                _lineSerie.Points.Add(new DataPoint(j, (double)temperature.Celsius));
                            }
                            else if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.K)
                            {
                                _lineSerie.Points.Add(new DataPoint(j, (double)temperature.Kelvin));
                            }
                            else if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.F)
                            {
                                _lineSerie.Points.Add(new DataPoint(j, (double)temperature.Fahrenheit));
                            }
                        }
                    }
                } 
                // The series is added even if no point passed the bounds check, which leaves an
                // empty line.
                this.modelGraphiqueForme[0].Series.Add(_lineSerie);
            }
        }
        /// <summary>
        /// Fixed default and minimum sizes for the chart window; its content is always a new
        /// GraphiqueFenetreReleveView.
        /// </summary>
        public static void ConfigureMdiChildPoint(ref UIElement contenuMdiChild, out double heightMdiChild, out double widthMdiChild, out double minheightMdiChild, out double minwidthMdiChild)
        {
            heightMdiChild = 250;
            widthMdiChild = 400;
            minheightMdiChild = 140;
            minwidthMdiChild = 140;
            contenuMdiChild = new GraphiqueFenetreReleveView();
        }

        /// <summary>
        /// Refreshes an existing chart, for example after a unit change. modelGraphiqueForme must
        /// already exist, because index 0 and its Axes[0] are read directly.
        /// </summary>
        public override void MAJGraphiqueTemperatureVideo()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            modelGraphiqueForme[0].Axes[0].Title = VideoIRVM.MainViewModel.RmReleve.GetString("TempGraphique") + " °" + videoIRVM.TemperatureUnit.ToString();
            GenererPlotDistributionTemperature_Donnees();
            MAJGraphiqueTemperatureVideo_Annotations(true);
            // InvalidatePlot(true) makes OxyPlot take in the rebuilt series, not just redraw the
            // old ones.
            modelGraphiqueForme[0].InvalidatePlot(true);
            OnPropertyChanged(nameof(ModelGraphiqueForme2));
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Streaming hosts have no chart, so only the temperature readouts are re-notified.
        /// </summary>
        public override void MAJGraphiqueTemperatureStreaming()
        {
            OnPropertyChanged(nameof(TempMax));
            OnPropertyChanged(nameof(TempMin));
            OnPropertyChanged(nameof(TempMoy));
        }
        /// <summary>
        /// A point is created only when the left button goes down on the canvas element itself, not
        /// on a shape above it. The name position is applied in both cases.
        /// </summary>
        public override void CreateFormeDown(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            if (e.Source == ImageIR.FormeCanvasViewModel.FormeCanvas
                && e.LeftButton == MouseButtonState.Pressed)
            {
                CreerVisuelByPoint(e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas));
                e.Handled = true;
            }
            DoChangerPositionNom(Position_Nom);
        }

        public override void CreateFormeDownVideo(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            if (e.Source == VideoIRVM.FormeCanvasViewModel.FormeCanvas
                && e.LeftButton == MouseButtonState.Pressed)
            {
                CreerVisuelByPointVideo(e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas));
                e.Handled = true;
            }
            DoChangerPositionNom(Position_Nom);
        }

        public override void CreateFormeDownStreaming(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            if (e.Source == StreamingPlayerVM.FormeCanvasViewModel.FormeCanvas
                && e.LeftButton == MouseButtonState.Pressed)
            {
                CreerVisuelByPointStreaming(e.GetPosition(StreamingPlayerVM.FormeCanvasViewModel.FormeCanvas));
                e.Handled = true;
            }
            DoChangerPositionNom(Position_Nom);
        }

        /// <summary>
        /// Writes the model directly, skipping the Point setter. The setter runs later in
        /// CreerVisuel, once the view exists.
        /// </summary>
        private void CreerVisuelByPoint(Point point)
        {
            ((PointModel)formeModel).Point = point;
            CreerVisuel();
        }
        private void CreerVisuelByPointVideo(Point point)
        {
            ((PointModel)formeModel).Point = point;
            CreerVisuelVideo();
        }
        private void CreerVisuelByPointStreaming(Point point)
        {
            ((PointModel)formeModel).Point = point;
            CreerVisuelStreaming();
        }

        /// <summary>
        /// Wraps the view's name text block in a styled Border and adds it to the shape's canvas.
        /// The host is tested in order (image, then video, otherwise streaming), and the styles and
        /// view casts are chosen to match.
        /// </summary>
        private Border AjoutDesignNomForme()
        {
            Border contourBorder = new Border();

            if (imageIR != null)
            {
                contourBorder.Style = Application.Current.Resources["ContourNomFormeStyle"] as Style;
                ((PointContentControlView)FormeVue).NomForme.Style = Application.Current.Resources["TextBlockNomFormeStyle"] as Style;
                contourBorder.Child = ((PointContentControlView)FormeVue).NomForme;
                ((PointContentControlView)FormeVue).CanvasForme.Children.Add(contourBorder);
            } 
            else if (videoIRVM != null)
            {
                contourBorder.Style = Application.Current.Resources["ContourNomFormeStyleVideo"] as Style;
                ((PointVideoContentControlView)FormeVue).NomForme.Style = Application.Current.Resources["TextBlockNomFormeStyleVideo"] as Style;
                contourBorder.Child = ((PointVideoContentControlView)FormeVue).NomForme;
                ((PointVideoContentControlView)FormeVue).CanvasForme.Children.Add(contourBorder);
            } 
            else
            {
                contourBorder.Style = Application.Current.Resources["ContourNomFormeStyleVideo"] as Style;
                ((PointStreamingContentControlView)FormeVue).NomForme.Style = Application.Current.Resources["TextBlockNomFormeStyleVideo"] as Style;
                contourBorder.Child = ((PointStreamingContentControlView)FormeVue).NomForme;
                ((PointStreamingContentControlView)FormeVue).CanvasForme.Children.Add(contourBorder);
            }
            
            return contourBorder;
        }
        /// <summary>
        /// Three rows: the temperature (bound to TempMin), emissivity and ambient temperature, each
        /// with its converter. Clearing first keeps repeated calls from duplicating rows.
        /// </summary>
        private void CreeListeProprieteAAfficher()
        {
            listeProprieteAAfficher.Clear();
            listeProprieteAAfficher.Add(new ligneTableau { Path = "TempMin", Nom = ImageIR.MainViewModel.RmReleve.GetString("Temperature"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.Emissivite", Nom = ImageIR.MainViewModel.RmReleve.GetString("Emissivite"), Converter = new EmissiviteConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.TempAmbiante", Nom = ImageIR.MainViewModel.RmReleve.GetString("TempératureAmbiante"), Converter = new TemperatureConverter() });
        }

        /// <summary>
        /// Same rows as for images, with names taken from the video host's resources.
        /// </summary>
        private void creeListeProprieteVideoAAfficher()
        {
            listeProprieteAAfficher.Clear();
            listeProprieteAAfficher.Add(new ligneTableau { Path = "TempMin", Nom = VideoIRVM.MainViewModel.RmReleve.GetString("Temperature"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.Emissivite", Nom = VideoIRVM.MainViewModel.RmReleve.GetString("Emissivite"), Converter = new EmissiviteConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.TempAmbiante", Nom = VideoIRVM.MainViewModel.RmReleve.GetString("TempératureAmbiante"), Converter = new TemperatureConverter() });
        }

        /// <summary>
        /// Same rows again, with names taken from the streaming host's resources.
        /// </summary>
        private void creeListeProprieteStreamingAAfficher()
        {
            listeProprieteAAfficher.Clear();
            listeProprieteAAfficher.Add(new ligneTableau { Path = "TempMin", Nom = StreamingPlayerVM.MainViewModel.RmReleve.GetString("Temperature"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.Emissivite", Nom = StreamingPlayerVM.MainViewModel.RmReleve.GetString("Emissivite"), Converter = new EmissiviteConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.TempAmbiante", Nom = StreamingPlayerVM.MainViewModel.RmReleve.GetString("TempératureAmbiante"), Converter = new TemperatureConverter() });
        }

        /// <summary>
        /// A point is complete on mouse down, so dragging during creation does nothing.
        /// </summary>
        public override void CreateFormeMove(MouseEventArgs e)
        {
            //Empty method
        }

        public override void CreateFormeMoveVideo(MouseEventArgs e)
        {
            //Empty method
        }

        /// <summary>
        /// Draws the point on an image host. The label's Canvas.Left and Top are bound to Point.X
        /// and Point.Y, so it follows every later move; on images it shows NomAvecTemperature, not
        /// just Nom.
        /// </summary>
        public override void CreerVisuel()
        {
            Border contourBorder = AjoutDesignNomForme();
            Binding binding = new Binding("Point.X") { Source = this };
            contourBorder.SetBinding(Canvas.LeftProperty, binding);
            binding = new Binding("Point.Y") { Source = this };
            contourBorder.SetBinding(Canvas.TopProperty, binding);
            binding = new Binding("NomAvecTemperature") { Source = this };
            ((PointContentControlView)FormeVue).NomForme.SetBinding(TextBlock.TextProperty, binding);
            // Assigning through the setter runs the covered-point calculation and raises the
            // temperature notifications for the newly created view.
            this.Point = ((PointModel)formeModel).Point;
            ((PointContentControlView)FormeVue).PointContentControl = new MoveThumbPoint { DataContext = this };
            // The drag thumb is added only when a style for MoveThumbPoint is found in application
            // resources.
            if (Application.Current.TryFindResource(typeof(MoveThumbPoint)) is Style style)
            {
                ((PointContentControlView)FormeVue).PointContentControl.Style = style;
                ((PointContentControlView)FormeVue).PointContentControl.Cursor = Cursors.Hand;
                // Thumb offset scales with the image: HauteurLargeurPoint × min(width, height) /
                // 200. With a resource value of 10 and a 640×480 preview, that is 10×480/200 = 24,
                // so the thumb sits 24 units up and left of the point.
                double largeurContour = (double)Application.Current.Resources["HauteurLargeurPoint"] * Math.Min(ImageIR.ApercuImage.Width, ImageIR.ApercuImage.Height) / 200; ;
                Canvas.SetLeft(((PointContentControlView)FormeVue).PointContentControl, Point.X - largeurContour);
                Canvas.SetTop(((PointContentControlView)FormeVue).PointContentControl, Point.Y - largeurContour);
                Canvas.SetZIndex(((PointContentControlView)FormeVue).PointContentControl, ImageIR.FormeCanvasViewModel.Zindexmax);
                ((PointContentControlView)FormeVue).CanvasForme.Children.Add(((PointContentControlView)FormeVue).PointContentControl);
            }
            ((PointContentControlView)FormeVue).Content = ((PointContentControlView)FormeVue).CanvasForme;
            // The shape's view is pinned at the canvas origin; the label and thumb inside it carry
            // the real coordinates.
            Canvas.SetLeft(FormeVue, 0);
            Canvas.SetTop(FormeVue, 0);
            // The view takes the current top z-index, and the counter is then raised so the next
            // shape stacks above this one.
            Canvas.SetZIndex(FormeVue, ImageIR.FormeCanvasViewModel.Zindexmax);
            ImageIR.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);
            this.ImageIR.FormeCanvasViewModel.Zindexmax++;
            // Clears selection on the host canvas, then shows the edit controls for this point.
            ImageIR.FormeCanvasViewModel.UnSelectAll();
            EditableVisible = Visibility.Visible;
            // Computes the point's physical quantities for the image host.
            DoGrandeursPhysiques(false);
            // An Insert entry for this point goes into the host's history, so the creation can be
            // undone.
            ChangeRepresentationPoint actionRestoreForme = new ChangeRepresentationPoint();
            actionRestoreForme.Action = ActionType.Insert;
            actionRestoreForme.Forme = this;
            ImageIR.Historique.InsertObjectforUndoRedo(actionRestoreForme);
        }

        /// <summary>
        /// Video version of CreerVisuel. The label is bound to the plain Nom, and the thumb's
        /// offset uses the video frame size; otherwise the steps and their order are the same.
        /// </summary>
        public override void CreerVisuelVideo()
        {
            Border contourBorder = AjoutDesignNomForme();
            Binding binding = new Binding("Point.X") { Source = this };
            contourBorder.SetBinding(Canvas.LeftProperty, binding);
            binding = new Binding("Point.Y") { Source = this };
            contourBorder.SetBinding(Canvas.TopProperty, binding);
            binding = new Binding("Nom") { Source = this };
            ((PointVideoContentControlView)FormeVue).NomForme.SetBinding(TextBlock.TextProperty, binding);
            this.Point = ((PointModel)formeModel).Point;
            ((PointVideoContentControlView)FormeVue).PointContentControl = new MoveThumbPointVideo { DataContext = this };
            if (Application.Current.TryFindResource(typeof(MoveThumbPointVideo)) is Style style)
            {
                ((PointVideoContentControlView)FormeVue).PointContentControl.Style = style;
                ((PointVideoContentControlView)FormeVue).PointContentControl.Cursor = Cursors.Hand;
                // Same scaling as for images, but based on the width and height of the video's
                // images.
                double largeurContour = (double)Application.Current.Resources["HauteurLargeurPoint"] * Math.Min(VideoIRVM.VideoIR.ImagesVideoIR.Width, VideoIRVM.VideoIR.ImagesVideoIR.Height) / 200; ;
                Canvas.SetLeft(((PointVideoContentControlView)FormeVue).PointContentControl, Point.X - largeurContour);
                Canvas.SetTop(((PointVideoContentControlView)FormeVue).PointContentControl, Point.Y - largeurContour);
                Canvas.SetZIndex(((PointVideoContentControlView)FormeVue).PointContentControl, VideoIRVM.FormeCanvasViewModel.Zindexmax);
                ((PointVideoContentControlView)FormeVue).CanvasForme.Children.Add(((PointVideoContentControlView)FormeVue).PointContentControl);
            }
            ((PointVideoContentControlView)FormeVue).Content = ((PointVideoContentControlView)FormeVue).CanvasForme;
            Canvas.SetLeft(FormeVue, 0);
            Canvas.SetTop(FormeVue, 0);
            Canvas.SetZIndex(FormeVue, VideoIRVM.FormeCanvasViewModel.Zindexmax);
            VideoIRVM.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);
            this.VideoIRVM.FormeCanvasViewModel.Zindexmax++;
            VideoIRVM.FormeCanvasViewModel.UnSelectAll();
            EditableVisible = Visibility.Visible;
            // Uses the video variant of the physical-quantity calculation.
            DoGrandeursPhysiquesVideo(false);
            ChangeRepresentationPoint actionRestoreForme = new ChangeRepresentationPoint();
            actionRestoreForme.Action = ActionType.Insert;
            actionRestoreForme.Forme = this;
            VideoIRVM.Historique.InsertObjectforUndoRedo(actionRestoreForme);
        }

        /// <summary>
        /// Streaming version of CreerVisuel, with the same steps, using the stream's canvas,
        /// history and z-index counter.
        /// </summary>
        public override void CreerVisuelStreaming()
        {
            Border contourBorder = AjoutDesignNomForme();
            Binding binding = new Binding("Point.X") { Source = this };
            contourBorder.SetBinding(Canvas.LeftProperty, binding);
            binding = new Binding("Point.Y") { Source = this };
            contourBorder.SetBinding(Canvas.TopProperty, binding);
            binding = new Binding("Nom") { Source = this };
            ((PointStreamingContentControlView)FormeVue).NomForme.SetBinding(TextBlock.TextProperty, binding);
            this.Point = ((PointModel)formeModel).Point;
            ((PointStreamingContentControlView)FormeVue).PointContentControl = new MoveThumbPointStreaming { DataContext = this };
            if (Application.Current.TryFindResource(typeof(MoveThumbPointStreaming)) is Style style)
            {
                ((PointStreamingContentControlView)FormeVue).PointContentControl.Style = style;
                ((PointStreamingContentControlView)FormeVue).PointContentControl.Cursor = Cursors.Hand;
                // The offset uses the stream client's LastImage, so a frame must already have
                // arrived when the point is drawn.
                double largeurContour = (double)Application.Current.Resources["HauteurLargeurPoint"] * Math.Min(StreamingPlayerVM.StreamingClient.LastImage.Width, StreamingPlayerVM.StreamingClient.LastImage.Height) / 200; ;
                Canvas.SetLeft(((PointStreamingContentControlView)FormeVue).PointContentControl, Point.X - largeurContour);
                Canvas.SetTop(((PointStreamingContentControlView)FormeVue).PointContentControl, Point.Y - largeurContour);
                Canvas.SetZIndex(((PointStreamingContentControlView)FormeVue).PointContentControl, StreamingPlayerVM.FormeCanvasViewModel.Zindexmax);
                ((PointStreamingContentControlView)FormeVue).CanvasForme.Children.Add(((PointStreamingContentControlView)FormeVue).PointContentControl);
            }
            ((PointStreamingContentControlView)FormeVue).Content = ((PointStreamingContentControlView)FormeVue).CanvasForme;
            Canvas.SetLeft(FormeVue, 0);
            Canvas.SetTop(FormeVue, 0);
            Canvas.SetZIndex(FormeVue, StreamingPlayerVM.FormeCanvasViewModel.Zindexmax);
            StreamingPlayerVM.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);
            this.StreamingPlayerVM.FormeCanvasViewModel.Zindexmax++;
            StreamingPlayerVM.FormeCanvasViewModel.UnSelectAll();
            EditableVisible = Visibility.Visible;
            // Streaming hosts share the video variant of the physical-quantity calculation.
            DoGrandeursPhysiquesVideo(false);
            ChangeRepresentationPoint actionRestoreForme = new ChangeRepresentationPoint();
            actionRestoreForme.Action = ActionType.Insert;
            actionRestoreForme.Forme = this;
            StreamingPlayerVM.Historique.InsertObjectforUndoRedo(actionRestoreForme);
        }
    }
}
