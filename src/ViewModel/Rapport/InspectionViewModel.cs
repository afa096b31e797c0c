/*
 * Builds the view model of one report inspection from an infrared image view model and keeps an
 * InspectionModel in step with what the user attaches to it. Numeric and fused images go through
 * the Changer and Vider methods, which set both the view model property and the matching model
 * field. The tables are kept in a fixed order: the infrared image table, then a shapes table while
 * the image has shapes, then a Bluetooth table when it is shown. Four table checkboxes act as one
 * exclusive choice that is pushed to every shape of the image before the infrared screenshots are
 * retaken.
 */
using Microsoft.Win32;
using WeldaTix.Model.Rapport;
using WeldaTix.Model.Formes;
using WeldaTix.Model.Images;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;
using Color = System.Drawing.Color;
using System.Xml.Linq;

namespace WeldaTix.ViewModel.Rapport
{
    class InspectionViewModel : ViewModelBase
    {
        /// <summary>
        /// The loading constructor replaces this model after the chained constructor has filled it,
        /// so pass-through properties such as NomCampagne read whichever model was assigned last.
        /// </summary>
        private InspectionModel inspectionModel;

        private ImageIRViewModel imageIRViewModel;
        private ImageModelViewModel imageNumeriqueViewModel;
        private ImageFusionneeViewModel imageFusionneeViewModel;

        /// <summary>
        /// Shapes shown as graphs in the report; AddGraphe and RemoveGraphe keep this list parallel
        /// to InspectionModel.Graphes.
        /// </summary>
        private ObservableCollection<FormeViewModel> graphes = new ObservableCollection<FormeViewModel>();
        private MainViewModel mainViewModel;

        #region Icommand

        private ICommand ouvrirImageNumerique;
        private ICommand ouvrirImageFusionnee;

        private ICommand supprimerImageNumerique;
        private ICommand supprimerImageFusionnee;

        #endregion

        #region TABLEAU

        private int numeroTableau;
        private TableauViewModel tableauActif;
        /// <summary>
        /// Position matters: index 0 is always the infrared image table, index 1 is the shapes
        /// table when there is one, and the Bluetooth table comes last. ChangeTableau and
        /// updateTableauForme pick tables by these positions.
        /// </summary>
        private ObservableCollection<TableauViewModel> listeTableauVM = new ObservableCollection<TableauViewModel>();

        /// <summary>
        /// After any setter runs, at most one of these is true; all three false is what
        /// IsChecked_CheckBoxAucun reports.
        /// </summary>
        private bool _isChecked_CheckBoxMax;
        private bool _isChecked_CheckBoxMin;
        private bool _isChecked_CheckBoxMoy;
        #endregion

        public InspectionModel InspectionModel
        {
            get { return inspectionModel; }
        }

        public ImageIRViewModel ImageIRViewModel
        {
            get { return imageIRViewModel; }
        }

        public ImageModelViewModel ImageNumeriqueViewModel
        {
            get { return imageNumeriqueViewModel; }
            set { imageNumeriqueViewModel = value; OnPropertyChanged("ImageNumeriqueViewModel"); }
        }

        public ImageFusionneeViewModel ImageFusionneeViewModel
        {
            get { return imageFusionneeViewModel; }
            set { imageFusionneeViewModel = value; OnPropertyChanged("ImageFusionneeViewModel"); }
        }

        public ObservableCollection<FormeViewModel> Graphes
        {
            get { return graphes; }
        }

        public MainViewModel MainViewModel
        {
            get { return mainViewModel; }
        }

        public ObservableCollection<TableauViewModel> ListeTableauVM
        {
            get { return listeTableauVM; }
        }

        public TableauViewModel TableauActif
        {
            get { return tableauActif; }
            set { tableauActif = value; OnPropertyChanged("TableauActif"); }
        }

        public string NomCampagne
        {
            get { return inspectionModel.NomCampagne; }
            set { inspectionModel.NomCampagne = value; OnPropertyChanged("NomCampagne"); }
        }

        public string Recommandations
        {
            get { return inspectionModel.Recommandations; }
            set { inspectionModel.Recommandations = value; OnPropertyChanged("Recommandations"); }
        }

