/*
 * Builds one home-mode row for an Ethernet device in MeasureItemListEthernetGrid. It mirrors the
 * plain device home row except that column 2 holds ItemC2ethernet. The view model's TwoItems flag
 * chooses the controls for columns 0 and 1, and ItemD1play in column 3 is wired so that its click
 * reaches QueryGoHomeView. That method records the row's view model as CurrentLSMVM in the shared
 * settings singleton and then raises OnQueryGoHomeView. DataContext must be an LSMPAK.ViewModel
 * when UpdateChildListConrol is called, or the cast gives null and the TwoItems access throws.
 */
using LSMPAK.Component.List;
using LSMPAK.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ListItemHomeModeDeviceEthernet.xaml 的交互逻辑
    /// </summary>
    public partial class ListItemHomeModeDeviceEthernet : UserControl
    {
        public ListItemHomeModeDeviceEthernet()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
        }
        private CommonSettingViewModel _commonSetting;
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);

        public event ClickEventHandler OnQueryGoHomeView;
        // 功能函数
        private void QueryGoHomeView(object sender, RoutedEventArgs e)
        {
            if (OnQueryGoHomeView != null)
            {
                // CurrentLSMVM is assigned before the event fires so the subscriber can read it. A
                // non-ViewModel DataContext stores null, and nothing is stored when no subscriber
                // is attached.
                _commonSetting.CurrentLSMVM = this.DataContext as ViewModel;
                OnQueryGoHomeView.Invoke(sender, e);
            }
        }
        private void ItemDHomeMode_OnDetailButtonClick(object sender, RoutedEventArgs e)
        {
            QueryGoHomeView(sender, e);
        }

        public void UpdateChildListConrol()
        {
            // Clearing first lets a refresh rebuild the row and drop the previous ItemD1play along
            // with its handler's effect.
            this.MeasureItemListEthernetGrid.Children.Clear();
            // True uses ItemA2doubleStop and ItemB1double, and any other value uses ItemA1play and
            // ItemB1single. Both fill columns 0 and 1 only.
            if ((this.DataContext as global::LSMPAK.ViewModel).TwoItems.Value == true)
            {
                var qDeviceInfo = new ItemA2doubleStop();
                qDeviceInfo.DataContext = this.DataContext;
                var qBasicInfo = new ItemB1double();
                qBasicInfo.DataContext = this.DataContext;
                qDeviceInfo.SetValue(Grid.RowProperty, 0);
                qDeviceInfo.SetValue(Grid.ColumnProperty, 0);
                this.MeasureItemListEthernetGrid.Children.Add(qDeviceInfo);
                qBasicInfo.SetValue(Grid.RowProperty, 0);
                qBasicInfo.SetValue(Grid.ColumnProperty, 1);
                this.MeasureItemListEthernetGrid.Children.Add(qBasicInfo);
            }
            else
            {
                var qDeviceInfo = new ItemA1play();
                qDeviceInfo.DataContext = this.DataContext;
                var qBasicInfo = new ItemB1single();
                qBasicInfo.DataContext = this.DataContext;
                qDeviceInfo.SetValue(Grid.RowProperty, 0);
                qDeviceInfo.SetValue(Grid.ColumnProperty, 0);
                this.MeasureItemListEthernetGrid.Children.Add(qDeviceInfo);
                qBasicInfo.SetValue(Grid.RowProperty, 0);
                qBasicInfo.SetValue(Grid.ColumnProperty, 1);
                this.MeasureItemListEthernetGrid.Children.Add(qBasicInfo);
            }
            var qStartTime = new ItemC2ethernet();
            qStartTime.DataContext = this.DataContext;
            var qCode = new ItemD1play();
            qCode.DataContext = this.DataContext;
            // This handler is what turns a click on ItemD1play into CurrentLSMVM being set and
            // OnQueryGoHomeView being raised.
            qCode.OnDetailButtonClick += this.ItemDHomeMode_OnDetailButtonClick;
            qStartTime.SetValue(Grid.RowProperty, 0);
            qStartTime.SetValue(Grid.ColumnProperty, 2);
            this.MeasureItemListEthernetGrid.Children.Add(qStartTime);

            qCode.SetValue(Grid.RowProperty, 0);
            qCode.SetValue(Grid.ColumnProperty, 3);
            this.MeasureItemListEthernetGrid.Children.Add(qCode);
        }
    }
}
