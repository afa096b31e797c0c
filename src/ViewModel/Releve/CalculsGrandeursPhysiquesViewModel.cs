/*
 * Keeps the temperatures of an infrared image, video or shape in step with its physical
 * measurement settings. The constructors subscribe to PropertyChanged on the material's current
 * quantities object. When a setting changes, the handler first copies ambient values down to the
 * shapes of an image or video. It then picks one of three refreshes: a video refresh, a shape
 * graph redraw, or a rewrite of the temperature array. Rewritten arrays are stored in a dictionary
 * keyed by a copy of the quantities, so a later change back to the same settings can reuse the
 * stored array instead of calculating again.
 */
using WeldaTix.Model.Images;
using WeldaTix.ViewModel.Releve;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime;
using System.Windows;

namespace WeldaTix.ViewModel.Releve {
    /// <summary>
    /// Owns no temperature data itself: it works on the material view model it is given and, when
    /// one is passed in, on a cache dictionary held by reference, so entries added here are visible
    /// to whoever created it.
    /// </summary>
    internal class CalculsGrandeursPhysiquesViewModel : ViewModelBase {

        #region Attributs

        /// <summary>
        /// Image, video or shape whose quantities are watched and whose TemperaturesActuelles array
        /// is rewritten; it is assigned only in the constructors.
        /// </summary>
        private IMaterielViewModel materielVM;
        /// <summary>
        /// Maps a set of physical quantities to the temperature array computed for it. It is null
        /// with the short constructor, and then ReCalculerTableauTemperature does nothing.
        /// </summary>
        private Dictionary<GrandeursPhysiques, float[,]> cacheGrandeursPhysiques;

        /// <summary>
        /// Starting settings and raw starting temperatures; every recalculation begins from these
        /// rather than from the previous result, so successive changes do not build on each other.
        /// </summary>
        private GrandeursPhysiques grandeursPhysiquesInitiales;
        private float[,] temperaturesInitiales;
        /// <summary>
        /// Bounds passed to CalculerTableauTemperature; the 1958 calculation does not use them.
        /// </summary>
        private float max;
        private float min;
        #endregion

        #region Accesseurs
        public IMaterielViewModel MaterielVM {
            get {
                return materielVM;
            }
        }
        #endregion

        #region Constructeurs
        /// <summary>
        /// Full form, used when the temperature array must be recalculable; the dictionary is
        /// stored as given, not copied.
        /// </summary>
        public CalculsGrandeursPhysiquesViewModel(IMaterielViewModel materielVM, Dictionary<GrandeursPhysiques, float[,]> cacheGrandeursPhysiques,
             GrandeursPhysiques grandeursPhysiquesInitiales, float[,] temperaturesInitiales, float min, float max) {
            this.materielVM = materielVM;
            this.cacheGrandeursPhysiques = cacheGrandeursPhysiques;
            this.grandeursPhysiquesInitiales = grandeursPhysiquesInitiales;
            this.temperaturesInitiales = temperaturesInitiales;
            this.max = max;
            this.min = min;
           

            // From here on, every property change on the current quantities object runs
            // ChangementGrandeursPhysiques synchronously on the thread that raised it.
            materielVM.GrandeursPhysiquesActuelles.PropertyChanged += ChangementGrandeursPhysiques;
        }


        /// <summary>
        /// Short form: cache, starting quantities and starting temperatures stay null.
        /// ChangementGrandeur then only refreshes statistics and display, while the video and
        /// shape-graph paths work as usual.
        /// </summary>
        public CalculsGrandeursPhysiquesViewModel(IMaterielViewModel materielVM,
            float min, float max) {
            this.materielVM = materielVM;
            this.max = max;
            this.min = min;

            materielVM.GrandeursPhysiquesActuelles.PropertyChanged += ChangementGrandeursPhysiques;
        }
        #endregion

        #region Méthodes

