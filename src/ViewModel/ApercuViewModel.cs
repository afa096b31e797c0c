using GemBox.Document;
using WeldaTix.Model.Rapport;
using WeldaTix.ViewModel;
using WeldaTix.ViewModel.Rapport;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using WeldaTix.Model.Images;
using WeldaTix.Model.Helpers;
using Microsoft.Win32;
using OxyPlot.Wpf;
using WeldaTix.View.ReleveView;

namespace WeldaTix.ViewModel
{
    class ApercuViewModel : ViewModelBase
    {
        /// <summary>
        /// ViewModel principal 
        /// </summary>
        private MainViewModel mainViewModel;

        /// <summary>
        /// MainViewModel (référence)
        /// </summary>
        public MainViewModel MainViewModel { get { return mainViewModel; } }

        /// <summary>
        /// Chemin où est enregistré le rapport construit à partir du template
        /// </summary>
        private string cheminRapport;
        public string CheminRapport { get { return cheminRapport; } }

        /// <summary>
        /// True si la mise à jour de l'apercu du rapport est en cours, sinon false
        /// </summary>
        private bool updateEncours;
        public bool UpdateEncours
        {
            get { return updateEncours; }
            set
            {
                updateEncours = value;
                OnPropertyChanged("UpdateEncours");
            }
        }

        /// <summary>
        /// Savoir quel onglet est affiché
        /// </summary>
        private int oldTabSelected = 1;

        /// <summary>
        /// Savoir quel item de la comboBox est affiché
        /// </summary>
        private int oldIndexCombobox;

        /// <summary>
        /// Commande pour l'enregistrement en .docx
        /// </summary>
        private ICommand enregistrerDocxSous;

        /// <summary>
        /// Commande pour l'enregistrement en .pdf
        /// </summary>
        private ICommand enregistrerPdfSous;

        /// <summary>
        /// Commande pour l'impression
        /// </summary>
        private ICommand imprimerRapport;

        /// <summary>
        /// Commande pour l'actualisation de l'apercu
        /// </summary>
        private ICommand actualiserApercu;

        /// <summary>
        /// ViewModel de la page de garde
        /// </summary>
        private PageDeGardeThread pageDeGarde;
        public PageDeGardeThread PageDeGarde
        {
            get { return pageDeGarde; }
            set
            {
                pageDeGarde = value;
            }
        }

        /// <summary>
        /// Liste des ViewModel d'inspection
        /// </summary>
        private List<PageInspectionThread> listeInspection;
        public List<PageInspectionThread> ListeInspection
        {
            get { return listeInspection; }
            set
            {
                listeInspection = value;
            }
        }

        /// <summary>
        /// Thread de creation et d'affichage du rapport
        /// </summary>
        private CreationEtApercuThread creationEtApercuThread;
        public CreationEtApercuThread CreationEtApercuThread
        {
            get { return creationEtApercuThread; }
            set
            {
                creationEtApercuThread = value;
            }
        }

        /// <summary>
        /// Numero du template actuel
        /// </summary>
        public int NumTemplate = 0;

        /// <summary>
        /// Document xps contenant le rapport
        /// </summary>
        private XpsDocument xpsDoc;
        public XpsDocument XpsDoc
        {
            get { return xpsDoc; }
            set
            {
                xpsDoc = value;
                OnPropertyChanged("XpsDoc");
            }
        }

        public ICommand EnregistrerDocxSous
        {
            get
            {
                if (enregistrerDocxSous == null)
                    enregistrerDocxSous = new RelayCommand(() => DoEnregistrerDocx(), () => CanDoEnregistrerDocx());
                return enregistrerDocxSous;
            }
        }

        public ICommand EnregistrerPdfSous
        {
            get
            {
                if (enregistrerPdfSous == null)
                    enregistrerPdfSous = new RelayCommand(() => DoEnregistrerPdf(), () => CanDoEnregistrerPdf());
                return enregistrerPdfSous;
            }
        }

        public ICommand ImprimerRapport
        {
            get
            {
                if (imprimerRapport == null)
                    imprimerRapport = new RelayCommand(() => DoImprimerRapport(), () => CanDoImprimerRapport());
                return imprimerRapport;
            }
        }

        public ICommand ActualiserApercu
        {
            get
            {
                if (actualiserApercu == null)
                    actualiserApercu = new RelayCommand(() => DoActualiserApercu(), () => CanDoActualiserApercu());
                return actualiserApercu;
            }
        }

