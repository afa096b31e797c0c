/*
 * Applies the application-level style stored under this control's type at construction, so its
 * look is defined in resources.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class PointMinContentVideoControlView : ContentControl
    {
        public PointMinContentVideoControlView()
        {
            this.Style = Application.Current.Resources[typeof(PointMinContentVideoControlView)] as System.Windows.Style;
        }
    }
}
