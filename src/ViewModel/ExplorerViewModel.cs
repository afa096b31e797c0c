/*
 * Drives a folder-browsing panel that lists the subfolders and infrared image and video files of
 * one directory as clickable views inside a StackPanel of either the Releve view or the Rapport
 * view, chosen by the TypeExplorer given at construction. Setting UrlParcourir to a new path
 * triggers a rebuild: the folder dialog command, the folder buttons and the constructor all go
 * through that setter, which clears the panel and refills it. Each folder button carries its full
 * path in its text block's Tag, and each thumbnail carries its file path in the image's Tag. The
 * click handlers read those Tags back to navigate, open a file or start a drag. Folder and file
 * listing swallow enumeration errors, so an unreadable folder simply shows fewer entries.
 */
using WeldaTix.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WeldaTix.Model;
using WeldaTix.Model.Images;
using WeldaTix.Model.Video;
using WeldaTix.View;
using WeldaTix.View.ReleveView;
using WeldaTix.ViewModel.Converter;
using Cursors = System.Windows.Input.Cursors;

namespace WeldaTix.ViewModel
{
    /// <summary>
    /// One instance serves one panel, because typeExplorer is only set in the constructor, so the
    /// Releve and Rapport explorers each need their own instance.
    /// </summary>
    class ExplorerViewModel : ViewModelBase
    {
        /// <summary>
        /// Read at every load and click to reach the target panel, the palette, localized strings
        /// and the Releve and Rapport view models, so it must be set before the first path is
        /// assigned.
        /// </summary>
        private MainViewModel mainViewModel;
        private String urlParcourir;
        private ICommand parcourir;
        /// <summary>
        /// Selects which panel is filled and which behaviours apply: double-click opening and video
        /// thumbnails only for ExplorerReleve, and the selection border and resource-tab
        /// notification only for ExplorerRapport.
        /// </summary>
        private TypeExplorer typeExplorer;

        public MainViewModel MainViewModel
        {
            get { return mainViewModel; }
            set { mainViewModel = value; }
        }

        public ICommand Parcourir { get {
                // Created on the first read and then reused, so every binding gets the same
                // command object, and its can-execute always returns true.
                if (parcourir == null)
                {
                    parcourir = new RelayCommand(() => DoParcourir(), () => true);
                }
                return parcourir;
            } }

        public string UrlParcourir { 
            get => urlParcourir; 
            set { 
                // A null current value always counts as a change, which lets the constructor's
                // first assignment trigger a load. Assigning the same path again does nothing, so
                // it cannot be used to refresh the listing.
                if(urlParcourir == null || !urlParcourir.Equals(value))
                {
                    urlParcourir = value;
                    // The panel is rebuilt synchronously before listeners are notified, so a
                    // folder with many files blocks the caller until every thumbnail has loaded.
                    loadImagesExplorer();
                    OnPropertyChanged("UrlParcourir");
                }  
            } 
        }

        public ExplorerViewModel(MainViewModel mainViewModel, TypeExplorer typeBandeau)
        {
            // Both fields must be assigned before UrlParcourir, because the setter immediately
            // calls loadImagesExplorer, which dereferences them.
            this.mainViewModel = mainViewModel;
            typeExplorer = typeBandeau;
            // Starts in the user's profile folder, and this first assignment performs the initial
            // load.
            UrlParcourir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }

        private void DoParcourir()
        { 
            System.Windows.Forms.FolderBrowserDialog selectFolder = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens on the folder currently listed.
            selectFolder.SelectedPath = UrlParcourir;

            // The DialogResult is compared by its name, so only OK changes the folder; Cancel or
            // closing the dialog keeps the current listing.
            if (selectFolder.ShowDialog().ToString() == "OK")
            {               
                UrlParcourir = selectFolder.SelectedPath;
            }               
        }

        private void doParcourirSousDossier(object sender, MouseButtonEventArgs e)
        {
            // Any sender that is not a folder button is ignored.
            DossierExplorerReleveView parcourirBoutton = sender as DossierExplorerReleveView;
            if (parcourirBoutton != null)
            {
                // The Tag holds the full path set in loadImagesExplorer, either a subfolder or the
                // parent for the '..' button, so clicking navigates there through the setter.
                this.UrlParcourir = parcourirBoutton.textBlock.Tag.ToString();
            }
        }

