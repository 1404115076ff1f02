/*
 * Builds one detail-mode row for an Ethernet device in DetailDeviceItemGrid. It matches the plain
 * device detail row except that column 2 holds ItemC2ethernetDetail. The bound view model's
 * TwoItems flag picks the pair of controls in columns 0 and 1, and ItemD2detailStop always sits in
 * column 3. DataContext must be an LSMPAK.ViewModel before UpdateChildListConrol is called, or the
 * cast yields null and the TwoItems read throws. Children copy the DataContext at creation, so the
 * method has to be rerun after the context changes.
 */
using LSMPAK.Component.List;
using LSMPAK.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ListItemDetailModeDeviceEthernet.xaml 的交互逻辑
    /// DeviceEthernet
    /// </summary>
    public partial class ListItemDetailModeDeviceEthernet : UserControl
    {
        public ListItemDetailModeDeviceEthernet()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
        }
        private CommonSettingViewModel _commonSetting;
        // 功能函数

        public void UpdateChildListConrol()
        {
            // Clearing first stops a refresh from piling new children on top of the old ones in
            // the same cells.
            this.DetailDeviceItemGrid.Children.Clear();
            // True builds ItemA2doubleStop plus ItemB1double, and false or any other value builds
            // ItemA1play plus ItemB1single. Either way only columns 0 and 1 are filled here.
            if ((this.DataContext as global::LSMPAK.ViewModel).TwoItems.Value == true)
            {
                var qDeviceInfo = new ItemA2doubleStop();
                qDeviceInfo.DataContext = this.DataContext;
                var qBasicInfo = new ItemB1double();
                qBasicInfo.DataContext = this.DataContext;
                qDeviceInfo.SetValue(Grid.RowProperty, 0);
                qDeviceInfo.SetValue(Grid.ColumnProperty, 0);
                this.DetailDeviceItemGrid.Children.Add(qDeviceInfo);
                qBasicInfo.SetValue(Grid.RowProperty, 0);
                qBasicInfo.SetValue(Grid.ColumnProperty, 1);
                this.DetailDeviceItemGrid.Children.Add(qBasicInfo);
            }
            else
            {
                var qDeviceInfo = new ItemA1play();
                qDeviceInfo.DataContext = this.DataContext;
                var qBasicInfo = new ItemB1single();
                qBasicInfo.DataContext = this.DataContext;
                qDeviceInfo.SetValue(Grid.RowProperty, 0);
                qDeviceInfo.SetValue(Grid.ColumnProperty, 0);
                this.DetailDeviceItemGrid.Children.Add(qDeviceInfo);
                qBasicInfo.SetValue(Grid.RowProperty, 0);
                qBasicInfo.SetValue(Grid.ColumnProperty, 1);
                this.DetailDeviceItemGrid.Children.Add(qBasicInfo);
            }
            // These controls are added in both layouts, giving four children in row 0 at columns 0
            // to 3.
            var qStartTime = new ItemC2ethernetDetail();
            qStartTime.DataContext = this.DataContext;
            var qValues = new ItemD2detailStop();
            qValues.DataContext = this.DataContext;
            qStartTime.SetValue(Grid.RowProperty, 0);
            qStartTime.SetValue(Grid.ColumnProperty, 2);
            this.DetailDeviceItemGrid.Children.Add(qStartTime);

            qValues.SetValue(Grid.RowProperty, 0);
            qValues.SetValue(Grid.ColumnProperty, 3);
            this.DetailDeviceItemGrid.Children.Add(qValues);
        }
    }
}
