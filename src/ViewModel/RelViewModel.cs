/*
 * Acts as the view model of a workspace of MDI child windows holding infrared images, infrared
 * videos and infrared streams. Besides exposing bindable properties, it reaches straight into the
 * main window's controls. The constructor builds the helper view models around the shared
 * MainViewModel and hooks the explorer show/hide buttons, so the main window and its Releve view
 * must exist before it runs. MdiChildren and MdiChildActive are the shared state that the close
 * commands, the cursor option, the unit refreshes and the physical-quantity rebinding all act on.
 * DoChangerCibleGrandeursPhysiques and the Bluetooth methods toggle IsEnabled on the same text
 * boxes, so whichever runs last decides their state.
 */
namespace WeldaTix.ViewModel
{
    using System;
    using System.Drawing;
    using WPF.MDI;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Collections.ObjectModel;
    using WeldaTix.ViewModel.Converter;
    using WeldaTix.ViewModel.Releve;
    using WeldaTix.ViewModel.Rapport;
    using WeldaTix.ViewModel.Releve.ImagesViewModel;
    using WeldaTix.ViewModel.Releve.FormesViewModel;
    using WeldaTix.ViewModel.Releve.VideoViewModel;
    using WeldaTix.ViewModel.Releve.StreamingViewModel;


    /// <summary>
    /// Most setters raise PropertyChanged through ViewModelBase on every assignment, even when the
    /// value is unchanged; AutorisePointeur is the one setter that raises it only on a real change.
    /// </summary>
    internal class RelViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared application view model; every lookup of the main window, the resource strings and
        /// the report's inspections goes through it.
        /// </summary>
        private MainViewModel mainViewModel;
        private GestionImageEtVideoViewModel gestionImageEtVideoViewModel;
        private GestionFormesViewModel gestionFormesViewModel;
        /// <summary>
        /// Must be non-null before AutorisePointeur is assigned, because that setter enumerates it
        /// with foreach.
        /// </summary>
        private ObservableCollection<MdiChildViewModel> mdiChildren;
        /// <summary>
        /// Window that currently has focus in the MDI container, or null; both close commands are
        /// enabled only while it is non-null, and the whole-window branch of the target rebinding
        /// uses it as the binding source.
        /// </summary>
        private MdiChildViewModel mdiChildActive;
        private ExplorerViewModel explorerViewModel;
        private TemperaturesViewModel temperaturesViewModel;
        private TableauInformationViewModel tableauInformationViewModel;
        private EmissiviteTableViewModel emissiviteTableViewModel;

        /* Membres pour les graphiques */
        private ICommand fermerActive;
        private ICommand fermerTout;

        /// <summary>
        /// Backing field for AutorisePointeur; false by default, so the constructor's assignment of
        /// false raises no change notification.
        /// </summary>
        private bool autorisePointeur;

        /// <summary>
        /// Created lazily by the GrandeursPhysiquesSelectionChanged getter and reused afterwards.
        /// </summary>
        private ICommand grandeursPhysiquesSelectionChanged = null;
        /// <summary>
        /// Assigned only in the constructor; its property has no setter and never raises a
        /// notification.
        /// </summary>
        private GestionImageFusionneeViewModel gestionImageFusionneeViewModel = null;

        /// <summary>
        /// Replacing the main view model here does not rewire the button handlers or rebuild the
        /// helpers that the constructor created from the previous one.
        /// </summary>
        public MainViewModel MainViewModel
        {
            get
            {
                return this.mainViewModel;
            }

            set
            {
                this.mainViewModel = value;
                this.OnPropertyChanged("MainViewModel");
            }
        }

        public GestionImageEtVideoViewModel GestionImageEtVideoViewModel
        {
            get
            {
                return this.gestionImageEtVideoViewModel;
            }

            set
            {
                this.gestionImageEtVideoViewModel = value;
                this.OnPropertyChanged("GestionImageEtVideoViewModel");
            }
        }

