/*
 * Backs an emissivity table window with two lists: a fixed list of reference materials with
 * localized names and value strings, and a personal list loaded from and saved to an XML file in
 * the application data directory. Opening the table creates one window bound to this object.
 * Adding, deleting or resetting personal entries changes the in-memory collection first, then
 * rewrites the whole XML file from it. Picking a row parses its value, averaging both ends of a
 * range such as "0,44-0,36", writes it into the emissivity field of the measurement view and
 * flashes that view's group box. The window reference is cleared on close, and the commands'
 * checks and the reopen path depend on that.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Media.Animation;

using WeldaTix.View;
using WeldaTix.View.ReleveView.OutilsView;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.StreamingViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using System.ComponentModel;
using System.Xml;
using System.Windows.Media;

namespace WeldaTix.ViewModel
{
    /// <summary>
    /// Exposes both collections and the commands for binding. The view model is set as the table
    /// window's DataContext when the window opens.
    /// </summary>
    class EmissiviteTableViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the resource manager for localized strings, the main window and the active
        /// child view. The table generator reads it through the MainViewModel property, so it must
        /// be set before any list is built.
        /// </summary>
        private MainViewModel mainViewModel;
        public MainViewModel MainViewModel
        {
            get { return mainViewModel; }
            set { mainViewModel = value; }
        }

        /// <summary>
        /// Built-in reference rows. They are rebuilt from resource strings on each window open and
        /// are never written to disk.
        /// </summary>
        private ObservableCollection<TableEmissiviteItem> listeEmissivitePermanante = new ObservableCollection<TableEmissiviteItem>();
        /// <summary>
        /// Rows entered by the user. Each one is tagged Etat "Perso", and this list alone is saved
        /// to the XML file.
        /// </summary>
        private ObservableCollection<TableEmissiviteItem> listeEmissivitePerso = new ObservableCollection<TableEmissiviteItem>();
        /// <summary>
        /// Path of the personal table file. It stays null if building the Uri throws, and the
        /// loader then skips reading.
        /// </summary>
        private Uri xmlEmissivityUserTable;
        public ObservableCollection<TableEmissiviteItem> ListeEmissivitePermanante
        {
            get { return listeEmissivitePermanante; }
        }

        public ObservableCollection<TableEmissiviteItem> ListeEmissivitePerso
        {
            get { return listeEmissivitePerso; }
        }

        private ICommand ouvrirTable;
        private ICommand ajouterElementTableEmissivite;
        private ICommand resetTableEmissivite;
        private ICommand deleteElementTableEmissivite;
        private ICommand validElementEmissivite;
        /// <summary>
        /// The one open table window, or null. DoOuvrirTable creates it only when null, closeTable
        /// clears it, and the Can/Do checks return false while it is null.
        /// </summary>
        private TableEmissiviteView tableEmissiviteView;

        /// <summary>
        /// The mainViewModel field is assigned first because generateListeEmissivitePermanante
        /// reads localized names through it.
        /// </summary>
        public EmissiviteTableViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
            listeEmissivitePerso = new ObservableCollection<TableEmissiviteItem>();
            try
            {
                // Any exception here is swallowed, which leaves xmlEmissivityUserTable null so the
                // personal list starts empty.
                xmlEmissivityUserTable = new Uri(App.DataDirectory
                            .LocalPath + "/xmlEmissivityUserTable.xml");
            }
            catch
            {
            }

            // The fixed list is built before the personal list. Both are filled at construction,
            // so bindings see data even before the window first opens.
            generateListeEmissivitePermanante();
            generateListeEmissivitePerso();
        }

        /// <summary>
        /// Accepts a single emissivity greater than 0 and at most 1, written with a comma or a dot.
        /// Ranges such as "0,2-0,4" are refused, so user entries are always single values. Text
        /// that starts with neither 0 nor 1, such as ".5", is also refused.
        /// </summary>
        private bool isEmisisiteValide(string emissivite)
        {

            // A leading 0 means the value must be a decimal fraction: "0" alone, "0," or "0,000"
            // fail.
            Regex regexInvalideParZero = new Regex(@"^0");
            if (regexInvalideParZero.IsMatch(emissivite))
            {
                // Requires a separator and at least one non-zero digit after it. "0,5" and "0.05"
                // pass, while "0,00" and "0,5a" fail.
                Regex regexZeroVirgule = new Regex(@"^0[\.,]{1}[0-9]*[1-9]+[0-9]*$");
                return regexZeroVirgule.IsMatch(emissivite);
            }
            // A leading 1 allows only exactly one. "1,5" and "12" fail here.
            Regex regexInvalideParUn = new Regex(@"^1");
            if (regexInvalideParUn.IsMatch(emissivite))
            {
                // A bare "1" is accepted without any separator.
                Regex regexUn = new Regex(@"^1$");
                if (regexUn.IsMatch(emissivite))
                {
                    return true;
                }
                // After the separator, only zeros may follow. "1,0", "1.000" and "1," pass, and
                // "1,01" fails.
                Regex regexUnvirgule = new Regex(@"^1{1}[\.,]{1}0*$");
                return regexUnvirgule.IsMatch(emissivite);
            }
            // Anything starting with another character, including the empty string, is refused.
            return false;

        }

        /// <summary>
        /// Accepts a material name of 1 to 50 characters. '.' does not match a newline, so an empty
        /// name or one broken across lines is rejected.
        /// </summary>
        private bool isMateriauValide(string materiau)
        {
            Regex regexInvalideParZero = new Regex(@"^.{1,50}$");
            return regexInvalideParZero.IsMatch(materiau);
        }

        /// <summary>
        /// Fills the personal list from the XML file. A missing file or a load failure leaves the
        /// list empty without an error. Each Item is checked again with the same validators used
        /// for typed input, and rows that fail are dropped. Because saving rewrites the file from
        /// the list, the next save removes those rows from the file as well.
        /// </summary>
        private void generateListeEmissivitePerso()
        {
            // The null check covers the case where the constructor failed to build the path.
            if (xmlEmissivityUserTable != null && File.Exists(xmlEmissivityUserTable.LocalPath))
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, the loader does not fetch external DTDs or entities that the
                // file refers to.
                xmlDocument.XmlResolver = null;
                XmlNodeList xmlNode = null;
                try
                {
                    xmlDocument.Load(xmlEmissivityUserTable.LocalPath);
                    // The absolute path "/Items/Item" matches the layout written by
                    // addListeItemXML. A file with another root produces no rows.
                    xmlNode = xmlDocument.DocumentElement.SelectNodes("/Items/Item");
                }
                catch
                {
                    return;
                }
                if (xmlNode != null)
                {
                    foreach (XmlNode node in xmlNode)
                    {
                        TableEmissiviteItem item = new TableEmissiviteItem();
                        // Each child is looked up more than once. A node with a missing or invalid
                        // Valeur or Materiau child is skipped silently rather than stopping the
                        // loop.
                        if (node != null &&
                            node.SelectSingleNode("Valeur") != null &&
                            node.SelectSingleNode("Materiau") != null &&
                            node.SelectSingleNode("Valeur").InnerText != null &&
                            isEmisisiteValide(node.SelectSingleNode("Valeur").InnerText) &&
                            node.SelectSingleNode("Materiau").InnerText != null &&
                            isMateriauValide(node.SelectSingleNode("Materiau").InnerText)
                            )
                        {
                            item.Valeur = node.SelectSingleNode("Valeur").InnerText;
                            item.Materiau = node.SelectSingleNode("Materiau").InnerText;
                            // Etat is not stored in the file, so it is restored here for every
                            // loaded row.
                            item.Etat = "Perso";
                            listeEmissivitePerso.Add(item);
                        }

                    }
                }




            }
        }

        /// <summary>
        /// Overwrites the whole personal table file from listeEmissivitePerso. It must be called
        /// after each change to the list, because nothing else persists it. An empty list still
        /// writes an empty Items root, which the loader reads back as zero rows.
        /// </summary>
        private void addListeItemXML()
        {
            // XmlWriter.Create truncates any existing file at this path, so the written content
            // always mirrors the current list.
            using (XmlWriter writer = XmlWriter.Create(xmlEmissivityUserTable.LocalPath))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Items");
                foreach (TableEmissiviteItem item in listeEmissivitePerso)
                {
                    // Materiau and Valeur are written as child elements under the names the loader
                    // selects. Etat is not written.
                    writer.WriteStartElement("Item");
                    writer.WriteElementString("Materiau", item.Materiau);
                    writer.WriteElementString("Valeur", item.Valeur);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();



            }
        }
        /// <summary>
        /// Appends the built-in reference rows in a fixed order, with names read from the RmReleve
        /// resources and values as comma-decimal strings. A value may be a single figure such as
        /// "0,16" or a range "a-b" such as "0,44-0,36". The row pickers average the two ends of a
        /// range. These rows do not go through isEmisisiteValide.
        /// </summary>
        private void generateListeEmissivitePermanante()
        {


            // Etat alternates by the count before each Add: the first row sees Count 0 and gets
            // "Pair", the second sees 1 and gets "Impair", and so on. Inserting or removing a row
            // here shifts the tag of every row after it.
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AcierInoxydable18_8"), Valeur = "0,16", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AcierInoxydable304"), Valeur = "0,44-0,36", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AcierInoxydable310"), Valeur = "0,90-0,97", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AlliagesNickelChromeFil"), Valeur = "0,65-0,79", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AlliagesNickelChrome"), Valeur = "0,64-0,76", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AlliagesNickelChromeRef"), Valeur = "0,95-0,98", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AlliagesNickelArgent"), Valeur = "0,14", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AluminiumPoli"), Valeur = "0,09", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AluminiumToleCom"), Valeur = "0,09", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AluminiumAnodiseChromeOxyde"), Valeur = "0,55", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AluminiumFaiblementOxyde"), Valeur = "0,10-0,20", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AluminiumFortementOxyde"), Valeur = "0,30-0,40", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("AluminiumAnodise"), Valeur = "0,97", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("Asphalte"), Valeur = "0,96", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("Beton"), Valeur = "0,92", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("Bois(chene)"), Valeur = "0,90", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("BriqueRouge"), Valeur = "0,93", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("BriqueRefractaire"), Valeur = "0,75", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("Calcimine"), Valeur = "0,90", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("Caoutchouc"), Valeur = "0,95", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("ChromePoli"), Valeur = "0,08-0,36", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("CuivreBrillant"), Valeur = "0,05", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("CuivreOxyde"), Valeur = "0,60-0,70", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("CuivreFortementOxyde"), Valeur = "0,78", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("CuivreLiquide"), Valeur = "0,16-0,13", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("Eau"), Valeur = "0,96", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("EmailBlanc"), Valeur = "0,90", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("EtainFerBlancCommercial"), Valeur = "0,07", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("EtainForteOxydation"), Valeur = "0,60", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("FerEtAcierFortementOxyde"), Valeur = "0,88", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("GraphiteNoirDeFumee"), Valeur = "0,95", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("LaitonBrillantPoli"), Valeur = "0,03", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("LaitonOxyde"), Valeur = "0,61-0,59", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("MagnesiumMagnesie"), Valeur = "0,55-0,20", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("MagnesiumMercure"), Valeur = "0,09-0,12", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("NickelPoliParAnodisation"), Valeur = "0,05", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("NickelElectrolyse"), Valeur = "0,01", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("NickelFilDeNickel"), Valeur = "0,09-0,19", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("NickelEnFeuilleOxyde"), Valeur = "0,37-0,48", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("NickelOxyde"), Valeur = "0,59-0,86", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("OrBrillant"), Valeur = "0,02", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("Peinture"), Valeur = "0,92-0,94", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("PlatreRevetementBrut"), Valeur = "0,91", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("PlatreCarreauPlatre"), Valeur = "0,87", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("PlombPur"), Valeur = "0,06-0,08", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("PlombFaiblementOxyde"), Valeur = "0,20-0,45", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("PVC"), Valeur = "0,93", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("TuileEnTerreCuite"), Valeur = "0,88", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("Verre(Surface)"), Valeur = "0,94", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("VerreRefractaire"), Valeur = "0,85-0,95", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("ZincOxydation"), Valeur = "0,01", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("ZincPlaqueDeFerGalvanise"), Valeur = "0,23", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
            listeEmissivitePermanante.Add(new TableEmissiviteItem { Materiau = MainViewModel.RmReleve.GetString("ZincPoudreDeZincOxyde"), Valeur = "0,28", Etat = (listeEmissivitePermanante.Count % 2) == 0 ? "Pair" : "Impair" });
        }
        /// <summary>
        /// Clears and rebuilds the fixed list so the material names are read again from the
        /// resource strings. The clear is needed because generateListeEmissivitePermanante only
        /// appends, and calling it alone would duplicate every row.
        /// </summary>
        public void RefreshListPermanante()
        {
            listeEmissivitePermanante.Clear();
            generateListeEmissivitePermanante();
        }

        /// <summary>
        /// Created on first read and then reused. It can always run. DoOuvrirTable does nothing if
        /// a window is already open.
        /// </summary>
        public ICommand OuvrirTable
        {
            get
            {
                if (ouvrirTable == null)
                {
                    ouvrirTable = new RelayCommand(() => DoOuvrirTable(), () => { return true; });
                }
                return ouvrirTable;
            }
        }

        /// <summary>
        /// Opens at most one non-modal table window. A second request while one is open does
        /// nothing.
        /// </summary>
        private void DoOuvrirTable()
        {
            if (tableEmissiviteView == null)
            {
                tableEmissiviteView = new TableEmissiviteView();
                // The fixed list is refreshed before the window is shown, so each opening shows
                // names from the current resource strings.
                RefreshListPermanante();
                tableEmissiviteView.Owner = mainViewModel.MainWindow;
                tableEmissiviteView.DataContext = this;
                // The double-click handler is attached to the window's own grid. Each new window
                // gets its own subscription, since the previous window is discarded on close.
                tableEmissiviteView.DataGridTableEmissivite.MouseDoubleClick += ChangeValueEmissivite_MouseDoubleClick;
                // closeTable nulls the window reference, so the next OuvrirTable builds a fresh
                // window.
                tableEmissiviteView.Closing += closeTable;
                this.tableEmissiviteView.Show();
            }
        }

        /// <summary>
        /// Created once and reused. It can always run, and the input is checked inside
        /// DoAjouterElementTableEmissivite.
        /// </summary>
        public ICommand AjouterElementTableEmissivite
        {
            get
            {
                if (ajouterElementTableEmissivite == null)
                {
                    ajouterElementTableEmissivite = new RelayCommand(() => DoAjouterElementTableEmissivite(), () => { return true; });
                }
                return ajouterElementTableEmissivite;
            }
        }
        /// <summary>
        /// Reads the two input boxes straight from the open window, so it relies on
        /// tableEmissiviteView being set. Valid input is added to the personal list and saved.
        /// Otherwise one message reports which field or fields are wrong, and the boxes keep their
        /// text.
        /// </summary>
        private void DoAjouterElementTableEmissivite()
        {

            string emissivite = tableEmissiviteView.AddEmissivite.Text;
            string materiau = tableEmissiviteView.AddMateriel.Text;
            // Typed values are stored exactly as entered. "0.5" keeps its dot, and the row pickers
            // treat it the same as "0,5".
            if (isEmisisiteValide(emissivite) && isMateriauValide(materiau))
            {
                this.ListeEmissivitePerso.Add(new TableEmissiviteItem {Materiau = materiau, Valeur = emissivite, Etat = "Perso"});
                tableEmissiviteView.AddEmissivite.Text = "";
                tableEmissiviteView.AddMateriel.Text = "";
                // The file is rewritten after the Add, so it includes the new row.
                addListeItemXML();
            }
            else if (!isEmisisiteValide(emissivite) && !isMateriauValide(materiau))
            {
                // Both fields are invalid, so both messages are joined into a single box.
                MessageBox.Show(MainViewModel.RmReleve.GetString("MatériauIncorrect") + " - " + MainViewModel.RmReleve.GetString("EmissivitéIncorrecte"));
            }
            else if(!isEmisisiteValide(emissivite))
            {
                // Only the emissivity is wrong in this case, because the combined case was handled
                // above.
                MessageBox.Show(MainViewModel.RmReleve.GetString("EmissivitéIncorrecte"));
            }
            else
            {
                // Reached only when the emissivity is valid, which leaves the material name as the
                // failing field.
                MessageBox.Show(MainViewModel.RmReleve.GetString("MatériauIncorrect"));
            }
            
        }
        
        /// <summary>
        /// Runs on the window's Closing event, including the Close issued by
        /// DoValidElementEmissivite. Clearing the reference makes the Can/Do methods return false
        /// and lets DoOuvrirTable create a new window.
        /// </summary>
        private void closeTable(object sender, CancelEventArgs e)
        {
            tableEmissiviteView = null;
        }

        /// <summary>
        /// Created once and reused. It is enabled only while the personal list has rows.
        /// </summary>
        public ICommand ResetTableEmissivite
        {
            get
            {
                if (resetTableEmissivite == null)
                {
                    resetTableEmissivite = new RelayCommand(() => DoResetTableEmissivite(), () => { return CanDoResetTableEmissivite(); });
                }
                return resetTableEmissivite;
            }
        }
        /// <summary>
        /// Double click method for change value emissivite grandeur physique.
        /// </summary>
        private void ChangeValueEmissivite_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click made with the left button on a grid with exactly one selected
            // row does anything.
            if (sender != null && e.LeftButton == MouseButtonState.Pressed)
            {
                DataGrid target = sender as DataGrid;
                if (target != null && target.SelectedItems != null && target.SelectedItems.Count == 1)
                {

                    //Récupère la ligne avec le double click
                    target.ItemContainerGenerator.ContainerFromItem(target.SelectedItem);

                    // The value is taken from the first selected cell of the window's own grid,
                    // and its Valeur string is read.
                    string valeurEmissiviteStr = ((TableEmissiviteItem)tableEmissiviteView.DataGridTableEmissivite.SelectedCells[0].Item).Valeur;
                    // The first part before '-' has its comma turned into a dot and is parsed in
                    // the invariant culture. For "0,44-0,36" that gives "0,44", then "0.44", then
                    // 0.44f. A single value such as "0,16" parses the same way.
                    float valeurEmissivite = float.Parse(valeurEmissiviteStr.Split('-')[0].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);

                    ImageIRViewModel popMdiActive = null;
                    VideoIRViewModel popVideoActive = null;
                    StreamingPlayerViewModel popStreamActive = null;

                    // Type 0, 1 and 2 pick image, video or stream; with no window open, or any other
                    // Type, all three stay null and only the highlight animation below runs.
                    if (mainViewModel.RelViewModel.MdiChildActive?.Type == MdiChildViewModel._IMAGENUMIR)
                    {
                        popMdiActive = mainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;

                    }
                    else if (mainViewModel.RelViewModel.MdiChildActive?.Type == MdiChildViewModel._VIDEO)
                    {
                        popVideoActive = mainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel;
                    }
                    else if (mainViewModel.RelViewModel.MdiChildActive?.Type == MdiChildViewModel._VIDEOSTREAMING)
                    {
                        popStreamActive = mainViewModel.RelViewModel.MdiChildActive as StreamingPlayerViewModel;
                    }

                    // The emissivity field is written only when an image, video or stream view is
                    // active. The highlight animation below runs in every case.
                    if (popMdiActive != null || popVideoActive != null || popStreamActive != null)
                    {
                        //Si la donnée de la ligne est au format 0.xx-0.xx prend la moyenne.
                        if (valeurEmissiviteStr.Split('-').Length > 1)
                        {
                            // The second end of the range is parsed the same way. For "0,44-0,36",
                            // 0.44 and 0.36 average to about 0.40.
                            float valeurEmissivite2 = float.Parse(valeurEmissiviteStr.Split('-')[1].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);

                            // float.ToString uses the current culture, so the decimal separator in
                            // the field follows the user's settings.
                            this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampEmissivite.Text = ((valeurEmissivite + valeurEmissivite2) / 2).ToString();
                        }
                        else
                        {
                            this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampEmissivite.Text = valeurEmissivite.ToString();
                        }
                        // Setting Text alone does not update the bound source, so the binding is
                        // pushed explicitly after the text changes.
                        this.MainViewModel.DoUpdateSourceBinding(this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampEmissivite);
                    }


                    // Fades the group box background from the From colour to the To colour over
                    // two seconds to show that the field was set.
                    ColorAnimation animation = new ColorAnimation
                    {
                        To = (Color)ColorConverter.ConvertFromString("#f8fafc"),
                        From = (Color)ColorConverter.ConvertFromString("#ffdfb1"),
                        Duration = TimeSpan.FromSeconds(2)
                    };
                    // BeginAnimation on the brush's Color replaces any animation still running, so
                    // repeated picks restart the fade.
                    mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.GroupBox.Background.BeginAnimation(
                        SolidColorBrush.ColorProperty, animation);
                }
            }

        }

        /// <summary>
        /// Created once and reused. It takes the grid as its parameter, so its checks use that
        /// grid's selection count and the table window's selected cell.
        /// </summary>
        public ICommand ValidElementEmissivite
        {
            get
            {
                if (validElementEmissivite == null)
                {
                    validElementEmissivite = new RelayCommand1Parameter((param) => DoValidElementEmissivite(param), (param) => { return CanDoValidElementEmissivite(param); });
                }
                return validElementEmissivite;
            }
        }

        /// <summary>
        /// True only while the window is open and the passed grid has exactly one selected row
        /// whose first selected cell carries an item. It repeats the guard in
        /// DoValidElementEmissivite.
        /// </summary>
        private bool CanDoValidElementEmissivite(object param)
        {
            DataGrid dataGrid = param as DataGrid;
            if (tableEmissiviteView != null && dataGrid != null && dataGrid.SelectedItems != null)
            {
                if (dataGrid.SelectedItems.Count == 1)
                {
                    if (tableEmissiviteView.DataGridTableEmissivite.SelectedCells[0].Item != null)
                    {

                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Applies the selected row's emissivity in the same way as the double-click, then closes
        /// the table. Unlike the double-click, it writes the field only when the active child is an
        /// ImageIRViewModel. For any other view, it still animates and closes.
        /// </summary>
        private void DoValidElementEmissivite(object param)
        {
            DataGrid dataGrid = param as DataGrid;
            if (tableEmissiviteView != null && dataGrid != null && dataGrid.SelectedItems != null)
            {
                if (dataGrid.SelectedItems.Count == 1)
                {
                    if (tableEmissiviteView.DataGridTableEmissivite.SelectedCells[0].Item != null)
                    {
                        //Récupère la ligne sélectionnée
                        dataGrid.ItemContainerGenerator.ContainerFromItem(dataGrid.SelectedItem);

                        // The value is parsed the same way as on double-click: the first part of a
                        // range becomes the base, and the second part is averaged in when present.
                        string valeurEmissiviteStr = ((TableEmissiviteItem)tableEmissiviteView.DataGridTableEmissivite.SelectedCells[0].Item).Valeur;
                        float valeurEmissivite = float.Parse(valeurEmissiviteStr.Split('-')[0].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                        //Si la donnée de la ligne est au format 0.xx-0.xx prend la moyenne.
                        if (mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel)
                        {
                            if (valeurEmissiviteStr.Split('-').Length > 1)
                            {
                                float valeurEmissivite2 = float.Parse(valeurEmissiviteStr.Split('-')[1].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);

                                // For a range, the text is set to the mean of both ends, formatted
                                // with the current culture.
                                this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampEmissivite.Text = ((valeurEmissivite + valeurEmissivite2) / 2).ToString();
                            }
                            else
                            {
                                this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampEmissivite.Text = valeurEmissivite.ToString();
                            }
                            // Pushes the new text to the bound source, as the double-click path
                            // does.
                            this.MainViewModel.DoUpdateSourceBinding(this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.ChampEmissivite);
                        }

                        // This is the same two-second highlight used by the double-click handler.
                        ColorAnimation animation = new ColorAnimation
                        {
                            To = (Color)ColorConverter.ConvertFromString("#f8fafc"),
                            From = (Color)ColorConverter.ConvertFromString("#ffdfb1"),
                            Duration = TimeSpan.FromSeconds(2)
                        };
                        mainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.GroupBox.Background.BeginAnimation(
                            SolidColorBrush.ColorProperty, animation);
                        // Close comes last because it raises Closing, and closeTable then sets
                        // tableEmissiviteView to null. Any use of the field after this line would
                        // find it null.
                        tableEmissiviteView.Close();
                    }
                }
            }


        }

        /// <summary>
        /// Created once and reused. It takes the grid as its parameter.
        /// </summary>
        public ICommand DeleteElementTableEmissivite
        {
            get
            {
                if (deleteElementTableEmissivite == null)
                {
                    deleteElementTableEmissivite = new RelayCommand1Parameter((param) => DoDeleteElementTableEmissivite(param), (param) => { return CanDoDeleteElementTableEmissivite(param); });
                }
                return deleteElementTableEmissivite;
            }
        }
        /// <summary>
        /// Enabled only for a single selected row that belongs to the personal list. Rows from the
        /// fixed list fail the Contains test, so reference entries cannot be deleted.
        /// </summary>
        private bool CanDoDeleteElementTableEmissivite(object param)
        {
            DataGrid dataGrid = param as DataGrid;
            if (tableEmissiviteView != null && dataGrid != null && dataGrid.SelectedItems != null && ListeEmissivitePerso.Count != 0)
            {
                if (dataGrid.SelectedItems.Count == 1)
                {
                    if (tableEmissiviteView.DataGridTableEmissivite.SelectedCells[0].Item != null)
                    {
                        // The cast assumes every grid row is a TableEmissiviteItem, which holds
                        // for both lists.
                        TableEmissiviteItem tableEmissiviteItem = ((TableEmissiviteItem)tableEmissiviteView.DataGridTableEmissivite.SelectedCells[0].Item);
                        // Contains uses the collection's equality on the item, and the same check
                        // is repeated before removal.
                        if (ListeEmissivitePerso.Contains(tableEmissiviteItem))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Removes the selected personal row after the same checks as the CanDo method, then
        /// rewrites the file without it.
        /// </summary>
        private void DoDeleteElementTableEmissivite(object param)
        {
            DataGrid dataGrid = param as DataGrid;
            if (tableEmissiviteView != null && dataGrid != null && dataGrid.SelectedItems != null && ListeEmissivitePerso.Count != 0)
            {
                if (dataGrid.SelectedItems.Count == 1)
                {
                    if (tableEmissiviteView.DataGridTableEmissivite.SelectedCells[0].Item != null)
                    {
                        TableEmissiviteItem tableEmissiviteItem = ((TableEmissiviteItem)tableEmissiviteView.DataGridTableEmissivite.SelectedCells[0].Item);
                        if (ListeEmissivitePerso.Contains(tableEmissiviteItem))
                        {
                            // Removing it from the bound collection takes the row out of the grid
                            // at once.
                            ListeEmissivitePerso.Remove(tableEmissiviteItem);
                            // The file is saved after the Remove, so the deleted row is gone from
                            // it too.
                            addListeItemXML();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears every personal row only after a Yes in a warning dialog owned by the table
        /// window. It does nothing if the window is closed.
        /// </summary>
        private void DoResetTableEmissivite()
        {
            if (tableEmissiviteView != null)
            {
                // Passing the table window as owner keeps the confirmation dialog in front of that
                // window.
                if (MessageBox.Show(tableEmissiviteView, mainViewModel.RmReleve.GetString("AvertissementRAZTableEmissivite"),
                           mainViewModel.RmReleve.GetString("DemandeDeConfirmation"), MessageBoxButton.YesNo,
                           MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // Only personal rows are cleared. The fixed list is untouched.
                    ListeEmissivitePerso.Clear();
                    // Writes a file with an empty Items root, so the next load starts with no
                    // personal rows.
                    addListeItemXML();
                }
            }
        }

        /// <summary>
        /// It turns true as soon as one personal row exists, whether loaded from the file or added
        /// by the user.
        /// </summary>
        private bool CanDoResetTableEmissivite()
        {
            return ListeEmissivitePerso.Count > 0;
        }
    }
}