        /// <summary>
        /// Attached to every image and video thumbnail; the image's Tag holds the file's full path.
        /// </summary>
        public void doDragImageExplorer(object sender, MouseButtonEventArgs e)
        {
            if (sender is Image)
            {
                Image img = (Image)sender;

                // A double click opens the file only in the Releve explorer. In the Rapport
                // explorer every press starts a drag instead, and in the Releve explorer the first
                // press of a double click, with ClickCount 1, has already started one.
                if (e.ClickCount == 2 && this.typeExplorer==TypeExplorer.ExplorerReleve)
                {
                    //Fenetre d'agrandissement de l'image
                    this.mainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenFile(new Uri(img.Tag.ToString()), false, null);
                }
                else
                {
                    // The drag carries a file drop list with one path, offered as a copy, so any
                    // drop target that accepts files can receive it.
                    StringCollection files = new StringCollection();
                    files.Add(img.Tag.ToString());

                    // DragDrop.DoDragDrop blocks until the drop finishes or is cancelled, so this
                    // handler returns only after the drag ends.
                    DataObject data = new DataObject();
                    data.SetFileDropList(files);

                    //Drag and drop
                    DragDrop.DoDragDrop(img, data, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// Runs each time the visual-image tooltip opens and caps the tooltip to the thumbnail's
        /// current rendered size, so the preview is never drawn larger than the thumbnail it
        /// belongs to.
        /// </summary>
        private void WhenToolTipImageOpens(object sender, RoutedEventArgs e)
        {
            Image img = sender as Image;
            FrameworkElement tt = img.ToolTip as FrameworkElement;

            tt.MaxHeight = img.ActualHeight;
            tt.MaxWidth = img.ActualWidth;
        }

        /// <summary>
        /// Used only when no visual image could be loaded. It rereads the same resource key each
        /// time the tooltip opens, replacing the text set when the panel was built.
        /// </summary>
        private void whenToolTipTextBoxOpens(object sender, RoutedEventArgs e)
        {
            Image img = sender as Image;
            ToolTip toolTip = img.ToolTip as ToolTip;

            TextBlock tb = toolTip.Content as TextBlock;
            tb.Text = this.MainViewModel.RmReleve.GetString("PasDimageReelle");
        }

        /// <summary>
        /// Rebuilds the panel in a fixed order: the '..' button, then the subfolder buttons, then
        /// one view per recognised file in the order ListerFichiers returns them.
        /// </summary>
        private void loadImagesExplorer()
        {
            // Clearing first makes each path change replace the previous listing instead of
            // appending to it.
            if (this.typeExplorer == TypeExplorer.ExplorerReleve)
            {
                this.mainViewModel.MainWindow.Releve.ExporerReleveView.spExplorer.Children.Clear();
            }
            else
            {
                this.mainViewModel.MainWindow.Rapport.RapportRessources.spExplorer.Children.Clear();
            }

            List<DirectoryInfo> sousDossiers = this.ListerSousDossiers(this.UrlParcourir);
            List<FileInfo> fichiers = ListerFichiers(this.UrlParcourir);

            // Only the video thumbnails use this, rendered with the steel palette and with no
            // isotherm; image thumbnails are loaded without it.
            PaletteInfo infopalette = new PaletteInfo
            {
                palettes = this.mainViewModel.Palette,
                isothermeMax = null,
                isothermeMin = null,
                isothermeOpacity = null,
                paletteCouleur = e_Palette.PALETTE_STEEL,
                isothermeColor = new Couleur { A = 0, R = 0, G = 0, B = 0 },
                paletteUtilise = this.mainViewModel.Palette.PaletteAcierColorList
            };
            

            DirectoryInfo d = new DirectoryInfo(this.UrlParcourir);

            // A drive root has no parent, so no '..' button appears there.
            if (d.Parent != null)
            {
                //Parcourir dossier supérieur
                DossierExplorerReleveView parcourirBoutton = new DossierExplorerReleveView();
                parcourirBoutton.textBlock.Text = "..";
                parcourirBoutton.textBlock.Tag = d.Parent.FullName;

                parcourirBoutton.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(doParcourirSousDossier);

                // The swapped triangles set the '..' button apart from ordinary folder buttons.
                parcourirBoutton.triangle1.Visibility = Visibility.Hidden;
                parcourirBoutton.triangle2.Visibility = Visibility.Visible;

                if (this.typeExplorer == TypeExplorer.ExplorerReleve)
                {
                    this.mainViewModel.MainWindow.Releve.ExporerReleveView.spExplorer.Children.Add(parcourirBoutton);
                }
                else
                {
                    this.mainViewModel.MainWindow.Rapport.RapportRessources.spExplorer.Children.Add(parcourirBoutton);
                }
            }


            // Hidden, system and dot-prefixed folders were already removed by ListerSousDossiers.
            foreach (DirectoryInfo dfi in sousDossiers) 
            {
                //Parcourir sous dossier
                DossierExplorerReleveView dossierBoutton = new DossierExplorerReleveView();
                dossierBoutton.textBlock.Text = dfi.Name;
                dossierBoutton.textBlock.Tag = dfi.FullName;
                dossierBoutton.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(doParcourirSousDossier);

                if (this.typeExplorer == TypeExplorer.ExplorerReleve)
                {
                    this.mainViewModel.MainWindow.Releve.ExporerReleveView.spExplorer.Children.Add(dossierBoutton);
                }
                else
                {
                    this.mainViewModel.MainWindow.Rapport.RapportRessources.spExplorer.Children.Add(dossierBoutton);
                }
            }

            // The wait cursor covers only the file loop, and the finally block restores it even if
            // loading a thumbnail throws outside the inner catches.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                foreach (FileInfo f in fichiers)
                {
                    Uri ImageUri = new Uri(f.FullName);

                    // Files that are neither IR images nor, in the Releve explorer, IR videos get
                    // no view at all.
                    if (ImageIR.IsImageIRFile(ImageUri))
                    {
                        //Charger l'image dans l'explorateur
                        BitmapImage bitmapImage = new BitmapImage();
                        BitmapImage bitmapImageNum = new BitmapImage();
                        bool imageNumeriqueChargee = true;

                        try
                        {
                            //Charger l'imagette
                            bitmapImage = ImageModel.LoadImage(f.FullName, true);
                        }
                        catch
                        {
                            // A file whose thumbnail cannot be loaded is left out of the panel
                            // entirely.
                            continue;
                        }

                        try
                        {
                            // The companion visual image is optional: if it fails to load, the
                            // flag switches the tooltip to a text message instead of skipping the
                            // file.
                            bitmapImageNum = ImageModel.LoadImage(GestionImageEtVideoViewModel.GetLocalPathImageNum(ImageUri, f.Extension), true);
                        }
                        catch
                        {
                            imageNumeriqueChargee = false;
                        }

                        ImageExplorerReleveView fullImagePreview = new ImageExplorerReleveView();
                        fullImagePreview.explorerImg.Source = bitmapImage;
                        fullImagePreview.explorerImg.Tag = f.FullName;
                        fullImagePreview.explorerLabel.Text = System.IO.Path.GetFileName(bitmapImage.UriSource.LocalPath);

                        // A speaker icon marks images that have an attached wave file.
                        if (ImageIR.ImageIRFileHasWaveFile(ImageUri))
                        {
                            fullImagePreview.SpeakerImage.Visibility = Visibility.Visible;
                        }

                        //Tooltip
                        ToolTip toolTip = new ToolTip();

                        if (imageNumeriqueChargee)
                        {
                            Image img = new Image();
                            img.Source = bitmapImageNum;

                            toolTip.Content = img;

                            fullImagePreview.explorerImg.ToolTip = toolTip;
                            fullImagePreview.explorerImg.ToolTipOpening += new ToolTipEventHandler(this.WhenToolTipImageOpens);
                        }
                        else
                        {
                            TextBlock tb = new TextBlock();
                            tb.Text = this.MainViewModel.RmReleve.GetString("PasDimageReelle");

                            toolTip.Content = tb;

                            fullImagePreview.explorerImg.ToolTip = toolTip;
                            fullImagePreview.explorerImg.ToolTipOpening += new ToolTipEventHandler(this.whenToolTipTextBoxOpens);
                        }

                        // Every image thumbnail, in both explorers, gets the drag and double-click
                        // handler.
                        fullImagePreview.explorerImg.MouseLeftButtonDown += new MouseButtonEventHandler(doDragImageExplorer);

                        //Selection couleur de l'image dans l'explorateur
                        if (typeExplorer == TypeExplorer.ExplorerRapport)
                        {
                            // In the report explorer, the border colour compares the report's selected
                            // path with this file's path. The converter parameter keeps this item's
                            // own path for that comparison.
                            // Through MainViewModel: the first load runs before its RapViewModel is set.
                            Binding bindingBackground = new Binding("RapViewModel.ExplorerSelectedPath");
                            bindingBackground.Source = this.mainViewModel;
                            bindingBackground.Mode = BindingMode.OneWay;
                            bindingBackground.ConverterParameter = f.FullName;
                            bindingBackground.Converter = new StringCompareToBrushConverter();

                            fullImagePreview.explorerBorderImg.SetBinding(Border.BorderBrushProperty, bindingBackground);                        
                            // A second click handler on the same image also tells the report's
                            // resource tab about the selection, alongside the drag handler.
                            // Looked up at click time: the first load runs inside RapViewModel's
                            // constructor, before MainViewModel.RapViewModel is set.
                            fullImagePreview.explorerImg.MouseLeftButtonDown += (s, e) => this.mainViewModel.RapViewModel.RessourceTabViewModel.OnSelection(s, e);
                        }


                        if (this.typeExplorer == TypeExplorer.ExplorerReleve)
                        {
                            this.mainViewModel.MainWindow.Releve.ExporerReleveView.spExplorer.Children.Add(fullImagePreview);
                        }
                        else
                        {
                            this.mainViewModel.MainWindow.Rapport.RapportRessources.spExplorer.Children.Add(fullImagePreview);
                        }
                    }
                    else if (VideoIR.IsVideoIRFile(ImageUri) && this.typeExplorer == TypeExplorer.ExplorerReleve)
                    { // les videos ne peuvent pas etre chargées dans le rapport
                        //Charger l'image dans l'explorateur
                        BitmapSource thumbnailVideo;

                        // The video thumbnail is computed with the palette settings built above.
                        ImageVideoIR.CalculerBitmapPreview(ImageUri, infopalette, out thumbnailVideo);

                        ImageExplorerReleveView videoPreview = new ImageExplorerReleveView();
                        videoPreview.explorerImg.Source = thumbnailVideo;                   
                        videoPreview.VideoImage.Visibility = Visibility.Visible;
                        videoPreview.explorerImg.Tag = f.FullName;
                        videoPreview.explorerLabel.Text = System.IO.Path.GetFileName(ImageUri.LocalPath);

                        if (VideoIR.VideoIRFileHasWaveFile(ImageUri))
                        {
                            videoPreview.SpeakerImage.Visibility = Visibility.Visible;
                        }


                        videoPreview.explorerImg.MouseLeftButtonDown += new MouseButtonEventHandler(doDragImageExplorer);

                        // Added straight to the Releve panel, since this branch only runs for the
                        // Releve explorer.
                        this.mainViewModel.MainWindow.Releve.ExporerReleveView.spExplorer.Children.Add(videoPreview);
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private List<DirectoryInfo> ListerSousDossiers(string topDirectory)
        {
            List<DirectoryInfo> sousDossiers = new List<DirectoryInfo>();
            DirectoryInfo d = new DirectoryInfo(topDirectory);

            // The catch wraps the whole loop, so an error during enumeration ends the listing but
            // keeps the folders already added, and a missing or unreadable folder yields an empty
            // list.
            try
            {
                foreach (DirectoryInfo fi in d.EnumerateDirectories("*"))
                {
                    // Keeps only folders that are neither hidden nor system and whose names do not
                    // start with a dot.
                    if ((fi.Attributes & FileAttributes.Hidden) == 0 && (fi.Attributes & FileAttributes.System) == 0 && !fi.Name.Substring(0, 1).Equals("."))
                        sousDossiers.Add(fi);
                }
            }
            catch
            {
                // Access denied for some directories
            }

            return sousDossiers;
        }

        /// <summary>
        /// Returns every file matching searchPattern, hidden files included, with no type
        /// filtering; loadImagesExplorer decides which files get a view. Being static, it needs no
        /// instance.
        /// </summary>
        public static List<FileInfo> ListerFichiers(string topDirectory, string searchPattern = "*")
        {
            List<FileInfo> fichiers = new List<FileInfo>();
            DirectoryInfo d = new DirectoryInfo(topDirectory);

            // As in ListerSousDossiers, an error stops enumeration and returns whatever was
            // collected, possibly nothing.
            try
            {
                foreach (FileInfo fi in d.EnumerateFiles(searchPattern))
                {
                    fichiers.Add(fi);
                }
            }
            catch
            {
                // Access denied for some files
            }

            return fichiers;
        }

    }
}
