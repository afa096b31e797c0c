using System.Windows.Controls;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Folder tile of the explorers; textBlock.Tag holds the folder's full path.
    /// </summary>
    public partial class DossierExplorerReleveView : UserControl
    {
        public DossierExplorerReleveView()
        {
            InitializeComponent();
        }
    }
}
