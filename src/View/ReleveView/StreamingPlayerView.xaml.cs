using System.Windows.Controls;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Logique d'interaction pour StreamingPlayerView.xaml
    /// </summary>
    public partial class StreamingPlayerView : UserControl
    {
        public StreamingPlayerView()
        {
            InitializeComponent();
        }
    }
}
