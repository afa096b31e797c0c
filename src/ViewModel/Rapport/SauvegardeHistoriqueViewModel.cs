/*
 * Keeps a short history of saved report paths. The history is loaded from HistoriqueSauvegarde.xml
 * in the application data directory when the view model is constructed, and written back when the
 * main window closes. The collection moves a repeated path instead of duplicating it and keeps at
 * most six entries. Opening an entry passes the ribbon's selected value, as a URI, to the report
 * opener.
 */
using WeldaTix.Model.Rapport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml.Serialization;

namespace WeldaTix.ViewModel.Rapport

{
    class SauvegardeHistoriqueViewModel : ViewModelBase
    {
        private MainViewModel mainViewModel;
        private ICommand ouvrir;

        private ObservableNoDoublonWithRemplacementCollection<string> historiqueSauvegardes = new ObservableNoDoublonWithRemplacementCollection<string>();

        public MainViewModel MainViewModel { get { return mainViewModel; } }

        public ObservableNoDoublonWithRemplacementCollection<string> HistoriqueSauvegardes
        {
            get { return historiqueSauvegardes; }
        }

        public ICommand Ouvrir
        {
            get
            {
                if (ouvrir == null)
                {
                    ouvrir = new RelayCommand(() => this.DoOuvrir(), () => true);
                }
                return ouvrir;
            }
        }

        public SauvegardeHistoriqueViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
            initialiserHistoriqueSauvegardes();
            // Saving is tied to the window's Closing event, so the history is written only at
            // shutdown.
            mainViewModel.MainWindow.Closing += new CancelEventHandler(MainWindows_Closing);
        }

        private void initialiserHistoriqueSauvegardes()
        {
            ObservableNoDoublonWithRemplacementCollection<string> nouvelleListe = new ObservableNoDoublonWithRemplacementCollection<string>();
            XmlSerializer serializer = new XmlSerializer(typeof(ObservableNoDoublonWithRemplacementCollection<string>));

            try
            {
                // XmlSerializer fills the collection through Add, so the no-duplicate and size
                // rules also apply while loading. Any failure, such as a missing file, is
                // swallowed and leaves the history empty.
                using (StreamReader fileReader = new StreamReader(App.DataDirectory.LocalPath + "HistoriqueSauvegarde.xml"))
                {
                    nouvelleListe = serializer.Deserialize(fileReader) as ObservableNoDoublonWithRemplacementCollection<string>;
                }

                historiqueSauvegardes = nouvelleListe;
            }
            catch { }
        }


        private void sauvegarderHistoriqueSauvegardes()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ObservableNoDoublonWithRemplacementCollection<string>));
            try
            {
                // Write errors are ignored, so a failed save drops this session's history changes.
                using (StreamWriter fileWriter = new StreamWriter(App.DataDirectory.LocalPath + "HistoriqueSauvegarde.xml"))
                    serializer.Serialize(fileWriter, historiqueSauvegardes);
            }
            catch { }
        }

        private void MainWindows_Closing(object sender, CancelEventArgs e)
        {
            sauvegarderHistoriqueSauvegardes();
        }

        private void DoOuvrir()
        {
            // The path is read from the ribbon control's SelectedValue, not from a command
            // parameter, and it must parse as a URI.
            this.MainViewModel.RapViewModel.OpenSaveRapViewModel.OpenRapport(new Uri(mainViewModel.MainWindow.Rubban.SauvegardeHistorique.SelectedValue.ToString()));
        }
    }

    public class ObservableNoDoublonWithRemplacementCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// An equal item already present is removed first, then the index is clamped to the
        /// shortened list. Example: with [a, b, c], Add(a) calls InsertItem(3, a); removing a
        /// leaves [b, c], index 3 becomes 2, and the result is [b, c, a]. A seventh item is then
        /// dropped at index 6, so Count stays at most six.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            if (this.Contains(item)) // remplace l'item s'il existe déjà dans la collection
            {
                this.Remove(item);
                if (index > this.Count)
                    index = this.Count;
            }
            base.InsertItem(index, item); //insert du nouvel item

            if (this.Count == 7) // on supprime le dernier item de la collection si elle a atteint la taille de 7 suite à l'insertion de l'item
            {
                this.RemoveAt(6);
            }
        }

        /// <summary>
        /// An assignment is ignored when the item already sits at another index, so no duplicate
        /// appears; setting an item at its own index, or setting a new item, goes through.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            int i = IndexOf(item);
            if (i >= 0 && i != index) return;
            base.SetItem(index, item);
        }
    }
}