        public ObservableCollection<MdiChildViewModel> MdiChildren
        {
            get
            {
                return this.mdiChildren;
            }

            set
            {
                this.mdiChildren = value;
                this.OnPropertyChanged("MdiChildren");
            }
        }

        public MdiChildViewModel MdiChildActive
        {
            get
            {
                return this.mdiChildActive;
            }

            set
            {
                this.mdiChildActive = value;
                this.OnPropertyChanged("MdiChildActive");
            }
        }

        public ExplorerViewModel ExplorerViewModel
        {
            get
            {
                return this.explorerViewModel;
            }

            set
            {
                this.explorerViewModel = value;
                this.OnPropertyChanged("ExplorerViewModel");
            }
        }

        public GestionFormesViewModel GestionFormesViewModel
        {
            get
            {
                return gestionFormesViewModel;
            }
            set
            {
                gestionFormesViewModel = value;
                OnPropertyChanged("GestionFormesViewModel");
            }
        }

        public TemperaturesViewModel TemperaturesViewModel
        {
            get
            {
                return this.temperaturesViewModel;
            }

            set
            {
                this.temperaturesViewModel = value;
                this.OnPropertyChanged("TemperaturesViewModel");
            }
        }

        public TableauInformationViewModel TableauInformationViewModel
        {
            get
            {
                return this.tableauInformationViewModel;
            }

            set
            {
                this.tableauInformationViewModel = value;
                this.OnPropertyChanged("TableauInformationViewModel");
            }
        }

        /// <summary>
        /// Read-only: the instance created in the constructor is the only one ever exposed.
        /// </summary>
        public GestionImageFusionneeViewModel GestionImageFusionneeViewModel
        {
            get
            {
                return this.gestionImageFusionneeViewModel;
            }
        }

        public EmissiviteTableViewModel EmissiviteTableViewModel
        {
            get
            {
                return this.emissiviteTableViewModel;
            }

            set
            {
                this.emissiviteTableViewModel = value;
                this.OnPropertyChanged("EmissiviteTableViewModel");
            }
        }

        /// <summary>
        /// The five Visibility fields drive the Bluetooth icons beside the physical-quantity
        /// fields; they start Collapsed and are flipped only by the matching Bluetooth methods
        /// below.
        /// </summary>
        private Visibility viewIconBlueTempAmb = Visibility.Collapsed;
        public Visibility ViewIconBlueTempAmb
        {
            get
            {
                return viewIconBlueTempAmb;
            }
            set
            {
                viewIconBlueTempAmb = value;
                this.OnPropertyChanged("ViewIconBlueTempAmb");
            }
        }

        private Visibility viewIconBlueHumidity = Visibility.Collapsed;
        public Visibility ViewIconBlueHumidity
        {
            get
            {
                return viewIconBlueHumidity;
            }
            set
            {
                viewIconBlueHumidity = value;
                this.OnPropertyChanged("ViewIconBlueHumidity");
            }
        }

        private Visibility viewIconBlueDist = Visibility.Collapsed;
        public Visibility ViewIconBlueDist
        {
            get
            {
                return viewIconBlueDist;
            }
            set
            {
                viewIconBlueDist = value;
                this.OnPropertyChanged("ViewIconBlueDist");
            }
        }

        private Visibility viewIconBlueTrans = Visibility.Collapsed;
        public Visibility ViewIconBlueTrans
        {
            get
            {
                return viewIconBlueTrans;
            }
            set
            {
                viewIconBlueTrans = value;
                this.OnPropertyChanged("ViewIconBlueTrans");
            }
        }

        private Visibility viewIconBlueTempAtm = Visibility.Collapsed;
        public Visibility ViewIconBlueTempAtm
        {
            get
            {
                return viewIconBlueTempAtm;
            }
            set
            {
                viewIconBlueTempAtm = value;
                this.OnPropertyChanged("ViewIconBlueTempAtm");
            }
        }