        public ApercuViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;

            // The index is set before the handler is attached, so this initial selection does not
            // start a generation.
            mainViewModel.MainWindow.Rapport.Onglets.SelectedIndex = 0;
            mainViewModel.MainWindow.Rapport.Onglets.SelectionChanged += UpdateApercu;

            mainViewModel.MainWindow.Rapport.RapportApercu.ComboboxModele.SelectionChanged += UpdateApercuFromCombobox;
            mainViewModel.MainWindow.Closing += ClosingMainWindow;

            NumTemplate = 0;

            mainViewModel.MainWindow.Rapport.RapportApercu.remplaceApercuRapport.Visibility = Visibility.Collapsed;
            mainViewModel.MainWindow.Rapport.RapportApercu.waitApercuRapport.Visibility = Visibility.Visible;

            // Fixed path of the filled report. Preview, save and print all write to and read from
            // this one file.
            cheminRapport = App.DataDirectory.LocalPath + "TemplateRempli.docx";
        }

        /// <summary>
        /// Demander l'actualisation de l'apercu du rapport
        /// </summary>
        private void DoActualiserApercu()
        {
            if (CanDoActualiserApercu())
            {
                LancerGenerationRapport();
            }
        }

        /// <summary>
        /// Vrai si l'actualisation de l'apercu du rapport est possible
        /// </summary>
        /// <returns>True si actualisation possible, sinon false</returns>
        private bool CanDoActualiserApercu()
        {
            // Refreshing is allowed only on the preview tab (index 3) and only when no generation
            // is running.
            return UpdateEncours == false && mainViewModel.MainWindow.Rapport.Onglets.SelectedIndex == 3;
        }

