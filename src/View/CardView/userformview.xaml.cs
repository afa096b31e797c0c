using System.Windows.Controls;

namespace WeldaTix.View.CardView
{
    /// <summary>
    /// Interaction logic for UserFormView.xaml
    /// </summary>
    public partial class UserFormView : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup; no code-behind logic here.
        /// </summary>
        public UserFormView()
        {
            InitializeComponent();
        }
    }
}
