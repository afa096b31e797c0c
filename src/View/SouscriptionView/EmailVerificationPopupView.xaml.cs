/*
 * Code-behind for the email verification popup, whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace WeldaTix.View.SouscriptionView
{
    public partial class EmailVerificationPopupView : UserControl
    {
        public EmailVerificationPopupView()
        {
            this.InitializeComponent();
        }
    }
}
