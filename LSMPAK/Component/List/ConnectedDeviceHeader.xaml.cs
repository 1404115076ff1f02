/*
 * Code-behind for a WPF header control; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ConnectedDeviceHeader.xaml の相互作用ロジック
    /// </summary>
    public partial class ConnectedDeviceHeader : UserControl
    {
        public ConnectedDeviceHeader()
        {
            InitializeComponent();
        }
    }
}
