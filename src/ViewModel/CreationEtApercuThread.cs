/*
 * Builds an inspection report from a cover page and inspection pages, saves it, converts it to PDF
 * and shows the PDF in the preview pane. Remplir drives the whole sequence. CreerPagesDuRapport
 * fills every page on its own thread and joins them all. RemplirTemplate then assembles and saves
 * the document at cheminRapport, and ApercuDocumentPDF writes a numbered PDF beside it and points
 * the web view at that PDF. UI changes go through the application Dispatcher, and on both success
 * and failure the preview's UpdateEncours flag is cleared.
 */
using GemBox.Document;
using WeldaTix.Model.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace WeldaTix.ViewModel
{
    class CreationEtApercuThread
    {
        List<PageInspectionThread> listeInspection;
        PageDeGardeThread pageDeGarde;
        string cheminRapport;
        MainViewModel mainViewModel;
        /// <summary>
        /// Suffix appended to the PDF name; it is incremented after each preview, so each rebuild
        /// writes a new file name.
        /// </summary>
        int numTemplate;
        ApercuViewModel apercuViewModel;
        /// <summary>
        /// Assembled report, null until RemplirTemplate has run.
        /// </summary>
        public DocumentModel Rapport;
        /// <summary>
        /// Values are read from apercuViewModel once, so later replacements there are not seen
        /// here, and incrementing the int numTemplate does not change apercuViewModel.NumTemplate.
        /// </summary>
        public CreationEtApercuThread(ApercuViewModel apercuViewModel) 
        {
            pageDeGarde = apercuViewModel.PageDeGarde;
            listeInspection = apercuViewModel.ListeInspection;
            cheminRapport = apercuViewModel.CheminRapport;
            mainViewModel = apercuViewModel.MainViewModel;
            numTemplate = apercuViewModel.NumTemplate;
            this.apercuViewModel = apercuViewModel;
        }

        public void Remplir()
        {
            try
            {
                RemplirTemplate();
                // Wait blocks until conversion and navigation finish; a failure surfaces as an
                // AggregateException in the catch below.
                ApercuDocumentPDF(cheminRapport).Wait();
                //Affichage rapport
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    mainViewModel.MainWindow.Rapport.RapportApercu.waitApercuRapport.Visibility = Visibility.Hidden;
                    mainViewModel.MainWindow.Rapport.RapportApercu.apercuRapport.Visibility = Visibility.Visible;
                }));
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    mainViewModel.RapViewModel.ApercuViewModel.UpdateEncours = false;
                })); 
            }
            catch
            {
                // Any failure, whether from page filling, saving or conversion, hides the spinner
                // and shows the replacement panel instead of the preview.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    mainViewModel.MainWindow.Rapport.RapportApercu.waitApercuRapport.Visibility = Visibility.Hidden;
                    mainViewModel.MainWindow.Rapport.RapportApercu.remplaceApercuRapport.Visibility = Visibility.Visible;
                }));
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    mainViewModel.RapViewModel.ApercuViewModel.UpdateEncours = false;
                })); 
            }
        }

        public void RemplirTemplate()
        {
            // Pages must be filled before BuildDocument reads PageDeGardeDocx and each
            // InspectionTemporaire.
            CreerPagesDuRapport();
            // The cover page comes first, followed by the inspections in list order.
            Rapport = GemBoxHelper.BuildDocument(pageDeGarde.PageDeGardeDocx, listeInspection.Select(p => p.InspectionTemporaire));
            GemBoxHelper.Save(Rapport, cheminRapport);
        }

        private void CreerPagesDuRapport()
        {
            List<Thread> pagesRapport = new List<Thread>();
            List<Exception> erreurs = new List<Exception>();
            // Every page thread shares the erreurs list, so failures from all pages are collected
            // together.
            Thread pageDeGardeThread = new Thread(Proteger(pageDeGarde.Remplir, erreurs));
            pagesRapport.Add(pageDeGardeThread);
            foreach (var inspection in listeInspection)
            {

                Thread inspectionThread = new Thread(Proteger(inspection.Remplir, erreurs));
                pagesRapport.Add(inspectionThread);
            }

            

            foreach(var pageRapport in pagesRapport)
            {
                // Each thread gets the application's culture as its UI culture rather than the
                // default one.
                pageRapport.CurrentUICulture = CultureInfo.CreateSpecificCulture(((App)System.Windows.Application.Current).CultureCurrent);
                pageRapport.Start();
            }
            // Threads are all started before any join, so pages fill in parallel, and errors are
            // checked only after every thread has ended.
            foreach(var pageRapport in pagesRapport)
            {
                pageRapport.Join();
            }
            if (erreurs.Count > 0)
            {
                // Two failing pages give one AggregateException holding two inner exceptions.
                throw new AggregateException(erreurs);
            }
        }

        /// <summary>
        /// An exception in a page is kept and thrown once all pages are joined, so that it reaches
        /// the caller's catch instead of ending the process.
        /// </summary>
        private static ThreadStart Proteger(Action remplir, List<Exception> erreurs)
        {
            return () =>
            {
                try
                {
                    remplir();
                }
                catch (Exception e)
                {
                    // Several page threads can fail at once, and List is not thread-safe, so
                    // additions are locked.
                    lock (erreurs)
                    {
                        erreurs.Add(e);
                    }
                }
            };
        }

        private async Task ApercuDocumentPDF(string filename)
        {
            // GetDirectoryName returns null for a root path such as C:\, which has no parent
            // folder.
            string? directoryName = Path.GetDirectoryName(filename);
            if (directoryName == null) 
            {
                throw new InvalidOperationException("Invalid file path");
            }
            // With C:\r\rapport.docx and numTemplate 3, this gives C:\r\rapport3.pdf.
            string newPdfDocumentName = Path.Combine(directoryName, Path.GetFileNameWithoutExtension(filename) + numTemplate + ".pdf");
            GemBoxHelper.ConvertDocxToPdf(filename, newPdfDocumentName);
            await Application.Current.Dispatcher.InvokeAsync(async () =>
            { 

                //Change à la nouvelle source du fichier PDF
                var webView = mainViewModel.MainWindow.Rapport.RapportApercu.apercuRapport;
                await webView.EnsureCoreWebView2Async();
                // Clears the current page before the new PDF source is set.
                webView.NavigateToString(""); // ferme la source
                string path= new Uri(newPdfDocumentName).AbsoluteUri;
                webView.Source = new Uri(path);
            }
            );
            // Incremented after display so the next call writes to a new file name.
            numTemplate++; //on incrémente le nombre du modèle
        }

        public void FermerFichierXPS(int numTemplate)
        {
            // The parameter shadows the field; 0 means no preview has been written yet, so nothing
            // is removed.
            if (numTemplate != 0)
            {
                // The file with the previous number is deleted, e.g. numTemplate 2 gives
                // rapport1.xps in the report's folder.
                string path = Path.GetDirectoryName(cheminRapport) + @"\" + Path.GetFileNameWithoutExtension(cheminRapport) + (numTemplate - 1) + ".xps"; //on supprime le fichier d'aperçu
                try
                {
                    Uri uri = apercuViewModel.XpsDoc.Uri;
                    // The package registered for XpsDoc is closed before deletion and unregistered
                    // after it; any failure is only traced.
                    PackageStore.GetPackage(uri).Close();
                    File.Delete(path);
                    PackageStore.RemovePackage(uri);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Probleme suppression fichier xps : " + e);
                }

            }
        }
    }
}
