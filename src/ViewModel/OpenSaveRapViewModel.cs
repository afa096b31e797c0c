using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using WeldaTix.Model;
using WeldaTix.Model.Formes;
using WeldaTix.Model.Images;
using WeldaTix.Model.Rapport;
using WeldaTix.View;
using WeldaTix.View.RapportView;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Rapport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;


namespace WeldaTix.ViewModel
{
    internal class OpenSaveRapViewModel : ViewModelBase
    {
        private MainViewModel mainViewModel;
        /// <summary>
        /// ViewModel principal
        /// </summary>
        public MainViewModel MainViewModel
        {
            get { return mainViewModel; }
        }

        //Bindable properties
        /// <summary>
        /// ViewModel de la liste des derniers rapports sauvegardes
        /// </summary>
        private SauvegardeHistoriqueViewModel sauvegardeHistoriqueViewModel;
        public SauvegardeHistoriqueViewModel SauvegardeHistoriqueViewModel
        {
            get
            {
                return sauvegardeHistoriqueViewModel;
            }
        }

        private ICommand enregistrerRapport;
        public ICommand EnregistrerRapport
        {
            get
            {
                if (enregistrerRapport == null)
                {
                    enregistrerRapport = new RelayCommand(
                        () => DoEnregistrerRapport(false),
                        () => CanDoEnregistrerRapport()
                    );
                }
                return enregistrerRapport;
            }
        }

        private ICommand enregistrerRapportSous;
        public ICommand EnregistrerRapportSous
        {
            get
            {
                if (enregistrerRapportSous == null)
                {
                    enregistrerRapportSous = new RelayCommand(
                        () => DoEnregistrerRapport(true),
                        () => CanDoEnregistrerRapport()
                    );
                }
                return enregistrerRapportSous;
            }
        }

        /// <summary>
        /// Nom du fichier qui contient le rapport ouvert actuellement
        /// </summary>
        private string actuelRAPFileName = "Nouveau Rapport";
        public string ActuelRAPFileName
        {
            get { return actuelRAPFileName; }
            set { actuelRAPFileName = value; OnPropertyChanged("ActuelRAPFileName"); }
        }

        /// <summary>
        /// Nom du fichier qui contient le dernier rapport ouvert
        /// </summary>
        private string? ancienRAPFileName;

        //////////
        ///Nom utilisés dans la sérialisation
        ///Pour la sérialisation du rapport
        private string rapportSerialisationNom = "rapport.fab";
        //////Pour la séralisation des images ou vidéo ouvertes
        private string imagesOuvertesSerialisationNom = "imagesOuvertes.fab";
        ////////Pour la sauvgrde des rapport et des fichiers associés en .rap
        private string repertoireExtractionDeSerialisationNom = "ExtRepeNormevex74D";
        private string repertoireExtractionSerialisationNom = "ExtRepNormevex74S";

        ///Temps de l'autosave
        private int autoSaveDuree = 90;


        public OpenSaveRapViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
            actuelRAPFileName = mainViewModel.RmRapport.GetString("NouveauRapport");
            sauvegardeHistoriqueViewModel = new SauvegardeHistoriqueViewModel(mainViewModel);
            InitialiserAutoSave();
        }
        private string autoSave;
        //////Methode pour l'autoSave
        /// <summary>
        /// Methode pour lancer l'autosave au temps
        /// </summary>
        private void InitialiserAutoSave()
        {
            // The file name must end in "autoSave.rap" for EnregistrerWorkspace to treat a save as
            // automatic. That check at the end of EnregistrerWorkspace matches on this name, and
            // the save dialog refuses this exact path.
            autoSave = App.DataDirectory.LocalPath + "autoSave" + RapportModel.ExtensionRap;

            // This constructor overload starts the timer at once. DoAutoSave then runs on the UI
            // dispatcher every autoSaveDuree seconds (90) at Background priority, so it only runs
            // when higher-priority UI work is done.
            DispatcherTimer timer = new DispatcherTimer(
                TimeSpan.FromSeconds(autoSaveDuree),
                DispatcherPriority.Background,
                DoAutoSave,
                Application.Current.Dispatcher);
        }

