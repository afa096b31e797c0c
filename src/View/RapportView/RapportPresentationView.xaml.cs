using System.Windows.Controls;

namespace WeldaTix.View.RapportView
{
    /// <summary>
    /// Report tab 0: title, comment, controller, company and logo.
    /// </summary>
    public partial class RapportPresentationView : UserControl
    {
        public RapportPresentationView()
        {
            InitializeComponent();
        }
    }
}
