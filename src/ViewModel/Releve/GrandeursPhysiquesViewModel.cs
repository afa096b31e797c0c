/*
 * Exposes the physical measurement settings of an equipment model to data binding. Each float
 * property reads and writes the matching field of materielModel.GrandeursPhysiquesActuelles, and
 * its setter raises a change notification under the property's own name. No values are cached:
 * every getter goes through the model, so the object held in materielModel is the only state. The
 * constructor stores the first model, and the MaterielModel setter swaps it for another.
 */
using WeldaTix.Model;
using WeldaTix.Model.Images;

namespace WeldaTix.ViewModel.Releve
{

    internal class GrandeursPhysiquesViewModel : ViewModelBase
    {

        /// <summary>
        /// Every property dereferences this field and its GrandeursPhysiquesActuelles with no null
        /// check, so both must be set before a binding first reads.
        /// </summary>
        private IMaterielModel materielModel;

        #region Propriété publiques

        public float Emissivite
        {
            get { return materielModel.GrandeursPhysiquesActuelles.Emissivite; }
            set 
            {
                materielModel.GrandeursPhysiquesActuelles.Emissivite = value;
                OnPropertyChanged("Emissivite");
            }
        }

        public float Humidite
        {
            get { return materielModel.GrandeursPhysiquesActuelles.Humidite; }
            set 
            {                
                materielModel.GrandeursPhysiquesActuelles.Humidite = value;
                OnPropertyChanged("Humidite");
            }
        }

        /// <summary>
        /// The public name differs from the model field TempAmbiantReflect, and the notification
        /// uses the public name, so bindings must target TempAmbiante.
        /// </summary>
        public float TempAmbiante
        {
            get {return materielModel.GrandeursPhysiquesActuelles.TempAmbiantReflect ;}
            set 
            {
                materielModel.GrandeursPhysiquesActuelles.TempAmbiantReflect = value;
                OnPropertyChanged("TempAmbiante");
            }
        }

        public float DistanceEffective
        {
            get { return materielModel.GrandeursPhysiquesActuelles.DistanceEffective; }
            set 
            { 
                materielModel.GrandeursPhysiquesActuelles.DistanceEffective = value;
                OnPropertyChanged("DistanceEffective");
            }
        }

        public float Transmittance
        {
            get { return materielModel.GrandeursPhysiquesActuelles.Transmittance; }
            set 
            {
                materielModel.GrandeursPhysiquesActuelles.Transmittance = value;
                OnPropertyChanged("Transmittance");
            }
        }

        public float TempAtm
        {
            get { return materielModel.GrandeursPhysiquesActuelles.TempAtm; }
            set 
            {
                materielModel.GrandeursPhysiquesActuelles.TempAtm = value;
                OnPropertyChanged("TempAtm");
            }
        }

        public float TransHublot
        {
            get { return materielModel.GrandeursPhysiquesActuelles.TransHublot; }
            set
            {
                materielModel.GrandeursPhysiquesActuelles.TransHublot = value;
                OnPropertyChanged("TransHublot");
                // Raising Transmittance as well makes a binding on Transmittance reread the model
                // after the window value changes, so the screen shows whatever the model then
                // holds.
                OnPropertyChanged("Transmittance");
            }
        }

        /// <summary>
        /// This has no setter and raises no notification of its own; it is announced only when
        /// MaterielModel is replaced.
        /// </summary>
        public GrandeursPhysiques GrandeursPhysiquesModel
        {
            get { return materielModel.GrandeursPhysiquesActuelles; }
           
        }

        public IMaterielModel MaterielModel
        {
            get { return materielModel; }
            set
            {
                // Replacing the model changes every bound value, so each setting is raised
                // along with MaterielModel to refresh the screen.
                materielModel = value;
                OnPropertyChanged("MaterielModel");
                OnPropertyChanged("GrandeursPhysiquesModel");
                OnPropertyChanged("Emissivite");
                OnPropertyChanged("Humidite");
                OnPropertyChanged("TempAmbiante");
                OnPropertyChanged("DistanceEffective");
                OnPropertyChanged("Transmittance");
                OnPropertyChanged("TempAtm");
                OnPropertyChanged("TransHublot");
            }
        }

        #endregion


        #region Constructeur

        public GrandeursPhysiquesViewModel(IMaterielModel materielModel)
        {
            // The field is assigned directly, so no notifications are raised here, unlike in the
            // MaterielModel setter.
            this.materielModel = materielModel;
        }
        #endregion


    }
}
