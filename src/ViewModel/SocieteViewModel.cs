/*
 * Wraps a company model for binding. Each pass-through property writes to the current model and
 * raises a notification under its own name. Replacing Societe raises only "Societe", so bindings
 * to the other names are not told about the swap.
 */
using WeldaTix.Model.Rapport;

namespace WeldaTix.ViewModel
{
    class SocieteViewModel : ViewModelBase
    {
        #region *********************************************************  PROPRIETE  *********************************************************  
        public SocieteModel Societe
        {
            get { return societe; }
            set { societe = value; this.OnPropertyChanged("Societe"); }
        }
        public string NomSociete
        {
            get { return societe.NomSociete; }
            set { societe.NomSociete = value; this.OnPropertyChanged("NomSociete"); }
        }
        public string Tel
        {
            get { return societe.Tel; }
            set { societe.Tel = value; this.OnPropertyChanged("Tel"); }
        }
        public string Adresse
        {
            get { return societe.Adresse; }
            set { societe.Adresse = value; this.OnPropertyChanged("Adresse"); }
        }
        public System.Windows.Media.Imaging.BitmapSource LogoSociete
        {
            get { return societe.LogoSociete; }
            set { societe.LogoSociete = value; this.OnPropertyChanged("LogoSociete"); }
        }


        #endregion

        #region *********************************************************  VARIABLE MEMBRE  *********************************************************  
        /// <summary>
        /// Replaced by the constructor argument when one is given; a null argument makes every
        /// pass-through property throw.
        /// </summary>
        SocieteModel societe = new SocieteModel();

        #endregion

        #region *********************************************************  CONSTRUCTEUR  *********************************************************  
        public SocieteViewModel(SocieteModel societe)
        {
            this.societe = societe;
        }
        public SocieteViewModel()
        { }
        #endregion
    }
}
