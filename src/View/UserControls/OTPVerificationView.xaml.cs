/*
 * Code-behind for the OTP verification view; construction only loads its XAML layout.
 */
using System.Windows.Controls;

namespace WeldaTix.View.UserControls
{
    public partial class OTPVerificationView : UserControl
    {
        public OTPVerificationView()
        {
            this.InitializeComponent();
        }
    }
}
