using System.Windows.Controls;

namespace WeldaTix.View.RapportView
{
    /// <summary>
    /// Report tab 2: one inspection at a time, its images, tables and charts.
    /// </summary>
    public partial class RapportAnalyseView : UserControl
    {
        public RapportAnalyseView()
        {
            InitializeComponent();
        }
    }
}
