using System.Windows;

namespace WeldaTix
{
    /// <summary>
    /// Main window: the ribbon, the reading and report screens, and the status bar.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
