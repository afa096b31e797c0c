using System.Windows.Controls;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Logique d'interaction pour GraphiqueFenetreReleveView.xaml
    /// </summary>
    public partial class GraphiqueFenetreReleveView : UserControl
    {
        public GraphiqueFenetreReleveView()
        {
            InitializeComponent();
        }
    }
}
