using System.Windows.Controls;

namespace WeldaTix.View.RapportView
{
    /// <summary>
    /// IR image of the active inspection on the analysis tab (double-click goes back to the reading).
    /// </summary>
    public partial class RapportAnalyseImageView : UserControl
    {
        public RapportAnalyseImageView()
        {
            InitializeComponent();
        }
    }
}