        public string Observations
        {
            // Observations is read from and written to the infrared image's campaign information,
            // not to InspectionModel.
            get { return ImageIRViewModel.InformationsDeCampagne.Observations; }
            set { ImageIRViewModel.InformationsDeCampagne.Observations = value; OnPropertyChanged("Observations"); }
        }

        public Priorite Priorite
        {
            get { return inspectionModel.Priorite; }
            set { inspectionModel.Priorite = value; OnPropertyChanged("Priorite"); }
        }

        #region Icommand

        public ICommand OuvrirImageNumerique
        {
            get
            {
                if (ouvrirImageNumerique == null)
                {
                    // Created on first read and cached, so every binding gets the same instance;
                    // it can only run while CanDoOuvrirImageNumerique returns true.
                    ouvrirImageNumerique = new RelayCommand(() => this.DoOuvrirImageNumerique(), () => this.CanDoOuvrirImageNumerique());
                }
                return ouvrirImageNumerique;
            }
        }

        public ICommand OuvrirImageFusionnee
        {
            get
            {
                if (ouvrirImageFusionnee == null)
                {
                    ouvrirImageFusionnee = new RelayCommand(() => this.DoOuvrirImageFusionnee(), () => this.CanDoOuvrirImageFusionnee());
                }
                return ouvrirImageFusionnee;
            }
        }

        public ICommand SupprimerImageNumerique
        {
            get
            {
                if (supprimerImageNumerique == null)
                {
                    // Always executable; DoSupprimerImageNumerique does nothing when no numeric
                    // image is attached.
                    supprimerImageNumerique = new RelayCommand(() => this.DoSupprimerImageNumerique(), () => true);
                }
                return supprimerImageNumerique;
            }
        }

        public ICommand SupprimerImageFusionnee
        {
            get
            {
                if (supprimerImageFusionnee == null)
                {
                    supprimerImageFusionnee = new RelayCommand(() => this.DoSupprimerImageFusionnee(), () => true);
                }
                return supprimerImageFusionnee;
            }
        }

        #endregion

        #region checkbox du tableau

        public int NumeroTableau
        {
            get { return numeroTableau; }
            set { numeroTableau = value; OnPropertyChanged("NumeroTableau"); }
        }

        public bool IsChecked_CheckBoxMax
        {
            get { return _isChecked_CheckBoxMax; }
            set
            {
                // Choosing Max clears Min and Moy so only one statistic is selected. Setting it
                // false only clears Max, which makes Aucun true if nothing else was set.
                if (value)
                {
                    _isChecked_CheckBoxMin = false;
                    _isChecked_CheckBoxMoy = false;
                }
                _isChecked_CheckBoxMax = value;
                OnPropertyChanged("IsChecked_CheckBoxMin");
                OnPropertyChanged("IsChecked_CheckBoxMoy");
                OnPropertyChanged("IsChecked_CheckBoxAucun");

                // The refresh flag is set before UpdateCheckBoxFormes, which ends by calling
                // ScreenshotImagesIR.
                imageIRViewModel.ScreenshotImageFormesRefresh = true;

                UpdateCheckBoxFormes();
            }
        }

        public bool IsChecked_CheckBoxMin
        {
            get { return _isChecked_CheckBoxMin; }
            set
            {
                // Same exclusive rule as Max: choosing Min clears the other two statistics.
                if (value)
                {
                    _isChecked_CheckBoxMax = false;
                    _isChecked_CheckBoxMoy = false;
                }
                _isChecked_CheckBoxMin = value;
                OnPropertyChanged("IsChecked_CheckBoxMoy");
                OnPropertyChanged("IsChecked_CheckBoxMax");
                OnPropertyChanged("IsChecked_CheckBoxAucun");

                imageIRViewModel.ScreenshotImageFormesRefresh = true;

                UpdateCheckBoxFormes();
            }
        }