        /// <summary>
        /// Runs two independent passes on the changed property name. Humidite, DistanceEffective,
        /// TempAmbiante and TempAtm go through both passes; TransHublot only through the first;
        /// Emissivite and Transmittance only through the second.
        /// </summary>
        private void ChangementGrandeursPhysiques(object sender, PropertyChangedEventArgs e) {

            // Pour accéder aux classes filles via le modèle global reliant tout
            ImageIRViewModel imageIR = materielVM as ImageIRViewModel;
            // When the material is a shape, both casts give null and the first pass does nothing.
            VideoIRViewModel videoIR = materielVM as VideoIRViewModel;

            //Changement des grandeurs physiques des formes seules, pour qu'elle puisse aussi faire les calculs de différence de temp
            if (e.PropertyName == "DistanceEffective" || e.PropertyName == "Humidite" || e.PropertyName == "TempAmbiante" || e.PropertyName == "TempAtm" || e.PropertyName == "TransHublot") {
                if (imageIR != null) {
                    // Each shape holds its own quantities object, so only the property named in
                    // the event is copied from the parent into it.
                    foreach (FormeViewModel forme in imageIR.ListeFormeViewModel) {
                        switch (e.PropertyName) {
                            case "DistanceEffective":
                                forme.GrandeursPhysiquesActuelles.DistanceEffective = imageIR.GrandeursPhysiquesActuelles.DistanceEffective;
                                break;
                            case "Humidite":
                                forme.GrandeursPhysiquesActuelles.Humidite = imageIR.GrandeursPhysiquesActuelles.Humidite;
                                break;
                            case "TempAmbiante":
                                forme.GrandeursPhysiquesActuelles.TempAmbiante = imageIR.GrandeursPhysiquesActuelles.TempAmbiante;
                                break;
                            case "TempAtm":
                                forme.GrandeursPhysiquesActuelles.TempAtm = imageIR.GrandeursPhysiquesActuelles.TempAtm;
                                break;
                            case "TransHublot":
                                forme.GrandeursPhysiquesActuelles.TransHublot = imageIR.GrandeursPhysiquesActuelles.TransHublot;
                                break;
                        }
                    }
                }
                else if (videoIR != null) {
                    // Same propagation for the shapes of a video; this branch runs only when the
                    // material is not an image.
                    foreach (FormeViewModel forme in videoIR.ListeFormeViewModel) {
                        switch (e.PropertyName) {   
                            case "DistanceEffective":
                                forme.GrandeursPhysiquesActuelles.DistanceEffective = videoIR.GrandeursPhysiquesActuelles.DistanceEffective;
                                break;
                            case "Humidite":
                                forme.GrandeursPhysiquesActuelles.Humidite = videoIR.GrandeursPhysiquesActuelles.Humidite;
                                break;
                            case "TempAmbiante":
                                forme.GrandeursPhysiquesActuelles.TempAmbiante = videoIR.GrandeursPhysiquesActuelles.TempAmbiante;
                                break;
                            case "TempAtm":
                                forme.GrandeursPhysiquesActuelles.TempAtm = videoIR.GrandeursPhysiquesActuelles.TempAtm;
                                break;  
                            case "TransHublot":
                                forme.GrandeursPhysiquesActuelles.TransHublot = videoIR.GrandeursPhysiquesActuelles.TransHublot;
                                break;
                        }
                    }
                }
            }
                


            // Settings that change the radiometric conversion trigger exactly one refresh, chosen
            // below by the runtime type of the material.
            if (e.PropertyName == "Emissivite" || e.PropertyName == "Humidite" || e.PropertyName == "DistanceEffective" || e.PropertyName == "TempAmbiante" || e.PropertyName == "TempAtm" || e.PropertyName == "Transmittance") {

                // A video refreshes its own model and view and bypasses the cached array path.
                if (materielVM as VideoIRViewModel != null) {
                    // Video
                    ChangementGrandeurVideo();
                } else if (materielVM as FormeViewModel != null) {
                    FormeViewModel formeViewModel = MaterielVM as FormeViewModel;
                    // A shape on a video with a graph redraws that graph; a shape on an image is
                    // recalculated like an image; a shape with neither does nothing.
                    if (formeViewModel.VideoIRVM != null && formeViewModel.modelGraphiqueForme != null) {
                        formeViewModel.MAJGraphiqueTemperatureVideo();
                    } else if (formeViewModel.ImageIR != null) {
                        // Image
                        ChangementGrandeur();
                    }
                }
                else {
                    // Image
                    ChangementGrandeur();
                }
            }
        }

        /// <summary>
        /// Gives the video model a new GrandeursPhysiques built from the current model, then
        /// updates the min and max labels before the full video refresh. Only called after the
        /// material was checked to be a VideoIRViewModel.
        /// </summary>
        private void ChangementGrandeurVideo() {
            VideoIRViewModel vidIRVM = materielVM as VideoIRViewModel;

            //Grandeurs physiques
            vidIRVM.VideoIR.GrandeursPhysiquesActuelles = new GrandeursPhysiques(materielVM.GrandeursPhysiquesActuelles.GrandeursPhysiquesModel);

            vidIRVM.VideoPlayerView.TempMaxVideoIR.Text = vidIRVM.GetTempMaxImage;
            vidIRVM.VideoPlayerView.TempMinVideoIR.Text = vidIRVM.GetTempMinImage;
            // The average getter is evaluated only for whatever its getter does; the value is
            // discarded.
            _ = vidIRVM.GetTempMoyImage;

            //Calculs du plan droite et mise à jour du tableau de température 
            vidIRVM.MiseAJoursDeTout();
        }

