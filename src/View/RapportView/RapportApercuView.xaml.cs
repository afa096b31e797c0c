using System.Windows.Controls;

namespace WeldaTix.View.RapportView
{
    /// <summary>
    /// Report tab 3: template choice and the PDF preview of the filled report.
    /// </summary>
    public partial class RapportApercuView : UserControl
    {
        public RapportApercuView()
        {
            InitializeComponent();
        }
    }
}
