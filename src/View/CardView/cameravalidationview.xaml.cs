using System.Windows.Controls;

namespace WeldaTix.View.CardView
{
    /// <summary>
    /// Logique d'interaction pour CameraValidationView.xaml
    /// </summary>
    public partial class CameraValidationView : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup; no code-behind logic here.
        /// </summary>
        public CameraValidationView()
        {
            InitializeComponent();
        }
    }
}
