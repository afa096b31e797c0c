using System.Windows;

namespace WeldaTix.View.ReleveView.OutilsView
{
    /// <summary>
    /// Emissivity table: built-in materials and the user's own, saved in xmlEmissivityUserTable.xml.
    /// </summary>
    public partial class TableEmissiviteView : Window
    {
        public TableEmissiviteView()
        {
            InitializeComponent();
        }
    }
}
