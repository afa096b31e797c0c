/*
 * Holds a vernier's move thumb and the canvas it is drawn on; the constructor creates the canvas,
 * while the thumb stays null until assigned.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    internal class VernierContentControlView : FormeContentControlView
    {
        #region Attributs
        public MoveThumbVernier VernierControl;
        public Canvas CanvasVernier;
        #endregion

        #region Constructeur
        public VernierContentControlView()
        {
            CanvasVernier = new Canvas();
        }
        #endregion
    }
}