        /// <summary>
        /// Ferme le document xps
        /// </summary>
        /// Evenement
        /// <param name="sender"></param>
        /// MainWindow qui contient la page d'apercu
        /// <param name="e"></param>
        /// evenement "MainWindow closing"
        private void ClosingMainWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Nothing has been created if no generation was ever launched.
                if (creationEtApercuThread != null)
                {
                    creationEtApercuThread.FermerFichierXPS(NumTemplate);
                }
            }
            catch { }      
        }

        /// <summary>
        /// Mettre à jour l'apercu du rapport si le template est changé
        /// </summary>
        /// Evenement
        /// <param name="sender"></param>
        /// combobox.SelectionChanged
        /// <param name="e"></param>
        /// evenement SelectionChanged de la combobox 
        public void UpdateApercuFromCombobox(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so selections from other selectors can
            // reach this handler. Only events whose source is the template combobox are handled.
            if (e.Source.Equals(mainViewModel.MainWindow.Rapport.RapportApercu.ComboboxModele))
            {
                if (ComboboxChanged())
                {
                    LancerGenerationRapport();
                }
                // The last index is recorded even when no regeneration happens. A later change is
                // then compared with what is actually shown.
                oldIndexCombobox = mainViewModel.MainWindow.Rapport.RapportApercu.ComboboxModele.SelectedIndex;
            }
        }

        /// <summary>
        /// Vrai si le template est changé, sinon faux
        /// </summary>
        /// <returns>True si changé, sinon false</returns>
        private bool ComboboxChanged()
        {
            // True only when the preview tab is shown with no update running, the index differs
            // from the last one seen, and an item is selected. -1 means no selection.
            return CanDoActualiserApercu() &&
                oldIndexCombobox != mainViewModel.MainWindow.Rapport.RapportApercu.ComboboxModele.SelectedIndex &&
                !(mainViewModel.MainWindow.Rapport.RapportApercu.ComboboxModele.SelectedIndex < 0);
        }

        /// <summary>
        /// Mettre à jour l'apercu du rapport si il n'est pas à jour (sélection du rapport dans l'onglet)
        /// </summary>
        /// Evenement
        /// <param name="sender"></param>
        /// onglet sélectionné
        /// <param name="e"></param>
        /// evenement "selectionChanged" du tabControl
        private void UpdateApercu(object sender, SelectionChangedEventArgs e)
        {
            // While an update runs, tab changes are ignored and oldTabSelected is not updated.
            if (UpdateEncours == false)
            {
                if (sender is TabControl tabSelected)
                {
                    // Generation starts only when the preview tab (index 3) is entered from
                    // another tab. Reselecting the same tab does nothing.
                    if (tabSelected.SelectedIndex == 3 && oldTabSelected != 3)
                    {
                        LancerGenerationRapport();
                    }
                }
                oldTabSelected = ((TabControl)sender).SelectedIndex;
            }
        }

        /// <summary>
        /// Démarre la génération du rapport
        /// </summary>
        private void LancerGenerationRapport()
        {
            try
            {
                // Set before the thread starts, so CanDoActualiserApercu and the save commands
                // refuse new work while generation runs. In this class, only the catch below
                // clears it.
                UpdateEncours = true;
                InitTemplate();

                this.creationEtApercuThread = new CreationEtApercuThread(this);
                // Remplir runs on a background thread so the window stays responsive during
                // generation. CurrentUICulture is copied from the app setting so resource strings
                // looked up on that thread follow the chosen language instead of the OS default.
                Thread creationEtApercuRapportThread = new Thread(creationEtApercuThread.Remplir)
                {
                    CurrentUICulture = CultureInfo.CreateSpecificCulture(((App)Application.Current).CultureCurrent)
                };
                creationEtApercuRapportThread.Start();

                mainViewModel.MainWindow.Rapport.RapportApercu.waitApercuRapport.Visibility = Visibility.Visible;
                mainViewModel.MainWindow.Rapport.RapportApercu.apercuRapport.Visibility = Visibility.Collapsed;

                // Incremented only after a successful start, so it counts the launched
                // generations. ClosingMainWindow passes this value to FermerFichierXPS.
                NumTemplate++;
            }
            catch
            {
                UpdateEncours = false;
                MessageBox.Show(this.MainViewModel.RmRapport.GetString("ProblemeOuvertureTemplate"));
            }
        }

        /// <summary>
        /// Prépare les éléments nécessaire à la création du thread 
        /// </summary>
        private void InitTemplate()
        {
            // The template folder is rebuilt on each call from the localized
            // "localisationTemplate" resource, so a language change picks up the matching template
            // set.
            this.MainViewModel.RapViewModel.GestionTemplatesViewModel.CheminTemplate = 
                AppDomain.CurrentDomain.BaseDirectory 
                + @"Ressources\TemplateWord\"
                + this.MainViewModel.RmRapport.GetString("localisationTemplate") + @"\";
            
            PreThreadingRapport(this.MainViewModel.RapViewModel.GestionTemplatesViewModel.CheminTemplate + mainViewModel.RapViewModel.TemplateWord.PageDeGarde,
                                this.MainViewModel.RapViewModel.GestionTemplatesViewModel.CheminTemplate + mainViewModel.RapViewModel.TemplateWord.Inspection);
        }

        /// <summary>
        /// Builds the per-page data (cover page and one PageInspectionThread per inspection) from
        /// the UI objects. It must run on the UI thread because it reads canvases and view models.
        /// Each call replaces pageDeGarde and listeInspection.
        /// </summary>
        private void PreThreadingRapport(string templatePageDeGarde, string templateInspection)
        {
            // Frozen Freezables can be read from a thread other than the one that created them.
            // The logo, screenshots and chart bitmaps are frozen here, on the UI thread, before
            // the generation thread uses them.
            mainViewModel.RapViewModel.Societe.LogoSociete.Freeze();
            pageDeGarde = new PageDeGardeThread(mainViewModel.RapViewModel, templatePageDeGarde);

            listeInspection = new List<PageInspectionThread>();
            foreach (InspectionViewModel inspectionViewModel in mainViewModel.RapViewModel.ListeInspectionViewModel)
            {
                inspectionViewModel.ImageIRViewModel.ScreenshotImageFormes.Freeze();
                if (inspectionViewModel.ImageNumeriqueViewModel != null)
                {
                    inspectionViewModel.ImageNumeriqueViewModel.ApercuImage.Freeze();
                }
                if (inspectionViewModel.ImageFusionneeViewModel != null && inspectionViewModel.ImageFusionneeViewModel.MdiChild != null)
                {
                    FenetreImageFusionneeView view = (FenetreImageFusionneeView)inspectionViewModel.ImageFusionneeViewModel.MdiChild.Content;
                    Canvas c = view.ApercuFusion;

                    double hauteurCanvas = c.RenderSize.Height;
                    double largeurCanvas = c.RenderSize.Width;
                    // A canvas that has not been laid out yet has a RenderSize of 0. Clamping to 1
                    // keeps the ratios below finite.
                    if (hauteurCanvas == 0)
                    {
                        hauteurCanvas = 1;
                    }
                    if (largeurCanvas == 0)
                    {
                        largeurCanvas = 1;
                    }

                    // Pixel size of the IR image over the on-screen canvas size, times 5, gives
                    // the scale for the capture. For example, a 320×240 image in a 160×120 canvas
                    // gives ratios of 2, so 10 after the multiplication.
                    var ratioIRHeight = inspectionViewModel.ImageIRViewModel.ImageIR.ApercuImage.PixelHeight / hauteurCanvas;
                    var ratioIRWidth = inspectionViewModel.ImageIRViewModel.ImageIR.ApercuImage.PixelWidth / largeurCanvas;

                    ratioIRHeight *= 5;
                    ratioIRWidth *= 5;

                    // The canvas is shown only for the capture and collapsed again right after, so
                    // the window looks the same as before the snapshot.
                    c.Visibility = System.Windows.Visibility.Visible;
                    inspectionViewModel.ImageFusionneeViewModel.ScreenshotImageFusionnee = Screenshot.SnapShotToBitmap(c, ratioIRWidth, ratioIRHeight);
                    c.Visibility = System.Windows.Visibility.Collapsed;
                    inspectionViewModel.ImageFusionneeViewModel.ScreenshotImageFusionnee.Freeze();
                }

                // Each chart is exported to a 400×300 PNG bitmap. An inspection with no chart gets
                // an empty list, not null.
                List<BitmapSource> screenshotsGraphes = new List<BitmapSource>();
                if (inspectionViewModel.Graphes.Count > 0)
                {
                    for (int cpt = 0; cpt < inspectionViewModel.Graphes.Count; cpt++)
                    {
                        PngExporter exporter = new PngExporter { Width = 400, Height = 300 };
                        var bitmap = exporter.ExportToBitmap(inspectionViewModel.Graphes[cpt].ModelGraphiqueForme2);
                        bitmap.Freeze();
                        screenshotsGraphes.Add(bitmap);
                    }
                }

                listeInspection.Add(new PageInspectionThread(inspectionViewModel,
                                                              templateInspection,
                                                              screenshotsGraphes));
            }            
        }

        /// <summary>
        /// Méthode pour remplir le template pour l'enregistrement et l'impression en utilisant le même thread 
        /// </summary>
        private void RemplirTemplate()
        {
            InitTemplate();

            creationEtApercuThread = new CreationEtApercuThread(this);
            creationEtApercuThread.RemplirTemplate();
        }

        /// <summary>
        /// True si l'enregistrement du rapport est possible, sinon false
        /// </summary>
        /// <returns>True si enregistrement possible, sinon false</returns>
        private bool CanDoEnregistrerDocx()
        {
            return mainViewModel.RapViewModel.ListeInspectionViewModel.Count > 0 && !updateEncours;
        }

        /// <summary>
        /// Enregistrer le rapport en .docx dans le dossier spécifié par l'utilisateur
        /// </summary>
        private void DoEnregistrerDocx()
        {
            SaveFileDialog choixDestinationEnregistrement = new SaveFileDialog();
            choixDestinationEnregistrement.DefaultExt = ".docx";
            choixDestinationEnregistrement.Filter = this.MainViewModel.RmRapport.GetString("FichierRapport") + " (.docx)|*.docx";
            bool? result = choixDestinationEnregistrement.ShowDialog();
            if (result == true)
            {
                string filename = choixDestinationEnregistrement.FileName;

                try
                {
                    // The template is filled again before each save, so the saved file matches the
                    // current data and not the last preview.
                    RemplirTemplate();

                    GemBoxHelper.Save(cheminRapport, filename);
                    mainViewModel.StatusBarViewModel.AfficherMessageTemporaire(this.MainViewModel.RmRapport.GetString("RapportEnregistréALEmplacement") + filename, 2);
                }
                catch
                {
                    MessageBox.Show(this.MainViewModel.RmRapport.GetString("UneErreurSEstProduiteLorsDeLEnregistrementDuRapport"));
                }
            }
        }

        /// <summary>
        /// True si l'enregistrement en pdf du rapport est possible, sinon false
        /// </summary>
        /// <returns>True si enregistrement possible, sinon false</returns>
        private bool CanDoEnregistrerPdf()
        {
            return mainViewModel.RapViewModel.ListeInspectionViewModel.Count > 0 && !updateEncours;
        }

        /// <summary>
        /// Enregistrer le rapport en .pdf dans le dossier spécifié par l'utilisateur
        /// </summary>
        private void DoEnregistrerPdf()
        {
            SaveFileDialog choixDestinationEnregistrement = new SaveFileDialog();
            choixDestinationEnregistrement.DefaultExt = ".pdf";
            choixDestinationEnregistrement.Filter = this.MainViewModel.RmRapport.GetString("FichierRapport") + "(.pdf)|*.pdf";
            bool? result = choixDestinationEnregistrement.ShowDialog();
            if (result == true)
            {
                string filename = choixDestinationEnregistrement.FileName;

                try
                {
                    // The template is filled again before each save, so the saved file matches the
                    // current data and not the last preview.
                    RemplirTemplate();

                    GemBoxHelper.Save(cheminRapport, filename);
                    mainViewModel.StatusBarViewModel.AfficherMessageTemporaire(this.MainViewModel.RmRapport.GetString("RapportEnregistréALEmplacement") + filename, 2);
                }
                catch
                {
                    MessageBox.Show(this.MainViewModel.RmRapport.GetString("UneErreurSEstProduiteLorsDeLEnregistrementDuRapport"));
                }
            }
        }

        /// <summary>
        /// True si l'impression du rapport est possible, sinon false
        /// </summary>
        /// <returns>True si impression possible, sinon false</returns>
        private bool CanDoImprimerRapport()
        {
            // A null list makes the lifted comparison false, which disables the command. Like
            // saving, this check also requires that updateEncours is false.
            return (mainViewModel.RapViewModel.ListeInspectionViewModel?.Count > 0 ) && !updateEncours;
        }

        /// <summary>
        /// Imprimer le rapport
        /// </summary>
        private void DoImprimerRapport()
        {
            try
            {
                PrintDialog DialogueImprimer = new PrintDialog();
                DialogueImprimer.PageRangeSelection = PageRangeSelection.AllPages;
                DialogueImprimer.UserPageRangeEnabled = true;

                // The report is filled and converted before the dialog opens, so this work is done
                // even if the user then cancels.
                RemplirTemplate();

                ConvertToXps();

                if (DialogueImprimer.ShowDialog() == true)
                {
                    // xpsDoc was just set by ConvertToXps, so it is not null here.
                    FixedDocumentSequence docSequence = xpsDoc.GetFixedDocumentSequence();

                    DialogueImprimer.PrintDocument(docSequence.DocumentPaginator, this.MainViewModel.RmRapport.GetString("Rapport"));
                    mainViewModel.StatusBarViewModel.AfficherMessageTemporaire(this.MainViewModel.RmRapport.GetString("RapportImprimé"), 2);
                }                    
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                MessageBox.Show(this.MainViewModel.RmRapport.GetString("UneErreurSEstProduiteLorsDeLEnregistrementDuRapport"));
            }
        }

        /// <summary>
        /// Convertir le rapport en .xps
        /// </summary>
        private void ConvertToXps()
        {
            // The XpsDocument keeps its file open. It is closed first so the .xps file next to the
            // report can be overwritten.
            CloseXps();

            // The .xps file sits beside the .docx with the same name, for example
            // TemplateRempli.docx gives TemplateRempli.xps.
            var xpsfilename = Path.ChangeExtension(CheminRapport, ".xps");

            DocumentModel document = GemBoxHelper.LoadFile(CheminRapport);
            document.Save(xpsfilename, SaveOptions.XpsDefault);

            // Opened read-only and kept in xpsDoc until the next conversion closes it.
            xpsDoc = new XpsDocument(xpsfilename, System.IO.FileAccess.Read);
        }

        /// <summary>
        /// Fermer le XpsDocument
        /// </summary>
        private void CloseXps()
        {
            if (xpsDoc != null)
            {
                this.xpsDoc.Close();
                this.xpsDoc = null;
            }
        }

        /// <summary>
        /// Encodes the bitmap as PNG into a new stream. The stream is rewound to position 0 so the
        /// caller can read it from the start, and the caller owns it and must dispose it.
        /// </summary>
        public static MemoryStream ObtenirStreamDepuisBitmapSource(BitmapSource bitmapSource)
        {
            PngBitmapEncoder enc = new PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bitmapSource));

            MemoryStream ms = new MemoryStream();
            enc.Save(ms);
            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }
    }
    [Serializable]
    struct TripletTemplateWord
    {
        public string NomModele { get; set; }
        public string PageDeGarde { get; set; }
        public string Inspection { get; set; }
    }
}
