/*
 * Drives the inspection report screen with four commands: step to the previous or next inspection,
 * add a graph for the shape chosen in a combo box, and remove a graph through the image that
 * displays it. It also passes table-selector changes on to the active inspection. All state lives
 * in the shared MainViewModel. RapViewModel holds the inspection list and the active inspection.
 * MainWindow.Rapport.RapportAnalyse holds the controls that are read or adjusted after each
 * action. Each command is created on first access and cached, so every binding gets the same
 * instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace WeldaTix.ViewModel
{
    internal class GestionInspectionViewModel : ViewModelBase
    {
        MainViewModel mainViewModel;
        ICommand previousInspection;
        ICommand nextInspection;
        private ICommand addSelectedForme;
        private ICommand removeSelectedForme;

        public MainViewModel MainViewModel { get => mainViewModel; }
        public ICommand PreviousInspection
        {
            get
            {
                if(previousInspection == null)
                {
                    previousInspection = new RelayCommand(() => DoPreviousInspection(), () => CanDoPreviousInspection());
                }
                return previousInspection;
            }
        }
        public ICommand NextInspection
        {
            get
            {
                if (nextInspection == null)
                {
                    nextInspection = new RelayCommand(() => DoNextInspection(), () => CanDoNextInspection());
                }
                return nextInspection;
            }
        }

        public ICommand AddSelectedForme
        {
            get
            {
                if (addSelectedForme == null)
                {
                    addSelectedForme = new RelayCommand(() => DoAddSelectedForme(), () => CanDoAddSelectedForme());
                }
                return addSelectedForme;
            }
        }

        public ICommand RemoveSelectedForme
        {
            get
            {
                if (removeSelectedForme == null)
                {
                    // Always executable; the command parameter is expected to be the Image whose
                    // DataContext is the shape to remove.
                    removeSelectedForme = new RelayCommand1Parameter((parameter) => DoRemoveSelectedForme(parameter), (parameter) => true);
                }
                return removeSelectedForme;
            }
        }

        /// <summary>
        /// The main window's report view must already be built here, because its table combo box is
        /// subscribed to; the subscription is not removed in this class, so the combo box keeps
        /// this object alive.
        /// </summary>
        public GestionInspectionViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
            this.mainViewModel.MainWindow.Rapport.RapportAnalyse.comboBoxTableau.SelectionChanged += ChangeTableau;
        }

        private void ChangeTableau(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while no inspection is active; otherwise the sender and event arguments are
            // handed on unchanged.
            if(sender is ComboBox && this.mainViewModel.RapViewModel.InspectionActive != null)
            {
                this.mainViewModel.RapViewModel.InspectionActive.ChangeTableau(sender, e);
            }
        }

        private void DoRemoveSelectedForme(object parameter)
        {
            // The hard cast throws if the parameter is not an Image; a DataContext of any other
            // type yields null and no graph is removed.
            WeldaTix.ViewModel.Releve.FormesViewModel.FormeViewModel selectedForme = ((System.Windows.Controls.Image)parameter).DataContext as WeldaTix.ViewModel.Releve.FormesViewModel.FormeViewModel;
            if(selectedForme != null)
            {
                this.mainViewModel.RapViewModel.InspectionActive.RemoveGraphe(selectedForme);
            }
        }

        private bool CanDoAddSelectedForme()
        {
            // Runs on every CanExecute query, so a new converter is built each time. It receives
            // the image's shape list and the graphs already added, and the command is enabled only
            // when it returns a non-empty ObservableCollection.
            WeldaTix.ViewModel.Converter.ListeFormesConverter convert = new WeldaTix.ViewModel.Converter.ListeFormesConverter();
            if(this.mainViewModel.RapViewModel.InspectionActive != null)
            {
                System.Collections.ObjectModel.ObservableCollection<WeldaTix.ViewModel.Releve.FormesViewModel.FormeViewModel> result = convert.Convert(new object[] { this.mainViewModel.RapViewModel.InspectionActive.ImageIRViewModel.ListeFormeViewModel, this.mainViewModel.RapViewModel.InspectionActive.Graphes }
                , null, null, null) as System.Collections.ObjectModel.ObservableCollection<WeldaTix.ViewModel.Releve.FormesViewModel.FormeViewModel>;
                if(result != null && result.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
        
        private void DoAddSelectedForme()
        {
            WeldaTix.ViewModel.Releve.FormesViewModel.FormeViewModel selecteedGraphique = this.mainViewModel.MainWindow.Rapport.RapportAnalyse.ComboboxGraphiques.SelectedItem as WeldaTix.ViewModel.Releve.FormesViewModel.FormeViewModel;
            if(selecteedGraphique != null)
            {
                // A shape with no graph model gets one generated before it is handed to AddGraphe.
                if(selecteedGraphique.ModelGraphiqueForme == null)
                {
                    selecteedGraphique.GenerateGrapheModel(true);
                }
                this.mainViewModel.RapViewModel.InspectionActive.AddGraphe(selecteedGraphique);
                // The graph strip is moved to its right end after each addition.
                this.mainViewModel.MainWindow.Rapport.RapportAnalyse.scroolGraphesInspection.ScrollToRightEnd();
            }
            
        }

        private bool CanDoPreviousInspection()
        {
            // Enabled from index 1 upward: at index 0 the test gives -1 and fails. With no active
            // inspection it is disabled.
            if (this.mainViewModel.RapViewModel.InspectionActive != null && this.mainViewModel.RapViewModel.ListeInspectionViewModel.IndexOf(this.mainViewModel.RapViewModel.InspectionActive) - 1 >= 0 )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void DoPreviousInspection()
        {
            this.mainViewModel.RapViewModel.InspectionActive = this.mainViewModel.RapViewModel.ListeInspectionViewModel[this.mainViewModel.RapViewModel.ListeInspectionViewModel.IndexOf(this.mainViewModel.RapViewModel.InspectionActive) - 1];
            // After switching, the graph combo box is reset to its first entry.
            this.mainViewModel.MainWindow.Rapport.RapportAnalyse.ComboboxGraphiques.SelectedIndex = 0;
        }

        private bool CanDoNextInspection()
        {
            // Enabled while a later inspection exists: with 5 inspections, index 3 gives 4 <= 4
            // (enabled) and index 4 gives 5 <= 4 (disabled).
            if(this.mainViewModel.RapViewModel.InspectionActive != null && this.mainViewModel.RapViewModel.ListeInspectionViewModel.IndexOf(this.mainViewModel.RapViewModel.InspectionActive) +1 <= this.mainViewModel.RapViewModel.ListeInspectionViewModel.Count - 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void DoNextInspection()
        {
            // Depends on CanDoNextInspection having passed; at the last index the list indexer
            // would throw.
            this.mainViewModel.RapViewModel.InspectionActive = this.mainViewModel.RapViewModel.ListeInspectionViewModel[this.mainViewModel.RapViewModel.ListeInspectionViewModel.IndexOf(this.mainViewModel.RapViewModel.InspectionActive) + 1];
            this.mainViewModel.MainWindow.Rapport.RapportAnalyse.ComboboxGraphiques.SelectedIndex = 0;
        }
    }
}