        /// <summary>
        /// Methode pour que l'autosave fasse le travail
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoAutoSave(object sender, EventArgs e)
        {
            try
            {
                // Any failure is only traced, so an autosave error never shows a dialog to the
                // user and never escapes into the dispatcher.
                EnregistrerWorkspace(autoSave);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
        /// <summary>
        /// OpenFileDialog pour le rapport
        /// </summary>
        /// <param name="uri"></param>
        public void OpenRapport(Uri uri)
        {
            //Si des fenêtres sont déjà ouverte, affichage d'un message de confirmation pour nettoyer les fenêtres déjà ouvertes
            if (mainViewModel.RelViewModel.MdiChildren.Count > 0)
            {
                if (MessageBox.Show(mainViewModel.MainWindow, MainViewModel.RmRapport.GetString("CONFIRMATIONMESSAEGERAPPORT"), MainViewModel.RmRapport.GetString("ConfirmationDOuvertureDUnRapport"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    return;
                }
            }

            if (uri.IsFile == true)
            {

                List<ImageModel>? listeImageOuverte = null;

                //le try sert tester si le fichier sélectionné est bien un .rap via la sérialisation
                try
                {
                    // OuvrirEspaceDeTravail throws when the archive cannot be read or either
                    // serialized file loads as null. The catch below then returns before
                    // DoFermerTout, so the windows already open stay as they were.
                    mainViewModel.RapViewModel.Rapport = OuvrirEspaceDeTravail(uri, out listeImageOuverte);
                    ActuelRAPFileName = uri.LocalPath;
                }
                catch
                {
                    //Si le fichiers n'est pas conforme, alerte pour repock sur le bon type de fichier
                    do
                    {
                        
                    } while (MessageBox.Show(MainViewModel.RmRapport.GetString("ErreurDansLOuvertureDuFichierRap")) != MessageBoxResult.OK);
                    // The message is shown again until it is closed with OK, then opening stops.
                    return;
                }
                //Supprime les images derniers images du rapport si on en ouvre un nouveau
                mainViewModel.RelViewModel.DoFermerTout(false);
                //Creation des images IRVM et des formes associées à partir du rapport
                mainViewModel.RapViewModel.ListeInspectionViewModel = CreeListeInspection(mainViewModel.RapViewModel.Rapport);

                // A report with no inspection leaves the active inspection and the graph selection
                // unchanged.
                if (mainViewModel.RapViewModel.ListeInspectionViewModel.Count > 0)
                {
                    //Active la première inspection de la liste
                    mainViewModel.RapViewModel.InspectionActive = mainViewModel.RapViewModel.ListeInspectionViewModel[0];
                    //Affiche la première image IR du rapport en page d'accueil pour l'analyse
                    mainViewModel.MainWindow.Rapport.RapportAnalyse.ComboboxGraphiques.SelectedIndex = 0;
                }
                
                //Ouvre les images en images exclues de l'analyse, qui avait été sauvegardées
                ouvrirImagesOuvertes(listeImageOuverte);

                //Memorise l'emplacement du rapport (utile pour l'action "Enregistrer" du Rapport)
                ancienRAPFileName = uri.LocalPath;

                /////////////
                //////////
                ///AUDIO Pour chaque image IR je cherche si le wav du même nom est disponible
                //variable pour stocker l'emplacement du rapport extrait
                Uri uriFichierExtrait = new Uri(App.DataDirectory.LocalPath + repertoireExtractionDeSerialisationNom + "/");
                //Les images sont désignées par "image.IR.img" mais les audio uniquement par "image.wav" : on retire la dernière extension de l'image pour la comparaison.
                foreach (MdiChildViewModel child in mainViewModel.RelViewModel.MdiChildren)
                {
                    //Comme le type d'image IR est different de imageModel on test si l'image est du type IR pour recuperer l'emplacement de ces images IR
                    if (child is ImageIRViewModel)
                    {
                      
                        //On extrait chaque noms de fichiers des images
                        string nomImageCouranteAvecExtension = Path.GetFileName(((ImageIRViewModel)child).Uri.LocalPath);
                        //on enlève la dernière extension du nom de l'image
                        string nomImageCouranteSansExtension = nomImageCouranteAvecExtension.Substring(0, nomImageCouranteAvecExtension.Length - Path.GetExtension(nomImageCouranteAvecExtension).Length);
                        //on ajout ".wav" au nom de l'image
                        Uri uriWav = new Uri(uriFichierExtrait, nomImageCouranteSansExtension + MainViewModel.RmRapport.GetString(".wav"));
                        //Si le wav de ce chemin existe, on stock son emplacement pour le lancer lorsque l'image est visionnée
                        if (File.Exists(uriWav.LocalPath) == true)
                        {
                            //WavPath nouvelle variable de ImageIRVM
                            ((ImageIRViewModel)child).WavPath = uriWav.LocalPath;

                        }

                        //cas ou le wav n'existe pas
                        else
                        {
                            ((ImageIRViewModel)child).WavPath = null;
                        }
                    }
                }
                //Affichage d'un message sur la barre de status        
                mainViewModel.StatusBarViewModel.AfficherMessageTemporaire(MainViewModel.RmRapport.GetString("OuvertureDuRapportEffectuéeDepuis") + uri.LocalPath, 2);
            }

        }
        /// <summary>
        /// Méthode qui ouvre le fichier sélectionné par l'utilisateur et en extrait les informations
        /// </summary>
        /// <param name="uri">Uri du fichier à ouvrir</param>
        /// <param name="listeImagesOuvertes">liste des images en attente de l'option import/export (Pour les afficher sur la pages d'accueil)</param>
        /// <returns>Le rapport extrait du fichier</returns>
        /// <exception cref="NullReferenceException"></exception>
        private RapportModel OuvrirEspaceDeTravail(Uri uri, out List<ImageModel>? listeImagesOuvertes)
        {
            //Récupère le chemin d'accès au repertoire qui sera utilisé pour extraire les fichiers du rapport
            Uri repertoireExtraction = new Uri(App.DataDirectory.LocalPath + repertoireExtractionDeSerialisationNom + "/");
            // The archive is read in a separate folder first, so the files of the report already
            // open stay in place until the new one is known to be valid.
            string repertoireTemporaire = App.DataDirectory.LocalPath + repertoireExtractionDeSerialisationNom + "Tmp" + Path.DirectorySeparatorChar;
            if (Directory.Exists(repertoireTemporaire) == true)
            {
                Directory.Delete(repertoireTemporaire, true);
            }

            //Extraction du rapport dans ce répertoire
            ExtractAllZipSharpZipLib(uri.LocalPath, repertoireTemporaire);

            //Ouverture du rapport extrait
            RapportModel? rapportModel = Serialization.Charger<RapportModel>(repertoireTemporaire + rapportSerialisationNom);
            if (rapportModel == null)
            {
                // The null checks turn an unusable archive into an exception that OpenRapport
                // catches to show its error message.
                throw new NullReferenceException();
            }

            //Ouverture des images ouvertes qui sont en attente de l'option import/export (Pour les afficher sur la pages d'accueil)
            listeImagesOuvertes = Serialization.Charger<List<ImageModel>>(repertoireTemporaire + imagesOuvertesSerialisationNom);
            if (listeImagesOuvertes == null)
            {
                throw new NullReferenceException();
            }

            //Nettoyage du workspace (si jamais il avait été préalablement utilisé)
            if (Directory.Exists(repertoireExtraction.LocalPath) == true)
            {
                // The extraction folder is deleted recursively before the new files are moved in.
                // Otherwise files from a previously opened report, such as its .wav notes, would
                // still sit there and be found by the audio lookup in OpenRapport.
                DirectoryInfo directoryInfo = new DirectoryInfo(repertoireExtraction.LocalPath);
                directoryInfo.Delete(true);
            }
            Directory.Move(repertoireTemporaire.TrimEnd('\\', '/'), repertoireExtraction.LocalPath.TrimEnd('\\', '/'));

            //Si le fichier est ouvert, on l'ajoute en première position dans la liste dans les documents recemments ouverts
            SauvegardeHistoriqueViewModel.HistoriqueSauvegardes.Insert(0, uri.LocalPath);
            //on rétourne le rapport
            return rapportModel;
        }
        /// <summary>
        /// Méthode qui ouvre les images qui étaient en attente de l'option import/export (Pour les afficher sur la pages d'accueil)
        /// </summary>
        /// <param name="listeImagesOuvertes">liste des images ouvertes</param>
        private void ouvrirImagesOuvertes(List<ImageModel>? listeImagesOuvertes)
        {
            List<ImageModel> listeImagesOuvertesASupprimer = new List<ImageModel>();

            //si il y a des images
            if (listeImagesOuvertes != null)
            {
                //pour chaque image
                foreach (ImageModel? image in listeImagesOuvertes)
                {
                    // on vérifie qu'il y a bien une image
                    if (image is ImageIR imageIR)
                    {
                        //Ouverture de l'image IR
                        ImageIRViewModel imageIRViewModel = new ImageIRViewModel(imageIR, mainViewModel);
                        mainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChild(imageIRViewModel);

                        // Ouverture de l'image num associée à l'image IR
                        OuvrirImageNumAssociee(imageIRViewModel);
                        // The IR's numeric image is already opened by OuvrirImageNumAssociee. It
                        // is collected here so the second loop does not open it a second time as a
                        // plain image. A null ImageNum is collected as null as well.
                        listeImagesOuvertesASupprimer.Add(imageIR.ImageNum);

                        // Ouverture de l'image fusionnée associée à l'image IR
                        OuvrirImageFusionnee(imageIRViewModel);

                        //Générer l'image IR dans les image ouvertes
                        mainViewModel.RapViewModel.RessourceTabViewModel.GenererExplorerImageIR(imageIRViewModel, false);
                    }
                }

                //On supprime les images IR avec leurs images assosciés sinon elles seront ouvertes par ailleurs
                foreach (ImageModel? image in listeImagesOuvertesASupprimer)
                {
                    // Remove drops the first equal entry only, one per collected image.
                    listeImagesOuvertes.Remove(image);
                }

                // Ou ouvre les autres types d'images (non ImageIR)
                foreach (ImageModel? image in listeImagesOuvertes)
                {
                    // Null entries and IR files are skipped; only non-IR images reach this point.
                    if (image?.IsFichierIR == false)
                    {
                        ImageModelViewModel imageViewModel = new ImageModelViewModel(image, mainViewModel);
                        mainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChild(imageViewModel);
                    }
                }
            }
        }
        /// <summary>
        /// Méthode qui permet d'ouvrir l'image fusionnée si elle existe
        /// </summary>
        /// <param name="imageIRVM">imageIRVM ouverte</param>
        private void OuvrirImageFusionnee(ImageIRViewModel imageIRVM)
        {
            // A fused image is opened only when the numeric image also exists, since its view
            // model is built from ImageNumVM.
            if (imageIRVM.ImageIR != null && imageIRVM.ImageIR.ImageFusionnee != null && imageIRVM.ImageIR.ImageNum != null)
            {
                ImageFusionneeViewModel imageFusionneeViewModel = new ImageFusionneeViewModel(mainViewModel, imageIRVM.ImageIR.ImageFusionnee, imageIRVM, imageIRVM.ImageNumVM);
                imageIRVM.ImageFusionneeViewModel = imageFusionneeViewModel;
                //ouverture de l'image
                mainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChild(imageFusionneeViewModel);
            }
        }
        /// <summary>
        /// Méthode qui ouvre l'image num associée à une image IRViewModel
        /// </summary>
        /// <param name="imageIRVM">imageIRVM ouverte</param>
        private void OuvrirImageNumAssociee(ImageIRViewModel imageIRVM)
        {
            if (imageIRVM.ImageIR != null && imageIRVM.ImageIR.ImageNum != null)
            {
                ImageModelViewModel imageNumVM = new ImageModelViewModel(imageIRVM.ImageIR.ImageNum, mainViewModel);
                // Whether this new instance is found depends on how ImageModelViewModel defines
                // equality. ImageNumVM is set in either case.
                if (mainViewModel.RelViewModel.MdiChildren.Contains(imageNumVM) == false)
                {
                    //ouverture de l'image
                    mainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChild(imageNumVM);
                }
                imageIRVM.ImageNumVM = imageNumVM;
            }
        }
        /// <summary>
        /// Méthode qui crée les ImageIRViewmodel et les formes rapport en fonction du rapport
        /// </summary>
        /// <param name="rapportModel">RapportModel pour en extraire les inspections utilisés</param>
        /// <returns>Une liste d'ImageIRViewModel qui correspond à la liste des images du rapport</returns>
        private ObservableCollection<InspectionViewModel> CreeListeInspection(RapportModel rapportModel)
        {
            //Création de la liste des inspections pour la renvoyer en fin de methode
            ObservableCollection<InspectionViewModel> listeInspections = new ObservableCollection<InspectionViewModel>();

            foreach (InspectionModel inspection in rapportModel.ListeInspectionModel)
            {
                // creation de son viewmodel
                ImageIRViewModel imageVM = new ImageIRViewModel(inspection.ImageIR, mainViewModel);

                //création d'une variable d'imagenum
                ImageModelViewModel? imageNumVM = null;

                //Ouverture de l'image IR
                mainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChild(imageVM);
                //Ouverture des images necéssaires
                OuvrirImageNumAssociee(imageVM);
                // The order matters: OuvrirImageNumAssociee sets ImageNumVM, which
                // OuvrirImageFusionnee reads.
                OuvrirImageFusionnee(imageVM);

                // The inspection's own numeric image gets a separate view model, which is not
                // opened as a window here.
                if(inspection.ImageNumerique != null)
                {
                    imageNumVM = new ImageModelViewModel(inspection.ImageNumerique, mainViewModel);
                }
                //Création de l'inspection viewModel
                InspectionViewModel inspectionVM = new InspectionViewModel(mainViewModel, inspection, imageVM, imageNumVM);
                listeInspections.Add(inspectionVM);

                //Pour chaque images ouvertes de l'analyse, on affiche l'image sur la page d'accueil
                mainViewModel.RapViewModel.RessourceTabViewModel.GenererExplorerImageIR(inspectionVM.ImageIRViewModel, true);

                //Valeur calculée sur les formes des inspections (graphes)
                OuvertureGraphesInspection(inspectionVM);
            }
            return listeInspections;
        }

        /// <summary>
        /// Méthode qui ouvre les graphes de l'inspection
        /// </summary>
        /// <param name="inspectionVM">L'inspection à laquel rattacher les graphes</param>
        private void OuvertureGraphesInspection(InspectionViewModel inspectionVM)
        {
            foreach (FormeModel forme in inspectionVM.InspectionModel.Graphes)
            {
                // Shapes are matched by == against the models of the IR view. A graph whose shape
                // is not found is skipped, and Contains prevents adding the same shape twice.
                FormeViewModel? formeVM = GetFormeViewModelByModel(forme, inspectionVM.ImageIRViewModel.ListeFormeViewModel);
                if (formeVM != null && inspectionVM.Graphes.Contains(formeVM) == false)
                {
                    formeVM.GenerateGrapheModel(true);
                    inspectionVM.Graphes.Add(formeVM);
                }
            }
        }
        /// <summary>
        /// Méthode qui renvoie le FormeViewModel corresporndant au FormeModel pour une image IRVM
        /// </summary>
        /// <param name="forme">Le FormeModel à partir de del'IR associé</param>
        /// <param name="ListeFormeViewModel">La liste des FormeViewModel qui sont associés à l'IR</param>
        private FormeViewModel? GetFormeViewModelByModel(FormeModel forme, ObservableCollection<FormeViewModel> ListeFormeViewModel)
        {
            foreach (FormeViewModel item in ListeFormeViewModel)
            {
                // For classes without an overloaded operator, == compares references, so only the
                // very FormeModel instance matches.
                if (item.FormeModel == forme)
                {
                    //On routne le FormeVM recherché
                    return item;
                }
            }
            //Sinon on routne null
            return null;
        }

        /// <summary>
        ///  Méthode qui permet de savoir si on peut enregistrer le rapport
        /// </summary>
        /// <returns>Renvoie un booleen pour prévenir si il est possible ou non d'enregistrer le rapport</returns>
        private bool CanDoEnregistrerRapport()
        {
            return true;
        }

        /// <summary>
        /// Méthode qui sauvegarde le rapport
        /// </summary>
        /// <param name="enregistrersous">booleen pour savoir si on enregistre sa sauvegarde dans un chemin spécifique ou non
        /// vrai -> chemin defini par l'utilisateur
        /// faux -> on utilise la même sauvegarde qu'auparavent</param>
        private void DoEnregistrerRapport(bool enregistrersous)
        {
            // Sans "enregistrer sous", on réutilise le chemin du dernier enregistrement s'il existe
            if (enregistrersous == false && (ancienRAPFileName != null && File.Exists(ancienRAPFileName) == true))
            {
                try
                {
                    //méthode pour sauvegarder un rapport
                    EnregistrerWorkspace(ancienRAPFileName);
                }
                catch
                {
                    MessageBox.Show(MainViewModel.RmRapport.GetString("UneErreurSEstProduiteLorsDeLEnregistrementDuRapport"));
                }
            }
            else
            {

                SaveFileDialog saveFileDialog = new SaveFileDialog();

                saveFileDialog.DefaultExt = RapportModel.ExtensionRap;
                saveFileDialog.Filter = "Fichier Rapport (" + RapportModel.ExtensionRap + ")|*" + RapportModel.ExtensionRap;

                if (saveFileDialog.ShowDialog() == true)
                {//=> en 1ere sélection sélecteur de fichier

                    string fileName = saveFileDialog.FileName;
                    // Exact string comparison with the autosave path, so the timer cannot
                    // overwrite a report the user saved there.
                    if (fileName != autoSave)
                    {
                        try
                        {   //méthode pour sauvegarder un rapport
                            EnregistrerWorkspace(fileName);
                            // The path is recorded only after a successful save, so a failed save
                            // keeps the previous target for the next plain save.
                            ActuelRAPFileName = fileName;
                            // on enferme en local le chemin du dernier rapport sauvegardé, utile pour l'alerte de fin d'appli.
                            ancienRAPFileName = fileName;
                        }
                        catch
                        {
                            MessageBox.Show(MainViewModel.RmRapport.GetString("UneErreurSEstProduiteLorsDeLEnregistrementDuRapport"));
                        }
                    }
                    else
                    {
                        MessageBox.Show(MainViewModel.RmRapport.GetString("EMPLACEMENTRESERVEAUTOSAVE"));
                    }
                }
            }
        }


        /// <summary>
        /// Méthode qui sauvegarde le workspace
        /// </summary>
        /// <param name="fileName">Emplacement du document à sauvegarder</param>
        private void EnregistrerWorkspace(string fileName)
        {
            bool videoOuverte = false;
            //definition du chemin du document rap à sauvegarder
            Uri uriFilename = new Uri(fileName);
            //repertoire temporaire de traitement du compresseur
            Uri uriRepertoire = new Uri(uriFilename, ".");
            // GetFileName keeps the extension, e.g. "autoSave.rap". The autosave checks below rely
            // on that.
            string nomFichier = Path.GetFileName(uriFilename.LocalPath);
            Uri repertoirexSerialisation = new Uri(uriRepertoire.OriginalString);
            repertoirexSerialisation = new Uri(repertoirexSerialisation, repertoireExtractionSerialisationNom + "/");

            //Creation d'un repertoire exclusivement pour la sauvegarde le rapport et les images associés
            DirectoryInfo repTemp = Directory.CreateDirectory(repertoirexSerialisation.LocalPath);

            //serialiser le rapport, le save dans ./Extractions/rapport.fab          
            Serialization.Enregistrer(mainViewModel.RapViewModel.Rapport, new Uri(repertoirexSerialisation, rapportSerialisationNom).LocalPath);

            //serialiser la liste des images ouvertes (au cas ou pas forcemnt associées à une IR qui ont leur propres sérialisation)
            Serialization.Enregistrer(creeListeImageOuvertesRapport(), new Uri(repertoirexSerialisation, imagesOuvertesSerialisationNom).LocalPath);

            /////////////
            //////////
            ///AUDIO Pour chaque image IR je cherche le run en cours d'enregistrement
            //définition des composants externes à sauvegarder
            foreach (MdiChildViewModel child in mainViewModel.RelViewModel.MdiChildren)
            {
                if (child.Type == MdiChildViewModel.TypeViewModel.Image)
                {
                    //Pour les audio wav on verifie image par image si il est en cours d'enregistrement
                    if (child is ImageIRViewModel && ((ImageIRViewModel)child).CanDoLecteurAudio())
                    {
                        //on stock le chemin du wav associé à l'image en cours
                        Uri uriWav = new Uri(repertoirexSerialisation, ((ImageIRViewModel)child).Uri.LocalPath.Substring(0, ((ImageIRViewModel)child).Uri.LocalPath.Length - Path.GetExtension(((ImageIRViewModel)child).Uri.LocalPath).Length) + ".wav");

                        //Copie du fichier wav dans le dossier repertoire d'enregistrement
                        File.Copy(uriWav.LocalPath, new Uri(repertoirexSerialisation, System.IO.Path.GetFileName(uriWav.LocalPath)).LocalPath, true);
                    }
                }
                else if (child.Type == MdiChildViewModel.TypeViewModel.Video)
                {
                    // Any open video sets the flag. Videos are not written into the archive.
                    videoOuverte = true;
                }
            }
            // The warning is kept out of autosaves, so the timer never raises a dialog.
            if (videoOuverte && nomFichier.Contains("autoSave.rap") == false) 
            {
                MessageBox.Show(MainViewModel.RmRapport.GetString("VideoImpossibleEnregistrer"));
            }


            //Compresse le dossier avec les sauvegardes et le nomme rapport.rap pour la sérialisation 
            try
            {
                CreateZipFromDirectory(repertoirexSerialisation.LocalPath, fileName);
                SauvegardeHistoriqueViewModel.HistoriqueSauvegardes.Insert(0, new Uri(fileName).LocalPath);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("exception: " + ex);
                repTemp.Delete(true);
                throw;
            }

            //Suppression du dossier temporaire
            repTemp.Delete(true);
            if (nomFichier.Contains("autoSave.rap") == false)
            {
                mainViewModel.StatusBarViewModel.AfficherMessageTemporaire(MainViewModel.RmRapport.GetString("SauvegardeEffectuéeALEmplacement") + fileName, 2);
            }
            else
            {
                mainViewModel.StatusBarViewModel.AfficherMessageTemporaire(MainViewModel.RmRapport.GetString("SauvegardeAutomatiqueEffectuée"), 2);
            }
        }
        /// <summary>
        /// Méthode qui crée la liste des images ouvertes du rapport
        /// </summary>
        /// <returns>Liste d'ImageModel</returns>
        private List<ImageModel?> creeListeImageOuvertesRapport()
        {
            // Entries may be null. The open code in ouvrirImagesOuvertes skips them.
            List<ImageModel?> listImage = new List<ImageModel?>();
            //Pour chaque child, on cherche les images simples ouvertes
            foreach (MdiChildViewModel child in mainViewModel.RelViewModel.MdiChildren)
            {
                if (child.Type == MdiChildViewModel.TypeViewModel.Image)
                {
                    //en cas de conversion et si l'image n'est pas de type ImageIR
                    if ((child as ImageModelViewModel) != null && (child as ImageModelViewModel)!.ImageModel.IsFichierIR == false)
                    {
                        //ajout de l'image à la liste des images ouvertes
                        listImage.Add((child as ImageModelViewModel)!.ImageModel);
                    }
                }
            }
            // Pour chaque child, on cherche les images simples ouvertes dans les images de l'analyse
            foreach (ExplorerImageIR item in mainViewModel.MainWindow.Rapport.RapportRessources.spImagesOuvertes.Items)
            {
                if (item.DataContext != null)
                {
                    // The cast throws if an item's DataContext is not an ImageIRViewModel.
                    ImageIRViewModel imageIRVM = (ImageIRViewModel)item.DataContext;
                    listImage.Add(imageIRVM.ImageIR);
                }
            }

            // on enlève les images numériques des inspections ouvertes dans l'historique (elles seront associées à leurs images irs)
            foreach (InspectionViewModel inspectionVM in mainViewModel.RapViewModel.ListeInspectionViewModel)
            {
                // Numeric images of inspections are taken out because the report restores them
                // through their IR images.
                if (inspectionVM.ImageIRViewModel.ImageIR.ImageNum != null)
                {
                    listImage.Remove(inspectionVM.ImageIRViewModel.ImageIR.ImageNum);
                }
            }
            return listImage;
        }

        /// <summary>
        /// Extracteur des documents issus du rapport
        /// </summary>
        /// <param name="zipPath">chemin du rapport</param>
        /// <param name="extractTo">chemin de destination des fichiers extrait</param>
        public void ExtractAllZipSharpZipLib(string zipPath, string extractTo)
        {
            using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(zipPath)))
            {
                ZipEntry entry;
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    string entryPath = entry.Name;
                    // Vérification anti-Zip Slip
                    if (entryPath.Contains("..") || Path.IsPathRooted(entryPath))
                        continue;

                    // For example, "sub/x.wav" becomes extractTo\sub\x.wav, and its folder is
                    // created first.
                    string outputPath = Path.Combine(extractTo, entryPath);
                    Directory.CreateDirectory(Path.GetDirectoryName(outputPath));

                    // Directory entries only get their parent folder created. Files are
                    // overwritten by File.Create.
                    if (entry.IsFile)
                    {
                        using (FileStream fs = File.Create(outputPath))
                        {
                            zipStream.CopyTo(fs);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compresse le repertoire temp en fichier .rap
        /// </summary>
        /// <param name="sourceDirectory">chemin source</param>
        /// <param name="outputZipPath">Chemin de sortie</param>
        public void CreateZipFromDirectory(string sourceDirectory, string outputZipPath)
        {
            // 9 is the highest SharpZipLib level, giving the smallest archive and the slowest
            // save.
            int compressionLevel = 9; // 0 à 9 = max compression

            // File.Create truncates an existing report, so the old content is lost if compression
            // fails partway.
            using (FileStream fsOut = File.Create(outputZipPath))
            {
                using (ZipOutputStream zipStream = new ZipOutputStream(fsOut))
                {
                    zipStream.SetLevel(compressionLevel);
                    // An empty prefix puts the folder's files at the archive root.
                    // OuvrirEspaceDeTravail expects rapport.fab and imagesOuvertes.fab there.
                    AddFolderToZip(zipStream, sourceDirectory, "");
                }
            }
        }

        private void AddFolderToZip(ZipOutputStream zipStream, string folderPath, string relativePath)
        {
            // 1. Ajouter tous les fichiers du dossier
            foreach (string filePath in Directory.GetFiles(folderPath))
            {
                // Backslashes are turned into '/', the separator zip entry names use, which also
                // covers subfolder prefixes built by Path.Combine.
                string entryPath = Path.Combine(relativePath, Path.GetFileName(filePath)).Replace("\\", "/");
                ZipEntry entry = new ZipEntry(entryPath)
                {
                    DateTime = File.GetLastWriteTime(filePath),
                    IsUnicodeText = true // encodage UTF8
                };

                zipStream.PutNextEntry(entry);

                using (FileStream fs = File.OpenRead(filePath))
                {
                    fs.CopyTo(zipStream);
                }

                zipStream.CloseEntry();
            }

            // 2. Scanner récursivement les sous-dossiers
            foreach (string dir in Directory.GetDirectories(folderPath))
            {
                string dirName = Path.GetFileName(dir);
                string newRelativePath = Path.Combine(relativePath, dirName);
                // Files come before subfolders. Empty subfolders produce no entry.
                AddFolderToZip(zipStream, dir, newRelativePath);
            }
        }




    }
}