        public RelViewModel(MainViewModel mainViewModel)
        {
            // Each helper view model receives the same MainViewModel, not this instance.
            this.mainViewModel = mainViewModel;

            this.gestionImageEtVideoViewModel = new GestionImageEtVideoViewModel(mainViewModel);
            // Created before AutorisePointeur is assigned below, since that setter enumerates
            // MdiChildren and foreach over a null collection would throw a NullReferenceException.
            mdiChildren = new ObservableCollection<MdiChildViewModel>();
            this.explorerViewModel = new ExplorerViewModel(mainViewModel, TypeExplorer.ExplorerReleve);
            gestionFormesViewModel = new GestionFormesViewModel(mainViewModel);
            this.temperaturesViewModel = new TemperaturesViewModel(mainViewModel);
            this.tableauInformationViewModel = new TableauInformationViewModel(mainViewModel);
            this.emissiviteTableViewModel = new EmissiviteTableViewModel(mainViewModel);
            this.gestionImageFusionneeViewModel = new GestionImageFusionneeViewModel(mainViewModel);

            // Goes through the setter: no notification fires because the field is already false,
            // and the cursor loop finds no windows yet.
            AutorisePointeur = false;

            // The handlers are attached directly to the view's buttons and are never detached in
            // this class.
            mainViewModel.MainWindow.Releve.GridSplitterButtonMaskExplorer.MouseDown += MasquerExplorer;
            mainViewModel.MainWindow.Releve.GridSplitterButtonShowExplorer.MouseDown += AfficherExplorer;
        }

        #region Commandes pour graphique

        /// <summary>
        /// Permet de fermer la fenêtre de l'onglet déclenchant et donc de fermer l'onglet
        /// </summary>
        public ICommand FermerActive
        {
            get
            {
                // Built once on first read so every binding shares the same command; executing
                // passes null as the closing event, so DoFermerActive has nothing to cancel when
                // the user declines.
                if (fermerActive == null)
                {
                    fermerActive = new RelayCommand(
                        () => this.DoFermerActive(null),
                        () => (this.CanDoFermerActive())
                );
                }

                return fermerActive;
            }
        }

        /// <summary>
        /// Permet de fermer toutes les fenêtres ouvertes
        /// </summary>
        public ICommand FermerTout
        {
            get
            {
                // Executing always asks for confirmation because verbose is true;
                // DoFermerTout(false) skips the dialog.
                if (fermerTout == null)
                {
                    fermerTout = new RelayCommand(
                        () => this.DoFermerTout(true),
                        () => (this.CanDoFermerTout())
                );
                }

                return fermerTout;
            }
        }

        /// <summary>
        /// Donne la variable à vrai ou faux pour autoriser les points et les porter en valeur extreme
        /// </summary>
        public bool AutorisePointeur
        {
            get
            {
                return this.autorisePointeur;
            }

            set
            {
                // The notification fires only on an actual change, but the cursor pass below runs
                // on every assignment, so reassigning the same value re-applies cursors, for
                // example to windows opened since the last change.
                if (this.autorisePointeur != value)
                {
                    this.autorisePointeur = value;
                    this.OnPropertyChanged("AutorisePointeur");
                }

                // Changer la forme du curseur en 'Cross' permet de montrer que le curseur est actif dans toutes les fenêtres ouvertes
                foreach (MdiChildViewModel mdiChildViewModel in this.MdiChildren) 
                {
                    // Windows are picked by their Type tag and then cast; a window whose tag and
                    // class do not match fails the cast and keeps its cursor, and children of any
                    // other type are left alone.
                    if (mdiChildViewModel.Type == TypeMdiChild.ImageInfrarouge)
                    {
                        ImageIRViewModel fenetre = mdiChildViewModel as ImageIRViewModel;

                        if (fenetre != null)
                        {
                            // Si l'option n'est pas désactivé, on active le curseur en affichant une croix
                            if (autorisePointeur == true)
                            {
                                // Cross while pointing is allowed, Arrow otherwise; the video and
                                // streaming branches below make the same choice on their own
                                // canvases.
                                fenetre.FormeCanvasViewModel.FormeCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                            }
                            else
                            {
                                fenetre.FormeCanvasViewModel.FormeCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
                            }
                        }
                    }
                    else if (mdiChildViewModel.Type == TypeMdiChild.VideoInfrarouge)
                    {
                        VideoIRViewModel fenetre = mdiChildViewModel as VideoIRViewModel;

                        if (fenetre != null)
                        {
                            // Si l'option n'est pas désactivé, on active le curseur en affichant une croix
                            if (autorisePointeur == true)
                            {
                                fenetre.FormeCanvasViewModel.FormeCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                            }
                            else
                            {
                                fenetre.FormeCanvasViewModel.FormeCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
                            }
                        }
                    }
                    else if (mdiChildViewModel.Type == TypeMdiChild.VideoInfrarougeStreaming)
                    {
                        StreamingPlayerViewModel fenetre = mdiChildViewModel as StreamingPlayerViewModel;

                        if (fenetre != null)
                        {
                            // Si l'option n'est pas désactivé, on active le curseur en affichant une croix
                            if (autorisePointeur == true)
                            {
                                fenetre.FormeCanvasViewModel.FormeCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                            }
                            else
                            {
                                fenetre.FormeCanvasViewModel.FormeCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
                            }
                        }
                    }
                }
            }
        }