        public bool IsChecked_CheckBoxMoy
        {
            get { return _isChecked_CheckBoxMoy; }
            set
            {
                if (value)
                {
                    _isChecked_CheckBoxMin = false;
                    _isChecked_CheckBoxMax = false;
                }
                _isChecked_CheckBoxMoy = value;
                OnPropertyChanged("IsChecked_CheckBoxMin");
                OnPropertyChanged("IsChecked_CheckBoxMax");
                OnPropertyChanged("IsChecked_CheckBoxAucun");

                imageIRViewModel.ScreenshotImageFormesRefresh = true;

                UpdateCheckBoxFormes();
            }
        }

        public bool IsChecked_CheckBoxAucun
        {
            // Derived, not stored: true exactly when none of the three statistics is selected.
            get { return (!_isChecked_CheckBoxMin && !_isChecked_CheckBoxMoy && !_isChecked_CheckBoxMax); }
            set
            {
                // Setting false changes no field, because no statistic follows from it; the
                // notifications and the shape update still run.
                if (value)
                {
                    _isChecked_CheckBoxMin = false;
                    _isChecked_CheckBoxMoy = false;
                    _isChecked_CheckBoxMax = false;
                }
                OnPropertyChanged("IsChecked_CheckBoxMin");
                OnPropertyChanged("IsChecked_CheckBoxMoy");
                OnPropertyChanged("IsChecked_CheckBoxMax");

                imageIRViewModel.ScreenshotImageFormesRefresh = true;

                UpdateCheckBoxFormes();
            }
        }

        #endregion

        /// <summary>
        /// Order matters here. completeGraphesList fills Graphes before
        /// RessourceTabViewModel.UpdateBindingGrapheList is subscribed, so the initial graphs send
        /// it no notification, while later AddGraphe and RemoveGraphe calls do.
        /// </summary>
        public InspectionViewModel(MainViewModel mainViewModel, ImageIRViewModel imageIRVM)
        {
            this.mainViewModel = mainViewModel;
            // A fresh model is built from the infrared image; the loading constructor replaces it
            // afterwards.
            this.inspectionModel = new InspectionModel(imageIRVM.ImageIR);
            this.imageIRViewModel = imageIRVM;
            // Takes over any fused image already attached to the infrared image view model.
            ChangerImageFusionne(imageIRVM.ImageFusionneeViewModel);
            //create graphe dans tableau sans image numerique
            completeGraphesList();
            // The tables are built once from the current shapes; later shape changes reach them
            // through updateTableauForme, which is subscribed at the end.
            createDefaultTableau();
            //ajouter les graphes dans la base de donnée lier au rapport (les graphes lier au rapport sont différent des graphes de formesviewmodel)
            Graphes.CollectionChanged += mainViewModel.RapViewModel.RessourceTabViewModel.UpdateBindingGrapheList;
            //si l'image incluse dans imageIr est numérique
            AjouterImageNumeriqueAssociee();
            imageIRViewModel.ListeFormeViewModel.CollectionChanged += updateTableauForme;
        }

