using System.Windows.Controls;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    ///  Abstract class des vues de formes, au constructeur protected car abstract
    /// </summary>
    internal abstract class FormeContentControlView : ContentControl
    {
        #region Constructeur
        protected FormeContentControlView()
        {
        }
        #endregion
    }
}
