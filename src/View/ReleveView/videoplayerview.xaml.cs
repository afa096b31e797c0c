using System.Windows.Controls;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Logique d'interaction pour VideoPlayerView.xaml
    /// </summary>
    public partial class VideoPlayerView : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup; no code-behind logic here.
        /// </summary>
        public VideoPlayerView()
        {
            InitializeComponent();
        }
    }
}
