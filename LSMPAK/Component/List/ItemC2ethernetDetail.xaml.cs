/*
 * Code-behind for a user control whose only logic is loading its markup;
 * ListItemDetailModeDeviceEthernet places one in grid column 2 of its detail row.
 */
using LSMPAK.Properties;
using System.Windows;
using System.Windows.Controls;
using LSMPAK.ViewModels;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemC2ethernetDetail.xaml 的交互逻辑
    /// </summary>
    public partial class ItemC2ethernetDetail : UserControl
    {
        public ItemC2ethernetDetail()
        {
            InitializeComponent();
        }
    }
}
