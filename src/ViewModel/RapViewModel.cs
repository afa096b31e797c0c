/*
 * Backs the report screen. It holds the report model, exposes its title, comment, author, company
 * and Word template to bindings, and builds the sub view models for resources, preview, explorer,
 * templates and file handling. The constructor wires handlers directly onto controls of the main
 * window, so the window and its report view must exist before this object is created. Suggestion
 * lists for titles, authors and companies are read from the data directory during construction and
 * written back when the main window is closing. Inspection commands delegate to
 * RessourceTabViewModel, while the author and company commands work on the local suggestion lists.
 */
namespace WeldaTix.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml.Serialization;
    using Microsoft.Win32;
    using WeldaTix.Model.Images;
    using WeldaTix.Model.Rapport;
    using Serialization = WeldaTix.Model.Serialization;
    using WeldaTix.View;
    using WeldaTix.ViewModel.Rapport;
    using WeldaTix.ViewModel.Rapport.Apercu;
    using WeldaTix.Services;
    using WeldaTix.Model.Utilities;

    class RapViewModel : ViewModelBase
    {
        private ObservableCollection<InspectionViewModel> listeInspectionViewModel = new ObservableCollection<InspectionViewModel>();
        private RapportModel rapport;
        private MainViewModel mainViewModel;
        private InspectionViewModel inspectionActive;
        private GestionTemplatesViewModel gestionTemplatesViewModel;
        private ExplorerViewModel explorerViewModel;
        private OpenSaveRapViewModel openSaveRapViewModel;
        private GestionInspectionViewModel gestionInspectionViewModel;
        private ApercuViewModel apercuViewModel;
        private RessourceTabViewModel ressourceTabViewModel;

        private string explorerSelectedPath;
        private string inspectionSelectedPath;

        private ICommand ajouterInspection;
        private ICommand supprimerInspection;
        private ICommand editerReleve;
        private ICommand passerOngletAnalyse;
        private ICommand passerOngletAnalyseSpeficique;
        private ICommand enregistrerSociete;
        private ICommand enregistrerAuteur;
        private ICommand supprimerAuteur;
        private ICommand supprimerSociete;

        /// <summary>
        /// Suggestion lists for the presentation tab; being SetCollections, they ignore any value
        /// already present.
        /// </summary>
        private SetCollection<AuteurViewModel> auteurs = new SetCollection<AuteurViewModel>();
        private SetCollection<SocieteViewModel> societes = new SetCollection<SocieteViewModel>();
        private SetCollection<string> titres = new SetCollection<string>();
        /// <summary>
        /// File names, relative to the data directory, used by rempliListesAutoCompletion to load
        /// these lists and by sauvegardeListesAutoCompletion to save them.
        /// </summary>
        private string listeAuteursFilePath = "auteurs.sauv";
        private string listeSocietesFilePath = "societes.sauv";
        private string listeTitresFilePath = "titres.xml";
        /// <summary>
        /// Company and author being edited; the constructor and the Rapport setter replace them
        /// with wrappers around the report's own models.
        /// </summary>
        private SocieteViewModel societe = new SocieteViewModel();
        private AuteurViewModel auteur = new AuteurViewModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="RapViewModel"/> class.
        /// </summary>
        public RapViewModel(MainViewModel mainViewModel, ICardStoreManager cardStore, IActiveCardManager activeCardManager, IUserInteraction userInteraction)
        {
            // The report must exist before the Societe and Auteur setters at the end of the
            // constructor run, since those setters write into it.
            rapport = new RapportModel();
            this.mainViewModel = mainViewModel;

            gestionInspectionViewModel = new GestionInspectionViewModel(mainViewModel);
            explorerViewModel = new ExplorerViewModel(mainViewModel, TypeExplorer.ExplorerRapport);
            openSaveRapViewModel = new OpenSaveRapViewModel(mainViewModel);
            apercuViewModel = new ApercuViewModel(mainViewModel);
            ressourceTabViewModel = new RessourceTabViewModel(mainViewModel, cardStore, activeCardManager, userInteraction);
            gestionTemplatesViewModel = new GestionTemplatesViewModel(mainViewModel);

            // These handle the Next button and dropping onto or clicking the company logo; the
            // window's report view must already be built.
            mainViewModel.MainWindow.Rapport.RapportPresentation.ButtonSuivant.Click += GoToOngletRessource;
            mainViewModel.MainWindow.Rapport.RapportPresentation.LogoEntreprise.Drop += doOuvrirDrop;
            mainViewModel.MainWindow.Rapport.RapportPresentation.LogoEntreprise.MouseLeftButtonDown += ouvrirImage;

            rempliListesAutoCompletion();
            // The first Word template found becomes the report's default; when none is found,
            // TemplateWord stays as the new report left it.
            GestionTemplatesViewModel.RemplirListeTemplatesWord(false);
            if (GestionTemplatesViewModel.TemplatesWordFile.Count > 0)
            {
                TemplateWord = GestionTemplatesViewModel.TemplatesWordFile[0];
            }

            // Suggestion lists are saved when the main window closes; the handler never cancels
            // the close.
            mainViewModel.MainWindow.Closing += sauvegardeListesAutoCompletion;
            // Going through the setters makes the report's company and author the objects the new
            // view models expose, so form edits and the report share the same objects.
            Societe = new SocieteViewModel(rapport.Societe);
            Auteur = new AuteurViewModel(rapport.Auteur);
        }

        public RapportModel Rapport
        {
            get => rapport;
            set
            {
                // The author and company fields are rebuilt around the new report's objects
                // without going through their setters, so the report itself is not rewritten; a
                // null report keeps the previous wrappers.
                rapport = value;
                if (rapport != null)
                {
                    auteur = new AuteurViewModel(rapport.Auteur);
                    societe = new SocieteViewModel(rapport.Societe);
                }

                // An empty property name is the INotifyPropertyChanged convention for "all
                // properties", so title, comment, author, company and template are all re-read by
                // bindings.
                OnPropertyChanged(string.Empty);
            }
        }

        public MainViewModel MainViewModel => mainViewModel;

        public ObservableCollection<InspectionViewModel> ListeInspectionViewModel
        {
            get => listeInspectionViewModel;
            set
            {
                listeInspectionViewModel = value;
                OnPropertyChanged("ListeInspectionViewModel");
            }
        }

        public InspectionViewModel InspectionActive
        {
            get => inspectionActive;
            set
            {
                // Every change of active inspection, including to null, resets the analysis table
                // combo box to its first entry.
                inspectionActive = value;
                OnPropertyChanged("InspectionActive");

                // On remet le tableau à Vide
                mainViewModel.MainWindow.Rapport.RapportAnalyse.comboBoxTableau.SelectedIndex = 0;
            }
        }

        public SocieteViewModel Societe
        {
            get => societe;
            set
            {
                // A null value is replaced by a blank company, so the field is never null and the
                // report receives the blank company's model. For example, clearing the company
                // combo box gives the report an empty company rather than none.
                if (value != null)
                {
                    societe = value;
                    rapport.Societe = value.Societe;
                }
                else
                {
                    societe = new SocieteViewModel();
                    rapport.Societe = societe.Societe;
                }

                OnPropertyChanged("Societe");
            }
        }

        public AuteurViewModel Auteur
        {
            get => auteur;
            set
            {
                // Same rule as Societe: a null value becomes a blank author whose model is written
                // into the report.
                if (value != null)
                {
                    auteur = value;
                    rapport.Auteur = value.Auteur;
                }
                else
                {
                    auteur = new AuteurViewModel();
                    rapport.Auteur = auteur.Auteur;
                }

                OnPropertyChanged("Auteur");
            }
        }

        public GestionTemplatesViewModel GestionTemplatesViewModel => gestionTemplatesViewModel;

        /// <summary>
        /// Replacing a list through these setters raises no change notification, so a binding
        /// already attached keeps showing the old list; rempliListesAutoCompletion replaces Titres
        /// this way during construction.
        /// </summary>
        public SetCollection<string> Titres
        {
            get => titres;
            set => titres = value;
        }

        public SetCollection<SocieteViewModel> Societes
        {
            get => societes;
            set => societes = value;
        }

        public SetCollection<AuteurViewModel> Auteurs
        {
            get => auteurs;
            set => auteurs = value;
        }

        /// <summary>
        /// Title and comment read and write the report model directly; this class keeps no copy of
        /// them.
        /// </summary>
        public string Titre
        {
            get => rapport.Titre;
            set
            {
                rapport.Titre = value;
                OnPropertyChanged("Titre");
            }
        }

        public string Commentaire
        {
            get => rapport.Commentaire;
            set
            {
                rapport.Commentaire = value;
                OnPropertyChanged("Commentaire");
            }
        }

        public ExplorerViewModel ExplorerViewModel => explorerViewModel;

        public string ExplorerSelectedPath
        {
            get => explorerSelectedPath;
            set
            {
                explorerSelectedPath = value;
                OnPropertyChanged("ExplorerSelectedPath");
            }
        }

        public string InspectionSelectedPath
        {
            get => inspectionSelectedPath;
            set
            {
                inspectionSelectedPath = value;
                OnPropertyChanged("InspectionSelectedPath");
                // Selecting another inspection path refreshes the preview immediately.
                RessourceTabViewModel.MiseAJoursApercu();
            }
        }

        public GestionInspectionViewModel GestionInspectionViewModel => gestionInspectionViewModel;

        public OpenSaveRapViewModel OpenSaveRapViewModel => openSaveRapViewModel;

        public ApercuViewModel ApercuViewModel => apercuViewModel;

        public RessourceTabViewModel RessourceTabViewModel => ressourceTabViewModel;

        /// <summary>
        /// Each command is created on first read and cached, so every binding shares one instance;
        /// its can-execute side asks RessourceTabViewModel.
        /// </summary>
        public ICommand AjouterInspection
        {
            get
            {
                if (ajouterInspection == null)
                {
                    // The action reads ExplorerSelectedPath when it runs, not when the command is
                    // created.
                    ajouterInspection = new RelayCommand(
                        () => RessourceTabViewModel.DoAjouterInspection(ExplorerSelectedPath),
                        () => RessourceTabViewModel.CanDoAjouterInspection());
                }

                return ajouterInspection;
            }
        }

        public ICommand SupprimerInspection
        {
            get
            {
                if (supprimerInspection == null)
                {
                    supprimerInspection = new RelayCommand(
                        () => RessourceTabViewModel.DoSupprimerInspection(InspectionSelectedPath),
                        () => RessourceTabViewModel.CanDoSupprimerInspection());
                }

                return supprimerInspection;
            }
        }

        public ICommand EditerReleve
        {
            get
            {
                if (editerReleve == null)
                {
                    editerReleve = new RelayCommand(
                        () => RessourceTabViewModel.DoEditerReleve(),
                        () => RessourceTabViewModel.CanDoEditerReleve());
                }

                return editerReleve;
            }
        }

        public ICommand PasserOngletAnalyse
        {
            get
            {
                if (passerOngletAnalyse == null)
                {
                    passerOngletAnalyse = new RelayCommand(
                        () => RessourceTabViewModel.DoPasserOngletAnalyse(),
                        () => RessourceTabViewModel.CanDoPasserOngletAnalyse());
                }

                return passerOngletAnalyse;
            }
        }

        public ICommand PasserOngletAnalyseSpeficique
        {
            get
            {
                if (passerOngletAnalyseSpeficique == null)
                {
                    // This command's availability follows the same condition as EditerReleve.
                    passerOngletAnalyseSpeficique = new RelayCommand(
                        () => RessourceTabViewModel.DoPasserOngletAnalyseSpeficique(),
                        () => RessourceTabViewModel.CanDoEditerReleve());
                }

                return passerOngletAnalyseSpeficique;
            }
        }

        public ICommand EnregistrerSociete
        {
            get
            {
                if (enregistrerSociete == null)
                {
                    enregistrerSociete = new RelayCommand(
                        () => DoEnregistrerSociete(),
                        () => CanDoEnregistrerSociete());
                }

                return enregistrerSociete;
            }
        }

        public ICommand EnregistrerAuteur
        {
            get
            {
                if (enregistrerAuteur == null)
                {
                    enregistrerAuteur = new RelayCommand(
                        () => DoEnregistrerAuteur(),
                        () => CanDoEnregistrerAuteur());
                }

                return enregistrerAuteur;
            }
        }

        public ICommand SupprimerSociete
        {
            get
            {
                if (supprimerSociete == null)
                {
                    supprimerSociete = new RelayCommand(
                        () => DoSupprimerSociete(),
                        () => CanDoSupprimerSociete());
                }

                return supprimerSociete;
            }
        }

        public ICommand SupprimerAuteur
        {
            get
            {
                if (supprimerAuteur == null)
                {
                    supprimerAuteur = new RelayCommand(
                        () => DoSupprimerAuteur(),
                        () => CanDoSupprimerAuteur());
                }

                return supprimerAuteur;
            }
        }

        public TripletTemplateWord TemplateWord
        {
            get => this.Rapport.TemplateWord;
            set
            {
                this.Rapport.TemplateWord = value;
                OnPropertyChanged("TemplateWord");
            }
        }

        /// <summary>
        /// Adds the edited company, then selects the last combo entry, which is the new one because
        /// CanDoEnregistrerSociete has already excluded duplicates. With three saved companies, the
        /// new one lands at index 3.
        /// </summary>
        private void DoEnregistrerSociete()
        {
            Societes.Add(Societe);
            mainViewModel.MainWindow.Rapport.RapportPresentation.comboBoxSociete.SelectedIndex = Societes.Count - 1;
        }

        private void DoEnregistrerAuteur()
        {
            Auteurs.Add(Auteur);
            mainViewModel.MainWindow.Rapport.RapportPresentation.comboBoxAuteur.SelectedIndex = Auteurs.Count - 1;
        }

        /// <summary>
        /// Enabled only when the name has at least two characters, the phone and mail are
        /// non-empty, and the author is not already in the list by the collection's equality check.
        /// A one-letter name, for example, keeps saving disabled.
        /// </summary>
        private bool CanDoEnregistrerAuteur()
        {
            return Auteur != null && Auteur.NomAuteur != null &&
                       Auteur.NomAuteur.Length > 1 &&
                       Auteur.Tel != null &&
                       Auteur.Tel.Length > 0 &&
                       Auteur.Mail != null &&
                       Auteur.Mail.Length > 0 &&
                       !Auteurs.Contains(Auteur);
        }

        /// <summary>
        /// Same check for a company, with the address required in place of the mail.
        /// </summary>
        private bool CanDoEnregistrerSociete()
        {
            return Societe != null && Societe.NomSociete != null &&
                       Societe.NomSociete.Length > 1 &&
                       Societe.Tel != null &&
                       Societe.Tel.Length > 0 &&
                       Societe.Adresse != null &&
                       Societe.Adresse.Length > 0 &&
                       !Societes.Contains(Societe);
        }

        /// <summary>
        /// Deletion is available only while the edited author is itself found in the saved list.
        /// </summary>
        private bool CanDoSupprimerAuteur()
        {
            return Auteurs.Contains(Auteur);
        }

        private void DoSupprimerAuteur()
        {
            Auteurs.Remove(Auteur);
        }

        private bool CanDoSupprimerSociete()
        {
            return Societes.Contains(Societe);
        }

        private void DoSupprimerSociete()
        {
            Societes.Remove(Societe);
        }

        public void GoToOngletRessource(object sender, RoutedEventArgs e)
        {
            // Index 1 is the second tab of the report view, reached from the presentation tab's
            // Next button.
            mainViewModel.MainWindow.Rapport.Onglets.SelectedIndex = 1;
        }

        /// <summary>
        /// Ouverture d'image: Drop
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void doOuvrirDrop(object sender, DragEventArgs e)
        {
            // Only a DataObject carrying a file list is handled; any other dropped data is
            // ignored.
            if (e.Data is DataObject)
            {
                var dataObject = e.Data as DataObject;
                if (dataObject != null)
                {
                    if (dataObject.ContainsFileDropList())
                    {
                        StringCollection StringCollectioMesfichiersDnD;
                        StringCollectioMesfichiersDnD = dataObject.GetFileDropList();
                        // When several files are dropped, only the first is used; dropping three
                        // images sets the logo from the first one.
                        if (StringCollectioMesfichiersDnD.Count > 0)
                        {
                            setLogoEntreprise(new Uri(StringCollectioMesfichiersDnD[0]));
                        }
                    }
                }
            }
        }

        private void setLogoEntreprise(Uri uri)
        {
            // Only local files that ImageModel accepts are loaded. A load failure is swallowed,
            // and the logo stays as it was.
            if (uri.IsFile && ImageModel.IsImageFile(uri))
            {
                try
                {
                    Societe.LogoSociete = ImageModel.LoadImage(uri.LocalPath, false);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// ouvre une image.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void ouvrirImage(object sender, MouseButtonEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.DefaultExt = ".bmp";
            // The filter pairs a localized label with ImageModel's extension list, in the
            // "description|patterns" form that OpenFileDialog expects.
            openFileDlg.Filter = this.MainViewModel.RmRapport.GetString("Images") + "|" + ImageModel.extensionConcatenation();

            Nullable<bool> result = openFileDlg.ShowDialog();

            // A cancelled dialog returns false or null, and both are treated as no choice.
            if (result.GetValueOrDefault())
            {
                string filename = openFileDlg.FileName;
                setLogoEntreprise(new Uri(filename));
            }
        }

        private void rempliListesAutoCompletion()
        {
            SetCollection<string> ListeTitres;

            XmlSerializer xmlSerializerTitres = new XmlSerializer(typeof(SetCollection<string>));
            try
            {
                // The file name is appended directly to the data directory's local path, so that
                // path must end with a separator. A missing or unreadable titles file is ignored,
                // and Titres keeps its empty list.
                using (StreamReader rd = new StreamReader(App.DataDirectory.LocalPath + listeTitresFilePath))
                {
                    ListeTitres = xmlSerializerTitres.Deserialize(rd) as SetCollection<string>;
                }

                if (ListeTitres != null)
                {
                    Titres = ListeTitres;
                }
            }
            catch
            {
            }

            // A null result leaves the authors list empty; otherwise each model is wrapped, and
            // SetCollection drops duplicates.
            SetCollection<AuteurModel> listeAuteurModel = Serialization.Charger<SetCollection<AuteurModel>>(App.DataDirectory.LocalPath + listeAuteursFilePath);
            if (listeAuteurModel != null)
            {
                foreach (AuteurModel auteur in listeAuteurModel)
                {
                    auteurs.Add(new AuteurViewModel(auteur));
                }
            }

            // Companies are loaded the same way as authors, from their own file.
            SetCollection<SocieteModel> listeSocieteModel = Serialization.Charger<SetCollection<SocieteModel>>(App.DataDirectory.LocalPath + listeSocietesFilePath);

            if (listeSocieteModel != null)
            {
                foreach (SocieteModel societe in listeSocieteModel)
                {
                    societes.Add(new SocieteViewModel(societe));
                }
            }
        }

        private void sauvegardeListesAutoCompletion(object sender, CancelEventArgs e)
        {
            // The title currently typed is kept as a suggestion only if it has at least two
            // characters; a repeated title is ignored by the set.
            if (mainViewModel.MainWindow.Rapport.RapportPresentation.Titre.Text != null &&
                mainViewModel.MainWindow.Rapport.RapportPresentation.Titre.Text.Length > 1)
            {
                titres.Add(mainViewModel.MainWindow.Rapport.RapportPresentation.Titre.Text);
            }

            // Failures while writing the titles are swallowed, so authors and companies are still
            // saved afterwards.
            XmlSerializer xmlSerializerTitres = new XmlSerializer(typeof(SetCollection<string>));
            try
            {
                using (StreamWriter wr = new StreamWriter(App.DataDirectory.LocalPath + listeTitresFilePath))
                {
                    xmlSerializerTitres.Serialize(wr, titres);
                }
            }
            catch
            {
            }

            // on sauvegarde les lsites d'Auteur et société
            SetCollection<AuteurModel> listeAuteurModel = new SetCollection<AuteurModel>();
            // View models are unwrapped back to their models, the reverse of
            // rempliListesAutoCompletion, so the saved lists load again through
            // Serialization.Charger.
            foreach (AuteurViewModel auteur in auteurs)
            {
                listeAuteurModel.Add(auteur.Auteur);
            }

            Serialization.Enregistrer(listeAuteurModel, App.DataDirectory.LocalPath + listeAuteursFilePath);

            SetCollection<SocieteModel> listeSocieteModel = new SetCollection<SocieteModel>();
            foreach (SocieteViewModel societe in societes)
            {
                listeSocieteModel.Add(societe.Societe);
            }

            Serialization.Enregistrer(listeSocieteModel, App.DataDirectory.LocalPath + listeSocietesFilePath);
        }
    }

}