        public ICommand GrandeursPhysiquesSelectionChanged
        {
            get
            {
                if (grandeursPhysiquesSelectionChanged == null)
                {
                    // Always executable; the parameter is handed unchanged to
                    // DoChangerCibleGrandeursPhysiques, which accepts a ComboBox or a
                    // FormeViewModel.
                    grandeursPhysiquesSelectionChanged = new RelayCommand1Parameter(
                            (object param) => this.DoChangerCibleGrandeursPhysiques(param),
                            (object param) => (true)
                    );
                }

                return grandeursPhysiquesSelectionChanged;
            }
        }


        /// <summary>
        /// Verifie si le bouton fermer peut être activé.
        /// </summary>
        /// <returns>True si permis, false contraire.</returns>
        private bool CanDoFermerActive()
        {      
            // Il y a une image IR dans la fenêtre active (mdiChildActive). Il faut qu'il y ait au moins une image pour permettre ce click sur le bouton "Fermer"
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                // Reads the active window through mainViewModel.RelViewModel rather than through
                // this instance, so the result follows whatever RelViewModel the main view model
                // currently holds.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ferme la fenêtre active graphiquement, puis ferme son contenu (image IR)
        /// </summary>
        /// <param name="evennement"> permet d'annuler la fermeture de la fenêtre en cas de desactivation du programme </param>
        public void DoFermerActive(ClosingEventArgs evennement)
        {
            // Recupere la fenetre active
            ImageIRViewModel fenetre = mainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;

            // si la fenetre active existe
            if (fenetre != null)
            {
                // Only infrared image windows get the confirmation checks; for videos and streams
                // the cast yields null and the window closes without a prompt. The message is the
                // localized question, the window name in quotes, a question mark and a carriage
                // return, followed by any warnings appended below.
                string message = this.MainViewModel.RmReleve.GetString("VoulezVousFermerLaFenetre") + " \"" + fenetre.Nom + "\"?\r";
                // Any shape added to the image counts as work that closing would lose.
                bool contientFormes = fenetre.ListeFormeViewModel.Count > 0;

                if (contientFormes)
                {
                    message += this.MainViewModel.RmReleve.GetString("ToutesFormesAjoutesEtDonneesModifieesSerontPerdus");
                }

                bool utiliseeDansRapport = false;

                // The loop does not stop at the first match; utiliseeDansRapport ends true if any
                // inspection of the report points to this very window instance.
                foreach (InspectionViewModel inspection in mainViewModel.RapViewModel.ListeInspectionViewModel)
                {
                    if (inspection.ImageIRViewModel == fenetre)
                    {
                        utiliseeDansRapport = true;
                    }
                }

                if (utiliseeDansRapport)
                {
                    message += this.MainViewModel.RmReleve.GetString("AvertissementImageEditeModeRapport");
                }

                // The dialog appears only when there is something to lose; with no shapes and no
                // report use, the window closes straight away. Answering No cancels the passed
                // closing event, if any, and returns before anything is closed.
                if ((contientFormes || utiliseeDansRapport) && (MessageBox.Show(mainViewModel.MainWindow, message, this.MainViewModel.RmReleve.GetString("ConfirmationDeFermeture"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No))
                {
                    // Null when the FermerActive command runs this; when an event is passed,
                    // setting Cancel stops its close.
                    if (evennement != null)
                    {
                        evennement.Cancel = true;
                    }
                    return;
                }
            }

            // Checked again because fenetre is null for non-image windows, and MdiChildActive may
            // itself be null when nothing is active.
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                // The view helper is told about the window before the child itself is closed.
                MdiChild fenetreActive = mainViewModel.RelViewModel.MdiChildActive.MdiChild;

                /* Met à jour l'interface graphique (vue) */
                this.gestionImageEtVideoViewModel.FermerFenetre(fenetreActive);

                /* Met à jour les données de l'image IR (modele) */
                fenetreActive.Close();
            }

            // si il n'y a plus de fenetre ouverte
            if (mainViewModel.RelViewModel.MdiChildren.Count <= 0)
            {
                // mettre les valeurs de zoom à leur defaut
                mainViewModel.MainWindow.Rubban.ListZoom.ItemsSource = new ObservableCollection<ZoomString>() { new ZoomString() { zoomString = "100%" } };
                // With no window left, the zoom list is reset to a single 100% entry and the zoom
                // coefficient to 100.0, so the ribbon keeps no zoom from the closed windows.
                mainViewModel.MainWindow.Rubban.ZoomCoef.SelectedItem = 100.0;
            }
        }

        /// <summary>
        /// Ferme toutes les fenetres les unes après les autres
        /// </summary>
        public void DoFermerTout(bool verbose)
        {
            // Affichage de la fenetre de dialogue, si l'activation n'est pas forcé
            if (verbose && ((MessageBox.Show(mainViewModel.MainWindow, this.MainViewModel.RmReleve.GetString("AvertissementFermetureToutesFenetres"), this.MainViewModel.RmReleve.GetString("ConfirmationDeFermeture"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)))
            {
                // Answering No aborts before any window is touched; with verbose false the &&
                // skips the dialog entirely and closing starts at once.
                return;
            }

            // Walks from the last index down so that removing the current window does not shift
            // the ones still to visit; with three windows, i runs 2, 1, 0.
            for (int i = mainViewModel.RelViewModel.MdiChildren.Count - 1; i >= 0; i--)
            {
                // Skips an index that no longer exists when an earlier close shrank the collection
                // by more than one window, instead of throwing an out-of-range error.
                if (i < mainViewModel.RelViewModel.MdiChildren.Count)
                {
                    // Unlike DoFermerActive, no per-window shape or report warning is shown here,
                    // and the ribbon zoom is not reset.
                    MdiChild fenetreActive = mainViewModel.RelViewModel.MdiChildren[i].MdiChild;

                    /* Met à jour l'interface graphique (vue) */
                    this.gestionImageEtVideoViewModel.FermerFenetre(fenetreActive);

                    /* Met à jour les données de l'image IR (modele) */
                    fenetreActive.Close();
                }
            }

            // Reset to 0 after the loop, whether or not every window actually closed.
            this.gestionImageEtVideoViewModel.OffsetHauteur = 0;
        }

        /// <summary>
        /// Verifie si le bouton fermer peut être activé.
        /// </summary>
        /// <returns>True si permis, false contraire.</returns>
        private bool CanDoFermerTout()
        {
            // Il y a une image IR dans la fenêtre active (mdiChildActive). Il faut qu'il y ait au moins une image pour permettre ce click sur le bouton "Fermer"
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                // Same rule as CanDoFermerActive: closing all is offered only while some window is
                // active, even when other windows are open.
                return true;
            }

            return false;
        }

        public void DoChangerCibleGrandeursPhysiques(object param)
        {
            // A null parameter leaves every binding and every field state untouched.
            if (param != null)
            {
                FormeViewModel forme = null;
                // The parameter is either a combo box, whose selected item is the target, or the
                // shape itself. Anything else, including a combo box whose selection is not a
                // FormeViewModel, leaves forme null and selects the whole window.
                ComboBox comboBox = param as ComboBox;
                if (comboBox != null)
                {
                    forme = comboBox.SelectedItem as FormeViewModel;
                }
                else
                {
                    forme = param as FormeViewModel;
                }

                // No shape: all six fields bind to the active window's current physical
                // quantities, and the target selector is moved to its first entry.
                if (forme == null)
                {
                    /* Gestion Emissivité */
                    this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.selectionCible.SelectedIndex = 0;
                    // Every binding in this method is TwoWay with LostFocus, so a typed value is
                    // written back to its source, through the converter taken from application
                    // resources, only when the text box loses focus.
                    Binding binding = new Binding("GrandeursPhysiquesActuelles.Emissivite")
                    {
                        Source = this.MdiChildActive,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (EmissiviteConverter)App.Current.Resources["EmissiviteConverter"]
                    };
                    // SetBinding replaces whatever binding the field already had, so switching
                    // targets never leaves the old source attached.
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampEmissivite.SetBinding(TextBox.TextProperty, binding);

                    /* Gestion Humidité */
                    binding = new Binding("GrandeursPhysiquesActuelles.Humidite")
                    {
                        Source = this.MdiChildActive,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (HumiditeConverter)App.Current.Resources["HumiditeConverter"]
                    };
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampHumidite.SetBinding(TextBox.TextProperty, binding);

                    /* Gestion Température ambiante */
                    binding = new Binding("GrandeursPhysiquesActuelles.TempAmbiante")
                    {
                        Source = this.MdiChildActive,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (TemperatureConverter)App.Current.Resources["TemperatureConverter"],
                        ConverterParameter = 2
                    };
                    // Ambient temperature passes converter parameter 2, while atmospheric
                    // temperature below uses the same converter with no parameter.
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAmb.SetBinding(TextBox.TextProperty, binding);

                    /* Gestion Distance effective */
                    binding = new Binding("GrandeursPhysiquesActuelles.DistanceEffective")
                    {
                        Source = this.MdiChildActive,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (DistanceConverter)App.Current.Resources["DistanceConverter"]
                    };
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampDistEff.SetBinding(TextBox.TextProperty, binding);

                    /* Gestion Transmittance */
                    binding = new Binding("GrandeursPhysiquesActuelles.TransHublot")
                    {
                        Source = this.MdiChildActive,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (TransmittanceConverter)App.Current.Resources["TransmittanceConverter"]
                    };
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTransHublot.SetBinding(TextBox.TextProperty, binding);

                    /* Gestion Température atmosphérique */
                    binding = new Binding("GrandeursPhysiquesActuelles.TempAtm")
                    {
                        Source = this.MdiChildActive,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (TemperatureConverter)App.Current.Resources["TemperatureConverter"]
                    };
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAtm.SetBinding(TextBox.TextProperty, binding);

                    // Re-enables the fields the shape branch may have disabled; emissivity and
                    // effective distance keep whatever enabled state they had.
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampHumidite.IsEnabled = true;
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAmb.IsEnabled = true;
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAtm.IsEnabled = true;
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTransHublot.IsEnabled = true;

                    ImageIRViewModel imageIR = this.mainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;
                    // Image IR on mercy of Exiftool & Bluetooth devices
                    if (imageIR != null)
                    {
                        // Runs after the enabling above, so any IsEnabled change made during this
                        // refresh, for example through the Bluetooth methods, wins over it.
                        imageIR.TabBluetooth.RefreshTabBluetooth();
                    }
                }
                else
                {
                    /* Gestion Emissivité */
                    this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.selectionCible.SelectedItem = forme;
                    // Shape selected: the selector is pointed at that shape, and emissivity and
                    // effective distance bind to the shape's own quantities.
                    Binding binding = new Binding("GrandeursPhysiquesActuelles.Emissivite")
                    {
                        Source = forme,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (EmissiviteConverter)App.Current.Resources["EmissiviteConverter"]
                    };
                    this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampEmissivite.SetBinding(TextBox.TextProperty, binding);

                    /* Gestion Distance Effective */
                    binding = new Binding("GrandeursPhysiquesActuelles.DistanceEffective")
                    {
                        Source = forme,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (DistanceConverter)App.Current.Resources["DistanceConverter"]
                    };
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampDistEff.SetBinding(TextBox.TextProperty, binding);

                    // Humidity, ambient temperature, transmittance and atmospheric temperature
                    // stay bound to the active window, not to the shape.
                    binding = new Binding("GrandeursPhysiquesActuelles.Humidite")
                    {
                        Source = this.MdiChildActive,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (HumiditeConverter)App.Current.Resources["HumiditeConverter"]
                    };
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampHumidite.SetBinding(TextBox.TextProperty, binding);
                    // Disabled while a shape is the target; transmittance and atmospheric
                    // temperature below get the same treatment.
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampHumidite.IsEnabled = false;

                    /* Gestion Température ambiante */
                    binding = new Binding("GrandeursPhysiquesActuelles.TempAmbiante")
                    {
                        Source = this.MdiChildActive,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (TemperatureConverter)App.Current.Resources["TemperatureConverter"],
                        ConverterParameter = 2
                    };
                    // Ambient temperature is rebound but its IsEnabled is not set here, so it
                    // keeps the state it had before.
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAmb.SetBinding(TextBox.TextProperty, binding);

                    /* Gestion Transmittance */
                    binding = new Binding("GrandeursPhysiquesActuelles.TransHublot")
                    {
                        Source = this.MdiChildActive,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (TransmittanceConverter)App.Current.Resources["TransmittanceConverter"]
                    };
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTransHublot.SetBinding(TextBox.TextProperty, binding);
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTransHublot.IsEnabled = false;

                    /* Gestion Température atmosphérique */
                    binding = new Binding("GrandeursPhysiquesActuelles.TempAtm")
                    {
                        Source = this.MdiChildActive,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                        Converter = (TemperatureConverter)App.Current.Resources["TemperatureConverter"]
                    };
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAtm.SetBinding(TextBox.TextProperty, binding);
                    this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAtm.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Called by the ribbon after App.TemperatureUnit changed: every open window shows its
        /// temperatures again in the new unit.
        /// </summary>
        public void UniteTemperatureMiseAJours()
        {
            // Only the three infrared window classes are refreshed, matched by runtime type rather
            // than by the Type tag; any other child is skipped.
            foreach (MdiChildViewModel mdiChildViewModel in this.MdiChildren)
            {
                if (mdiChildViewModel is ImageIRViewModel imageIR)
                {
                    // Image windows get no TemperatureUnit copy before refreshing, unlike videos
                    // and streams below.
                    imageIR.UniteTemperatureMiseAJours();
                }
                else if (mdiChildViewModel is VideoIRViewModel videoIR)
                {
                    // The application's current unit is copied into the window first, so its
                    // refresh reads the new unit.
                    videoIR.TemperatureUnit = ((App)Application.Current).TemperatureUnit;
                    videoIR.UniteTemperatureMiseAJours();
                }
                else if (mdiChildViewModel is StreamingPlayerViewModel streaming)
                {
                    streaming.TemperatureUnit = ((App)Application.Current).TemperatureUnit;
                    streaming.UniteTemperatureMiseAJours();
                }
            }
        }

        /// <summary>
        /// Same as UniteTemperatureMiseAJours, after App.LengthUnit changed.
        /// </summary>
        public void UniteDistanceMiseAJours()
        {
            // Same dispatch by runtime type as the temperature refresh, but no unit is copied into
            // any window first.
            foreach (MdiChildViewModel mdiChildViewModel in this.MdiChildren)
            {
                if (mdiChildViewModel is ImageIRViewModel imageIR)
                {
                    imageIR.UniteDistanceMiseAJours();
                }
                else if (mdiChildViewModel is VideoIRViewModel videoIR)
                {
                    videoIR.UniteDistanceMiseAJours();
                }
                else if (mdiChildViewModel is StreamingPlayerViewModel streaming)
                {
                    streaming.UniteDistanceMiseAJours();
                }
            }
        }

        public void BluetoothHumidity(bool value)
        {
            // true marks humidity as supplied over Bluetooth: the icon shows and typing is
            // disabled; false hides the icon and re-enables the field. Both target branches of
            // DoChangerCibleGrandeursPhysiques later set this field's IsEnabled again.
            if (value)
            {
                this.ViewIconBlueHumidity = Visibility.Visible;
                this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampHumidite.IsEnabled = false;
            }
            else
            {
                this.ViewIconBlueHumidity = Visibility.Collapsed;
                this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampHumidite.IsEnabled = true;
            }
        }

        public void BluetoothTempAmb(bool value)
        {
            // Same pattern for ambient temperature; only the whole-window target branch overrides
            // this field's enabled state afterwards.
            if (value)
            {
                this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAmb.IsEnabled = false;
                this.ViewIconBlueTempAmb = Visibility.Visible;
            }
            else
            {
                this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAmb.IsEnabled = true;
                this.ViewIconBlueTempAmb = Visibility.Collapsed;
            }
        }

        public void BluetoothDist(bool value)
        {
            // Same pattern for effective distance; DoChangerCibleGrandeursPhysiques never changes
            // this field's IsEnabled, so the state set here lasts until the next call.
            if (value)
            {
                this.ViewIconBlueDist = Visibility.Visible;
                this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampDistEff.IsEnabled = false;
            }
            else
            {
                this.ViewIconBlueDist = Visibility.Collapsed;
                this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampDistEff.IsEnabled = true;
            }
        }

        public void BluetoothTrans(bool value)
        {
            // Same pattern for window transmittance; both target branches override its IsEnabled
            // afterwards.
            if (value)
            {
                this.ViewIconBlueTrans = Visibility.Visible;
                this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTransHublot.IsEnabled = false;
            }
            else
            {
                this.ViewIconBlueTrans = Visibility.Collapsed;
                this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTransHublot.IsEnabled = true;
            }
        }

        public void BluetoothTempAtm(bool value)
        {
            // Same pattern for atmospheric temperature; both target branches override its
            // IsEnabled afterwards.
            if (value)
            {
                this.ViewIconBlueTempAtm = Visibility.Visible;
                this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAtm.IsEnabled = false;
            }
            else
            {
                this.ViewIconBlueTempAtm = Visibility.Collapsed;
                this.mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampTempAtm.IsEnabled = true;
            }
        }

        private void MasquerExplorer(object sender, MouseButtonEventArgs e)
        {
            // Collapses the explorer column to zero width and swaps the splitter buttons so that
            // only the show button remains.
            this.mainViewModel.MainWindow.Releve.GridColumnExplorer.Width = new GridLength(0);
            this.mainViewModel.MainWindow.Releve.GridSplitterButtonMaskExplorer.Visibility = Visibility.Collapsed;
            this.mainViewModel.MainWindow.Releve.GridSplitterButtonShowExplorer.Visibility = Visibility.Visible;
        }

        private void AfficherExplorer(object sender, MouseButtonEventArgs e)
        {
            // Restores a fixed 220-unit width, not the width the column had before it was hidden.
            this.mainViewModel.MainWindow.Releve.GridColumnExplorer.Width = new GridLength(220);
            this.mainViewModel.MainWindow.Releve.GridSplitterButtonMaskExplorer.Visibility = Visibility.Visible;
            this.mainViewModel.MainWindow.Releve.GridSplitterButtonShowExplorer.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