        /// <summary>
        /// A l'ouverture d'un rapport
        /// </summary>
        /// <param name="mainViewModel"></param>
        /// <param name="inspection"></param>
        /// <param name="imageIRVM"></param>
        /// <param name="imageMVM"></param>
        public InspectionViewModel(MainViewModel mainViewModel, Model.Rapport.InspectionModel inspection, ImageIRViewModel imageIRVM, ImageModelViewModel imageMVM) : this(mainViewModel, imageIRVM)
        {
            // This runs after the chained constructor, so the model that constructor built, with
            // the graphs and images recorded in it, is replaced by the loaded one.
            this.inspectionModel = inspection;
            // The property setters are used instead of ChangerImageNumerique and
            // ChangerImageFusionne. The loaded model's image fields stay as they were read, and
            // only the view model side is set.
            ImageNumeriqueViewModel = imageMVM;
            ImageFusionneeViewModel = imageIRVM.ImageFusionneeViewModel;
            // An empty property name tells WPF bindings that every property may have changed, so
            // the pass-through properties are re-read from the loaded model.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Keeps the shapes table at index 1 in step with the infrared shapes. It is inserted when
        /// shapes exist and removed when none are left. Example: the tables are [IR, Bluetooth] and
        /// a shape is added; ListeTableauVM[1] is a Bluetooth table, so the list becomes [IR,
        /// Shapes, Bluetooth].
        /// </summary>
        private void updateTableauForme(object sender,NotifyCollectionChangedEventArgs e)
        {
            if (imageIRViewModel.ListeFormeViewModel.Count > 0)
            {
                // Count == 1 is tested first, so ListeTableauVM[1] is only read when it exists.
                if (ListeTableauVM.Count == 1 || ListeTableauVM[1] is not TableauFormesViewModel)
                {
                    TableauViewModel tableauForme = new TableauFormesViewModel(mainViewModel, imageIRViewModel.ListeFormeViewModel);
                    ListeTableauVM.Insert(1,tableauForme);
                }
            }
            else if (ListeTableauVM.Count > 1 && ListeTableauVM[1] is TableauFormesViewModel)
            {
                ListeTableauVM.Remove(ListeTableauVM[1]);
                // The selection goes back to the infrared table because the removed table may have
                // been the one displayed.
                this.mainViewModel.MainWindow.Rapport.RapportAnalyse.comboBoxTableau.SelectedIndex = 0; // Permet d'eviter une visualisation de tableau a vide
            }
            // A null sender skips the selection mapping in ChangeTableau, and only the tables
            // after index 0 are redrawn.
            ChangeTableau(null, null);
        }

        private void AjouterImageNumeriqueAssociee()
        {
            if (imageIRViewModel != null && imageIRViewModel.ImageNumVM != null) //si l'image associé à l'image IR est numerique
            {
                ChangerImageNumerique(imageIRViewModel.ImageNumVM);
            }
        }

        /// <summary>
        /// Maps the combo box selection to a position in ListeTableauVM by table type, relying on
        /// the fixed order. Whatever the sender, it then redraws the tables at indexes 1 and 2 but
        /// never the infrared table.
        /// </summary>
        public void ChangeTableau(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            if (cmb is not null)
            {
                if (cmb.SelectedItem is TableauImageIRViewModel)
                {
                    this.TableauActif = listeTableauVM[0];
                }
                else if (cmb.SelectedItem is TableauFormesViewModel)
                {
                    this.TableauActif = listeTableauVM[1];
                }
                else if (cmb.SelectedItem is TableauBluetoothRapViewModel)
                {
                    // Without a shapes table, the Bluetooth table sits at index 1; with one, it
                    // moves to 2. Example: the tables [IR, Bluetooth] give Count 2, so index 1 is
                    // chosen.
                    if (this.ListeTableauVM.Count == 2)
                    {
                        this.TableauActif = listeTableauVM[1];
                    }
                    else
                    {
                        this.TableauActif = listeTableauVM[2];
                    }
                }
            }
            if(this.ListeTableauVM.Count > 1)
            {
                this.ListeTableauVM[1].AfficheTableau();
                if (this.ListeTableauVM.Count > 2)
                    this.ListeTableauVM[2].AfficheTableau();
            }
        }

        /// <summary>
        /// Pushes the table's statistic choice to each shape of the infrared image, then retakes
        /// the infrared screenshots.
        /// </summary>
        private void UpdateCheckBoxFormes()
        {
            foreach (FormeViewModel formeVM in imageIRViewModel.ListeFormeViewModel)
            {
                // Shapes whose name starts with Pt get Moy whichever statistic is chosen. When
                // Aucun is chosen, they are left unchanged.
                if (formeVM.Nom.StartsWith("Pt"))
                {
                    if (_isChecked_CheckBoxMin || _isChecked_CheckBoxMoy || _isChecked_CheckBoxMax)
                        formeVM.IsChecked_CheckBoxMoy = true;
                }
                else
                {
                    if(IsChecked_CheckBoxAucun)
                    {
                        // On each shape, only the first flag found set, tested in Min, Max, Moy
                        // order, is cleared.
                        if (formeVM.IsChecked_CheckBoxMin)
                            formeVM.IsChecked_CheckBoxMin = false;
                        else if (formeVM.IsChecked_CheckBoxMax)
                            formeVM.IsChecked_CheckBoxMax = false;
                        else if(formeVM.IsChecked_CheckBoxMoy) 
                            formeVM.IsChecked_CheckBoxMoy = false;
                    }
                    else if (_isChecked_CheckBoxMin)
                        formeVM.IsChecked_CheckBoxMin = _isChecked_CheckBoxMin;
                    else if (_isChecked_CheckBoxMax)
                        formeVM.IsChecked_CheckBoxMax = _isChecked_CheckBoxMax;
                    else if (_isChecked_CheckBoxMoy)
                        formeVM.IsChecked_CheckBoxMoy = _isChecked_CheckBoxMoy;
                }
            }

            imageIRViewModel.ScreenshotImagesIR();
        }

        /// <summary>
        /// Builds the initial tables in the order the rest of the class depends on. The infrared
        /// image table comes first and becomes active. The shapes table is added only if shapes
        /// exist, and the Bluetooth table only if its Visibility flag is true. Each table is drawn
        /// with AfficheTableau before it is added.
        /// </summary>
        private void createDefaultTableau()
        {
            TableauImageIRViewModel imagesTableauRapportVM = new TableauImageIRViewModel(mainViewModel, imageIRViewModel);
            imagesTableauRapportVM.AfficheTableau();
            ListeTableauVM.Add(imagesTableauRapportVM);
            TableauActif = listeTableauVM[0];

            if (imageIRViewModel.ListeFormeViewModel.Count > 0)
            {
                TableauViewModel formesTableauRapportVM = new TableauFormesViewModel(mainViewModel, imageIRViewModel.ListeFormeViewModel);
                formesTableauRapportVM.AfficheTableau();
                ListeTableauVM.Add(formesTableauRapportVM);
            }

            if (imageIRViewModel.TabBluetooth.Visibility)
            {
                TableauBluetoothRapViewModel bluetoothTableauRapportVM = new TableauBluetoothRapViewModel(mainViewModel, imageIRViewModel.TabBluetooth);
                bluetoothTableauRapportVM.AfficheTableau();
                ListeTableauVM.Add(bluetoothTableauRapportVM);
            }
        }

        /// <summary>
        /// Only surfaces and polylines with a non-null MdiChild become graphs; other shape kinds,
        /// and shapes without one, are skipped.
        /// </summary>
        private void completeGraphesList()
        {
            foreach (FormeViewModel formeVM in imageIRViewModel.ListeFormeViewModel)
            {
                if ((formeVM is SurfaceViewModel || formeVM is PolylineViewModel) && formeVM.MdiChild != null)
                {
                    AddGraphe(formeVM);
                }
            }
        }

        /// <param name="formeVM"></param>
        public void AddGraphe(FormeViewModel formeVM)
        {
            // Adds to both lists so the view collection and the model's graph list stay parallel;
            // the Graphes addition raises CollectionChanged for its subscriber.
            Graphes.Add(formeVM);
            this.InspectionModel.Graphes.Add(formeVM.FormeModel);
        }

        /// <param name="formeVM"></param>
        public void RemoveGraphe(FormeViewModel formeVM)
        {
            Graphes.Remove(formeVM);
            this.InspectionModel.Graphes.Remove(formeVM.FormeModel);
        }

        /// <summary>
        /// Opening is allowed only while no numeric image is attached, so the current one must be
        /// deleted before another can be chosen.
        /// </summary>
        private bool CanDoOuvrirImageNumerique()
        {
            return ImageNumeriqueViewModel == null;
        }
        private bool CanDoOuvrirImageFusionnee()
        {
            // A fused image needs the numeric image associated with the infrared image, and it can
            // be opened only while none is attached.
            return ImageIRViewModel.ImageNumVM != null && ImageFusionneeViewModel == null;
        }

        private void DoOuvrirImageNumerique()
        {
            if (ImageNumeriqueViewModel == null)
            {
                //Création d'un exemplaire de OpenFileDialog
                OpenFileDialog openFileDialog = new OpenFileDialog();

                //Spécifier l'extension par défaut du nom de fichier
                openFileDialog.DefaultExt = ".jpg";

                //Filtrer les fichiers sélectionnés par le carnet par défaut
                openFileDialog.Filter = $"{MainViewModel.RmRapport.GetString("ImagesFiles")}|{ImageModel.extensionConcatenation()}";

                //Sélection du carnet dans la boîte de dialogue en cliquant sur le bouton Ouvrir.
                if (openFileDialog.ShowDialog() == true)
                {
                    //Sélection de Uri/chemin du fichier à analyser
                    string cheminFichier = openFileDialog.FileName;

                    //ouvre l'image numérique
                    OpenImageNumerique(new Uri(cheminFichier));
                }
            }
        }

        private void DoOuvrirImageFusionnee()
        {
            // Same condition as CanDoOuvrirImageFusionnee. The fused image is built on the
            // infrared image view model and the screenshots are retaken. Only then is that fused
            // image copied into this inspection.
            if (ImageIRViewModel.ImageNumVM != null && ImageFusionneeViewModel == null)
            {
                mainViewModel.RelViewModel.GestionImageFusionneeViewModel.OpenImageFusionnee(ImageIRViewModel);
                mainViewModel.ScreenshotImagesIR(ImageIRViewModel);
                ChangerImageFusionne(ImageIRViewModel.ImageFusionneeViewModel);
            }
        }

        /// <summary>
        /// Non-file URIs are ignored with no message. Other rejections show a localized message and
        /// leave the current numeric image unchanged; infrared files are refused even though they
        /// are images.
        /// </summary>
        private void OpenImageNumerique(Uri uri)
        {
            //ouverture fichier non souhaité
            if (uri.IsFile)
            {
                if (ImageModel.IsImageFile(uri))
                {
                    if (!ImageIR.IsImageIRFile(uri))
                    {
                        try
                        {
                            //ouvre l'image Numerique à l'aide de l'imageNumeriqueViewModel
                            ImageModelViewModel imageModelVM = new ImageModelViewModel(new ImageModel(uri), mainViewModel);
                            // Reached only if ImageModel and ImageModelViewModel were built
                            // without throwing; any exception in this block shows the
                            // invalid-image message instead.
                            ChangerImageNumerique(imageModelVM);
                        }
                        catch
                        {
                            MessageBox.Show(MainViewModel.RmRapport.GetString("ImageNonValide"));
                        }

                    }
                    else
                    {
                        MessageBox.Show(MainViewModel.RmRapport.GetString("ImpossibleDAjouterUneImageInfrarougeCommeImageNumériqueDUneInspection"));
                        return;
                    }
                }
                else
                {
                    MessageBox.Show(MainViewModel.RmRapport.GetString("ImpossibleDOuvrirLeFichierCeNEstPasUneImage"));
                }
            }
        }

        private void DoSupprimerImageNumerique()
        {
            if (ImageNumeriqueViewModel != null)
            {
                ViderImageNumerique();
            }
        }

        private void DoSupprimerImageFusionnee()
        {
            if (ImageFusionneeViewModel != null)
            {
                ViderImageFusionnee();
            }
        }

        /// <param name="imageNumVM"></param>
        private void ChangerImageNumerique(ImageModelViewModel imageNumVM)
        {
            // A null argument is accepted and also clears the model's numeric image, so the view
            // model and the model never disagree.
            ImageNumeriqueViewModel = imageNumVM;
            if (imageNumVM != null)
            {
                InspectionModel.ImageNumerique = imageNumVM.ImageModel;
            }
            else
            {
                InspectionModel.ImageNumerique = null;
            }
        }

        private void ViderImageNumerique()
        {
            ImageNumeriqueViewModel = null;
            InspectionModel.ImageNumerique = null;
        }

        private void ViderImageFusionnee()
        {
            ImageFusionneeViewModel = null;
            InspectionModel.ImageFusionne = null;
        }

        /// <param name="imageFusionneeVM"></param>
        private void ChangerImageFusionne(ImageFusionneeViewModel imageFusionneeVM)
        {
            // As with the numeric image, null clears both the view model property and
            // InspectionModel.ImageFusionne.
            ImageFusionneeViewModel = imageFusionneeVM;
            if (imageFusionneeVM != null)
            {
                InspectionModel.ImageFusionne = imageFusionneeVM.ImageFusionnee;
            }
            else
            {
                InspectionModel.ImageFusionne = null;
            }
        }
    }
}
