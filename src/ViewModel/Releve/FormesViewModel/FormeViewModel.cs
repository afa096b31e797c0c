/*
 * Provides the shared view-model logic for a measurement shape drawn over one of three thermal
 * sources: a still IR image, an IR video or a live stream. Each constructor sets only one of the
 * three source fields and fills the wrapped FormeModel from that source. It copies the source's
 * physical parameters into a per-shape GrandeursPhysiquesViewModel, sizes a temperature array on
 * the source, computes statistics and subscribes to the source's PropertyChanged. When the source
 * later raises "TemperaturesActuelles", covered points, temperatures and graphs are refreshed
 * through PropertyChangedFunction. Lazily built commands drive deletion, graphs, export and the
 * physical-parameters panel, while subclasses supply drawing, mouse handling and graph generation.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using WeldaTix.Model.Formes;
using WeldaTix.ViewModel.Converter;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WPF.MDI;
using Microsoft.Win32;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Windows.Controls.Ribbon;
using WeldaTix.Model;
using WeldaTix.Model.Images;
using System.Globalization;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using WeldaTix.ViewModel.Releve.StreamingViewModel;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{

    /// <summary>
    /// Classe abstraite qui permet de définir tous les méthodes et atributs communs à toutes les formes
    /// </summary>
    internal abstract class FormeViewModel : MdiChildViewModel, IMaterielViewModel
    {
        /// <summary>
        /// MaterielModel utilisé par cette forme
        /// </summary> 
        protected FormeModel formeModel;

        /// <summary>
        /// GrandeursPhysiquesViewModel contenant les paramètres actuels des grandeurs physiques
        /// </summary>
        private GrandeursPhysiquesViewModel grandeursPhysiquesActuelles;

        /// <summary>
        /// Contient le User Control lié a la forme
        /// </summary>
        protected FormeContentControlView formeVue;

        /// <summary>
        /// ImageIRModel sur laquelle la forme est dessiné
        /// </summary> 
        protected ImageIRViewModel imageIR;

        /// <summary>
        /// Vidéo sur laquelle la forme est dessiné
        /// </summary> 
        protected VideoIRViewModel videoIRVM;

        /// <summary>
        /// Live-stream source of the shape; null unless the streaming constructor built this
        /// instance. TempMin, TempMax, TempMoy, deletion and name placement branch on it.
        /// </summary>
        protected StreamingPlayerViewModel streamingIRVM;

        /// <summary>
        /// Set by subclasses and read by Icone, which passes it to new Uri(string), so it must be
        /// an absolute URI or the constructor throws UriFormatException.
        /// </summary>
        protected string urlIcon;

        /// <summary>
        /// Commande déclenchée lors du clic pour afficher le graphique
        /// </summary>
        ICommand genererGraphique;
        /// <summary>
        /// Backing fields of lazily created commands. The TXT and CSV export commands both call
        /// DoExporterTemperatures and differ only in the bool they pass.
        /// </summary>
        ICommand exporterTemperaturesTXT;
        ICommand exporterTemperaturesCSV;
        /// <summary>
        /// Backing field of the command that opens the physical-parameters panel for this shape.
        /// </summary>
        ICommand grandeursPhysiques;

        /// <summary>
        /// Modèle de graphe pour le chart.
        /// </summary>
        public List<PlotModel> modelGraphiqueForme = null;
        /// <summary>
        /// Plot models for the report version of the graph. While both lists are null, MAJGraphe
        /// does nothing, so no graph is built until one of them has been assigned.
        /// </summary>
        public List<PlotModel> modelGraphiqueRapport = null;

        /// <summary>
        /// Plain flag with no change notification in its setter; PropertyChangedFunction raises
        /// "CalculPoints" itself after a temperature refresh.
        /// </summary>
        bool calculPoints;

        /// <summary>
        /// Visibilité du bloc de pts ou d'édition
        /// </summary>
        private Visibility editableVisible;

        /// <summary>
        /// Commande déclenchée lors du clic sur la croix rouge
        /// </summary>
        private ICommand supprimerForme;
        /// <summary>
        /// Built in each constructor with source-specific arguments and used to recompute the
        /// shape's temperature array.
        /// </summary>
        private CalculsGrandeursPhysiquesViewModel calculsGrandeursPhysiquesViewModel;
        /// <summary>
        /// Backing field for the command that moves the name label to another corner.
        /// </summary>
        private ICommand positionNom;
        /// <summary>
        /// Liste des propriétés à afficher dans le tableau des grandeurs physiques
        /// </summary>
        protected ObservableCollection<ligneTableau> listeProprieteAAfficher = new();
        /// <summary>
        /// Stays 0 until the IsChecked_CheckBoxMoy setter has run once. The image constructor calls
        /// that setter with false, so that first call never repositions the label; later calls do.
        /// </summary>
        protected int creation;

        /// <summary>
        /// Native entry point from the x86 library. The three ref floats are written back by the
        /// callee, and the element count goes in a separate argument because P/Invoke does not pass
        /// the array's length.
        /// </summary>
        [DllImport("CamReport_ImageVideoIRLib_x86.dll")]
        public static extern void MinMaxMoyForme(float[] donnees, ref float max, ref float min, ref float moy, int taille);
        /// <summary>
        /// Gère la propriété visuelle "TemperaturesActuelles" afin d'avoir accès aux données aux autres classes
        /// </summary>
        public float[,] TemperaturesActuelles
        {
            // Indexed as [row, column], that is [Y, X], which is the order DoExporterTemperatures
            // uses when reading a point.
            get
            {
                return formeModel.TemperaturesActuelles;
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "ZIndex" afin de la mettre en binding avec la vue
        /// </summary>
        public int ZIndex
        {
            get
            {
                return FormeModel.ZIndex;
            }
            // Also fed by the OneWayToSource binding created in the FormeVue setter, so a change
            // of Canvas.ZIndex on the view lands here.
            set
            {
                FormeModel.ZIndex = value;
                // Only image shapes ask the image view model to refresh temperatures for this
                // shape after a Z-order change; video and streaming shapes just store the value
                // and notify.
                if (ImageIR != null)
                {
                    ImageIR.MAJTemperaturesActuellesFormeDragStarted(this);
                }
                OnPropertyChanged("ZIndex");
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "listeProprieteAAfficher" afin de la mettre en binding avec la vue
        /// </summary>
        public ObservableCollection<ligneTableau> ListeProprieteAAfficher
        {
            get
            {
                return listeProprieteAAfficher;
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "FormeModel" afin d'avoir accès aux données aux autres classes
        /// </summary>
        public FormeModel FormeModel
        {
            get
            {
                return formeModel;
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "ImageIR" afin d'avoir accès aux données aux autres classes
        /// </summary>
        public ImageIRViewModel ImageIR
        {
            get
            {
                return imageIR;
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "VideoIRVM" afin d'avoir accès aux données aux autres classes
        /// </summary>
        public VideoIRViewModel VideoIRVM
        {
            get
            {
                return videoIRVM;
            }
        }

        public StreamingPlayerViewModel StreamingPlayerVM
        {
            get
            {
                return streamingIRVM;
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "IsFromVideoIR" afin d'avoir accès aux données aux autres classes
        /// </summary>
        public bool IsFromVideoIR
        {
            get
            {
                return ((videoIRVM != null) && (formeModel is not PointModel));
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "ListePoint" afin de la mettre en binding avec la vue
        /// </summary>
        public List<PointInt> ListePoint
        {
            get { return formeModel.ListePoint; }
        }

        /// <summary>
        /// Gère la propriété visuelle "IsChecked_CheckBoxMin" afin de la mettre en binding avec la vue
        /// </summary>
        /// 
        public bool IsChecked_CheckBoxMin
        {
            get { return formeModel.IsChecked_CheckBoxMin; }
            set
            {
                // Min, Moy and Max are mutually exclusive: switching one on clears the other two
                // in the model. Switching one off leaves the others unchanged, which gives the
                // Aucun state.
                if (value == true)
                {
                    formeModel.IsChecked_CheckBoxMax = false;
                    formeModel.IsChecked_CheckBoxMoy = false;
                }
                formeModel.IsChecked_CheckBoxMin = value;
                // All four checkbox properties are raised because setting one can change the
                // others, and NomAvecTemperature depends on which statistic is selected.
                OnPropertyChanged("IsChecked_CheckBoxMin");
                OnPropertyChanged("IsChecked_CheckBoxMoy");
                OnPropertyChanged("IsChecked_CheckBoxMax");
                OnPropertyChanged("IsChecked_CheckBoxAucun");
                OnPropertyChanged("NomAvecTemperature");
                // The image re-captures its shape screenshot unless its
                // ScreenshotImageFormesRefresh flag is already set.
                if ((imageIR != null) && (!imageIR.ScreenshotImageFormesRefresh))
                {
                    imageIR.ScreenshotImagesIR();
                }
                // Position_Nom of -1 means no placement chosen yet. Otherwise the label is placed
                // again, because the label text and therefore its length-based margin have just
                // changed.
                if (Position_Nom != -1)
                {
                    this.DoChangerPositionNom(Position_Nom);
                }
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "IsChecked_CheckBoxMoy" afin de la mettre en binding avec la vue
        /// </summary>
        public bool IsChecked_CheckBoxMoy
        {
            get { return formeModel.IsChecked_CheckBoxMoy; }
            set
            {
                // Same exclusivity rule as the Min setter, applied to the average.
                if (value == true)
                {
                    formeModel.IsChecked_CheckBoxMin = false;
                    formeModel.IsChecked_CheckBoxMax = false;
                }
                formeModel.IsChecked_CheckBoxMoy = value;
                OnPropertyChanged("IsChecked_CheckBoxMin");
                OnPropertyChanged("IsChecked_CheckBoxMoy");
                OnPropertyChanged("IsChecked_CheckBoxMax");
                OnPropertyChanged("IsChecked_CheckBoxAucun");
                OnPropertyChanged("NomAvecTemperature");
                if ((imageIR != null) && (!imageIR.ScreenshotImageFormesRefresh))
                {
                    imageIR.ScreenshotImagesIR();
                }
                // Repositioning is skipped on the first run of this setter (creation still 0),
                // which is the call made by the image constructor.
                if ((Position_Nom != -1) && (creation == 1))
                {
                    this.DoChangerPositionNom(Position_Nom);
                }
                // From here on every change of the average checkbox repositions the label.
                creation = 1;
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "IsChecked_CheckBoxMax" afin de la mettre en binding avec la vue
        /// </summary>
        public bool IsChecked_CheckBoxMax
        {
            get { return formeModel.IsChecked_CheckBoxMax; }
            set
            {
                // Same exclusivity rule as the Min setter, applied to the maximum.
                if (value == true)
                {
                    formeModel.IsChecked_CheckBoxMin = false;
                    formeModel.IsChecked_CheckBoxMoy = false;
                }
                formeModel.IsChecked_CheckBoxMax = value;
                OnPropertyChanged("IsChecked_CheckBoxMin");
                OnPropertyChanged("IsChecked_CheckBoxMoy");
                OnPropertyChanged("IsChecked_CheckBoxMax");
                OnPropertyChanged("IsChecked_CheckBoxAucun");
                OnPropertyChanged("NomAvecTemperature");
                if ((imageIR != null) && (!imageIR.ScreenshotImageFormesRefresh))
                {
                    imageIR.ScreenshotImagesIR();
                }

                // Replaces the label because its text now shows a different statistic.
                if (Position_Nom != -1)
                {
                    this.DoChangerPositionNom(Position_Nom);
                }

            }
        }
        /// <summary>
        /// Derived: true exactly when none of the three statistics is selected.
        /// </summary>
        public bool IsChecked_CheckBoxAucun
        {
            get { return (!formeModel.IsChecked_CheckBoxMin && !formeModel.IsChecked_CheckBoxMoy && !formeModel.IsChecked_CheckBoxMax); }
            set
            {
                // Setting true clears all three flags. Setting false changes nothing in the model,
                // yet still raises notifications, refreshes the screenshot and repositions the
                // label.
                if (value == true)
                {
                    formeModel.IsChecked_CheckBoxMin = false;
                    formeModel.IsChecked_CheckBoxMoy = false;
                    formeModel.IsChecked_CheckBoxMax = false;
                }
                OnPropertyChanged("IsChecked_CheckBoxMin");
                OnPropertyChanged("IsChecked_CheckBoxMoy");
                OnPropertyChanged("IsChecked_CheckBoxMax");
                OnPropertyChanged("IsChecked_CheckBoxAucun");
                OnPropertyChanged("NomAvecTemperature");
                if ((imageIR != null) && (!imageIR.ScreenshotImageFormesRefresh))
                {
                    imageIR.ScreenshotImagesIR();
                }
                if (Position_Nom != -1)
                {
                    this.DoChangerPositionNom(Position_Nom);
                }

            }
        }


        /// <summary>
        /// Gère la propriété visuelle "Nom" afin de la mettre en binding avec la vue
        /// </summary>
        public string Nom
        {
            // Setting the name also raises NomAvecTemperature, since the label text is built from
            // it.
            get { return formeModel.Nom; }
            set
            {
                formeModel.Nom = value;
                OnPropertyChanged("Nom");
                OnPropertyChanged("NomAvecTemperature");
            }
        }


        /// <summary>
        /// Gère la propriété visuelle "NomAvecTemperature" afin d'avoir accès aux données aux autres classes
        /// </summary>
        public string NomAvecTemperature
        {
            get
            {
                // Temperatures are appended only for image shapes. Example: Nom "Z1" with Max
                // checked gives "Z1 : " followed by the converted TempMax and the localized
                // MaxAbrege text in parentheses.
                if (imageIR != null)
                {
                    // On an image shape with no name, the label reads "00" whatever is checked.
                    if (formeModel.Nom == null)
                    {
                        return "00";
                    }
                    // With no statistic selected, the bare name is shown.
                    if (!formeModel.IsChecked_CheckBoxMin && !formeModel.IsChecked_CheckBoxMax && !formeModel.IsChecked_CheckBoxMoy)
                    {
                        return formeModel.Nom;
                    }
                    TemperatureConverter tConv = new TemperatureConverter();
                    string nom = formeModel.Nom + " : ";
                    // Checked in the order Min, Max, Moy; the setters keep at most one of them
                    // true.
                    if (formeModel.IsChecked_CheckBoxMin)
                    {
                        nom += String.Format("{0} ({1})", tConv.Convert(formeModel.TempMin, null, 2, CultureInfo.InvariantCulture).ToString(), imageIR.MainViewModel.RmReleve.GetString("MinAbrege"));
                    }
                    else if (formeModel.IsChecked_CheckBoxMax)
                    {
                        nom += String.Format("{0} ({1})", tConv.Convert(formeModel.TempMax, null, 2, CultureInfo.InvariantCulture).ToString(), imageIR.MainViewModel.RmReleve.GetString("MaxAbrege"));
                    }
                    else if (formeModel.IsChecked_CheckBoxMoy)
                    {
                        // A name containing "Pt" gets the average value without the localized
                        // abbreviation.
                        if (formeModel.Nom.Contains("Pt"))
                        {
                            nom += String.Format("{0}", tConv.Convert(formeModel.TempMoy, null, 2, CultureInfo.InvariantCulture).ToString());
                        }
                        else
                        {
                            nom += String.Format("{0} ({1})", tConv.Convert(formeModel.TempMoy, null, 2, CultureInfo.InvariantCulture).ToString(), imageIR.MainViewModel.RmReleve.GetString("MoyAbrege"));
                        }

                    }
                    return nom;
                }
                else
                {
                    // Video and streaming shapes always show the bare name, even when a statistic
                    // is checked.
                    return formeModel.Nom;
                }
            }
            // Writes the same model field as Nom and raises both properties.
            set
            {
                formeModel.Nom = value;
                OnPropertyChanged("Nom");
                OnPropertyChanged("NomAvecTemperature");
            }
        }


        /// <summary>
        /// Per-shape copy of the physical parameters, created in every constructor before anything
        /// reads it.
        /// </summary>
        public GrandeursPhysiquesViewModel GrandeursPhysiquesActuelles
        {
            get { return grandeursPhysiquesActuelles; }
        }


        /// <summary>
        /// Built on first access and always executable; deletion is routed to the canvas of
        /// whichever source is set.
        /// </summary>
        public ICommand SupprimerForme
        {
            get
            {
                if (supprimerForme == null)
                {
                    supprimerForme = new RelayCommand(
                        () => { DoSupprimerForme(); },
                        () => { return true; });
                }
                return supprimerForme;
            }
        }

        /// <summary>
        /// Passes true to the subclass's DoGenererGraphique; whether it can run is left to
        /// CanDoGenererGraphique.
        /// </summary>
        public ICommand GenererGraphique
        {
            get
            {
                if (genererGraphique == null)
                {
                    genererGraphique = new RelayCommand(
                        () => { this.DoGenererGraphique(true); },
                        () => { return this.CanDoGenererGraphique(); });
                }
                return genererGraphique;
            }
        }

        /// <summary>
        /// Enabled only while the shape has at least one point, as checked by
        /// CanDoExporterTemperatures.
        /// </summary>
        public ICommand ExporterTemperaturesTXT
        {
            get
            {
                if (exporterTemperaturesTXT == null)
                {
                    exporterTemperaturesTXT = new RelayCommand(
                        () => { this.DoExporterTemperatures(false); },
                        () => { return this.CanDoExporterTemperatures(); });
                }
                return exporterTemperaturesTXT;
            }
        }

        /// <summary>
        /// Only the dialog's default extension and filter order differ from the TXT command; the
        /// written content is the same semicolon-separated text.
        /// </summary>
        public ICommand ExporterTemperaturesCSV
        {
            get
            {
                if (exporterTemperaturesCSV == null)
                {
                    exporterTemperaturesCSV = new RelayCommand(
                        () => { this.DoExporterTemperatures(true); },
                        () => { return this.CanDoExporterTemperatures(); });
                }
                return exporterTemperaturesCSV;
            }
        }

        /// <summary>
        /// Image shapes are checked first, then video shapes. A streaming shape has neither source,
        /// so for it the command does nothing.
        /// </summary>
        public ICommand GrandeursPhysiques
        {
            get
            {
                if (grandeursPhysiques == null)
                {
                    grandeursPhysiques = new RelayCommand(
                        () =>
                        {
                            if (imageIR != null)
                            {
                                this.DoGrandeursPhysiques(true);
                            }
                            else if (videoIRVM != null)
                            {
                                this.DoGrandeursPhysiquesVideo(true);
                            }

                        },
                        () => { return true; });
                }
                return grandeursPhysiques;
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "ModelGraphiqueForme" afin de la mettre en binding avec la vue
        /// </summary>
        public List<PlotModel> ModelGraphiqueForme
        {
            get
            {
                return modelGraphiqueForme;
            }
            set
            {
                // Assigning the list raises the notification, but regenerating its content is left
                // to MAJGraphe and GenerateGrapheModel.
                modelGraphiqueForme = value;
                OnPropertyChanged("ModelGraphiqueForme");
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "ModelGraphiqueFormeRapport" afin de la mettre en binding avec la vue
        /// </summary>
        public List<PlotModel> ModelGraphiqueFormeRapport
        {
            get
            {
                return modelGraphiqueRapport;
            }
            set
            {
                // Backing field is modelGraphiqueRapport, while the notification uses the property
                // name ModelGraphiqueFormeRapport.
                modelGraphiqueRapport = value;
                OnPropertyChanged("ModelGraphiqueFormeRapport");
            }
        }

        /// <summary>
        /// Demande de modèle pour mettre en binding
        /// </summary>
        public PlotModel ModelGraphiqueForme2
        {
            get
            {
                // Every read regenerates the graphs through MAJGraphe(false) before returning the
                // first plot. It must only be bound once ModelGraphiqueForme has been set, because
                // otherwise the local list stays empty and indexing it throws.
                List<PlotModel> Liste_de_plotmodel = new List<PlotModel>();

                if (modelGraphiqueForme != null)
                {
                    MAJGraphe(false);
                    PlotModel plotHisto = ModelGraphiqueForme[0];
                    Liste_de_plotmodel.Add(plotHisto);
                }
                return Liste_de_plotmodel[0];
            }
        }

        /// <summary>
        /// Demande de modèle pour mettre en binding
        /// </summary>
        public PlotModel ModelGraphiqueForme2Rapport
        {
            get
            {
                // Same as ModelGraphiqueForme2, but returns the first report plot; it needs
                // modelGraphiqueRapport to be set beforehand.
                List<PlotModel> Liste_de_plotmodel = new List<PlotModel>();

                if (modelGraphiqueRapport != null)
                {
                    MAJGraphe(false);
                    PlotModel plotHisto = ModelGraphiqueFormeRapport[0];
                    Liste_de_plotmodel.Add(plotHisto);
                }
                return Liste_de_plotmodel[0];
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "TempMin" afin de la mettre en binding avec la vue
        /// </summary>
        public float TempMin
        {
            get
            {
                // For video and stream shapes, the model's stored minimum goes through
                // CalculerValeurTemperature1958 with this shape's physical parameters, and the
                // value written to sortie is returned. Image shapes return the model value
                // directly.
                if (videoIRVM != null || streamingIRVM != null)
                {
                    float temp = formeModel.TempMin;
                    float sortie = 0;
                    WeldaTix.Model.Images.GrandeursPhysiques.CalculerValeurTemperature1958(grandeursPhysiquesActuelles.GrandeursPhysiquesModel, ref temp, ref sortie);
                    return sortie;
                }
                else
                {
                    return formeModel.TempMin;
                }
            }
        }
        /// <summary>
        /// Gère la propriété visuelle "TempMax" afin de la mettre en binding avec la vue
        /// </summary>
        public float TempMax
        {
            get
            {
                // Same conversion as TempMin, applied to the stored maximum.
                if (videoIRVM != null || streamingIRVM != null)
                {
                    float temp = formeModel.TempMax;
                    float sortie = 0;
                    WeldaTix.Model.Images.GrandeursPhysiques.CalculerValeurTemperature1958(grandeursPhysiquesActuelles.GrandeursPhysiquesModel, ref temp, ref sortie);
                    return sortie;
                }
                else
                {
                    return formeModel.TempMax;
                }
            }
        }


        /// <summary>
        /// Gère la propriété visuelle "TempMoy" afin de la mettre en binding avec la vue
        /// </summary>
        public float TempMoy
        {
            get
            {
                // Same conversion as TempMin, applied to the stored average.
                if (videoIRVM != null || streamingIRVM != null)
                {
                    float temp = formeModel.TempMoy;
                    float sortie = 0;
                    WeldaTix.Model.Images.GrandeursPhysiques.CalculerValeurTemperature1958(grandeursPhysiquesActuelles.GrandeursPhysiquesModel, ref temp, ref sortie);
                    return sortie;
                }
                else
                {
                    return formeModel.TempMoy;
                }
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "CalculPoints" afin de la mettre en binding avec la vue
        /// </summary>
        public bool CalculPoints
        {
            get
            {
                return this.calculPoints;
            }
            set
            {
                this.calculPoints = value;
            }
        }

        /// <summary>
        /// Gère la propriété visuelle "EditableVisible" afin de la mettre en binding avec la vue
        /// </summary>
        public Visibility EditableVisible
        {
            get { return editableVisible; }
            set
            {
                // Notifies only on an actual change, so assigning the same Visibility again does
                // not disturb the view.
                if (value != editableVisible)
                {
                    editableVisible = value;
                    OnPropertyChanged("EditableVisible");
                }
            }
        }

        /// <summary>
        /// Donne accès au UserControl afin de pouvoir communiquer avec le code behind
        /// </summary>
        public FormeContentControlView FormeVue
        {
            get
            {
                return this.formeVue;
            }
            set
            {
                // The value must be non-null, since SetBinding is called on it right after the
                // notification.
                formeVue = value;
                OnPropertyChanged("FormeVue");
                // OneWayToSource makes the view's Canvas.ZIndex push its value into ZIndex here,
                // never the other way. A new binding is set each time a view is assigned.
                Binding b = new Binding("ZIndex");
                b.Source = this;
                b.Mode = BindingMode.OneWayToSource;
                FormeVue.SetBinding(Canvas.ZIndexProperty, b);
            }
        }

        public BitmapImage Icone
        {
            get
            {
                // Builds a new BitmapImage on every read, from urlIcon.
                return new BitmapImage(new Uri(this.urlIcon));
            }
        }

        public CalculsGrandeursPhysiquesViewModel CalculsGrandeursPhysiquesViewModel

        {
            get { return calculsGrandeursPhysiquesViewModel; }
        }

        public ICommand PositionNom
        {
            get
            {
                if (positionNom == null)
                {
                    // The parameter comes from the view and is passed on untouched;
                    // DoChangerPositionNom only uses its ToString() value.
                    positionNom = new RelayCommand1Parameter(
                        (param) =>
                        {
                            this.DoChangerPositionNom(param);
                        },
                        (param) => { return true; });
                }
                return positionNom;
            }
        }

        public int Position_Nom
        {
            // No change notification. The constructors replace the sentinel -1 with the configured
            // "positionNom" value.
            get { return formeModel.PositionNom; }
            set
            {
                formeModel.PositionNom = value;
            }
        }

        public virtual double ZoomCoef
        {
            get
            {
                // Fixed at 100 in the base class and the setter ignores values; subclasses may
                // override it.
                return 100;
            }
            set { }
        }

        public ObservableCollection<ZoomString> ListZoom
        {
            get
            {
                // Returns a new one-item collection holding "100%" on every read; its setter
                // discards what it receives.
                ObservableCollection<ZoomString> le_zoomString = new()
                {
                    new()
                    {
                        zoomString = 100 + "%"
                    }
                };
                return le_zoomString;
            }
            set
            {

            }
        }
        /// <summary>
        /// Constructeur de la forme avec imageIR
        /// </summary>
        /// <param name="formeModel"> = Forme sur laquelle on travail </param>
        /// <param name="imageIR"> = ImageIR sur laquelle est représentée la forme </param>
        public FormeViewModel(FormeModel formeModel, ImageIRViewModel imageIR, bool formeModelDejaCree = false)
        {
            // When formeModelDejaCree is false, the shape is new: it takes the image's parameters
            // and gets fresh temperatures and statistics. When it is true, the model's own
            // parameters are kept and temperatures are computed only if none are stored.
            this.formeModel = formeModel;
            // Created before any parameter is copied, because the copies below go through
            // GrandeursPhysiquesActuelles.
            this.grandeursPhysiquesActuelles = new GrandeursPhysiquesViewModel(this.formeModel);
            if (Position_Nom == -1)
            {
                // Int32.Parse throws if the "positionNom" setting is missing or not an integer.
                Position_Nom = Int32.Parse(ConfigurationManager.AppSettings["positionNom"]);
            }
            this.imageIR = imageIR;

            if (!formeModelDejaCree)
            {
                //Cet appel va permettre de générer la moyenne de chaque forme quand on ouvre un releve si elle sont coché.
                this.IsChecked_CheckBoxMoy = false;


                // Links the model to the image's data before the temperature array is built from
                // it.
                this.formeModel.ImageIR = imageIR.ImageIR;
                this.GrandeursPhysiquesActuelles.Emissivite = imageIR.GrandeursPhysiquesActuelles.Emissivite;
                this.GrandeursPhysiquesActuelles.Humidite = imageIR.GrandeursPhysiquesActuelles.Humidite;
                this.GrandeursPhysiquesActuelles.TempAmbiante = imageIR.GrandeursPhysiquesActuelles.TempAmbiante;
                this.GrandeursPhysiquesActuelles.DistanceEffective = imageIR.GrandeursPhysiquesActuelles.DistanceEffective;
                // Only when the image's Origin equals 1 are these three extra parameters copied;
                // for other origins they keep the values of the new GrandeursPhysiquesViewModel.
                if (imageIR.ImageIR.Origin == 1)
                {
                    this.GrandeursPhysiquesActuelles.TransHublot = imageIR.GrandeursPhysiquesActuelles.TransHublot;
                    this.GrandeursPhysiquesActuelles.Transmittance = imageIR.GrandeursPhysiquesActuelles.Transmittance;
                    this.GrandeursPhysiquesActuelles.TempAtm = imageIR.GrandeursPhysiquesActuelles.TempAtm;
                }
                // The array has the same rows and columns as the image's and stays empty until
                // ReCalculerTableauTemperature fills it. Statistics are computed only after that,
                // so the order of the next three steps matters.
                this.formeModel.TemperaturesActuelles = new float[imageIR.TemperaturesActuelles.GetLength(0), imageIR.TemperaturesActuelles.GetLength(1)];
                // Receives the image's cache, its initial parameters, the raw chunk data and the
                // camera's temperature bounds.
                this.calculsGrandeursPhysiquesViewModel = new CalculsGrandeursPhysiquesViewModel(this, this.imageIR.CacheGrandeursPhysiques, this.imageIR.GrandeursPhysiquesInitiales, imageIR.ImageIR.ChunkImgc.Donnees, imageIR.ImageIR.TempMinCamera, imageIR.ImageIR.TempMaxCamera);
                //on affecte le tableau de températures en appelant la class CalculsGrandeursPhysiques avec la méthode RecalculerTableauTemperature
                this.CalculsGrandeursPhysiquesViewModel.ReCalculerTableauTemperature();
                CalculerStatMateriel();

            }

            else
            {
                // For an existing model, the parameter view model is pointed back at the model
                // instead of copying values from the image.
                this.GrandeursPhysiquesActuelles.MaterielModel = this.formeModel;
                this.calculsGrandeursPhysiquesViewModel = new CalculsGrandeursPhysiquesViewModel(this, this.imageIR.CacheGrandeursPhysiques, this.imageIR.GrandeursPhysiquesInitiales, imageIR.ImageIR.ChunkImgc.Donnees, imageIR.ImageIR.TempMinCamera, imageIR.ImageIR.TempMaxCamera);
                // Temperatures and statistics are rebuilt only when the model holds no array;
                // otherwise the stored values are used as they are.
                if (this.formeModel.TemperaturesActuelles == null)
                {
                    this.formeModel.TemperaturesActuelles = new float[imageIR.TemperaturesActuelles.GetLength(0), imageIR.TemperaturesActuelles.GetLength(1)];
                    //on affecte le tableau de températures en appelant la class CalculsGrandeursPhysiques avec la méthode RecalculerTableauTemperature
                    this.CalculsGrandeursPhysiquesViewModel.ReCalculerTableauTemperature();
                    CalculerStatMateriel();
                }
            }
            // Table rows take their labels from the image's resources, and the shape then
            // subscribes to the image's PropertyChanged.
            this.CreeListeProprieteAAfficher();

            //Eviter de passer par les vues 
            ImageIR.PropertyChanged += PropertyChangedFunction;
        }

        /// <summary>
        /// Constructeur de la forme avec videoIR
        /// </summary>
        /// <param name="formeModel"> = Forme sur laquelle on travail </param>
        /// <param name="videoIR"> = VideoIR sur laquelle est représentée la forme </param>
        public FormeViewModel(FormeModel formeModel, VideoIRViewModel videoIR, bool formeModelDejaCree = false)
        {
            // Unlike the image constructor, all seven parameters are copied unconditionally, and
            // temperatures are copied from the video's current array instead of being recomputed.
            // IsChecked_CheckBoxMoy is not called here, so creation stays 0.
            this.formeModel = formeModel;
            this.grandeursPhysiquesActuelles = new GrandeursPhysiquesViewModel(this.formeModel);
            if (Position_Nom == -1)
            {
                Position_Nom = Int32.Parse(ConfigurationManager.AppSettings["positionNom"]);
            }
            this.videoIRVM = videoIR;

            if (!formeModelDejaCree)
            {
                this.formeModel.VideoIR = videoIR.VideoIR;
                this.GrandeursPhysiquesActuelles.Emissivite = videoIR.GrandeursPhysiquesActuelles.Emissivite;
                this.GrandeursPhysiquesActuelles.Humidite = videoIR.GrandeursPhysiquesActuelles.Humidite;
                this.GrandeursPhysiquesActuelles.TempAmbiante = videoIR.GrandeursPhysiquesActuelles.TempAmbiante;
                this.GrandeursPhysiquesActuelles.DistanceEffective = videoIR.GrandeursPhysiquesActuelles.DistanceEffective;
                this.GrandeursPhysiquesActuelles.Transmittance = videoIR.GrandeursPhysiquesActuelles.Transmittance;
                this.GrandeursPhysiquesActuelles.TransHublot = videoIR.GrandeursPhysiquesActuelles.TransHublot;
                this.GrandeursPhysiquesActuelles.TempAtm = videoIR.GrandeursPhysiquesActuelles.TempAtm;
                // Array.Copy on two arrays of the same rectangular shape copies Length elements in
                // row-major order, so the shape starts with an exact copy of the video's
                // temperatures.
                this.formeModel.TemperaturesActuelles = new float[videoIR.TemperaturesActuelles.GetLength(0), videoIR.TemperaturesActuelles.GetLength(1)];
                Array.Copy(videoIR.TemperaturesActuelles, this.formeModel.TemperaturesActuelles, videoIR.TemperaturesActuelles.Length);

                // Uses the video's own temperature bounds. CalculerStatMaterielVideo also raises
                // TempMin, TempMax and TempMoy.
                this.calculsGrandeursPhysiquesViewModel = new CalculsGrandeursPhysiquesViewModel(this, videoIR.VideoIR.TempMinVideo, videoIR.VideoIR.TempMaxVideo);
                CalculerStatMaterielVideo();


            }
            else
            {
                // Existing model: parameters stay in the model, and temperatures are copied only
                // if none are stored.
                this.GrandeursPhysiquesActuelles.MaterielModel = this.formeModel;
                this.calculsGrandeursPhysiquesViewModel = new CalculsGrandeursPhysiquesViewModel(this, videoIR.VideoIR.TempMinVideo, videoIR.VideoIR.TempMaxVideo);
                if (this.formeModel.TemperaturesActuelles == null)
                {
                    this.formeModel.TemperaturesActuelles = new float[videoIR.TemperaturesActuelles.GetLength(0), videoIR.TemperaturesActuelles.GetLength(1)];
                    Array.Copy(videoIR.TemperaturesActuelles, this.formeModel.TemperaturesActuelles, videoIR.TemperaturesActuelles.Length);
                    CalculerStatMaterielVideo();
                }
            }
            // Table rows take their labels from the video's resources, then the shape subscribes
            // to the video's PropertyChanged.
            this.CreeListeProprieteVideoAAfficher();
            VideoIRVM.PropertyChanged += PropertyChangedFunction;
        }

        public FormeViewModel(FormeModel formeModel, StreamingPlayerViewModel streamingIR, bool formeModelDejaCree = false)
        {
            this.formeModel = formeModel;
            this.grandeursPhysiquesActuelles = new GrandeursPhysiquesViewModel(this.formeModel);
            if (Position_Nom == -1)
            {
                Position_Nom = Int32.Parse(ConfigurationManager.AppSettings["positionNom"]);
            }
            this.streamingIRVM = streamingIR;

            if (!formeModelDejaCree)
            {
                // Same flow as the video constructor, but the model is linked to the stream's
                // client and temperatures come from the stream's current array.
                this.formeModel.StreamingClient = streamingIR.StreamingClient;
                this.GrandeursPhysiquesActuelles.Emissivite = streamingIR.GrandeursPhysiquesActuelles.Emissivite;
                this.GrandeursPhysiquesActuelles.Humidite = streamingIR.GrandeursPhysiquesActuelles.Humidite;
                this.GrandeursPhysiquesActuelles.TempAmbiante = streamingIR.GrandeursPhysiquesActuelles.TempAmbiante;
                this.GrandeursPhysiquesActuelles.DistanceEffective = streamingIR.GrandeursPhysiquesActuelles.DistanceEffective;
                this.GrandeursPhysiquesActuelles.Transmittance = streamingIR.GrandeursPhysiquesActuelles.Transmittance;
                this.GrandeursPhysiquesActuelles.TransHublot = streamingIR.GrandeursPhysiquesActuelles.TransHublot;
                this.GrandeursPhysiquesActuelles.TempAtm = streamingIR.GrandeursPhysiquesActuelles.TempAtm;
                this.formeModel.TemperaturesActuelles = new float[streamingIR.TemperaturesActuelles.GetLength(0), streamingIR.TemperaturesActuelles.GetLength(1)];
                Array.Copy(streamingIR.TemperaturesActuelles, this.formeModel.TemperaturesActuelles, streamingIR.TemperaturesActuelles.Length);

                // The fixed values -100 and 500 take the place of the source-read bounds the other
                // constructors pass. Statistics use the video routine here too.
                this.calculsGrandeursPhysiquesViewModel = new CalculsGrandeursPhysiquesViewModel(this, -100, 500);
                CalculerStatMaterielVideo();


            }
            else
            {
                this.GrandeursPhysiquesActuelles.MaterielModel = this.formeModel;
                // Existing model: same fixed bounds, with temperatures copied only if none are
                // stored.
                this.calculsGrandeursPhysiquesViewModel = new CalculsGrandeursPhysiquesViewModel(this, -100, 500);
                if (this.formeModel.TemperaturesActuelles == null)
                {
                    this.formeModel.TemperaturesActuelles = new float[streamingIR.TemperaturesActuelles.GetLength(0), streamingIR.TemperaturesActuelles.GetLength(1)];
                    Array.Copy(streamingIR.TemperaturesActuelles, this.formeModel.TemperaturesActuelles, streamingIR.TemperaturesActuelles.Length);
                    CalculerStatMaterielVideo();
                }
            }
            // Table rows take their labels from the stream player's resources, then the shape
            // subscribes to its PropertyChanged.
            this.CreeListeProprieteStreamingAAfficher();
            StreamingPlayerVM.PropertyChanged += PropertyChangedFunction;
        }


        /// <summary>
        /// Method appelé lors du post deserialize
        /// Méthode qui est appelée lors de l'activation du ViewModel forme
        /// </summary>
        public void CalculPointsRecouvert()
        {
            // The model recomputes its covered points. ListePoint and the label are re-raised
            // because both depend on that result.
            FormeModel.CalculPointsRecouvert();
            this.OnPropertyChanged("ListePoint");
            this.OnPropertyChanged("NomAvecTemperature");
        }

        /// <summary>
        /// Methode appelée lors du clic sur la croix rouge afin de supprimer la forme
        /// </summary>
        private void DoSupprimerForme()
        {
            // Tries image, then video, then stream, and deletes through the first source that is
            // set; the true flag is passed on to the canvas.
            if (imageIR != null)
            {
                imageIR.FormeCanvasViewModel.DeleteOne(this, true);
            }
            else if (videoIRVM != null)
            {
                videoIRVM.FormeCanvasViewModel.DeleteOneVideo(this, true);
            }
            else if (streamingIRVM != null)
            {
                streamingIRVM.FormeCanvasViewModel.DeleteOneStreaming(this, true);
            }
        }

        private void PropertyChangedFunction(object sender, PropertyChangedEventArgs e)
        {
            // Every other property name is ignored. A temperature change first recomputes covered
            // points, then has the source refresh temperatures; the stream player runs its full
            // refresh instead.
            if(e.PropertyName.Equals("TemperaturesActuelles"))
            {
                this.CalculPointsRecouvert();
                if (ImageIR != null)
                {
                    ImageIR.MAJTemperaturesActuelles();
                }
                else if (VideoIRVM != null)
                {
                    VideoIRVM.MAJTemperaturesActuelles();
                }
                else if (streamingIRVM != null)
                {
                    this.StreamingPlayerVM.MiseAJoursDeTout();
                }
                // CalculPoints has no notifying setter, so it is raised here once the refresh
                // chain is done.
                this.OnPropertyChanged("CalculPoints");
            }

        }
        /// <summary>
        /// Methode appelée lors du clic sur exporter les températures de la forme 
        /// </summary>
        protected void DoExporterTemperatures(bool csv)
        {
            if (imageIR != null)
            {
                // Image shapes export one line per point: header, then "X-Y;temperature;".
                if (ListePoint != null && ListePoint.Count > 0)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    // The flag only chooses the dialog's default extension and which filter is
                    // listed first.
                    if (csv)
                    {
                        saveFileDialog.DefaultExt = ".csv";
                        saveFileDialog.Filter = ImageIR.MainViewModel.RmReleve.GetString("FichierCSV") + " (*.csv)|*.csv|"+ImageIR.MainViewModel.RmReleve.GetString("FichierTXT")+" (*.txt)|*.txt";
                    }
                    else
                    {
                        saveFileDialog.DefaultExt = ".txt";
                        saveFileDialog.Filter = ImageIR.MainViewModel.RmReleve.GetString("FichierTXT")+" (*.txt)|*.txt|" + ImageIR.MainViewModel.RmReleve.GetString("FichierCSV") + " (*.csv)|*.csv";
                    }
                    // ShowDialog returns a nullable bool that is true only when the user confirmed
                    // a file name.
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // Save temperatures to txt.

                        try
                        {
                            // Numbers are written with ToString(), so they follow the current
                            // culture, and a decimal comma may appear.
                            using (StreamWriter output = new StreamWriter(saveFileDialog.FileName))
                            {
                                output.WriteLine(ImageIR.MainViewModel.RmReleve.GetString("Coordonnées") + "; " + ImageIR.MainViewModel.RmReleve.GetString("Températures") + ";");
                                foreach (PointInt le_point in ListePoint)
                                {
                                    // A point is written only when 1 ≤ X < columns and 1 ≤ Y <
                                    // rows. With a 480×640 array, (0,10) and (640,10) are skipped,
                                    // while (639,479) is written as "639-479;" followed by the
                                    // value at [479,639].
                                    if (le_point.X > 0 && le_point.Y > 0 &&
                                        le_point.X < this.TemperaturesActuelles.GetLength(1) && le_point.Y < this.TemperaturesActuelles.GetLength(0))
                                    {
                                        String Ligne;
                                        Ligne = le_point.X.ToString() + "-" + le_point.Y.ToString() + ";";
                                        Ligne = Ligne + this.TemperaturesActuelles[le_point.Y, le_point.X].ToString() + ";";
                                        output.WriteLine(Ligne);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception while opening or writing the file shows the localized
                            // message instead of propagating.
                            MessageBox.Show(this.ImageIR.MainViewModel.RmReleve.GetString("SauvegardeImpossibleACetEmplacement"));
                        }
                    }
                    //Pour empêcher de le fermer je n'appelle pas le 'MdiWindowCloseProcess' ni la fonction 'this.isAChangementNonSauvegarder'
                }
            }

            else if (videoIRVM != null)
            {
                // The point list still gates the export, but video shapes write one line per
                // frame: frame index k and videoIRVM.TemperatureGraphique[k]. Streaming shapes
                // match no branch, so nothing is exported.
                if (ListePoint != null && ListePoint.Count > 0)
                {
                    // Create SaveFileDialog

                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    if (csv)
                    {
                        saveFileDialog.DefaultExt = ".csv";
                        saveFileDialog.Filter = this.VideoIRVM.MainViewModel.RmReleve.GetString("FichierCSV") + " (*.csv)|*.csv|" + this.VideoIRVM.MainViewModel.RmReleve.GetString("FichierTXT") + " (*.txt)|*.txt";
                    }
                    else
                    {
                        saveFileDialog.DefaultExt = ".txt";
                        saveFileDialog.Filter = this.VideoIRVM.MainViewModel.RmReleve.GetString("FichierTXT") + " (*.txt)|*.txt|" + this.VideoIRVM.MainViewModel.RmReleve.GetString("FichierCSV") + " (*.csv)|*.csv";
                    }
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // Save temperatures to txt.

                        try
                        {
                            string fileName = saveFileDialog.FileName;
                            String Ligne;
                            int k = 0;
                            using (StreamWriter output = new StreamWriter(fileName))
                            {
                                output.WriteLine(this.VideoIRVM.MainViewModel.RmReleve.GetString("NuméroImage") + "; " + this.VideoIRVM.MainViewModel.RmReleve.GetString("Températures") + ";");
                                for (k = 0; k < videoIRVM.TemperatureGraphique.Length; k++)
                                {
                                    Ligne = k.ToString() + ";";
                                    Ligne = Ligne + videoIRVM.TemperatureGraphique[k].ToString() + ";";
                                    output.WriteLine(Ligne);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(this.VideoIRVM.MainViewModel.RmReleve.GetString("SauvegardeImpossibleACetEmplacement"));
                        }
                    }
                    //Pour empêcher de le fermer je n'appelle pas le 'MdiWindowCloseProcess' ni la fonction 'this.isAChangementNonSauvegarder'
                }
            }

        }

        protected bool CanDoExporterTemperatures()
        {
            // Shared by both export commands; an empty or null point list disables them.
            if (ListePoint != null && ListePoint.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public void DoFermerGraphique(object sender, RoutedEventArgs e)
        {
            // Only a close coming from an MdiChild clears the main graph list and the window
            // reference. The report list is untouched, and no notification is raised.
            if (sender is MdiChild)
            {
                this.modelGraphiqueForme = null;
                this.MdiChild = null;
            }
        }

        public virtual void CreateFormeDown(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            // Base behaviour unselects every shape on the image canvas before a new one starts;
            // subclasses override it for their own creation logic.
            imageIR.FormeCanvasViewModel.UnSelectAll();
        }

        public virtual void CreateFormeDownVideo(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            this.VideoIRVM.FormeCanvasViewModel.UnSelectAll();
        }

        public virtual void CreateFormeDownStreaming(MouseButtonEventArgs e, FormesTypes typeForme)
        {
            this.StreamingPlayerVM.FormeCanvasViewModel.UnSelectAll();
        }


        /// <summary>
        /// Default for shapes that need no extra template work.
        /// </summary>
        public virtual bool CreateFormeContentTemplate()
        {
            return true;
        }

        /// <summary>
        /// Empty by default; subclasses override it when mouse release finishes a shape.
        /// </summary>
        public virtual void CreateFormeUp(MouseEventArgs e)
        {

        }

        public virtual void CreateFormeUpVideo(MouseEventArgs e)
        {

        }

        /// <summary>
        /// Subclasses implement dragging while the shape is drawn, with a separate version for
        /// video.
        /// </summary>
        public abstract void CreateFormeMove(MouseEventArgs e);

        public abstract void CreateFormeMoveVideo(MouseEventArgs e);

        /// <summary>
        /// Subclasses build their visual for each of the three sources.
        /// </summary>
        public abstract void CreerVisuel();

        public abstract void CreerVisuelVideo();

        public abstract void CreerVisuelStreaming();

        /// <summary>
        /// Ouvre les grandeurs physiques de la forme
        /// </summary>
        public void DoGrandeursPhysiques(bool annimation = true)
        {
            if (ImageIR != null)
            {
                // Makes this shape the target of the physical-parameters panel only if it is not
                // already selected, so there is no redundant switch.
                if (imageIR.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.selectionCible.SelectedItem != this)
                {
                    imageIR.MainViewModel.RelViewModel.DoChangerCibleGrandeursPhysiques(this);
                }
                if (annimation == true)
                {
                    // Animates the panel's background brush from the From colour to the To colour
                    // over two seconds to draw attention to it.
                    ColorAnimation couleur = new ColorAnimation();
                    couleur.To = (Color)ColorConverter.ConvertFromString("#f8fafc");
                    couleur.From = (Color)ColorConverter.ConvertFromString("#ffdfb1");
                    couleur.Duration = new Duration(TimeSpan.FromSeconds(2));
                    imageIR.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.GroupBox.Background.BeginAnimation(SolidColorBrush.ColorProperty, couleur);
                }
            }

        }

        public void DoGrandeursPhysiquesVideo(bool annimation = true)
        {
            // Video version of DoGrandeursPhysiques; the panel is reached through the video's main
            // view model.
            if (videoIRVM != null)
            {
                if (videoIRVM.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.selectionCible.SelectedItem != this)
                {
                    videoIRVM.MainViewModel.RelViewModel.DoChangerCibleGrandeursPhysiques(this);
                }
                if (annimation == true)
                {
                    ColorAnimation couleur = new ColorAnimation();
                    couleur.To = (Color)ColorConverter.ConvertFromString("#f8fafc");
                    couleur.From = (Color)ColorConverter.ConvertFromString("#ffdfb1");
                    couleur.Duration = new Duration(TimeSpan.FromSeconds(2));
                    VideoIRVM.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.GroupBox.Background.BeginAnimation(SolidColorBrush.ColorProperty, couleur);
                }
            }
        }

        public void DoGrandeursPhysiquesStreaming(bool annimation = true)
        {
            // Streaming version; the panel is reached through the player's main view model.
            if (streamingIRVM != null)
            {
                if (streamingIRVM.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.selectionCible.SelectedItem != this)
                {
                    streamingIRVM.MainViewModel.RelViewModel.DoChangerCibleGrandeursPhysiques(this);
                }
                if (annimation == true)
                {
                    ColorAnimation couleur = new ColorAnimation();
                    couleur.To = (Color)ColorConverter.ConvertFromString("#f8fafc");
                    couleur.From = (Color)ColorConverter.ConvertFromString("#ffdfb1");
                    couleur.Duration = new Duration(TimeSpan.FromSeconds(2));
                    StreamingPlayerVM.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.GroupBox.Background.BeginAnimation(SolidColorBrush.ColorProperty, couleur);
                }
            }
        }

        public void UniteTemperatureMiseAJours()
        {
            // After a temperature-unit change, every property that shows a converted temperature
            // is raised again.
            this.OnPropertyChanged("GrandeursPhysiquesActuelles");
            this.OnPropertyChanged("TempMax");
            this.OnPropertyChanged("TempMin");
            this.OnPropertyChanged("TempMoy");
            this.OnPropertyChanged("NomAvecTemperature");
        }

        public void UniteDistanceMiseAJours()
        {
            // Distance units only affect the parameter block, so only that property is raised.
            this.OnPropertyChanged("GrandeursPhysiquesActuelles");
        }

        /// <summary>
        /// Permet d'ajouter les propriétés à afficher dans le tableau des grandeurs physiques 
        /// </summary>
        private void CreeListeProprieteAAfficher()
        {
            // Five rows whose Path values are bound relative to this view model; emissivity uses
            // its own converter. Called once per constructor, so the collection holds exactly
            // these rows.
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "TempMin", Nom = this.ImageIR.MainViewModel.RmReleve.GetString("TempératureMinimale"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "TempMax", Nom = this.ImageIR.MainViewModel.RmReleve.GetString("TempératureMaximale"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "TempMoy", Nom = this.ImageIR.MainViewModel.RmReleve.GetString("TempératureMoyenne"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "GrandeursPhysiquesActuelles.Emissivite", Nom = this.ImageIR.MainViewModel.RmReleve.GetString("Emissivite"), Converter = new EmissiviteConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "GrandeursPhysiquesActuelles.TempAmbiante", Nom = this.ImageIR.MainViewModel.RmReleve.GetString("TempératureAmbiante"), Converter = new TemperatureConverter() });
        }

        /// <summary>
        /// Subclasses decide when a graph can be generated and how it is built.
        /// </summary>
        protected abstract bool CanDoGenererGraphique();

        public abstract void DoGenererGraphique(bool propertyChanged);

        /// <summary>
        /// Subclasses refresh their graph for the current video frame or stream image.
        /// </summary>
        public abstract void MAJGraphiqueTemperatureVideo();

        public abstract void MAJGraphiqueTemperatureStreaming();
        /// <summary>
        /// Permet d'ajouter les propriétés à afficher dans le tableau des grandeurs physiques 
        /// </summary>
        private void CreeListeProprieteVideoAAfficher()
        {
            // Same five rows as for images, labelled from the video's resources.
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "TempMin", Nom = this.VideoIRVM.MainViewModel.RmReleve.GetString("TempératureMinimale"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "TempMax", Nom = this.VideoIRVM.MainViewModel.RmReleve.GetString("TempératureMaximale"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "TempMoy", Nom = this.VideoIRVM.MainViewModel.RmReleve.GetString("TempératureMoyenne"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "GrandeursPhysiquesActuelles.Emissivite", Nom = this.VideoIRVM.MainViewModel.RmReleve.GetString("Emissivite"), Converter = new EmissiviteConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "GrandeursPhysiquesActuelles.TempAmbiante", Nom = this.VideoIRVM.MainViewModel.RmReleve.GetString("TempératureAmbiante"), Converter = new TemperatureConverter() });
        }

        private void CreeListeProprieteStreamingAAfficher()
        {
            // Same five rows, labelled from the stream player's resources.
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "TempMin", Nom = this.StreamingPlayerVM.MainViewModel.RmReleve.GetString("TempératureMinimale"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "TempMax", Nom = this.StreamingPlayerVM.MainViewModel.RmReleve.GetString("TempératureMaximale"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "TempMoy", Nom = this.StreamingPlayerVM.MainViewModel.RmReleve.GetString("TempératureMoyenne"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "GrandeursPhysiquesActuelles.Emissivite", Nom = this.StreamingPlayerVM.MainViewModel.RmReleve.GetString("Emissivite"), Converter = new EmissiviteConverter() });
            listeProprieteAAfficher.Add(new ligneTableau() { Path = "GrandeursPhysiquesActuelles.TempAmbiante", Nom = this.StreamingPlayerVM.MainViewModel.RmReleve.GetString("TempératureAmbiante"), Converter = new TemperatureConverter() });
        }
        /// <summary>
        /// Génére le plotmodel sivant la condition passée de la forme
        /// </summary>
        public void GenerateGrapheModel(bool propertyChanged)
        {
            // Dispatches on the concrete shape type; shapes other than surfaces and polylines get
            // no graph. A surface on an image with neither list set falls into the third branch,
            // which builds both histograms. A surface on a video only builds a distribution plot,
            // plus the report histogram if that list is set.
            if (this is SurfaceViewModel surface)
            {
                if (modelGraphiqueForme != null && ImageIR != null)
                {
                    surface.GenererPlotHistogrammeTemperature(propertyChanged);
                }

                if (modelGraphiqueRapport != null)
                {
                    surface.GenererPlotHistogrammeTemperatureRapport(propertyChanged);
                }
                if (modelGraphiqueForme == null && ImageIR != null)
                {
                    surface.GenererPlotHistogrammeTemperature(propertyChanged);
                    surface.GenererPlotHistogrammeTemperatureRapport(propertyChanged);
                }
                else if (ImageIR == null)
                {
                    surface.GenererPlotDistributionTemperature(propertyChanged);
                }
            }

            else if (this is PolylineViewModel polyligne)
            {
                // A polyline always regenerates its distribution plot, through the first branch
                // when the list exists or the third when it does not; the report version is built
                // only on an image.
                if (modelGraphiqueForme != null)
                {
                    polyligne.GenererPlotDistributionTemperature(propertyChanged);
                }

                if (modelGraphiqueRapport != null && ImageIR != null)
                {
                    polyligne.GenererPlotDistributionTemperatureRapport(propertyChanged);
                }
                if (modelGraphiqueForme == null)
                {
                    polyligne.GenererPlotDistributionTemperature(propertyChanged);
                    if (ImageIR != null)
                    {
                        polyligne.GenererPlotDistributionTemperatureRapport(propertyChanged);
                    }
                }

            }
        }

        /// <summary>
        /// Generer une ligne en fonction de l'image affiché pour les vidéos
        /// </summary>
        /// <param name="propertyChanged"></param>
        public void MAJGraphiqueTemperatureVideo_Annotations(bool propertyChanged)
        {
            // Requires modelGraphiqueForme to hold at least one plot and videoIRVM to be set. The
            // old annotations are replaced by one vertical red line at the current frame index.
            modelGraphiqueForme[0].Annotations.Clear();
            modelGraphiqueForme[0].Annotations.Add(new OxyPlot.Annotations.LineAnnotation()
            {
                X = videoIRVM.CurrentImageFile,
                Type = OxyPlot.Annotations.LineAnnotationType.Vertical,
                Color = OxyColors.Red,
                ClipByYAxis = false
            });
            // With ClipByYAxis false, the line is not clipped to the Y axis range.
            // InvalidatePlot(true) makes the plot refresh its data and redraw.
            modelGraphiqueForme[0].InvalidatePlot(true);
        }
        public void MiseAJoursDeTout()
        {
            // Source temperatures are refreshed before the graphs are regenerated, so the graphs
            // use the new values. Streaming shapes skip the refresh step.
            if (ImageIR != null)
            {
                ImageIR.MAJTemperaturesActuelles();
            }
            else if (videoIRVM != null)
            {

                VideoIRVM.MAJTemperaturesActuelles();
            }
            MAJGraphe(false);
            if (ImageIR != null)
            {
                ImageIR.ScreenshotImageFormesRefresh = true;
            }
            // An empty property name tells WPF bindings that every property of this view model may
            // have changed.
            this.OnPropertyChanged(string.Empty);
        }
        public void MAJGraphe(bool propertyChanged)
        {
            // Graph generation runs only once a graph or report list has been assigned.
            if (modelGraphiqueForme != null || modelGraphiqueRapport != null)
            {
                GenerateGrapheModel(propertyChanged);
            }
        }

        public void CalculerStatMateriel()
        {
            // Unlike the video and streaming versions, it raises no notification; the image
            // callers refresh the view themselves.
            this.formeModel.RecalculerStat();
        }

        public void CalculerStatMaterielVideo()
        {
            // The model recomputes its statistics for video data, and the three displayed
            // temperatures are raised again.
            this.formeModel.RecalculerStatVideo();
            this.OnPropertyChanged("TempMin");
            this.OnPropertyChanged("TempMax");
            this.OnPropertyChanged("TempMoy");

        }
        public void CalculerStatMaterielStreaming()
        {
            // Streaming counterpart of CalculerStatMaterielVideo.
            this.formeModel.RecalculerStatStreaming();
            this.OnPropertyChanged("TempMin");
            this.OnPropertyChanged("TempMax");
            this.OnPropertyChanged("TempMoy");

        }

        /// <summary>
        /// Méthode changement position nom modifie la postion de le nom de la forme
        /// 0 en haut à gauche 
        /// 1 en haut à droite
        /// 2 en bas à gauche
        /// 3 en bas à droite
        /// </summary>
        /// <param name="param">paramètre de position du nom de la forme </param>

        public void DoChangerPositionNom(object param)
        {
            // For image shapes, margeMG grows with the label length: a 5-character label gives
            // -(5×2) = -10. "0", "1" and "2" pick those corners, and any other text falls to 3.
            if (imageIR != null)
            {
                MarginConverter marginConv = new MarginConverter();
                double margePourcentage =(double) Application.Current.Resources["MarginContourNomPourcentage"];
                double margeMG = -(this.NomAvecTemperature.Length * 2);
                object[] listeSourceMargin;
                switch (param.ToString())
                    {
                        // Each case passes the image preview size followed by four offsets to
                        // MarginConverter; the corners differ only in which slots hold margeMG and
                        // margePourcentage.
                        case "0":
                            //sans ça il le met en haut à drroite et pas à gauche
                            listeSourceMargin = new object[]
                            {
                            this.imageIR.ApercuImage.Width,this.imageIR.ApercuImage.Height,margeMG,margePourcentage,0,0
                            };
                            this.Position_Nom = 0;
                            break;
                        case "1":
                            listeSourceMargin = new object[]
                            {
                            this.imageIR.ApercuImage.Width,this.imageIR.ApercuImage.Height,0,margePourcentage,margeMG,0
                            };
                            this.Position_Nom = 1;
                            break;
                        case "2":
                            listeSourceMargin = new object[]
                             {
                             this.imageIR.ApercuImage.Width,this.imageIR.ApercuImage.Height,margeMG,0,0,margePourcentage
                             };
                            this.Position_Nom = 2;
                            break;
                        default:
                            listeSourceMargin = new object[]
                            {
                            this.imageIR.ApercuImage.Width,this.imageIR.ApercuImage.Height,0,0,margeMG,margePourcentage
                            };
                            this.Position_Nom = 3;
                            break;
                    }

                    // The chosen corner is saved to the executable's configuration, and the
                    // section is refreshed, so shapes created later read it when their
                    // Position_Nom is still -1.
                    var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    config.AppSettings.Settings.Remove("positionNom");
                    config.AppSettings.Settings.Add("positionNom", this.Position_Nom.ToString());
                    config.Save();
                    ConfigurationManager.RefreshSection("appSettings");
                // The polygon, point and polyline views move the Border around their name element,
                // while the surface view looks the border up by name in its template. Any other
                // view leaves the margin untouched, but the choice is still saved.
                if (FormeVue is PolygoneContentControlView polygon)
                {
                    ((Border)polygon.NomForme.Parent).Margin = (Thickness)marginConv.Convert(listeSourceMargin, null, null, null);
                }
                else if (FormeVue is PointContentControlView point)
                {
                    ((Border)point.NomForme.Parent).Margin = (Thickness)marginConv.Convert(listeSourceMargin, null, null, null);
                }
                else if (FormeVue is PolylineContentControlView polyline)
                {
                    ((Border)polyline.NomForme.Parent).Margin = (Thickness)marginConv.Convert(listeSourceMargin, null, null, null);
                }
                else if (FormeVue is SurfaceContentControlView surface)
                {
                    (((surface).Template.FindName("PART_BorderNomForme", surface)) as Border).Margin = (Thickness)marginConv.Convert(listeSourceMargin, null, null, null);
                }
            }
            else if (videoIRVM != null)
            {
                // Video version: no length-based offset is used, margePourcentage fills both
                // offsets, and the size comes from the video's images.
                MarginConverter marginConv = new MarginConverter();
                double margePourcentage = (double)Application.Current.Resources["MarginContourNomPourcentage"];
                object[] listeSourceMargin;
                switch (param.ToString())
                {
                    case "0":
                        listeSourceMargin = new object[]
                        {
                            this.VideoIRVM.VideoIR.ImagesVideoIR.Width,this.VideoIRVM.VideoIR.ImagesVideoIR.Height,margePourcentage,margePourcentage,0,0
                        };
                        this.Position_Nom = 0;
                        break;
                    case "1":
                        listeSourceMargin = new object[]
                        {
                            this.VideoIRVM.VideoIR.ImagesVideoIR.Width,this.VideoIRVM.VideoIR.ImagesVideoIR.Height,0,margePourcentage,margePourcentage,0
                        };
                        this.Position_Nom = 1;
                        break;
                    case "2":
                        listeSourceMargin = new object[]
                         {
                             this.VideoIRVM.VideoIR.ImagesVideoIR.Width,this.VideoIRVM.VideoIR.ImagesVideoIR.Height,margePourcentage,0,0,margePourcentage
                         };
                        this.Position_Nom = 2;
                        break;
                    default:
                        listeSourceMargin = new object[]
                        {
                            this.VideoIRVM.VideoIR.ImagesVideoIR.Width,this.VideoIRVM.VideoIR.ImagesVideoIR.Height,0,0,margePourcentage,margePourcentage
                        };
                        this.Position_Nom = 3;
                        break;
                }

                // Saves the corner the same way as the image branch.
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.AppSettings.Settings.Remove("positionNom");
                config.AppSettings.Settings.Add("positionNom", this.Position_Nom.ToString());
                config.Save();
                ConfigurationManager.RefreshSection("appSettings");
                // Uses the video-specific view types, with the same Border lookup as for images.
                if (FormeVue is PolygoneVideoContentControlView polygon)
                {
                    ((Border)polygon.NomForme.Parent).Margin = (Thickness)marginConv.Convert(listeSourceMargin, null, null, null);
                }
                else if (FormeVue is PointVideoContentControlView point)
                {
                    ((Border)point.NomForme.Parent).Margin = (Thickness)marginConv.Convert(listeSourceMargin, null, null, null);
                }
                else if (FormeVue is PolyligneVideoContentControlView polyline)
                {
                    ((Border)polyline.NomForme.Parent).Margin = (Thickness)marginConv.Convert(listeSourceMargin, null, null, null);
                }
                else if (FormeVue is SurfaceVideoContentControlView surface)
                {
                    (((surface).Template.FindName("PART_BorderNomForme", surface)) as Border).Margin = (Thickness)marginConv.Convert(listeSourceMargin, null, null, null);
                }
            }
            else if (this.streamingIRVM != null)
            {
                // Streaming version: the size comes from the client's last received image, and
                // only the point view gets its label moved.
                MarginConverter marginConv = new MarginConverter();
                double margePourcentage = (double)Application.Current.Resources["MarginContourNomPourcentage"];
                object[] listeSourceMargin;
                switch (param.ToString())
                {
                    case "0":
                        listeSourceMargin = new object[]
                        {
                            this.streamingIRVM.StreamingClient.LastImage.Width,this.streamingIRVM.StreamingClient.LastImage.Height,margePourcentage,margePourcentage,0,0
                        };
                        this.Position_Nom = 0;
                        break;
                    case "1":
                        listeSourceMargin = new object[]
                        {
                            this.streamingIRVM.StreamingClient.LastImage.Width,this.streamingIRVM.StreamingClient.LastImage.Height,0,margePourcentage,margePourcentage,0
                        };
                        this.Position_Nom = 1;
                        break;
                    case "2":
                        listeSourceMargin = new object[]
                         {
                             this.streamingIRVM.StreamingClient.LastImage.Width,this.streamingIRVM.StreamingClient.LastImage.Height,margePourcentage,0,0,margePourcentage
                         };
                        this.Position_Nom = 2;
                        break;
                    default:
                        listeSourceMargin = new object[]
                        {
                            this.streamingIRVM.StreamingClient.LastImage.Width,this.streamingIRVM.StreamingClient.LastImage.Height,0,0,margePourcentage,margePourcentage
                        };
                        this.Position_Nom = 3;
                        break;
                }

                // Saves the corner the same way as the other branches.
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.AppSettings.Settings.Remove("positionNom");
                config.AppSettings.Settings.Add("positionNom", this.Position_Nom.ToString());
                config.Save();
                ConfigurationManager.RefreshSection("appSettings");
                if (FormeVue is PointStreamingContentControlView point)
                {
                    ((Border)point.NomForme.Parent).Margin = (Thickness)marginConv.Convert(listeSourceMargin, null, null, null);
                }
            }
        }

    }
}
