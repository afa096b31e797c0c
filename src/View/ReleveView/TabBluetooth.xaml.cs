using System.Windows.Controls;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Bluetooth readings of the active IR image (TabBluetoothViewModel).
    /// </summary>
    public partial class TabBluetooth : UserControl
    {
        public TabBluetooth()
        {
            InitializeComponent();
        }
    }
}
