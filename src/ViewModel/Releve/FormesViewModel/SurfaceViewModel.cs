/*
 * Drives the charts and the mouse drawing for an area shape, ellipse or rectangle, placed on an
 * infrared image or an infrared video. For an image, the temperatures of the pixels in ListePoint
 * are split into nbBars bars. Each bar is coloured with the image palette at its centre
 * temperature, and the histogram is built twice: in modelGraphiqueForme for the shape's window and
 * in modelGraphiqueRapport with separate axis keys. For a video, every frame is read from the file
 * stream, and the min, max or mean over the same pixels is converted and plotted as one point per
 * frame. PropertyChangedFunction, hooked up in both constructors, refreshes the data, the end
 * labels or just the colours when a watched property name is raised. Drawing runs as Down, Move
 * and then Up, or their Video twins: Down adds the view and sets dragStartPoint, Move resizes from
 * it, and Up fixes the size, computes physical quantities and records an undo entry.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using WeldaTix.Model;
using WeldaTix.Model.Formes;
using WeldaTix.Model.Images;
using WeldaTix.View.ReleveView;
using WeldaTix.ViewModel.Converter;
using WeldaTix.ViewModel.HistoriqueActions;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using WeldaTix.Model;
using WeldaTix.Model.Video;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// The creation code casts this to EllipseViewModel or RectangleViewModel according to the
    /// requested shape type, so the instance must be of the matching type for that path.
    /// </summary>
    [Serializable]
    class SurfaceViewModel : FormeViewModel
    {
        #region attributs & propriétés

        /// <summary>
        /// Canvas position where the button went down, set by CreateFormeDown or
        /// CreateFormeDownVideo and used by the Move methods as the fixed corner of the rubber-band
        /// rectangle.
        /// </summary>
        private Point dragStartPoint;

        /// <summary>
        /// Number of histogram bars for image shapes; changing it rebuilds both histograms, axes
        /// included, because the category label count depends on it.
        /// </summary>
        public int NbBars
        {
            // Nombre de données max/min si dépassement
            get { return nbBars; }
            set
            {
                // Clamped into [nbBarsMin, nbBarsMax]: 0 becomes 1, 250 becomes 200, 80 is kept.
                if (value >= this.nbBarsMax)
                    nbBars = nbBarsMax;
                else if (value <= this.nbBarsMin)
                    nbBars = nbBarsMin;
                else
                    nbBars = value;

                // Passing true reuses the existing PlotModel objects when they exist, clearing and
                // refilling them rather than replacing the instances. Both builders read ImageIR,
                // which matches ChangerNbBars being Visible only when imageIR is set.
                GenererPlotHistogrammeTemperature(true);
                GenererPlotHistogrammeTemperatureRapport(true);
                // InvalidatePlot(true) tells OxyPlot the data changed so it recomputes before
                // redrawing.
                modelGraphiqueForme[0].InvalidatePlot(true);
                modelGraphiqueRapport[0].InvalidatePlot(true);
                OnPropertyChanged(nameof(NbBars));
            }
        }

        /// <summary>
        /// Bar count used until NbBars is assigned.
        /// </summary>
        private int nbBars = 50;
        private int nbBarsMin = 1;
        private int nbBarsMax = 200;

        /// <summary>
        /// Visible only for image shapes; video shapes plot a per-frame line instead of a
        /// histogram, so a bar count means nothing for them.
        /// </summary>
        public Visibility ChangerNbBars
        {
            get
            {
                if (imageIR != null)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        #endregion

        /// <summary>
        /// Subscribes the same handler to this shape and to its image, so a watched name raised by
        /// either source refreshes the charts. The two notifications push the initial name texts to
        /// bound views.
        /// </summary>
        public SurfaceViewModel(FormeModel forme, ImageIRViewModel imageIR, bool formeModelDejaCree = false) : base(forme, imageIR, formeModelDejaCree)
        {
            this.PropertyChanged += new PropertyChangedEventHandler(PropertyChangedFunction);
            ImageIR.PropertyChanged += new PropertyChangedEventHandler(PropertyChangedFunction);

            OnPropertyChanged(nameof(Nom));
            OnPropertyChanged(nameof(NomAvecTemperature));
        }

        /// <summary>
        /// Video variant: the handler is hooked to the video view model instead, and only Nom is
        /// raised at construction.
        /// </summary>
        public SurfaceViewModel(FormeModel forme, VideoIRViewModel videoIR, bool formeModelDejaCree = false) : base(forme, videoIR, formeModelDejaCree)
        {
            this.PropertyChanged += new PropertyChangedEventHandler(PropertyChangedFunction);
            VideoIRVM.PropertyChanged += new PropertyChangedEventHandler(PropertyChangedFunction);

            OnPropertyChanged(nameof(Nom));
        }

        /// <summary>
        /// Dispatches on the property name alone, without looking at the sender, so the same name
        /// coming from the shape or from its image or video triggers the same refresh. Each chart
        /// is touched only once its model exists.
        /// </summary>
        private void PropertyChangedFunction(object sender, PropertyChangedEventArgs e)
        {
            if (modelGraphiqueForme != null)
            {
                if (imageIR != null)
                {
                    // Data-bearing properties: the bands are recounted and the end labels
                    // rewritten to the new min and max.
                    if (e.PropertyName.Equals(nameof(CalculPoints)) || e.PropertyName.Equals(nameof(TemperaturesActuelles)) || e.PropertyName.Equals(nameof(TempMoy)))
                    {
                        MAJGraphiqueTemperature();
                    }
                    // A palette change only alters colours, so the bar values are kept and just
                    // recoloured.
                    if (e.PropertyName.Equals("BitmapPalette"))
                    {
                        MAJGraphiqueTemperature_CouleursUniquement();
                    }
                }
                // For a video, only this checkbox name triggers a rebuild here; the rebuild itself
                // reads both checkbox states.
                if (VideoIRVM != null)
                {
                    if (e.PropertyName.Equals(nameof(IsChecked_CheckBoxMax)))
                        MAJGraphiqueTemperatureVideo();
                }
            }
            // The report chart follows the same rules independently of the window chart; video
            // shapes get no report update from this handler.
            if (modelGraphiqueRapport != null)
            {
                if (imageIR != null)
                {
                    if (e.PropertyName.Equals(nameof(CalculPoints)) || e.PropertyName.Equals(nameof(TemperaturesActuelles)) || e.PropertyName.Equals(nameof(TempMoy)))
                    {
                        MAJGraphiqueTemperatureRapport();
                    }
                    if (e.PropertyName.Equals("BitmapPalette"))
                    {
                        MAJGraphiqueTemperatureRapport_CouleursUniquement();
                    }
                }
            }
        }

        #region méthodes

        /// <summary>
        /// dit si le graphique peut être généré
        /// </summary>
        protected override bool CanDoGenererGraphique() => formeModel != null && ListePoint != null && ListePoint.Count > 0;

        /// <summary>
        /// Appelle les fonctions liées à la création du graphiques
        /// </summary>
        public override void DoGenererGraphique(bool propertyChanged)
        {
            // Image shapes get the histogram, video shapes the per-frame distribution. Models are
            // built only when none exists yet; later calls reuse them and just bring the window
            // back.
            if (ImageIR != null)
            {
                // Both the window and report histograms are built together here, each with its own
                // PlotModel.
                if (modelGraphiqueForme == null)
                {
                    GenererPlotHistogrammeTemperature(propertyChanged);
                    GenererPlotHistogrammeTemperatureRapport(propertyChanged);
                }
                // With no window open for this shape one is opened; otherwise the existing one is
                // focused instead of opening a duplicate.
                if (MdiChild == null)
                {
                    OuvrirFenetrePlotHistogrammeTemperature();
                }
                else
                {
                    MdiChild.Focus();
                }
            }
            else
            {
                if (modelGraphiqueForme == null)
                    GenererPlotDistributionTemperature(propertyChanged);
                if (MdiChild == null)
                {
                    OuvrirFenetrePlotDistributionTemperature();
                }
                else
                {
                    MdiChild.Focus();
                }
            }
        }

        /// <summary>
        /// Ouvre la fenêtre de base pour la forme surface
        /// avec la représentation sous forme d'histogramme
        /// </summary>
        private void OuvrirFenetrePlotHistogrammeTemperature()
        {
            // Window creation is handed to the shared image/video manager of the image's main view
            // model, passing this shape.
            ImageIR.MainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChild(this);
        }

        /// <summary>
        /// Ouvre la fenêtre de base pour la forme surface
        /// avec la représentation de la distribution de la température
        /// </summary>
        private void OuvrirFenetrePlotDistributionTemperature()
        {
            // Same hand-off for a video shape, through the video window opener.
            VideoIRVM.MainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChildVideoIR(this);
        }

        /// <summary>
        /// Configure la vue de la boite de dialogue pour le graphique de la surface
        /// </summary>
        public static void ConfigureMdiChildSurface(ref UIElement contenuMdiChild, out double heightMdiChild, out double widthMdiChild, out double minheightMdiChild, out double minwidthMdiChild)
        {
            // Default window of 400 x 250 that may shrink to 140 x 140; whatever contenuMdiChild
            // held is replaced by a new graph view.
            heightMdiChild = 250;
            widthMdiChild = 400;
            minheightMdiChild = 140;
            minwidthMdiChild = 140;
            contenuMdiChild = new GraphiqueFenetreReleveView();
        }

        #region histogramme de la température

        /// <summary>
        /// Builds the window histogram for an image shape. With no model yet or with
        /// propertyChanged false, a new list with a new PlotModel replaces the old one; with true,
        /// the existing PlotModel is kept, its axes and series are cleared and refilled, and
        /// ModelGraphiqueForme2 is announced.
        /// </summary>
        public void GenererPlotHistogrammeTemperature(bool propertyChanged)
        {
            // Wait cursor for the duration of the counting, reset at the end.
            Mouse.OverrideCursor = Cursors.Wait;

            // Initialisation du graphique
            if (this.modelGraphiqueForme == null || !propertyChanged)
            {
                // One-element list; slot 0 is the only one this class ever reads or writes.
                this.modelGraphiqueForme = new System.Collections.Generic.List<PlotModel>
                {
                    null
                };
                this.modelGraphiqueForme[0] = new PlotModel();
            }

            // Axes go first because the bar series refers to them by their keys Temp and Data.
            GenererPlotHistogrammeTemperature_Axes();
            GenererPlotHistogrammeTemperature_Donnees();

            if (propertyChanged)
                OnPropertyChanged(nameof(ModelGraphiqueForme2));
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Category axis with one label per bar: the first shows TempMin, the last TempMax, and the
        /// ones between are blank, so 50 bars give 50 labels. The value axis starts at 0 and is in
        /// percent.
        /// </summary>
        private void GenererPlotHistogrammeTemperature_Axes()
        {
            // Effacement des axes précédents
            modelGraphiqueForme[0].Axes.Clear();
            // Axe des températures
            CategoryAxis axeTemperature = new CategoryAxis()
            {
                Title = ImageIR.MainViewModel.RmReleve.GetString("Températures"),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                GapWidth = 0,
                TickStyle = TickStyle.None,
                Position = AxisPosition.Bottom,
                IsZoomEnabled = false,        // Interdit le zoom sur l'axe des x
                Key = "Temp"
            };
            // Labels go through the converter with invariant culture, so their format does not
            // depend on the system locale.
            TemperatureConverter temperatureConverter = new TemperatureConverter();
            axeTemperature.Labels.Add(temperatureConverter.Convert(this.formeModel.TempMin, null, 2, CultureInfo.InvariantCulture).ToString());
            // Blank labels keep one category per bar so bars and categories line up while only the
            // two ends are labelled.
            for (int i = 1; i < nbBars - 1; i++)
            {
                axeTemperature.Labels.Add("");
            }
            axeTemperature.Labels.Add(temperatureConverter.Convert(this.formeModel.TempMax, null, 2, CultureInfo.InvariantCulture).ToString());
            modelGraphiqueForme[0].Axes.Add(axeTemperature);

            // Axe du pourcentage de données
            LinearAxis axeData = new LinearAxis()
            {
                Title = "%",
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                Position = AxisPosition.Left,
                TickStyle = TickStyle.Outside,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                IsZoomEnabled = false,
                Key = "Data"
            };
            modelGraphiqueForme[0].Axes.Add(axeData);
        }

        /// <summary>
        /// Counts how many shape pixels fall into each of nbBars equal temperature bands between
        /// TempMin and TempMax, colours each band, and turns the counts into percentages of
        /// ListePoint.Count.
        /// </summary>
        private void GenererPlotHistogrammeTemperature_Donnees()
        {
            // Effacement des séries précédentes
            modelGraphiqueForme[0].Series.Clear();
            // Création de la série
            if (ListePoint.Count > 0 && this.formeModel.TempMin != this.formeModel.TempMax && !Single.IsNaN(this.formeModel.TempMin) && !Single.IsNaN(this.formeModel.TempMax))
            {
                BarSeries binSeries = new BarSeries() { XAxisKey = "Data", YAxisKey = "Temp" };
                // Répartition des points dans les différentes bandes de températures
                System.Collections.Generic.List<BarItem> barItems = new System.Collections.Generic.List<BarItem>();
                // Every band starts at zero so empty bands still appear as zero-height bars.
                for (int i = 0; i < nbBars; i++)
                {
                    barItems.Add(new BarItem { Value = 0 });
                }
                foreach (PointInt point in ListePoint)
                {
                    // Band = truncate((T - TempMin) * nbBars / (TempMax - TempMin)). With TempMin
                    // 20, TempMax 30 and 50 bars, T = 25 gives 5 * 50 / 10 = 25, and T = 30 gives
                    // 50.
                    int indexBarItem = (int)((TemperaturesActuelles[point.Y, point.X] - TempMin) * nbBars / (TempMax - TempMin));
                    // Only T equal to TempMax reaches nbBars; it is folded into the last band so
                    // the maximum is counted instead of indexing past the end.
                    indexBarItem = indexBarItem == nbBars ? indexBarItem - 1 : indexBarItem;
                    barItems[indexBarItem].Value++;
                }
                // Enregistrement des données pour la visualisation
                int index = 0;
                foreach (BarItem barItem in barItems)
                {
                    // Band centre used for the colour: with the numbers above, each band is 0.2
                    // wide, so band 0 covers 20 to 20.2 and gets 20.1.
                    float temp = (TempMax - TempMin) / nbBars * (index + 0.5f) + TempMin;
                    // Colour comes from the image's current palette, bounds and isotherm settings,
                    // so each bar matches how its temperature is drawn on the image.
                    barItem.Color = Palette.ConvertCouleurToOxyColor(
                        ImageIR.Palettes.CouleurTemperaturePalette(ImageIR.TempMin,
                            ImageIR.TempMax,
                            ImageIR.BorneInfPalette,
                            ImageIR.BorneSupPalette,
                            temp,
                            ImageIR.NumeroPalette,
                            ImageIR.IsothermeMin,
                            ImageIR.IsothermeMax,
                            ImageIR.IsothermeOpacity,
                            ImageIR.IsothermeColor));
                    // Count to percentage: 10 pixels out of 200 gives 5.
                    barItem.Value = barItem.Value / ListePoint.Count * 100;
                    binSeries.Items.Add(barItem);
                    index++;
                }
                modelGraphiqueForme[0].Series.Add(binSeries);
            }
        }

        #endregion

        #region distribution de la température

        /// <summary>
        /// Builds the video chart with one line point per frame. It uses the same PlotModel reuse
        /// rule as the histogram, then refreshes the annotations through
        /// MAJGraphiqueTemperatureVideo_Annotations.
        /// </summary>
        public void GenererPlotDistributionTemperature(bool propertyChanged)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // Initialisation du graphique
            if (this.modelGraphiqueForme == null || !propertyChanged)
            {
                this.modelGraphiqueForme = new System.Collections.Generic.List<PlotModel>
                {
                    null
                };
                this.modelGraphiqueForme[0] = new PlotModel();
            }

            GenererPlotDistributionTemperature_Axes();
            GenererPlotDistributionTemperature_Donnees();
            MAJGraphiqueTemperatureVideo_Annotations(true);

            // This builder announces ModelGraphiqueForme, whereas the image histogram and the
            // video refresh path announce ModelGraphiqueForme2.
            if (propertyChanged)
                OnPropertyChanged(nameof(ModelGraphiqueForme));
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Création des axes du graphique de distribution de température
        /// </summary>
        private void GenererPlotDistributionTemperature_Axes()
        {
            // Axe des températures
            LinearAxis axeTemperatures = new LinearAxis
            {
                Title = VideoIRVM.MainViewModel.RmReleve.GetString("TempGraphique") + " °" + videoIRVM.TemperatureUnit.ToString(),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                IntervalLength = 30,
                TickStyle = TickStyle.Outside,
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                IsZoomEnabled = false
            };
            // The title carries the unit from videoIRVM. MAJGraphiqueTemperatureVideo later
            // rewrites it through Axes[0], which relies on this axis being added first.
            modelGraphiqueForme[0].Axes.Add(axeTemperatures);

            // Axe des numéros d'images
            LinearAxis axeNumeroImages = new LinearAxis
            {
                Title = VideoIRVM.MainViewModel.RmReleve.GetString("NuméroImage"),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                Position = AxisPosition.Bottom,
                TickStyle = TickStyle.Outside,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                IsZoomEnabled = false
            };
            // Horizontal axis is the frame index, used as X by the line series.
            modelGraphiqueForme[0].Axes.Add(axeNumeroImages);
        }

        /// <summary>
        /// Reads every frame from the video file stream and picks out the raw value of each shape
        /// pixel. It reduces them to min, max and mean, converts the selected one, stores it in
        /// TemperatureGraphique and appends (frame index, value in the app-wide unit) to the line.
        /// </summary>
        private void GenererPlotDistributionTemperature_Donnees()
        {
            // Effacement des séries précédentes
            modelGraphiqueForme[0].Series.Clear();
            // Création de la série
            float tMax = 0;
            float tMin = 0;
            float tMoy = 0;
            float temperature = 0;
            // One slot per shape pixel, reused from frame to frame.
            float[] temp = new float[ListePoint.Count];
            // Byte size of one frame's pixel block at 4 bytes per pixel: 320 x 240 gives 307200.
            var frameSize = VideoIRVM.VideoIR.ImagesVideoIR.Width * VideoIRVM.VideoIR.ImagesVideoIR.Height * 4;
            // Unlike the histogram, equal min and max are accepted here; only an empty point list
            // or NaN bounds leave the chart without a series.
            if (ListePoint.Count > 0 && !Single.IsNaN(this.formeModel.TempMin) && !Single.IsNaN(this.formeModel.TempMax))
            {
                var ligneIB = new LineSeries();
                // Calcul de la température de chaque image
                for (int i = 0; i < VideoIRVM.VideoIR.ImageNb; i++)
                {
                    // Frame i starts after the file header and the per-image header, with a stride
                    // of ImageSize per frame.
                    long position = VideoIRVM.VideoIR.HeaderSize + ImageVideoIR.HEADER_SIZE + i * VideoIRVM.VideoIR.ImageSize;

                    byte[] tab = LectureFichier.getByteTabFromFileStream(VideoIRVM.VideoIR.FsVideo, frameSize, position);

                    for (int index = 0; index < ListePoint.Count; index++)
                    {
                        // Points outside the frame, including the (-1, -1) entries that the
                        // annotation method marks, are skipped; their slot is not rewritten for
                        // this frame and holds the previous frame's value, or 0 on the first.
                        if (ListePoint[index].X >= 0 && ListePoint[index].Y >= 0 && ListePoint[index].X < VideoIRVM.VideoIR.ImagesVideoIR.Width && ListePoint[index].Y < VideoIRVM.VideoIR.ImagesVideoIR.Height)
                        {
                            // Row-major offset of 4-byte floats: pixel X 10, Y 2 in a 320-wide
                            // frame sits at (2 * 320 + 10) * 4 = 2600.
                            temp[index] = LectureFichier.ValeurChampFloat(tab, (ListePoint[index].Y * VideoIRVM.VideoIR.ImagesVideoIR.Width + ListePoint[index].X) * 4, 4, true);
                        }
                    }

                    // Reduces the ListePoint.Count values to max, min and mean through the refs.
                    MinMaxMoyForme(temp, ref tMax, ref tMin, ref tMoy, ListePoint.Count);

                    // Neither box checked plots the mean.
                    if (IsChecked_CheckBoxMax)
                    {
                        // Max wins when both boxes are checked; the selected raw value is turned
                        // into a temperature using the current physical quantities.
                        WeldaTix.Model.Images.GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles.GrandeursPhysiquesModel, ref tMax, ref temperature);
                    }
                    else if (IsChecked_CheckBoxMin)
                    {
                        WeldaTix.Model.Images.GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles.GrandeursPhysiquesModel, ref tMin, ref temperature);
                    }
                    else
                    {
                        WeldaTix.Model.Images.GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles.GrandeursPhysiquesModel, ref tMoy, ref temperature);
                    }

                    // Enregistrement des données pour la visualisation
                    Temperature measuredTemp = new Temperature((decimal)temperature);
                    // The value is stored before any unit conversion, indexed by frame number.
                    videoIRVM.TemperatureGraphique[i] = temperature;
                    // The plotted value follows the app-wide unit; a unit other than C, K or F
                    // adds no point for that frame.
                    if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.C)
                    {
                        ligneIB.Points.Add(new DataPoint(i, (double)measuredTemp.Celsius));
                    }
                    else if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.K)
                    {
                        ligneIB.Points.Add(new DataPoint(i, (double)measuredTemp.Kelvin));
                    }
                    else if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.F)
                    {
                        ligneIB.Points.Add(new DataPoint(i, (double)measuredTemp.Fahrenheit));
                    }
                }
                modelGraphiqueForme[0].Series.Add(ligneIB);
            }
        }

        #endregion

        /// <summary>
        /// Annotations du graphique température (lignes verticales aux points de séparation)
        /// </summary>
        protected void MAJGraphiqueTemperature_Annotations(bool propertyChanged)
        {
            // Rebuilt from scratch: one red vertical line at each index whose point is (-1, -1),
            // drawn over the full plot height because ClipByYAxis is false.
            modelGraphiqueForme[0].Annotations.Clear();
            for (int index = 0; index < ListePoint.Count; index++)
            {
                if (ListePoint[index].X == -1 && ListePoint[index].Y == -1)
                {
                    modelGraphiqueForme[0].Annotations.Add(new LineAnnotation() { X = index, Type = LineAnnotationType.Vertical, Color = OxyColors.Red, ClipByYAxis = false });
                }
            }
            this.modelGraphiqueForme[0].InvalidatePlot(true);
            if (propertyChanged)
                OnPropertyChanged(nameof(ModelGraphiqueForme2));
        }

        #region image IR

        /// <summary>
        /// Refresh after the shape's data changed: recount the bands, rewrite the end labels,
        /// redraw and notify. Axes are kept, so nbBars must still match the label count built
        /// earlier.
        /// </summary>
        protected void MAJGraphiqueTemperature()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            GenererPlotHistogrammeTemperature_Donnees();
            MAJExtremumPlotDistributionTemperature();
            modelGraphiqueForme[0].InvalidatePlot(true);
            OnPropertyChanged(nameof(ModelGraphiqueForme2));
            Mouse.OverrideCursor = null;
        }

        #endregion

        #region vidéo IR

        /// <summary>
        /// Video refresh: the axis title is rewritten so a unit change shows, then every frame is
        /// reread, annotations rebuilt and the plot redrawn.
        /// </summary>
        public override void MAJGraphiqueTemperatureVideo()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // Axe des températures
            modelGraphiqueForme[0].Axes[0].Title = VideoIRVM.MainViewModel.RmReleve.GetString("TempGraphique") + " °" + videoIRVM.TemperatureUnit.ToString();
            GenererPlotDistributionTemperature_Donnees();
            MAJGraphiqueTemperatureVideo_Annotations(true);
            modelGraphiqueForme[0].InvalidatePlot(true);
            OnPropertyChanged(nameof(ModelGraphiqueForme2));
            Mouse.OverrideCursor = null;
        }

        #endregion

        /// <summary>
        /// Recolours the existing histogram without recounting. Bar values, already percentages, go
        /// into a new series with the same axis keys, and only Color is recomputed from the current
        /// palette. Nothing happens while there is no series, as when min equals max.
        /// </summary>
        protected void MAJGraphiqueTemperature_CouleursUniquement()
        {
            if (modelGraphiqueForme[0].Series.Count > 0)
            {
                // Copy of the item list holding the same BarItem objects, taken before the old
                // series is removed.
                var barItems = new System.Collections.Generic.List<BarItem>((modelGraphiqueForme[0].Series[0] as BarSeries).Items);
                modelGraphiqueForme[0].Series.RemoveAt(0);
                BarSeries binSeries = new BarSeries() { XAxisKey = "Data", YAxisKey = "Temp" };
                int index = 0;
                foreach (BarItem barItem in barItems)
                {
                    // Same band-centre formula as the data builder, so colours stay aligned with
                    // bands as long as nbBars and the bounds are unchanged.
                    float temp = (TempMax - TempMin) / nbBars * (index + 0.5f) + TempMin;
                    barItem.Color = Palette.ConvertCouleurToOxyColor(
                        ImageIR.Palettes.CouleurTemperaturePalette(ImageIR.TempMin,
                            ImageIR.TempMax,
                            ImageIR.BorneInfPalette,
                            ImageIR.BorneSupPalette,
                            temp, 
                            ImageIR.NumeroPalette, 
                            ImageIR.IsothermeMin, 
                            ImageIR.IsothermeMax, 
                            ImageIR.IsothermeOpacity, 
                            ImageIR.IsothermeColor));
                    binSeries.Items.Add(barItem);
                    index++;
                }
                modelGraphiqueForme[0].Series.Add(binSeries); 
                modelGraphiqueForme[0].InvalidatePlot(true);
                OnPropertyChanged(nameof(ModelGraphiqueForme2));
            }
        }

        /// <summary>
        /// Actualise les extremums sur l'axe des températures
        /// </summary>
        private void MAJExtremumPlotDistributionTemperature()
        {
            // Only the first and last labels change; the blanks between them and the label count
            // stay as built, so Axes[0] must be the category axis holding nbBars labels.
            CategoryAxis axeTemperature = modelGraphiqueForme[0].Axes[0] as CategoryAxis;
            TemperatureConverter temperatureConverter = new TemperatureConverter();
            axeTemperature.Labels[0] = temperatureConverter.Convert(this.formeModel.TempMin, null, 2, CultureInfo.InvariantCulture).ToString();
            axeTemperature.Labels[nbBars - 1] = temperatureConverter.Convert(this.formeModel.TempMax, null, 2, CultureInfo.InvariantCulture).ToString();
            modelGraphiqueForme[0].InvalidatePlot(true);
            OnPropertyChanged(nameof(ModelGraphiqueForme2));
        }

        #region Rapport

        /// <summary>
        /// Report copy of the histogram with the same reuse rule, kept in its own PlotModel with
        /// its own axis keys so it stays separate from the window chart; it leaves the mouse cursor
        /// unchanged.
        /// </summary>
        public void GenererPlotHistogrammeTemperatureRapport(bool propertyChanged)
        {
            // Initialisation du graphique
            if (this.modelGraphiqueRapport == null || !propertyChanged)
            {
                this.modelGraphiqueRapport = new System.Collections.Generic.List<PlotModel>
                {
                    null
                };
                this.modelGraphiqueRapport[0] = new PlotModel();
            }

            GenererPlotHistogrammeTemperatureRapport_Axes();
            GenererPlotHistogrammeTemperatureRapport_Donnees();

            if (propertyChanged)
                OnPropertyChanged(nameof(ModelGraphiqueForme2Rapport));
        }

        /// <summary>
        /// Same axes as the window histogram, keyed TempRapport and DataRapport so the report
        /// series binds to this model's axes.
        /// </summary>
        private void GenererPlotHistogrammeTemperatureRapport_Axes()
        {
            // Effacement des axes précédents
            modelGraphiqueRapport[0].Axes.Clear();
            // Axe des températures
            CategoryAxis axeTemperature = new CategoryAxis()
            {
                Title = ImageIR.MainViewModel.RmReleve.GetString("Températures"),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                GapWidth = 0,
                TickStyle = TickStyle.None,
                Position = AxisPosition.Bottom,
                IsZoomEnabled = false,        // Interdit le zoom sur l'axe des x
                Key = "TempRapport"
            };
            TemperatureConverter temperatureConverter = new TemperatureConverter();
            axeTemperature.Labels.Add(temperatureConverter.Convert(this.formeModel.TempMin, null, 2, CultureInfo.InvariantCulture).ToString());
            for (int i = 1; i < nbBars - 1; i++)
            {
                axeTemperature.Labels.Add("");
            }
            axeTemperature.Labels.Add(temperatureConverter.Convert(this.formeModel.TempMax, null, 2, CultureInfo.InvariantCulture).ToString());
            modelGraphiqueRapport[0].Axes.Add(axeTemperature);

            // Axe du pourcentage de données
            LinearAxis axeData = new LinearAxis()
            {
                Title = "%",
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                Position = AxisPosition.Left,
                TickStyle = TickStyle.Outside,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                IsZoomEnabled = false,
                Key = "DataRapport"
            };
            modelGraphiqueRapport[0].Axes.Add(axeData);
        }

        /// <summary>
        /// Same counting, band fold, colouring and percentage as the window data builder, applied
        /// to the report model.
        /// </summary>
        private void GenererPlotHistogrammeTemperatureRapport_Donnees()
        {
            // Effacement des séries précédentes
            modelGraphiqueRapport[0].Series.Clear();
            // Création de la série
            if (ListePoint.Count > 0 && this.formeModel.TempMin != this.formeModel.TempMax && !Single.IsNaN(this.formeModel.TempMin) && !Single.IsNaN(this.formeModel.TempMax))
            {
                BarSeries binSeries = new BarSeries() { XAxisKey = "DataRapport", YAxisKey = "TempRapport" };
                // Répartition des points dans les différentes bandes de températures
                System.Collections.Generic.List<BarItem> barItems = new System.Collections.Generic.List<BarItem>();
                for (int i = 0; i < nbBars; i++)
                {
                    barItems.Add(new BarItem { Value = 0 });
                }
                foreach (PointInt point in ListePoint)
                {
                    int indexBarItem = (int)((TemperaturesActuelles[point.Y, point.X] - TempMin) * nbBars / (TempMax - TempMin));
                    indexBarItem = indexBarItem == nbBars ? indexBarItem - 1 : indexBarItem;
                    barItems[indexBarItem].Value++;
                }
                // Enregistrement des données pour la visualisation
                int index = 0;
                foreach (BarItem barItem in barItems)
                {
                    float temp = (TempMax - TempMin) / nbBars * (index + 0.5f) + TempMin;
                    barItem.Color = Palette.ConvertCouleurToOxyColor(
                        ImageIR.Palettes.CouleurTemperaturePalette(ImageIR.TempMin,
                            ImageIR.TempMax,
                            ImageIR.BorneInfPalette,
                            ImageIR.BorneSupPalette,
                            temp,
                            ImageIR.NumeroPalette,
                            ImageIR.IsothermeMin,
                            ImageIR.IsothermeMax,
                            ImageIR.IsothermeOpacity,
                            ImageIR.IsothermeColor));
                    barItem.Value = barItem.Value / ListePoint.Count * 100;
                    binSeries.Items.Add(barItem);
                    index++;
                }
                modelGraphiqueRapport[0].Series.Add(binSeries);
            }
        }

        /// <summary>
        /// Report counterpart of the data refresh: recount, rewrite end labels, redraw, notify
        /// ModelGraphiqueForme2Rapport.
        /// </summary>
        protected void MAJGraphiqueTemperatureRapport()
        {
            GenererPlotHistogrammeTemperatureRapport_Donnees();
            MAJExtremumPlotDistributionTemperatureRapport();
            modelGraphiqueRapport[0].InvalidatePlot(true);
            OnPropertyChanged(nameof(ModelGraphiqueForme2Rapport));
        }

        /// <summary>
        /// Report counterpart of the colour-only refresh; bar values are kept and skipped entirely
        /// when the report chart has no series.
        /// </summary>
        protected void MAJGraphiqueTemperatureRapport_CouleursUniquement()
        {
            if (modelGraphiqueRapport[0].Series.Count > 0)
            {
                var barItems = new System.Collections.Generic.List<BarItem>((modelGraphiqueRapport[0].Series[0] as BarSeries).Items);
                modelGraphiqueRapport[0].Series.RemoveAt(0);
                BarSeries binSeries = new BarSeries() { XAxisKey = "DataRapport", YAxisKey = "TempRapport" };
                int index = 0;
                foreach (BarItem barItem in barItems)
                {
                    float temp = (TempMax - TempMin) / nbBars * (index + 0.5f) + TempMin;
                    barItem.Color = Palette.ConvertCouleurToOxyColor(
                        ImageIR.Palettes.CouleurTemperaturePalette(ImageIR.TempMin,
                            ImageIR.TempMax,
                            ImageIR.BorneInfPalette,
                            ImageIR.BorneSupPalette,
                            temp,
                            ImageIR.NumeroPalette,
                            ImageIR.IsothermeMin,
                            ImageIR.IsothermeMax,
                            ImageIR.IsothermeOpacity,
                            ImageIR.IsothermeColor));
                    binSeries.Items.Add(barItem);
                    index++;
                }
                modelGraphiqueRapport[0].Series.Add(binSeries);
                modelGraphiqueRapport[0].InvalidatePlot(true);
                OnPropertyChanged(nameof(ModelGraphiqueForme2Rapport));
            }
        }

        /// <summary>
        /// Actualise les extremums sur l'axe des températures
        /// </summary>
        private void MAJExtremumPlotDistributionTemperatureRapport()
        {
            // Same end-label rewrite on the report category axis, which must already hold nbBars
            // labels.
            CategoryAxis axeTemperature = modelGraphiqueRapport[0].Axes[0] as CategoryAxis;
            TemperatureConverter temperatureConverter = new TemperatureConverter();
            axeTemperature.Labels[0] = temperatureConverter.Convert(this.formeModel.TempMin, null, 2, CultureInfo.InvariantCulture).ToString();
            axeTemperature.Labels[nbBars - 1] = temperatureConverter.Convert(this.formeModel.TempMax, null, 2, CultureInfo.InvariantCulture).ToString();
            modelGraphiqueRapport[0].InvalidatePlot(true);
            OnPropertyChanged(nameof(ModelGraphiqueForme2Rapport));
        }

        #endregion

        #region Creation graphique streaming

        public override void CreerVisuelVideo()
        {
        }

        #endregion

        #region Création forme

        /// <summary>
        /// First step of drawing on an image. The selection is cleared; then, only when the press
        /// landed on the canvas itself rather than on an existing shape, the shape view is created
        /// at the press point and given the bindings for the requested type.
        /// </summary>
        public override void CreateFormeDown(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            if (ImageIR.FormeCanvasViewModel.FormeCanvas != null)
            {
                ImageIR.FormeCanvasViewModel.UnSelectAll();
            }
            if (e.Source == ImageIR.FormeCanvasViewModel.FormeCanvas)
            {
                // The view takes this shape as its DataContext; edit handles stay hidden until the
                // button is released.
                FormeVue = new SurfaceContentControlView();
                FormeVue.DataContext = this;
                this.dragStartPoint = e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas);
                EditableVisible = Visibility.Hidden;

                Canvas.SetLeft(FormeVue, dragStartPoint.X);
                Canvas.SetTop(FormeVue, dragStartPoint.Y);
                // Takes the canvas's current top z-index and bumps the counter, so the new shape
                // lies above all earlier ones.
                Panel.SetZIndex(FormeVue, ImageIR.FormeCanvasViewModel.Zindexmax);
                ImageIR.FormeCanvasViewModel.Zindexmax++;
                ImageIR.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);

                // Types other than ellipse and rectangle get no bindings or style here.
                switch (typeForme)
                {
                    case FormesTypes.EllipseType:
                        CreerBindingEtStyleEllipse();
                        break;
                    case FormesTypes.RectangleType:
                        CreerBindingEtStyleRectangle();
                        break;
                }
                // Marks the press handled so it is not processed further along the route.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rubber-band resize while the button is held: the box spans dragStartPoint and the
        /// pointer whatever the drag direction.
        /// </summary>
        public override void CreateFormeMove(MouseEventArgs e)
        {
            Point pt;
            // Uses the image canvas when there is an image, otherwise the video canvas.
            if (ImageIR != null)
            {
                pt = e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas);
            }
            else
            {
                pt = e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas);
            }
            // Start (100, 50) with pointer (60, 80) gives left 60, top 50, width 40, height 30.
            double xpos = Math.Min(pt.X, dragStartPoint.X);
            double ypos = Math.Min(pt.Y, dragStartPoint.Y);
            double w = Math.Max(pt.X, dragStartPoint.X) - xpos;
            double h = Math.Max(pt.Y, dragStartPoint.Y) - ypos;

            (FormeVue as SurfaceContentControlView).MoveThumbHitTestVisible(false);

            // The move thumb is made non-hit-testable while drawing. Setting Width and Height
            // feeds the OneWayToSource bindings, so the shape's size properties follow the drag.
            FormeVue.Width = w;
            FormeVue.Height = h;

            // Pour placer le rectangle où il faut lors du tracé
            Canvas.SetLeft(FormeVue, xpos);
            Canvas.SetTop(FormeVue, ypos);
            e.Handled = true;
        }

        /// <summary>
        /// Finalises the shape. A click without a drag gets a default size, the minimum size is
        /// applied and editing is re-enabled. Then physical quantities are computed, an Insert
        /// action is recorded, the top-left corner stored and the name placed.
        /// </summary>
        public override void CreateFormeUp(MouseEventArgs e)
        {
            // Zero or NaN size means the button was released without moving; a 40 x 40 box is put
            // at the release point, clipped to the image edge.
            if (FormeVue.Height == 0 || FormeVue.Width == 0 || Double.IsNaN(FormeVue.Height) || Double.IsNaN(FormeVue.Width))
            {
                // GetLength(1) is the column count and GetLength(0) the row count: on a 320-wide
                // image a release at X 300 gives 300 + 40, not below 320, so the width is 320 -
                // 300 = 20.
                FormeVue.Width = e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas).X + 40 < ImageIR.TemperaturesActuelles.GetLength(1) ?
                40 : ImageIR.TemperaturesActuelles.GetLength(1) - e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas).X;
                FormeVue.Height = e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas).Y + 40 < ImageIR.TemperaturesActuelles.GetLength(0) ?
                40 : ImageIR.TemperaturesActuelles.GetLength(0) - e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas).Y;
                Canvas.SetLeft(FormeVue, e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas).X);
                Canvas.SetTop(FormeVue, e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas).Y);
            }

            // Prise en compte de la taille minimale
            if (FormeVue.Height < (double)Application.Current.Resources["HauteurLargeurMinSurface"]
                    || FormeVue.Width < (double)Application.Current.Resources["HauteurLargeurMinSurface"])
            {
                // If either side is under the minimum resource, both sides are set to it, so the
                // shape becomes square: with a minimum of 20, a 200 x 10 shape becomes 20 x 20.
                FormeVue.Height = (double)Application.Current.Resources["HauteurLargeurMinSurface"];
                FormeVue.Width = (double)Application.Current.Resources["HauteurLargeurMinSurface"];
            }

            // Edit handles and the move thumb come back once the size is final.
            EditableVisible = Visibility.Visible;
            (FormeVue as SurfaceContentControlView).MoveThumbHitTestVisible(true);

            // On calcule les grandeurs physiques actuelles
            DoGrandeursPhysiques(false);

            // Historique
            ChangeRepresentationRectangleEllipse action = new ChangeRepresentationRectangleEllipse();
            // The insertion goes into the image's undo/redo history as an Insert action carrying
            // this shape.
            action.Action = HistoriqueActions.ActionType.Insert;
            action.Forme = this;
            ImageIR.Historique.InsertObjectforUndoRedo(action);

            // The top-left corner is read back from the canvas after any repositioning above.
            if (this is EllipseViewModel ellipseViewModel)
            {
                ellipseViewModel.EllipsePointTopLeft = new Point(Canvas.GetLeft(FormeVue), Canvas.GetTop(FormeVue));
            }
            if (this is RectangleViewModel rectangleViewModel)
            {
                rectangleViewModel.RectanglePointTopLeft = new Point(Canvas.GetLeft(FormeVue), Canvas.GetTop(FormeVue));
            }
            // Places the name label against the final size and position.
            DoChangerPositionNom(Position_Nom);
        }

        /*************************************************************************/

        public override void CreateFormeDownVideo(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            // Video twin of CreateFormeDown: same steps on the video canvas, with the video shape
            // view.
            if (VideoIRVM.FormeCanvasViewModel.FormeCanvas != null)
            {
                VideoIRVM.FormeCanvasViewModel.UnSelectAll();
            }
            if (e.Source == VideoIRVM.FormeCanvasViewModel.FormeCanvas)
            {
                FormeVue = new SurfaceVideoContentControlView();
                FormeVue.DataContext = this;
                this.dragStartPoint = e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas);
                EditableVisible = Visibility.Hidden;

                Canvas.SetLeft(FormeVue, dragStartPoint.X);
                Canvas.SetTop(FormeVue, dragStartPoint.Y);
                Panel.SetZIndex(FormeVue, VideoIRVM.FormeCanvasViewModel.Zindexmax);
                VideoIRVM.FormeCanvasViewModel.Zindexmax++;
                VideoIRVM.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);

                switch (typeForme)
                {
                    case FormesTypes.EllipseType:
                        CreerBindingEtStyleEllipse();
                        break;
                    case FormesTypes.RectangleType:
                        CreerBindingEtStyleRectangle();
                        break;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Video twin of CreateFormeMove, always on the video canvas, with the same
        /// normalised-rectangle arithmetic.
        /// </summary>
        public override void CreateFormeMoveVideo(MouseEventArgs e)
        {
            Point pt = e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas);
            double xpos = Math.Min(pt.X, dragStartPoint.X);
            double ypos = Math.Min(pt.Y, dragStartPoint.Y);
            double w = Math.Max(pt.X, dragStartPoint.X) - xpos;
            double h = Math.Max(pt.Y, dragStartPoint.Y) - ypos;

            (FormeVue as SurfaceVideoContentControlView).MoveThumbHitTestVisible(false);

            FormeVue.Width = w;
            FormeVue.Height = h;

            //Pour placer le rectangle ou il faut lors du tracé
            Canvas.SetLeft(FormeVue, xpos);
            Canvas.SetTop(FormeVue, ypos);
            e.Handled = true;
        }

        /// <summary>
        /// Video twin of CreateFormeUp. The default size is clipped against the video's
        /// TemperaturesActuelles, the physical quantities use the video computation and the action
        /// goes into the video history; the name position is not refreshed here.
        /// </summary>
        public override void CreateFormeUpVideo(MouseEventArgs e)
        {
            if (FormeVue.Height == 0 || FormeVue.Width == 0 || Double.IsNaN(FormeVue.Height) || Double.IsNaN(FormeVue.Width))
            {
                FormeVue.Width = e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas).X + 40 < VideoIRVM.TemperaturesActuelles.GetLength(1) ?
                40 : VideoIRVM.TemperaturesActuelles.GetLength(1) - e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas).X;
                FormeVue.Height = e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas).Y + 40 < VideoIRVM.TemperaturesActuelles.GetLength(0) ?
                40 : VideoIRVM.TemperaturesActuelles.GetLength(0) - e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas).Y;
                Canvas.SetLeft(FormeVue, e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas).X);
                Canvas.SetTop(FormeVue, e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas).Y);
            }

            // Prise en compte de la taille minimale
            if (FormeVue.Height < (double)Application.Current.Resources["HauteurLargeurMinSurface"]
                    || FormeVue.Width < (double)Application.Current.Resources["HauteurLargeurMinSurface"])
            {
                FormeVue.Height = (double)Application.Current.Resources["HauteurLargeurMinSurface"];
                FormeVue.Width = (double)Application.Current.Resources["HauteurLargeurMinSurface"];
            }

            EditableVisible = Visibility.Visible;
            (FormeVue as SurfaceVideoContentControlView).MoveThumbHitTestVisible(true);

            // On calcule les grandeurs physiques actuelles
            DoGrandeursPhysiquesVideo(false);

            // Historique
            ChangeRepresentationRectangleEllipse action = new ChangeRepresentationRectangleEllipse();
            action.Action = HistoriqueActions.ActionType.Insert;
            action.Forme = this;
            VideoIRVM.Historique.InsertObjectforUndoRedo(action);

            if (this is EllipseViewModel ellipseViewModel)
            {
                ellipseViewModel.EllipsePointTopLeft = new Point(Canvas.GetLeft(FormeVue), Canvas.GetTop(FormeVue));
            }
            if (this is RectangleViewModel rectangleViewModel)
            {
                rectangleViewModel.RectanglePointTopLeft = new Point(Canvas.GetLeft(FormeVue), Canvas.GetTop(FormeVue));
            }
        }

        /*************************************************************************/

        public void CreerBindingEtStyleEllipse()
        {
            // OneWayToSource pushes the view's Height and Width into EllipseHeight and
            // EllipseWidth on every change, so resizing the view is what updates the shape's size.
            Binding liaisonHeight = new Binding("EllipseHeight") { Mode = BindingMode.OneWayToSource, Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            FormeVue.SetBinding(FrameworkElement.HeightProperty, liaisonHeight);
            Binding liaisonWidth = new Binding("EllipseWidth") { Mode = BindingMode.OneWayToSource, Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            FormeVue.SetBinding(FrameworkElement.WidthProperty, liaisonWidth);
            ((EllipseViewModel)this).EllipsePointTopLeft = new Point(Canvas.GetLeft(FormeVue), Canvas.GetTop(FormeVue));

            // The ellipse style differs between an image shape and a video shape.
            if (imageIR != null)
                FormeVue.Style = Application.Current.Resources["SurfaceContentControlEllipse"] as Style;
            else
                FormeVue.Style = Application.Current.Resources["SurfaceContentControlEllipseVideo"] as Style;
            // Repositions the name once the view is loaded and laid out; the handler stays
            // attached, so it runs again on any later Loaded.
            RoutedEventHandler loadedEventHandler = new RoutedEventHandler((object s, RoutedEventArgs args) =>
            {
                DoChangerPositionNom(Position_Nom);
            });
            FormeVue.Loaded += loadedEventHandler;
        }

        /// <summary>
        /// Rectangle counterpart: same size bindings, to RectangleHeight and RectangleWidth, and
        /// the same Loaded handler, with no style assigned here.
        /// </summary>
        public void CreerBindingEtStyleRectangle()
        {
            Binding liaisonHeight = new Binding("RectangleHeight") { Mode = BindingMode.OneWayToSource, Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            FormeVue.SetBinding(FrameworkElement.HeightProperty, liaisonHeight);
            Binding liaisonWidth = new Binding("RectangleWidth") { Mode = BindingMode.OneWayToSource, Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            FormeVue.SetBinding(FrameworkElement.WidthProperty, liaisonWidth);
            ((RectangleViewModel)this).RectanglePointTopLeft = new Point(Canvas.GetLeft(FormeVue), Canvas.GetTop(FormeVue));

            RoutedEventHandler loadedEventHandler = new RoutedEventHandler((object s, RoutedEventArgs args) =>
            {
                DoChangerPositionNom(Position_Nom);
            });
            FormeVue.Loaded += loadedEventHandler;
        }

        #endregion

        public override void CreerVisuel()
        {
        }

        public override void CreerVisuelStreaming()
        {
        }

        public override void MAJGraphiqueTemperatureStreaming()
        {
        }

        #endregion
    }
}
