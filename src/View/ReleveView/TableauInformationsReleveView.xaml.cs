using System.Windows.Controls;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Table of the active window's shapes, sorted by a header click (TableauInformationViewModel).
    /// </summary>
    public partial class TableauInformationsReleveView : UserControl
    {
        public TableauInformationsReleveView()
        {
            InitializeComponent();
        }
    }
}
