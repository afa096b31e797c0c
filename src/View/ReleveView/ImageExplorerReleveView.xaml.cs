using System.Windows.Controls;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Thumbnail tile of the explorers; explorerImg.Tag holds the file's full path.
    /// </summary>
    public partial class ImageExplorerReleveView : UserControl
    {
        public ImageExplorerReleveView()
        {
            InitializeComponent();
        }
    }
}
