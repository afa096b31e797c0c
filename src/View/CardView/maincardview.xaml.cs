using System.Windows.Controls;

namespace WeldaTix.View.CardView
{
    /// <summary>
    /// Logique d'interaction pour MainCardView.xaml
    /// </summary>
    public partial class MainCardView : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup; no code-behind logic here.
        /// </summary>
        public MainCardView()
        {
            InitializeComponent();
        }
    }
}
