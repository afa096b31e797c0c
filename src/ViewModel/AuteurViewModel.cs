/*
 * Wraps an author model so views can bind to it. Setting Auteur swaps the wrapped model and raises
 * a change notification. NomAuteur, Mail and Tel read and write straight through to whichever
 * model is current, without raising any notification. The parameterless constructor starts from a
 * fresh model, while the other adopts the caller's instance, so edits land on that shared object.
 */
using System;

namespace WeldaTix.ViewModel
{
    class AuteurViewModel : ViewModelBase
    {
        #region *********************************************************  PROPRIETS  ********************************************************* 
        public Model.Rapport.AuteurModel Auteur
        {
            get { return auteur; }
            set
            {
                auteur = value;
                this.OnPropertyChanged("Auteur");
            }
        }

        public String NomAuteur
        {
            get { return auteur.NomAuteur; }
            set
            {
                auteur.NomAuteur = value;
            }
        }
        public String Mail
        {
            get { return auteur.Mail; }
            set
            {
                auteur.Mail = value;
            }
        }
        public String Tel
        {
            get {  return auteur.Tel; }
            set
            {
                auteur.Tel = value;
            }
        }
        #endregion

        #region *********************************************************  VARIABLE MEMBRE  *********************************************************  
        private Model.Rapport.AuteurModel auteur = new Model.Rapport.AuteurModel();

        #endregion

        #region *********************************************************  CONSTRUCTEUR  *********************************************************  
        public AuteurViewModel(Model.Rapport.AuteurModel auteur)
        {   
            // A null argument is kept as is, so every pass-through property would then throw when
            // read or written.
            this.auteur = auteur;
        }
        public AuteurViewModel()
        { }
        #endregion

    }
}