        /// <summary>
        /// Order matters: statistics and display read TemperaturesActuelles, so the array has to be
        /// rewritten first.
        /// </summary>
        public void ChangementGrandeur() {
            //Calculs et MAJ
            ReCalculerTableauTemperature();
            RecalculsEtMAJ();
        }

        /// <summary>
        /// Statistics are computed before the general refresh.
        /// </summary>
        private void RecalculsEtMAJ() {
            materielVM.CalculerStatMateriel();

            materielVM.MiseAJoursDeTout();
        }

        /// <summary>
        /// Rewrites TemperaturesActuelles for the current quantities, taking the result from the
        /// cache when an equal key is already stored. What counts as equal depends on how
        /// GrandeursPhysiques defines equality and hashing.
        /// </summary>
        public void ReCalculerTableauTemperature() {

            // Takes the temperatures lock first and the cache lock second; other code that takes
            // both locks should use the same order to avoid deadlock.
            lock (materielVM.TemperaturesActuelles) {
                // Without a cache nothing is calculated and the array keeps its current values.
                if (cacheGrandeursPhysiques != null) {
                    lock (cacheGrandeursPhysiques) {   
                        if (cacheGrandeursPhysiques.ContainsKey(materielVM.GrandeursPhysiquesActuelles.GrandeursPhysiquesModel)) {
                            // The copy length comes from the destination, so the cached array must
                            // have at least as many elements; Array.Copy walks both
                            // two-dimensional arrays in row order.
                            Array.Copy(cacheGrandeursPhysiques[materielVM.GrandeursPhysiquesActuelles.GrandeursPhysiquesModel], materielVM.TemperaturesActuelles, materielVM.TemperaturesActuelles.Length);
                            return;
                        }

                        //Récupération des valeurs mini et maxi
                        float valeurmini = materielVM.GrandeursPhysiquesActuelles.GrandeursPhysiquesModel.TempMinImage;
                        float valeurmaxi = materielVM.GrandeursPhysiquesActuelles.GrandeursPhysiquesModel.TempMaxImage;

                        FormeViewModel formeViewModelCas = MaterielVM as FormeViewModel;

                        // Because && binds tighter than ||, the 1958 calculation runs for any
                        // ImageIRViewModel, or for a shape whose image chunk has Origin 1. Every
                        // other material uses the bounded calculation from the starting
                        // quantities.
                        if(materielVM as FormeViewModel != null && formeViewModelCas.ImageIR.ChunkData.Origin == 1 || materielVM as ImageIRViewModel != null)
                            GrandeursPhysiques.CalculerTableauTemperature1958(materielVM.GrandeursPhysiquesActuelles.GrandeursPhysiquesModel, temperaturesInitiales, materielVM.TemperaturesActuelles);
                        else
                            // Calcul avec la grandeurs physique
                            // WARNING : AVEC GRANDEURS MAXIMALES
                            GrandeursPhysiques.CalculerTableauTemperature(grandeursPhysiquesInitiales, materielVM.GrandeursPhysiquesActuelles.GrandeursPhysiquesModel, temperaturesInitiales, materielVM.TemperaturesActuelles, min, max);

                        // Copie du tableau dans le cache
                        float[,] copy = new float[materielVM.TemperaturesActuelles.GetLength(0), materielVM.TemperaturesActuelles.GetLength(1)];
                        // The cache gets its own copy of the array, because TemperaturesActuelles
                        // is overwritten on the next change.
                        Array.Copy(materielVM.TemperaturesActuelles, copy, materielVM.TemperaturesActuelles.Length);

                        // The key is a copy too, so later edits to the live quantities object
                        // cannot alter a key already in the dictionary.
                        GrandeursPhysiques copyGrandeurs = new GrandeursPhysiques(materielVM.GrandeursPhysiquesActuelles.GrandeursPhysiquesModel);
                        // Add throws on a duplicate key. The ContainsKey check above was made
                        // under the same lock, which rules that out as long as the copy equals the
                        // model it was built from.
                        cacheGrandeursPhysiques.Add(copyGrandeurs, copy);    
                    }
                }
            }
        }
    

        #endregion


    }
}
