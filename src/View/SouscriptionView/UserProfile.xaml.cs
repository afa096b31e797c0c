/*
 * Code-behind for the user profile view; its constructor loads the XAML.
 */
using System.Windows.Controls;

namespace WeldaTix.View.SouscriptionView
{
    public partial class UserProfile : UserControl
    {
        public UserProfile()
        {
            this.InitializeComponent();
        }
    }
}
