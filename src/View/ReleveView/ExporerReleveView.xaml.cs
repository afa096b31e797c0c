using System.Windows.Controls;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Explorer of the reading screen: spExplorer is filled with folder and image tiles by ExplorerViewModel.
    /// </summary>
    public partial class ExporerReleveView : UserControl
    {
        public ExporerReleveView()
        {
            InitializeComponent();
        }
    }
}
