using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using WeldaTix.Model.Formes;
using WeldaTix.View.ReleveView;
using WeldaTix.ViewModel.Converter;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using WeldaTix.ViewModel.HistoriqueActions;
using Path = System.IO.Path;
using WeldaTix.Model;
using WeldaTix.Model.Video;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class PolylineViewModel : FormeViewModel
    {
       
        private int numeroPoint;

        #region Proprietes utilisées

        public ObservableCollection<Point> PolylinePoints
        {
            get { return (formeModel as PolylineModel).PolylinePoints; }
        }

        private ObservableCollection<VernierViewModel> vernierViewModels = new ObservableCollection<VernierViewModel>();
        public ObservableCollection<VernierViewModel> VernierViewModels
        {
            get => vernierViewModels;
            set
            {
                vernierViewModels = value;
                this.OnPropertyChanged("VernierViewModels");
            }
        }

        #endregion Proprietes utilisées


        #region Commandes

        private ICommand creerVernier;
        public ICommand CreerVernier
        {
            get
            {
                if (creerVernier == null)
                {
                    creerVernier = new RelayCommand(() => doCreerVernierContextMenu(), () => canCreerVernierContextMenu());
                }
                return creerVernier;
            }
        }

        #endregion Commandes


        #region Constructeur

        //Constructeur surchargé : constructeur général qui vérifie avant d'apeler constructeur du parent - Image
        public PolylineViewModel(ImageIRViewModel imageIR, FormeModel forme = null) : base(forme == null ? new PolylineModel() : forme, imageIR, forme != null)
        {
            vernierViewModels = new ObservableCollection<VernierViewModel>();

            FormeVue = new PolylineContentControlView();
            FormeVue.DataContext = this;

            FormeVue.PreviewMouseUp += createVernier;

            PolylinePoints.CollectionChanged += OnCollectionChanged;
            VernierViewModels.CollectionChanged += OnCollectionChangedVernier;

            //Sauvegarde du nom
            if(forme == null || Nom == null || Nom.Length == 0)
            {
                // A default name "L" plus a per-image counter is given to new or unnamed shapes;
                // the counter is advanced so the next polyline gets the next number.
                Nom = "L" + ImageIR.NbPolyline;
                ImageIR.NbPolyline++;
            }
            
            this.PropertyChanged += PropertyChangedFunction;
            this.ImageIR.PropertyChanged += PropertyChangedFunction;

            urlIcon = "pack://application:,,,/CamReport;component/Ressources/Icones/Polyligne.png";

            CalculPointsRecouvert();
            // An empty property name asks WPF to refresh every binding on this view model at once.
            OnPropertyChanged(string.Empty);
        }

        //Constructeur surchargé : constructeur général qui vérifie avant d'apeler constructeur du parent -Video
        public PolylineViewModel(VideoIRViewModel videoIR, FormeModel forme = null) : base(forme == null ? new PolylineModel() : forme, videoIR, forme != null)
        {
            vernierViewModels = new ObservableCollection<VernierViewModel>();

            FormeVue = new PolyligneVideoContentControlView();
            FormeVue.DataContext = this;

            FormeVue.PreviewMouseUp += createVernier;

            PolylinePoints.CollectionChanged += OnCollectionChanged;
            VernierViewModels.CollectionChanged += OnCollectionChangedVernier;

            //Sauvegarde du nom
            if (forme == null || Nom == null || Nom.Length == 0)
            {
                // Same naming rule as for images, using the video's counter.
                Nom = "L" + VideoIRVM.NbPolyline;
                VideoIRVM.NbPolyline++;
            }



            this.PropertyChanged += PropertyChangedFunction;
            this.VideoIRVM.PropertyChanged += PropertyChangedFunction;

            urlIcon = "pack://application:,,,/CamReport;component/Ressources/Icones/Polyligne.png";

            CalculPointsRecouvert();
            OnPropertyChanged(string.Empty);
        }


        /// <summary>
        /// Capture des changements du viewmodel-ImageIR pour mise à jour des formes
        /// à chaque changement (palette, temperatres, parametres, calques, facteurs d'echelle, correction erreur....) sur l'image
        /// </summary>
        private void PropertyChangedFunction(object sender, PropertyChangedEventArgs e)
        {
            // Chart updates are skipped until the chart has been generated at least once.
            if(modelGraphiqueForme != null )
            {
                if(imageIR != null)
                {
                    // Any of these notifications means the sampled temperatures may have changed,
                    // so the series is rebuilt.
                    if (e.PropertyName.Equals("CalculPoints") || e.PropertyName.Equals("TemperaturesActuelles") || e.PropertyName.Equals("TempMoy"))
                    {
                        MAJGraphiqueTemperature();
                    }
                    // A vernier change only moves annotations, so the series is left alone.
                    if (e.PropertyName.Equals("VernierViewModels"))
                    {
                        MAJGraphiqueTemperature_Annotations(true);
                    }
                }
                if(videoIRVM != null)
                {
                    if (e.PropertyName.Equals("IsChecked_CheckBoxMax"))
                    {
                        MAJGraphiqueTemperatureVideo();
                    }
                }
            }

            // The report chart, when it exists, follows the same notifications so it stays in step
            // with the on-screen chart.
            if (modelGraphiqueRapport != null && imageIR != null)
            {
                if (e.PropertyName.Equals("CalculPoints") || e.PropertyName.Equals("TemperaturesActuelles") || e.PropertyName.Equals("TempMoy"))
                {
                    MAJGraphiqueTemperatureRapport();
                }
                if (e.PropertyName.Equals("VernierViewModels"))
                {
                    MAJGraphiqueTemperatureRapport_Annotations(true);
                }
            }

            
        }

        /// <summary>
        /// Capture des changements de la collection de points de la polyligne
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("PolylinePoints");                                 
            // Flags the image's shape overlay for a new screenshot after any vertex change.
            if (ImageIR != null) { ImageIR.ScreenshotImageFormesRefresh = true; }
        }

        /// <summary>
        /// Sert à la remise à jour de tous les calculs
        /// </summary>
        public void LancerCalculs()
        {
            // Covered points are recalculated first; the notifications after it trigger chart and
            // label refreshes from the new data.
            CalculPointsRecouvert();
            OnPropertyChanged("CalculPoints");
            OnPropertyChanged("PolylinePoints");

            if (ImageIR != null)
            {
                OnPropertyChanged("TempMin");
                OnPropertyChanged("TempMax");
                OnPropertyChanged("TempMoy");
                ImageIR.ScreenshotImageFormesRefresh = true;
            }
        }

        /// <summary>
        /// Capture des changements de la collection des vernier
        /// </summary>
        public void OnCollectionChangedVernier(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("VernierViewModels");
            if (ImageIR != null) { ImageIR.ScreenshotImageFormesRefresh = true; }
        }
       
        #endregion Constructeur

        #region Plots
        //Verifier toutes les conditions nécéssaires pour la génération du plot
        protected override bool CanDoGenererGraphique()
        {
            if ((this.formeModel != null) && (this.ListePoint != null) && (this.ListePoint.Count > 0))
            {   
                return true;
            }
            return false;
        }

        //Gestion construction graphique et lancement fenetre graphique
        public override void DoGenererGraphique(bool propertyChanged)
        {
            // Si le graphique n'est pas encore généré
            if (this.modelGraphiqueForme == null || (this.modelGraphiqueRapport == null))
            {
                // Only image shapes get a report chart. For video, modelGraphiqueRapport stays
                // null, so this branch runs on every call.
                GenererPlotDistributionTemperature(false);

                
                if (this.ImageIR != null)
                {
                    GenererPlotDistributionTemperatureRapport(false);
                }
            }

            // Si la fenêtre graphique n'existe pas déjà, on crée une nouvelle fenêtre
            if (this.MdiChild == null)
            {
                OuvrirFenetrePlotDistributionTemperature();
            }
            else // sinon, si la fenêtre existe déjà, focus de celle ci
            {
                this.MdiChild.Focus();
            }
        }
        private void OuvrirFenetrePlotDistributionTemperature()
        {
            if (ImageIR != null)
            {
                //On ajoute le graphique en tant que Mdi Child
                this.ImageIR.MainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChild(this);
            }
            else
            {
                //On ajoute le graphique en tant que Mdi Child
                this.VideoIRVM.MainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChildVideoIR(this);
            }
        }

        /// <summary>
        /// Size and minimum size of the chart's MDI window, plus the view it hosts.
        /// </summary>
        public static void ConfigureMdiChildPolyline(ref UIElement contenuMdiChild, out double heightMdiChild, out double widthMdiChild, out double minheightMdiChild, out double minwidthMdiChild)
        {

            heightMdiChild = 250;
            widthMdiChild = 400;
            minheightMdiChild = 140;
            minwidthMdiChild = 140;
            contenuMdiChild = new GraphiqueFenetreReleveView();
        }
        //Assembler le plot - initialiser axes, séries, afficher car zoomable
        public void GenererPlotDistributionTemperature(bool propertyChanged)
        {
            // The wait cursor is set for the whole rebuild; it is cleared at the end.
            Mouse.OverrideCursor = Cursors.Wait;

            // The model list is rebuilt on a first build or a full rebuild (propertyChanged
            // false); otherwise the existing PlotModel is filled again.
            if (this.modelGraphiqueForme == null || (propertyChanged == false))
            {
                this.modelGraphiqueForme = new List<PlotModel>();
                this.modelGraphiqueForme.Add(null);
                this.modelGraphiqueForme[0] = new PlotModel();


            }

            // Intercepter si Image ou Video
            if (this.ImageIR != null)
            {
                // 1 - Génération des axes
                GenererPlotDistributionTemperature_Axes();

                // 2 - Génération des données
                GenererPlotDistributionTemperature_Donnees();

                // 3 - Génération des repères
                MAJGraphiqueTemperature_Annotations(false);
            }
            else
            {
                // 1 - Génération des axes
                GenererPlotDistributionTemperatureVideo_Axes();

                // 2 - Génération des données
                GenererPlotDistributionTemperatureVideo_Donnees();

                // 3 - Génération des repères
                MAJGraphiqueTemperatureVideo_Annotations(false);
            }

            // MAJ dans les Graphiques-Fenêtres
            if (propertyChanged)
            {
                this.OnPropertyChanged("ModelGraphiqueForme2");
            }

            Mouse.OverrideCursor = null;



        }

        private void GenererPlotDistributionTemperature_Axes()
        {
            //Définition de l'axe des Y
            LinearAxis axeY1 = new LinearAxis
            {
                Title = this.ImageIR.MainViewModel.RmReleve.GetString("Températures"),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                TickStyle = TickStyle.Outside,
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,

                IsZoomEnabled = false,
            };


            this.modelGraphiqueForme[0].Axes.Add(axeY1);

            // Définition de l'axe des X-Pixel
            LinearAxis axeX1 = new LinearAxis
            {
                Title = this.ImageIR.MainViewModel.RmReleve.GetString("Position"),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                Position = AxisPosition.Bottom,
                TickStyle = TickStyle.Outside,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                IsZoomEnabled = false,

            };
            this.modelGraphiqueForme[0].Axes.Add(axeX1);

           
        }

        private void GenererPlotDistributionTemperature_Donnees()
        {
            // Vider les séries existantes du plot
            this.modelGraphiqueForme[0].Series.Clear();

            // Si l'ImageIR n'est pas null et possède une série de points
            if (this.ListePoint.Count > 0 && (float.IsNaN(this.formeModel.TempMin) == false) && (float.IsNaN(this.formeModel.TempMax) == false))
            {
                // Création de la série à afficher dans le plot
                LineSeries seriePoint = new LineSeries();

                // Ajout des points existants de  la série du LienViewModel
                for (int i = 0; i < ListePoint.Count; i++)
                {
                    // Only points strictly inside the temperature array, excluding row 0 and
                    // column 0, are plotted; X stays the sample index i, so skipped points leave
                    // gaps rather than shifting later samples.
                    if (ListePoint[i].X > 0 && ListePoint[i].Y > 0 && ListePoint[i].X < TemperaturesActuelles.GetLength(1) && ListePoint[i].Y < TemperaturesActuelles.GetLength(0))
                    {
                        
                            //Recup temperature
                        Temperature temperature = new Temperature((decimal)this.TemperaturesActuelles[this.ListePoint[i].Y, this.ListePoint[i].X]);


                        //Unitée de base celsuis, en fonctions du parametre du logiciel on affiche le graphe en celsius/kelvin/fahrenheit
                        if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.C)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temperature.Celsius));
                        }
                        if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.K)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temperature.Kelvin));
                        }
                        if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.F)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temperature.Fahrenheit));
                        }
                    }
                }
                this.modelGraphiqueForme[0].Series.Add(seriePoint);
            }
        }



        //SURCHARGES VALEURS AXES POUR VIDEO
        private void GenererPlotDistributionTemperatureVideo_Axes()
        {
            

            //Définition de l'axe des Y
            LinearAxis axeY1 = new LinearAxis
            {
                Title = VideoIRVM.MainViewModel.RmReleve.GetString("TempGraphique")+" °"+videoIRVM.TemperatureUnit.ToString(),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                IntervalLength = 30,
                TickStyle = TickStyle.Outside,
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,

                IsZoomEnabled = false,
            };


            this.modelGraphiqueForme[0].Axes.Add(axeY1);

            // Définition de l'axe des X-Pixel
            LinearAxis axeX1 = new LinearAxis
            {
                Title = VideoIRVM.MainViewModel.RmReleve.GetString("NuméroImage"),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                Position = AxisPosition.Bottom,
                TickStyle = TickStyle.Outside,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                IsZoomEnabled = false,

            };
            this.modelGraphiqueForme[0].Axes.Add(axeX1);
        }





        //SURCHARGES SERIES POUR VIDEO
        private void GenererPlotDistributionTemperatureVideo_Donnees()
        {

            modelGraphiqueForme[0].Series.Clear();

            // These accumulators persist across frames and are rewritten by MinMaxMoyForme on each
            // pass.
            float maximum = 0;
            float minimum = 0;
            float moyenne = 0;
            float temperature = 0;
            // tab is reused across frames. A point outside the image keeps the value from an
            // earlier frame (0 on the first frame).
            float[] tab = new float[ListePoint.Count];
            // Bytes read per frame: four bytes per float pixel. For example, 320 x 240 gives
            // 307200 bytes.
            int taille = VideoIRVM.VideoIR.ImagesVideoIR.Width * VideoIRVM.VideoIR.ImagesVideoIR.Height * 4;

            // Si l'ImageIR n'est pas null et possède une série de points
            if (this.ListePoint.Count > 0 && (float.IsNaN(this.formeModel.TempMin) == false) && (float.IsNaN(this.formeModel.TempMax) == false))
            {
                //Va chercher la moyenne de chaque image de la video et l'affiche sur le graph -VIDEO

                byte[] bits;

                // Création de la série à afficher dans le plot
                LineSeries seriePoint = new LineSeries();

                //Pour chaque image de la video
                for (int i = 0; i < VideoIRVM.VideoIR.ImageNb; i++)//Boucle qui va chercher a chaque passage l'image a afficher
                {


                    

                    //calcule du déplacement pour comparer chaque enregistrement
                    long deb = VideoIRVM.VideoIR.HeaderSize + ImageVideoIR.HEADER_SIZE + i * VideoIRVM.VideoIR.ImageSize;

                    // Each frame starts at HeaderSize + 128 + i * ImageSize in the video file
                    // stream.
                    bits = WeldaTix.Model.LectureFichier.getByteTabFromFileStream(VideoIRVM.VideoIR.FsVideo, taille, deb);



                    for (int j = 0; j < ListePoint.Count; j++)
                    {
                        // Video bounds accept row and column 0, unlike the image series.
                        if (ListePoint[j].X >= 0 && ListePoint[j].Y >= 0 && ListePoint[j].X < TemperaturesActuelles.GetLength(1) && ListePoint[j].Y < TemperaturesActuelles.GetLength(0))
                        {


                            // Byte offset of pixel (x, y) in the frame. For example, y = 2, x = 5,
                            // width 320 gives (2*320+5)*4 = 2580.
                            tab[j] = WeldaTix.Model.LectureFichier.ValeurChampFloat(bits, ((ListePoint[j].Y * VideoIRVM.VideoIR.ImagesVideoIR.Width + ListePoint[j].X) * 4), 4, true);

                        }
                    }

                    // Max, min and mean over every sampled point of this frame. Only one of them
                    // is plotted, chosen by the checkboxes below.
                    MinMaxMoyForme(tab, ref maximum, ref minimum, ref moyenne, ListePoint.Count);




                    //selon la selection de l'utilisateur
                    if (IsChecked_CheckBoxMax)
                    {
                        //convert tab[k] en valeur de temperature 
                        WeldaTix.Model.Images.GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles.GrandeursPhysiquesModel, ref maximum, ref temperature);
                        Temperature temp = new Temperature((decimal)temperature);
                        

                        // The value converted from the raw reading is kept per frame index, before
                        // any change of display unit.
                        videoIRVM.TemperatureGraphique[i] = temperature;


                        if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.C)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temp.Celsius));
                        }
                        else if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.K)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temp.Kelvin));
                        }
                        else if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.F)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temp.Fahrenheit));
                        }

                    }
                    else if (IsChecked_CheckBoxMin)
                    {
                        //convert tab[k] en valeur de temperature 
                        WeldaTix.Model.Images.GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles.GrandeursPhysiquesModel, ref minimum, ref temperature);
                        Temperature temp = new Temperature((decimal)temperature);

                        
                        videoIRVM.TemperatureGraphique[i] = temperature;                        



                        
                        if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.C)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temp.Celsius));
                        }
                        else if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.K)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temp.Kelvin));
                        }
                        else if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.F)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temp.Fahrenheit));
                        }

                    }
                    else
                    {

                        //convert tab[k] en valeur de temperature 
                        WeldaTix.Model.Images.GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles.GrandeursPhysiquesModel, ref moyenne, ref temperature);
                        Temperature temp = new Temperature((decimal)temperature);

                        //sauvegarde pour la sauvegarde de la moyenne de temperatures
                        
                        videoIRVM.TemperatureGraphique[i] = temperature;                        

                        
                        if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.C)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temp.Celsius));
                        }
                        else if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.K)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temp.Kelvin));
                        }
                        else if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.F)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temp.Fahrenheit));
                        }

                    }

                }
                this.modelGraphiqueForme[0].Series.Add(seriePoint);
            }
        }



        
        //Génère le graphique des températures sur polyligne
        protected void MAJGraphiqueTemperature()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            //Génération des données
            GenererPlotDistributionTemperature_Donnees();


            //Génération des repères
            MAJGraphiqueTemperature_Annotations(true);

            //Mise à jour de tout le Plot
            this.modelGraphiqueForme[0].InvalidatePlot(true);
            this.OnPropertyChanged("ModelGraphiqueForme2");

            Mouse.OverrideCursor = null;

        }
       
        //SURCHARGE POUR VIDEO
        public override void MAJGraphiqueTemperatureVideo()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            //MàJ titre axe y
            modelGraphiqueForme[0].Axes[0].Title = VideoIRVM.MainViewModel.RmReleve.GetString("TempGraphique") + " °" + videoIRVM.TemperatureUnit.ToString();

            //Génération des données
            GenererPlotDistributionTemperatureVideo_Donnees();

            //Mise à jour de tout le Plot
            this.modelGraphiqueForme[0].InvalidatePlot(true);

            //Génération des repères
            MAJGraphiqueTemperatureVideo_Annotations(true);
            this.OnPropertyChanged("ModelGraphiqueForme2");

            Mouse.OverrideCursor = null;

        }

        protected void MAJGraphiqueTemperature_Annotations(bool propertyChanged)
        {
            //Générer liste retour aux normales := Mettre série en relief    

            this.modelGraphiqueForme[0].Annotations.Clear();

            foreach (VernierViewModel vern in this.VernierViewModels)
            {

                this.modelGraphiqueForme[0].Annotations.Add(new LineAnnotation()
                {
                    X = vern.Pourcentage * ListePoint.Count,
                    Type = LineAnnotationType.Vertical,
                    Color = OxyColors.Red,
                    ClipByYAxis = false,
                });
            }



            //Eliminer cohérence référence data de graph (-1 ne correspond pas à un point validé----ok)
            for (int k = 0; k < ListePoint.Count; k++)
            {
                // Entries marked (-1, -1) are not valid pixels; a red vertical line marks each
                // such index on the chart.
                if ((ListePoint[k].X == -1) && (ListePoint[k].Y == -1))
                {
                    this.modelGraphiqueForme[0].Annotations.Add(new LineAnnotation()
                    {
                        X = k,
                        Type = LineAnnotationType.Vertical,
                        Color = OxyColors.Red,
                        ClipByYAxis = false,
                    });

                }
            }
            this.modelGraphiqueForme[0].InvalidatePlot(true);
            if (propertyChanged)
            {
                this.OnPropertyChanged("ModelGraphiqueForme2");
            }



        }

        public void GenererPlotDistributionTemperatureRapport(bool propertyChanged)
        {
            // Same rule for the report copy: it is recreated unless an existing model is being
            // refreshed.
            if (this.modelGraphiqueRapport == null || (propertyChanged == false))
            {
                this.modelGraphiqueRapport = new List<PlotModel>();
                this.modelGraphiqueRapport.Add(null);
                this.modelGraphiqueRapport[0] = new PlotModel();


            }

            // 1 - Génération des axes
            GenererPlotDistributionTemperatureRapport_Axes();

            // 2 - Génération des données
            GenererPlotDistributionTemperatureRapport_Donnees();

            // 3 - Génération des repères
            MAJGraphiqueTemperatureRapport_Annotations(false);


            // MAJ dans les Graphiques-Fenêtres
            if (propertyChanged)
            {
                this.OnPropertyChanged("ModelGraphiqueForme2Rapport");
            }

        }


        private void GenererPlotDistributionTemperatureRapport_Axes()
        {
            //Définition de l'axe des Y
            LinearAxis axeY1 = new LinearAxis
            {
                Title = this.ImageIR.MainViewModel.RmReleve.GetString("Températures"),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                TickStyle = TickStyle.Outside,
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,

                IsZoomEnabled = false,
            };


            this.modelGraphiqueRapport[0].Axes.Add(axeY1);

            // Définition de l'axe des X-Pixel
            LinearAxis axeX1 = new LinearAxis
            {
                Title = this.ImageIR.MainViewModel.RmReleve.GetString("Position"),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                
                Position = AxisPosition.Bottom,
                TickStyle = TickStyle.Outside,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                
                IsZoomEnabled = false,

            };
            this.modelGraphiqueRapport[0].Axes.Add(axeX1);
        }
        private void GenererPlotDistributionTemperatureRapport_Donnees()
        {
            // Vider les séries existantes du plot
            this.modelGraphiqueRapport[0].Series.Clear();

            // Si l'ImageIR n'est pas null et possède une série de points
            if (this.ListePoint.Count > 0 && (float.IsNaN(this.formeModel.TempMin) == false) && (float.IsNaN(this.formeModel.TempMax) == false))
            {
                // Création de la série à afficher dans le plot
                LineSeries seriePoint = new LineSeries();

                // Ajout des points existants de  la série du LienViewModel
                for (int i = 0; i < ListePoint.Count; i++)
                {
                    // Same bounds rule as the on-screen series, so both charts show the same
                    // samples.
                    if (ListePoint[i].X > 0 && ListePoint[i].Y > 0 && ListePoint[i].X < TemperaturesActuelles.GetLength(1) && ListePoint[i].Y < TemperaturesActuelles.GetLength(0))
                    {

                        //Recup temperature
                        Temperature temperature = new Temperature((decimal)this.TemperaturesActuelles[this.ListePoint[i].Y, this.ListePoint[i].X]);


                        //Unitée de base celsuis, en fonctions du parametre du logiciel on affiche le graphe en celsius/kelvin/fahrenheit
                        if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.C)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temperature.Celsius));
                        }
                        if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.K)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temperature.Kelvin));
                        }
                        if (((App)Application.Current).TemperatureUnit == TemperatureUnitEnum.F)
                        {
                            seriePoint.Points.Add(new DataPoint(i, (double)temperature.Fahrenheit));
                        }
                    }
                }
                this.modelGraphiqueRapport[0].Series.Add(seriePoint);
            }
        }

        protected void MAJGraphiqueTemperatureRapport()
        {
            //Génération des données
            GenererPlotDistributionTemperatureRapport_Donnees();

            //Génération des repères
            MAJGraphiqueTemperatureRapport_Annotations(true);

            //Mise à jour de tout le Plot
            this.modelGraphiqueRapport[0].InvalidatePlot(true);
            this.OnPropertyChanged("ModelGraphiqueForme2Rapport");
        }

        protected void MAJGraphiqueTemperatureRapport_Annotations(bool propertyChanged)
        {
            //Générer liste retour aux normales := Mettre série en relief    

            this.modelGraphiqueRapport[0].Annotations.Clear();

            foreach (VernierViewModel vern in this.VernierViewModels)
            {

                this.modelGraphiqueRapport[0].Annotations.Add(new LineAnnotation()
                {
                    X = vern.Pourcentage * ListePoint.Count,
                    Type = LineAnnotationType.Vertical,
                    Color = OxyColors.Red,
                    ClipByYAxis = false,
                });
            }



            //Eliminer cohérence référence data de graph (-1 ne correspond pas à un point validé----ok)
            for (int k = 0; k < ListePoint.Count; k++)
            {
                // Same (-1, -1) marking as the on-screen chart, so the report copy shows the same
                // breaks.
                if ((ListePoint[k].X == -1) && (ListePoint[k].Y == -1))
                {
                    this.modelGraphiqueRapport[0].Annotations.Add(new LineAnnotation()
                    {
                        X = k,
                        Type = LineAnnotationType.Vertical,
                        Color = OxyColors.Red,
                        ClipByYAxis = false,
                    });

                }
            }
            this.modelGraphiqueRapport[0].InvalidatePlot(true);
            if (propertyChanged)
            {
                this.OnPropertyChanged("ModelGraphiqueForme2Rapport");
            }



        }
        #endregion Plots

        #region fonctions utiles
        /// <summary>
        /// Gérer la création des vernier après avoir dessiné la polylignes( click gauche)
        /// </summary>
        private void createVernier(object sender, MouseButtonEventArgs e)
        {
            //création du vernier
            if (ImageIR != null)
            {
                if (ImageIR.FormeCanvasViewModel.TypeForme == FormesTypes.VernierType)
                {
                    creerVernierByPoint(e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas));
                }
            }
            else
            {
                if(VideoIRVM.FormeCanvasViewModel.TypeForme == FormesTypes.VernierType)
                {
                    creerVernierByPointVideo(e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas));
                }
            }
        }

        /// <summary>
        /// Creation du vernier (bouton droit)
        /// </summary>
        private void doCreerVernierContextMenu()
        {
            //Création du vernier
            if(ImageIR != null)
            {
                // clickDroit holds the last right-click position captured by ClicDroitRecupPoint.
                creerVernierByPoint(clickDroit);     
            }
            else
            {
                creerVernierByPointVideo(clickDroit);
            }
        }

        /// <summary>
        /// Vérification vernier si on peux encore en créer ( click droit)
        /// </summary>
        private bool canCreerVernierContextMenu()
        {
            // Verniers are placed between PolylinePoints[0] and [1], so they are only offered on a
            // two-point line.
            if(PolylinePoints.Count == 2)return true;
            return false;
        }

        /// <summary>
        /// Création d'un nouveau vernier sur l'image IR
        /// </summary>
        /// <param name="p">positions du point clické</param>
        private void creerVernierByPoint(Point p)
        {
            // The same two-point rule as the context menu; the vernier also needs a live canvas to
            // attach to.
            if (ImageIR.FormeCanvasViewModel.FormeCanvas != null && PolylinePoints.Count == 2){
                VernierViewModel temp = InstancierEtAjouterVernier(p);
                // The tool is reset so the next click on the line does not create another vernier.
                ImageIR.FormeCanvasViewModel.TypeForme = FormesTypes.NoneType;
                (formeModel as PolylineModel).Verniers.Add(temp.VernierModel);
            }
        }

        /// <summary>
        /// Création d'un nouveau vernier sur la video
        /// </summary>
        /// <param name="p">positions du point clické</param>
        private void creerVernierByPointVideo(Point p)
        {
            if (VideoIRVM.FormeCanvasViewModel.FormeCanvas != null && PolylinePoints.Count == 2){
                VernierViewModel temp = InstancierEtAjouterVernier(p);

                VideoIRVM.FormeCanvasViewModel.TypeForme = FormesTypes.NoneType;
                (formeModel as PolylineModel).Verniers.Add(temp.VernierModel);
            }
        }

        /// <summary>
        /// Creation et intanciation de la vue des vernier sur canvas image ir
        /// </summary>
        /// <param name="p">positions du point clické</param>
        private VernierViewModel InstancierEtAjouterVernier(Point p)
        {
            VernierViewModel vernierViewModel;
            if (imageIR != null)
            {
                //Instancier le vernier avec les positions
                vernierViewModel = new VernierViewModel(p, PolylinePoints[0], PolylinePoints[1], ((PolylineContentControlView)(FormeVue)).CanvasForme, this);
                //Instancier la forme sur l'image IR
                vernierViewModel.CreateFormeDown(p);
            }
            else
            {
                vernierViewModel = new VernierViewModel(p, PolylinePoints[0], PolylinePoints[1], ((PolyligneVideoContentControlView)(FormeVue)).CanvasForme, this);
                //Instancier la forme sur la tab vidéo
                vernierViewModel.CreateFormeDown(p);
            }

            //Ajout du vernier dans la liste des vernier
            VernierViewModels.Add(vernierViewModel);
            return vernierViewModel;
        }

        /// <summary>
        /// Si pas d'ajout de vernier Creer une polyligne ( click gauche ) image IR
        /// </summary>
        public override void CreateFormeDown(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            base.CreateFormeDown(e, typeForme);

            ImageIR.FormeCanvasViewModel.UnSelectAll();

            Point p = e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas);
            //Démarrage de la création
            if (e.Source == ImageIR.FormeCanvasViewModel.FormeCanvas)
            {
                //Première utilisation du clic gauche
                if (numeroPoint == 0)
                {
                    Point unPOint = p;
                    ((PolylineContentControlView)(FormeVue)).PolyligneCreation = new Polyline();

                    // Two entries are added for the first click: the fixed start point and the
                    // rubber-band point that CreateFormeMove then moves with the cursor
                    // (numeroPoint becomes 1).
                    PolylinePoints.Add(p);
                    PolylinePoints.Add(unPOint);

                    //Lui donner le style du ContenuPolyligneTemplate
                    ((PolylineContentControlView)(FormeVue)).PolyligneCreation.Style = Application.Current.Resources["FormeCreationStyle"] as Style;

                    //la lier avec les données (points) de la forme
                    Binding myBind = new Binding("PolylinePoints");
                    myBind.Source = this;
                    myBind.Converter = new Converter.ObCollectionToPtCollectionConverter();
                    ((PolylineContentControlView)(FormeVue)).PolyligneCreation.SetBinding(Polyline.PointsProperty, myBind);

                    ((PolylineContentControlView)(FormeVue)).CanvasForme.Children.Add(((PolylineContentControlView)(FormeVue)).PolyligneCreation);

                    //Positionner la forme dans l'espace image
                    PositionnementFormeVue();

                    //Rajouter et deplqcer l'etiquette de titre
                    GestionNomForme();

                    numeroPoint++;

                }
                else //Clic gauche pour la suite des points si différent de point de départ
                {
                    // A click exactly on the start point adds nothing, so a closing click does not
                    // duplicate the first vertex.
                    if (e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas).X != PolylinePoints[0].X || e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas).Y != PolylinePoints[0].Y)
                    {
                        PolylinePoints.Add(p);
                        numeroPoint++;
                    }

                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Si pas d'ajout de vernier Creer une polyligne ( click gauche )
        /// </summary>
        public override void CreateFormeDownVideo(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            base.CreateFormeDownVideo(e, typeForme);

            VideoIRVM.FormeCanvasViewModel.UnSelectAll();

            Point p = e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas);

            //Démarrage de la création
            if (e.Source == VideoIRVM.FormeCanvasViewModel.FormeCanvas)
            {
                //Première utilisation du clic gauche
                if (numeroPoint == 0)
                {
                    Point unPOint = p;
                    ((PolyligneVideoContentControlView)(FormeVue)).PolyligneCreation = new Polyline();

                    // Start point plus rubber-band point, as in the image path; numeroPoint
                    // becomes 1 below.
                    PolylinePoints.Add(p);
                    PolylinePoints.Add(unPOint);

                    //Lui donner le style du ContenuPolyligneTemplate
                    ((PolyligneVideoContentControlView)(FormeVue)).PolyligneCreation.Style = Application.Current.Resources["FormeCreationStyleVideo"] as Style;

                    //la lier avec les données (points) de la forme
                    Binding myBind = new Binding("PolylinePoints");
                    myBind.Source = this;
                    myBind.Converter = new Converter.ObCollectionToPtCollectionConverter();
                    ((PolyligneVideoContentControlView)(FormeVue)).PolyligneCreation.SetBinding(Polyline.PointsProperty, myBind);

                    ((PolyligneVideoContentControlView)(FormeVue)).CanvasForme.Children.Add(((PolyligneVideoContentControlView)(FormeVue)).PolyligneCreation);

                    //Positionner la forme dans l'espace image
                    PositionnementFormeVueVideo();

                    //Rajouter et deplqcer l'etiquette de titre
                    GestionNomForme();

                    numeroPoint++;

                }
                else //Clic gauche pour la suite des points
                {
                    // A click exactly on the start point is ignored, as in the image path.
                    if (e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas).X != PolylinePoints[0].X || e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas).Y != PolylinePoints[0].Y)
                    {

                        PolylinePoints.Add(p);
                        numeroPoint++;
                    }

                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Positionnement de la forme dans le canvas de l'image
        /// </summary>
        private void PositionnementFormeVue()
        {
            FormeVue.Content = ((PolylineContentControlView)(FormeVue)).CanvasForme;
            Canvas.SetLeft(FormeVue, 0);
            Canvas.SetTop(FormeVue, 0);

            
            // The new shape goes above all existing ones; Zindexmax is then advanced for the next
            // shape.
            Panel.SetZIndex(FormeVue, ImageIR.FormeCanvasViewModel.Zindexmax);
            ImageIR.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);
            ImageIR.FormeCanvasViewModel.Zindexmax += 1;
        }

        /// <summary>
        /// Positionnement de la forme dans le canvas de la video
        /// </summary>
        private void PositionnementFormeVueVideo()
        {
            FormeVue.Content = ((PolyligneVideoContentControlView)(FormeVue)).CanvasForme;
            Canvas.SetLeft(FormeVue, 0);
            Canvas.SetTop(FormeVue, 0);

            // Same stacking rule on the video canvas.
            Panel.SetZIndex(FormeVue, VideoIRVM.FormeCanvasViewModel.Zindexmax);
            VideoIRVM.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);
            VideoIRVM.FormeCanvasViewModel.Zindexmax += 1;
        }

        private void GestionNomForme()
        {
            var nomTexte = AjoutDesignNomForme();

            // The name label is anchored to the first vertex and follows it when the line is
            // moved.
            Binding myBind = new Binding("PolylinePoints[0].X");
            myBind.Source = this;
            nomTexte.SetBinding(Canvas.LeftProperty, myBind);

            myBind = new Binding("PolylinePoints[0].Y");
            myBind.Source = this;
            nomTexte.SetBinding(Canvas.TopProperty, myBind);

            myBind = new Binding("NomAvecTemperature");
            myBind.Source = this;

            if (imageIR != null)
            {
                ((PolylineContentControlView)(FormeVue)).NomForme.SetBinding(TextBlock.TextProperty, myBind);
            }
            else
            {
                ((PolyligneVideoContentControlView)(FormeVue)).NomForme.SetBinding(TextBlock.TextProperty, myBind);
            }
            

            DoChangerPositionNom(Position_Nom);
        }

        private Border AjoutDesignNomForme()
        {
            Border nomContour = new Border();
            if (imageIR != null)
            {
                nomContour.Style = Application.Current.Resources["ContourNomFormeStyle"] as Style;
                ((PolylineContentControlView)(FormeVue)).NomForme.Style = Application.Current.Resources["TextBlockNomFormeStyle"] as Style;
                nomContour.Child = ((PolylineContentControlView)(FormeVue)).NomForme;
                ((PolylineContentControlView)(FormeVue)).CanvasForme.Children.Add(nomContour);
            }
            else
            {
                nomContour.Style = Application.Current.Resources["ContourNomFormeStyleVideo"] as Style;
                ((PolyligneVideoContentControlView)(FormeVue)).NomForme.Style = Application.Current.Resources["TextBlockNomFormeStyleVideo"] as Style;
                nomContour.Child = ((PolyligneVideoContentControlView)(FormeVue)).NomForme;
                ((PolyligneVideoContentControlView)(FormeVue)).CanvasForme.Children.Add(nomContour);
            }

            
            return nomContour;
        }

        private Point clickDroit;
        /// <summary>
        /// recuperer la position du click (pour generer le vernier au bon endroit)
        /// </summary>
        private void ClicDroitRecupPoint(object sender, MouseButtonEventArgs e)
        {
            if(imageIR != null)
            {
                clickDroit = e.GetPosition(imageIR.FormeCanvasViewModel.FormeCanvas);
            }
            else
            {
                clickDroit = e.GetPosition(videoIRVM.FormeCanvasViewModel.FormeCanvas);
            }
        }
        #endregion fonctions utiles
        #region CreateFormeMove

        /// <summary>
        /// Donner les valeurs du point actuel à la case après la curseur ( souris en mouvement) pour donné la forme
        /// </summary>
        /// <param name="e"></param>
        public override  void CreateFormeMove(MouseEventArgs e)
        {
            if (this.FormeVue == null) { return; }
            // CreateFormeMove writes at index numeroPoint, so the collection must already hold
            // that slot; otherwise the move is ignored.
            if (PolylinePoints.Count < numeroPoint + 1) { return; }

            Point p = e.GetPosition(ImageIR.FormeCanvasViewModel.FormeCanvas);
            // The last slot is a rubber-band point that follows the cursor until the next click
            // fixes it and adds a new trailing slot.
            this.PolylinePoints[numeroPoint] = p;

            e.Handled = true;
        }

        /// <summary>
        /// Donner les valeurs du point actuel à la case après la curseur ( souris en mouvement) pour donné la forme
        /// </summary>
        public override void CreateFormeMoveVideo(MouseEventArgs e)
        {
            if (this.FormeVue == null) { return; }
            // Same guard as the image path: the rubber-band slot at numeroPoint must exist before
            // it is written.
            if (PolylinePoints.Count < numeroPoint + 1) { return; }

            Point p = e.GetPosition(VideoIRVM.FormeCanvasViewModel.FormeCanvas);
            this.PolylinePoints[numeroPoint] = p;

            e.Handled = true;
        }

        #endregion
        #region CreateFormeUp

        public override bool CreateFormeContentTemplate()
        {
            if (this.FormeVue != null)
            {
                // Suppression du dernier clic qui n'est pas intentionnel
                if (PolylinePoints.Count < 2 || PolylinePoints[0] == PolylinePoints[1]){ return false; }
                // When more than two points exist, the trailing rubber-band point from the last
                // click is dropped; a plain two-point line keeps both. For example, points A, B, C
                // plus the follower become A, B, C.
                if (PolylinePoints.Count - 1 > 1){ PolylinePoints.RemoveAt(PolylinePoints.Count - 1); }


                // Ajout résizing et mouving Thumbs
                if (imageIR != null)
                {                    
                    AjoutResizeMoveThumb();
                }
                else
                {
                    AjoutResizeMoveThumbVideo();
                }



                // Lancer Recalcul après Resize
                LancerCalculs();

                // Supprimer le Thumb de création
                if (imageIR != null)
                {
                    ((PolylineContentControlView)(FormeVue)).CanvasForme.Children.Remove(((PolylineContentControlView)(FormeVue)).PolyligneCreation);
                }
                else
                {
                    ((PolyligneVideoContentControlView)(FormeVue)).CanvasForme.Children.Remove(((PolyligneVideoContentControlView)(FormeVue)).PolyligneCreation);
                }




                //Calcul grandeurs
                if (imageIR != null)
                {
                    // Physical quantities are computed before the insert is pushed onto the undo
                    // history, so the recorded state includes them.
                    DoGrandeursPhysiques(false);
                    SauvegarderEtat();
                }
                else if (videoIRVM != null)
                {
                    DoGrandeursPhysiquesVideo(false);
                    SauvegarderEtatVideo();
                }

                // Si deux points le changer en ligne
                if (PolylinePoints.Count == 2)
                {
                    urlIcon = "pack://application:,,,/CamReport;component/Ressources/Icones/Ligne.png";
                }

                return true;
            }
            return false;
        }

        private void SauvegarderEtat()
        {
            ChangeRepresentationPolylignePolygone polylignePolygone = new ChangeRepresentationPolylignePolygone
            {
                Action = ActionType.Insert,
                Forme = this
            };

            //Ajout dans la stack Action
            ImageIR.Historique.InsertObjectforUndoRedo(polylignePolygone);
        }

        private void SauvegarderEtatVideo()
        {
            ChangeRepresentationPolylignePolygone polylignePolygone = new ChangeRepresentationPolylignePolygone
            {
                Action = ActionType.Insert,
                Forme = this
            };

            //Ajout dans la stack Action
            VideoIRVM.Historique.InsertObjectforUndoRedo(polylignePolygone);
        }

        private void AjoutResizeMoveThumb()
        {
            // Futur deplacements des points
            var move = Application.Current.TryFindResource(typeof(MoveThumbPolyline)) as Style;

            if (move != null)
            {
                ((PolylineContentControlView)(FormeVue)).MoveControl = new MoveThumbPolyline();
                ((PolylineContentControlView)(FormeVue)).MoveControl.DataContext = this;
                ((PolylineContentControlView)(FormeVue)).MoveControl.Style = move;
                ((PolylineContentControlView)(FormeVue)).MoveControl.Cursor = Cursors.SizeAll;
                ((PolylineContentControlView)(FormeVue)).CanvasForme.Children.Add(((PolylineContentControlView)(FormeVue)).MoveControl);
            }

            // Création des thumbs pour la modif taille de polyligne
            var modif = Application.Current.TryFindResource(typeof(ResizeThumbPolyline)) as Style;

                if (modif != null)
                {
                    int numPoint = 0;
                    foreach (Point p in PolylinePoints)
                    {
                        // Thumb size scales with the smaller image side. For example, a 320 x 240
                        // preview gives 1.2 times the resource size.
                        double hauteurLargeurPointModif = (double)(Application.Current.Resources["HauteurLargeurThumbResize"])
                        * Math.Min(ImageIR.ApercuImage.Width, ImageIR.ApercuImage.Height) / 200d;

                        ResizeThumbPolyline point = new ResizeThumbPolyline();
                        // Tag holds the vertex index, so a resize thumb knows which point it
                        // moves.
                        point.Tag = numPoint;
                        point.Margin = new Thickness(p.X - hauteurLargeurPointModif, p.Y - hauteurLargeurPointModif, 0, 0);
                        point.Style = modif;
                        ((PolylineContentControlView)(FormeVue)).ListePointControl.Add(point);
                    ((PolylineContentControlView)(FormeVue)).CanvasForme.Children.Add(point);
                        numPoint++;
                    }
                }
            // Right-clicks are recorded so the context-menu vernier is created where the user
            // clicked. This handler is added on each call.
            imageIR.FormeCanvasViewModel.FormeCanvas.PreviewMouseRightButtonDown += new MouseButtonEventHandler(ClicDroitRecupPoint);
        }

        private void AjoutResizeMoveThumbVideo()
        {

            // Futur deplacements des points
            var move = Application.Current.TryFindResource(typeof(MoveThumbPolylineVideo)) as Style;

            if (move != null)
            {
                ((PolyligneVideoContentControlView)(FormeVue)).MoveControl = new MoveThumbPolylineVideo();
                ((PolyligneVideoContentControlView)(FormeVue)).MoveControl.DataContext = this;
                ((PolyligneVideoContentControlView)(FormeVue)).MoveControl.Style = move;
                ((PolyligneVideoContentControlView)(FormeVue)).MoveControl.Cursor = Cursors.SizeAll;
                ((PolyligneVideoContentControlView)(FormeVue)).CanvasForme.Children.Add(((PolyligneVideoContentControlView)(FormeVue)).MoveControl);
            }


            // Création des thumbs pour la modif taille de polyligne
            var modifvideo = Application.Current.TryFindResource(typeof(ResizeThumbPolylineVideo)) as Style;

            if (modifvideo != null)
            {
                int numPoint = 0;
                foreach (Point p in PolylinePoints)
                {
                    // Same scaling as the image path, based on the video frame size.
                    double hauteurLargeurPointModif = (double)(Application.Current.Resources["HauteurLargeurThumbResize"])
                    * Math.Min(VideoIRVM.VideoIR.ImagesVideoIR.Width, VideoIRVM.VideoIR.ImagesVideoIR.Height) / 200d;

                    ResizeThumbPolylineVideo point = new ResizeThumbPolylineVideo();
                    point.Tag = numPoint;
                    point.Margin = new Thickness(p.X - hauteurLargeurPointModif, p.Y - hauteurLargeurPointModif, 0, 0);
                    point.Style = modifvideo;
                    ((PolyligneVideoContentControlView)(FormeVue)).ListePointControl.Add(point);
                    ((PolyligneVideoContentControlView)(FormeVue)).CanvasForme.Children.Add(point);

                    numPoint++;
                }
            }
            // Right-click position capture for the video canvas, needed by the vernier context
            // menu.
            videoIRVM.FormeCanvasViewModel.FormeCanvas.PreviewMouseRightButtonDown += new MouseButtonEventHandler(ClicDroitRecupPoint);
            
        }

        /// <summary>
        /// Action avant génération des vernier
        /// </summary>
        /// <param name="e">evenement souris</param>
        public override void CreateFormeUp(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Action avant génération des vernier en video
        /// </summary>
        /// <param name="e">evenement souris</param>
        public override void CreateFormeUpVideo(MouseEventArgs e)
        {
            
        }
        #endregion CreateFormeUp

        #region Creer visuel

        /// <summary>
        /// Reconstituer la polyligne après chargement à partir du .mcam
        /// </summary>
        public override void CreerVisuel()
        {
            //Positionner la forme dans l'espace image
            PositionnementFormeVue();

            //Rajouter et déplacer l'étiquette de titre
            GestionNomForme();

            //Resize
            AjoutResizeMoveThumb();
            
            if (PolylinePoints.Count == 2)
            {                
                urlIcon = "pack://application:,,,/CamReport;component/Ressources/Icones/Ligne.png";

                // Verniers are restored from their stored percentage along the two endpoints, so
                // their positions follow the saved line.
                foreach (VernierModel vm in (formeModel as PolylineModel).Verniers)
                {
                    InstancierEtAjouterVernier(Mesures.GetVernierPoint(PolylinePoints[0], PolylinePoints[1], vm.Pourcentage));
                }
            }


            // A chart that was open when the project was saved is reopened on load.
            if (this.formeModel.GrapheAssocieOuvert) { DoGenererGraphique(true); }
        }

        public override void CreerVisuelVideo()
        {
            //Positionner la forme dans l'espace image
            PositionnementFormeVueVideo();

            //Rajouter et déplacer l'étiquette de titre
            GestionNomForme();

            //Resize
            AjoutResizeMoveThumbVideo();

            if (PolylinePoints.Count == 2)
            {
                urlIcon = "pack://application:,,,/CamReport;component/Ressources/Icones/Ligne.png";
                // Same vernier restoration as for images.
                foreach (VernierModel vm in (formeModel as PolylineModel).Verniers)
                {
                    InstancierEtAjouterVernier(Mesures.GetVernierPoint(PolylinePoints[0], PolylinePoints[1], vm.Pourcentage));
                }
            }
        }

        // Streams hold points only.
        public override void CreerVisuelStreaming()
        {
        }

        public override void MAJGraphiqueTemperatureStreaming()
        {
        }
        #endregion Creer visuel
    }
}
