using System.Windows.Controls;

namespace WeldaTix.View.RapportView
{
    /// <summary>
    /// Report screen: presentation, resources, analysis and preview tabs.
    /// </summary>
    public partial class MainRapportView : UserControl
    {
        public MainRapportView()
        {
            InitializeComponent();
        }
    }
}
