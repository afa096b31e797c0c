using WeldaTix.View.RapportView;
using WeldaTix.View.RapportView.ApercuView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Rapport.Apercu
{
    /// <summary>
    /// Manages the Word template pairs of the current language: lists them, adds a new pair,
    /// deletes one, restores the defaults and opens the single management window.
    /// </summary>
    class GestionTemplatesViewModel : ViewModelBase
    {
        MainViewModel mainViewModel;
        GestionTemplatesView fenetreGestionTemplate = null;

        private ICommand ouvrirGestionTemplates;
        private ICommand supprimerTemplateSelectionne;
        private ICommand ajouterPageDeGarde;
        private ICommand ajouterInspection;
        private ICommand ajouterNouveauTemplate;
        private ICommand resetTemplates;

        public MainViewModel MainViewModel { get { return mainViewModel; } }

        /// <summary>
        /// Nullable struct, so HasValue is the only test of whether a template is selected.
        /// </summary>
        private TripletTemplateWord? itemModeleSelectionne = null;

        // DATA WINDOW
        private ObservableCollection<TripletTemplateWord> templatesWordFile = new ObservableCollection<TripletTemplateWord>();
        private string cheminTemplate;
        private string urlInspectionNouveauModele;
        private string urlPageDeGardeNouveauModele;
        private string nomNouveauModel;
        private readonly string cheminLangueTemplate;

        private string cheminResetTemplate;

        public ICommand SupprimerTemplateSelectionne
        {
            get
            {
                if (supprimerTemplateSelectionne == null)
                {
                    supprimerTemplateSelectionne = new RelayCommand(() =>
                    {
                        DoSupprimerTemplateSelectionne();
                    },
                    () =>
                    {
                        return CanDoSupprimerTemplateSelectionne();
                    });
                }
                return supprimerTemplateSelectionne;
            }
        }

        public ICommand ResetTemplates
        {
            get
            {
                if (resetTemplates == null)
                {
                    resetTemplates = new RelayCommand(() =>
                    {
                        DoResetTemplates();
                    },
                    () =>
                    {
                        return CanDoResetTemplates();
                    });
                }
                return resetTemplates;
            }
        }

        public ICommand OuvrirGestionTemplates
        {
            get
            {
                if (ouvrirGestionTemplates == null)
                {
                    ouvrirGestionTemplates = new RelayCommand(() =>
                    {
                        DoOuvrirGestionTemplates();
                    },
                    () =>
                    {
                        return CanDoOuvrirGestionTemplates();
                    });
                }
                return ouvrirGestionTemplates;
            }
        }

        public ICommand AjouterPageDeGarde
        {
            get
            {
                if (ajouterPageDeGarde == null)
                {
                    ajouterPageDeGarde = new RelayCommand(() =>
                    {
                        DoAjouterFichierTemplate(true);
                    },
                    () =>
                    {
                        return true;
                    });
                }
                return ajouterPageDeGarde;
            }
        }

        public ICommand AjouterInspection
        {
            get
            {
                if (ajouterInspection == null)
                {
                    ajouterInspection = new RelayCommand(() =>
                    {
                        DoAjouterFichierTemplate(false);
                    },
                    () =>
                    {
                        return true;
                    });
                }
                return ajouterInspection;
            }
        }

        public ICommand AjouterNouveauTemplate
        {
            get
            {
                if (ajouterNouveauTemplate == null)
                {
                    ajouterNouveauTemplate = new RelayCommand(() =>
                    {
                        DoAjouterNouveauTemplate();
                    },
                    () =>
                    {
                        return CanDoAjouterNouveauTemplate();
                    });
                }
                return ajouterNouveauTemplate;
            }
        }

        public ObservableCollection<TripletTemplateWord> TemplatesWordFile
        {
            get
            {
                return templatesWordFile;
            }
            set 
            { 
                templatesWordFile = value;
                OnPropertyChanged("TemplatesWordFile");
            }
        }

        public string CheminTemplate 
        { 
            get 
            { 
                return cheminTemplate; 
            }
            set
            {
                cheminTemplate = value;
                OnPropertyChanged("CheminTemplate");
            }
 
        }
        public string UrlInspectionNouveauModele 
        { 
            get 
            { 
                return urlInspectionNouveauModele; 
            }
            set
            {
                urlInspectionNouveauModele = value;
                OnPropertyChanged("UrlInspectionNouveauModele");
            }
        }
        public string UrlPageDeGardeNouveauModele 
        { 
            get 
            { 
                return urlPageDeGardeNouveauModele; 
            } 
            set
            {
                urlPageDeGardeNouveauModele = value;
                OnPropertyChanged("UrlPageDeGardeNouveauModele");
            }
        }
        public string NomNouveauModel 
        { 
            get 
            { 
                return nomNouveauModel; 
            }
            set
            {
                nomNouveauModel = value;
                OnPropertyChanged("NomNouveauModel");
            }
        }

        public string CheminLangueTemplate
        {
            get { return cheminLangueTemplate; }
        }

        public string CheminResetTemplate
        {
            get { return cheminResetTemplate; }
            set { cheminResetTemplate = value; }
        }

        public TripletTemplateWord? ItemModeleSelectionne
        {
            get
            {
                return itemModeleSelectionne;
            }
            set
            {
                itemModeleSelectionne = value;
                OnPropertyChanged("ItemModeleSelectionne");
            }
        }
        public GestionTemplatesViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
            // The folder segment comes from the resource string "localisationTemplate", so the
            // folder follows the UI language.
            CheminTemplate = AppDomain.CurrentDomain.BaseDirectory + @"Ressources\TemplateWord\" + MainViewModel.RmRapport.GetString("localisationTemplate") + @"\";
            cheminLangueTemplate = AppDomain.CurrentDomain.BaseDirectory + @"Ressources\TemplateWord\";
            // Restore copies a language folder from under this path back into the live template
            // folder.
            cheminResetTemplate = AppDomain.CurrentDomain.BaseDirectory + @"Ressources\TemplateWordReset\";
        }

        private bool CanDoSupprimerTemplateSelectionne()
        {
            // At least one template must remain, and nothing may be deleted while the preview is
            // updating.
            if (ItemModeleSelectionne.HasValue && TemplatesWordFile.Count > 1 && !MainViewModel.RapViewModel.ApercuViewModel.UpdateEncours)
            {
                return true;
            }
            return false;
        }

        private void DoSupprimerTemplateSelectionne()
        {
            if (TemplatesWordFile.Count > 1)
            {
                if (ItemModeleSelectionne.HasValue)
                {
                    try
                    {
                        // The two files of a pair share the name prefix; both are deleted before
                        // the list is touched, so a failed delete leaves the list unchanged.
                        File.Delete(cheminTemplate + ItemModeleSelectionne.Value.NomModele + "-Inspection.docx");
                        // If the first delete succeeds and this one throws, the Inspection file is
                        // already gone while the entry stays listed.
                        File.Delete(cheminTemplate + ItemModeleSelectionne.Value.NomModele + "-PageDeGarde.docx");
                    }
                    catch
                    {
                        MessageBox.Show(MainViewModel.RmRapport.GetString("ImpossibleDeSupprimerLeFichier"));
                        return;
                    }
                    TemplatesWordFile.Remove(ItemModeleSelectionne.Value);
                    if (TemplatesWordFile.Count > 0)
                    {
                        // Keeps the report pointing at an existing template after the removed one
                        // disappears.
                        ItemModeleSelectionne = TemplatesWordFile[0];
                        mainViewModel.RapViewModel.TemplateWord = TemplatesWordFile[0];
                    }
                }
            }
        }

        private bool CanDoResetTemplates()
        {
            if (!MainViewModel.RapViewModel.ApercuViewModel.UpdateEncours)
            {
                return true;
            }
            return false;
        }

        private void DoResetTemplates()
        {
            if (!MainViewModel.RapViewModel.ApercuViewModel.UpdateEncours)
            {
                try
                {
                    // The live folder is deleted whole, then refilled from the reset copy; the
                    // copy throws if any file already exists, so deleting first is required.
                    Directory.Delete(CheminLangueTemplate + MainViewModel.GetCurrentInvariantCulture(), true);
                    DirectoryCopy(CheminResetTemplate + MainViewModel.GetCurrentInvariantCulture(), CheminLangueTemplate + MainViewModel.GetCurrentInvariantCulture(), true);
                }
                catch
                {
                    MessageBox.Show(MainViewModel.RmRapport.GetString("ImpossibleDeResetLeRepertoire"));
                }
                // Runs even after a failed restore, so the list shows whatever is really on disk.
                RemplirListeTemplatesWord();
                if (TemplatesWordFile.Count > 0)
                {
                    ItemModeleSelectionne = TemplatesWordFile[0];
                    mainViewModel.RapViewModel.TemplateWord = TemplatesWordFile[0];
                }
            }
        }

        private void DoOuvrirGestionTemplates()
        {
            // Si fenetre deja ouverte
            if (fenetreGestionTemplate != null)
            {
                // Only one management window at a time; a second request brings the open one
                // forward.
                fenetreGestionTemplate.Focus();
                return;
            }

            fenetreGestionTemplate = new GestionTemplatesView();
            fenetreGestionTemplate.DataContext = this;
            fenetreGestionTemplate.Owner = MainViewModel.MainWindow;
            // Clearing the field on close lets the next request create a fresh window.
            fenetreGestionTemplate.Closing += (s, e) => { fenetreGestionTemplate = null; }; //Lorsque la fenetre se ferme on l'a mets a null
            fenetreGestionTemplate.Show();
        }

        private bool CanDoOuvrirGestionTemplates()
        {
            return true;
        }
        
        /// <summary>
        /// Rebuilds the list from disk; with resetTemplatesSiVide, an empty folder triggers a
        /// restore of the defaults.
        /// </summary>
        public void RemplirListeTemplatesWord(bool resetTemplatesSiVide = false)
        {
            if (MainViewModel.RapViewModel != null)
            {
                // Unhooks the preview handler so clearing and refilling the list does not refresh
                // the preview for every change.
                MainViewModel.MainWindow.Rapport.RapportApercu.ComboboxModele.SelectionChanged -= MainViewModel.RapViewModel.ApercuViewModel.UpdateApercuFromCombobox;
            }
            TemplatesWordFile.Clear();
            Dictionary<string, TripletTemplateWord> couplesTemplate = new Dictionary<string, TripletTemplateWord>();
            // Recomputed each time in case the UI language changed since construction.
            CheminTemplate = AppDomain.CurrentDomain.BaseDirectory + @"Ressources\TemplateWord\" + MainViewModel.RmRapport.GetString("localisationTemplate") + @"\";
            string cheminTemplate = CheminTemplate;
            List<FileInfo> listTemplateInspection = ExplorerViewModel.ListerFichiers(cheminTemplate, "*-Inspection.docx");
            List<FileInfo> listTemplatePageDeGarde = ExplorerViewModel.ListerFichiers(cheminTemplate, "*-PageDeGarde.docx");
            foreach (var item in listTemplateInspection)
            {
                // Cuts the name at the last '-': "Rapport-A-Inspection.docx" gives "Rapport-A".
                // Add throws on a duplicate name.
                string nom = item.Name.Substring(0,item.Name.IndexOf(item.Name.Split('-')[item.Name.Split('-').Length - 1])-1);
                couplesTemplate.Add(nom, new TripletTemplateWord()
                {
                    NomModele = nom,
                    Inspection = item.Name,
                    //On checke pas le fichier PageDeGarde puisque on le gère tout seul en mettant un nomModele-PageDeGarde
                }
                );
            }
            // Only names having both an Inspection and a PageDeGarde file are listed; lone files
            // are ignored.
            foreach (var item in listTemplatePageDeGarde)
            { 
                string nom = item.Name.Substring(0, item.Name.IndexOf(item.Name.Split('-')[item.Name.Split('-').Length - 1])-1);
                if (couplesTemplate.ContainsKey(nom))
                {
                    TemplatesWordFile.Add(new TripletTemplateWord()
                    {
                        NomModele = nom,
                        Inspection = couplesTemplate[nom].Inspection,
                        PageDeGarde = item.Name
                    }
                    );
                }
                
            }

            if(resetTemplatesSiVide)
            {
                if (TemplatesWordFile.Count == 0 && CanDoResetTemplates())
                {
                    // DoResetTemplates calls this method again without the flag, so the restore
                    // runs at most once.
                    DoResetTemplates();
                    // The nested refill has already reattached the preview handler.
                    return;
                }
            }
            if (MainViewModel.RapViewModel != null) {
                // Reattached only after the list and selection are settled.
                MainViewModel.MainWindow.Rapport.RapportApercu.ComboboxModele.SelectionChanged += MainViewModel.RapViewModel.ApercuViewModel.UpdateApercuFromCombobox;
            }
        }

        /// <summary>
        /// Only stores the chosen path; files are copied when the new template is confirmed.
        /// </summary>
        private void DoAjouterFichierTemplate(bool pagedegarde)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".docx"; // Default file extension
            dlg.Filter = MainViewModel.RmRapport.GetString("TemplateDocx") + "(.docx)|*.docx";

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                string filename = dlg.FileName;
                if (pagedegarde)
                {
                    UrlPageDeGardeNouveauModele = filename;
                }
                else
                {
                    UrlInspectionNouveauModele = filename;
                }
                
            }
        }

        private void DoAjouterNouveauTemplate()
        {
            // On doit rien avoir de null pour que ça marche
            if (!String.IsNullOrEmpty(NomNouveauModel) && !String.IsNullOrEmpty(UrlInspectionNouveauModele) && !String.IsNullOrEmpty(UrlPageDeGardeNouveauModele))
            {
                //On check si le nom est deja pris
                bool trouve = false;
                // Names are compared case-sensitively, while Windows file names are not.
                foreach (TripletTemplateWord template in TemplatesWordFile)
                {
                    if (template.NomModele == NomNouveauModel)
                        trouve = true;
                }
                if (trouve == true)
                {
                    MessageBox.Show(MainViewModel.MainWindow, MainViewModel.RmRapport.GetString("ErreurTemplateExisteDeja"));
                    return;
                }

                //On ajoute le nouveau modele en créant le fichier
                try
                {
                    // File.Copy without overwrite throws if the target exists; the catch then
                    // shows an error.
                    File.Copy(UrlInspectionNouveauModele, CheminTemplate + NomNouveauModel + "-Inspection.docx");
                    File.Copy(UrlPageDeGardeNouveauModele, CheminTemplate + NomNouveauModel + "-PageDeGarde.docx");
                    TemplatesWordFile.Add(new TripletTemplateWord()
                    {
                        NomModele = NomNouveauModel,
                        Inspection = NomNouveauModel + "-Inspection.docx",
                        PageDeGarde = NomNouveauModel + "-PageDeGarde.docx"
                    }
                    );
                    // On met à jour l'interface et on reset
                    
                    NomNouveauModel = null;
                    UrlInspectionNouveauModele = null;
                    UrlPageDeGardeNouveauModele = null;
                }
                catch(Exception e)
                {
                    MessageBox.Show(MainViewModel.MainWindow, MainViewModel.RmRapport.GetString("ErreurLorsAjoutTemplate"));
                    return;
                }

            }
        }

        private bool CanDoAjouterNouveauTemplate()
        {
            return (!String.IsNullOrEmpty(NomNouveauModel) && !String.IsNullOrEmpty(UrlInspectionNouveauModele) && !String.IsNullOrEmpty(UrlPageDeGardeNouveauModele));
        }

        /// <summary>
        /// Copies a folder tree; existing target files make CopyTo throw, because overwrite is
        /// false.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            // GetDirectories throws on a missing folder before the Exists check below can run.
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
    }
}
