/*
 * Builds one home-mode row for a calculation item in CalcItemGrid and passes its detail request
 * upward. UpdateChildListConrol places ItemA1playCalc, itemE1two and ItemDHomeModeCalcPlay in
 * columns 0 to 2 of row 0, gives each the parent's DataContext, and subscribes to the last one's
 * OnDetailButtonClick. A click there goes through ItemDHomeMode_OnDetailButtonClick and
 * QueryGoHomeView and is raised as OnQueryGoHomeView with the original sender and args.
 */
using LSMPAK.Component.List;
using LSMPAK.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ListItemHomeModeCalc.xaml 的交互逻辑
    /// </summary>
    public partial class ListItemHomeModeCalc : UserControl
    {
        public ListItemHomeModeCalc()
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
            // With no subscriber the request is dropped. Unlike the device home rows, this class
            // does not set CurrentLSMVM before raising.
            if (OnQueryGoHomeView != null)
            {
                OnQueryGoHomeView.Invoke(sender, e);
            }
        }
        private void ItemDHomeMode_OnDetailButtonClick(object sender, RoutedEventArgs e)
        {
            QueryGoHomeView(sender, e);
        }

        public void UpdateChildListConrol()
        {
            // Clearing takes the old ItemDHomeModeCalcPlay out of the grid, and a handler is
            // attached only to the newly created one.
            this.CalcItemGrid.Children.Clear();
            var qDeviceInfo = new ItemA1playCalc();
            qDeviceInfo.DataContext = this.DataContext;
            var qBasicInfo = new itemE1two();
            qBasicInfo.DataContext = this.DataContext;
            var qCode = new ItemDHomeModeCalcPlay();
            qCode.DataContext = this.DataContext;
            // This subscription is the only link from the child's click to OnQueryGoHomeView.
            qCode.OnDetailButtonClick += ItemDHomeMode_OnDetailButtonClick;

            qDeviceInfo.SetValue(Grid.RowProperty, 0);
            qDeviceInfo.SetValue(Grid.ColumnProperty, 0);
            this.CalcItemGrid.Children.Add(qDeviceInfo);

            qBasicInfo.SetValue(Grid.RowProperty, 0);
            qBasicInfo.SetValue(Grid.ColumnProperty, 1);
            this.CalcItemGrid.Children.Add(qBasicInfo);

            qCode.SetValue(Grid.RowProperty, 0);
            qCode.SetValue(Grid.ColumnProperty, 2);
            this.CalcItemGrid.Children.Add(qCode);
        }
    }
}
