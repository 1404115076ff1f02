/*
 * WPF list row whose two buttons raise OnEditDeviceInfoButtonClick and OnSignalDeviceButtonClick
 * for a parent to handle. Before raising either event, the row stores its DataContext as
 * CommonSettingViewModel.Instance.CurrentLSMVM, so handlers read the chosen device from that
 * shared singleton.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace LSMPAK.Component.List
{
    /// <summary>
    /// ConnectedDeviceItem.xaml の相互作用ロジック
    /// </summary>
    public partial class ConnectedDeviceItem : UserControl
    {
        private ViewModels.CommonSettingViewModel _commonSetting;
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);
        public event ClickEventHandler OnEditDeviceInfoButtonClick;
        public event ClickEventHandler OnSignalDeviceButtonClick;
        public ConnectedDeviceItem()
        {
            InitializeComponent();
            _commonSetting = ViewModels.CommonSettingViewModel.Instance;
        }
        private void EditDeviceInfoButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnEditDeviceInfoButtonClick != null)
            {
                // The as cast stores null when the DataContext is not a ViewModel. Nothing is
                // stored when no handler is subscribed.
                _commonSetting.CurrentLSMVM = this.DataContext as ViewModel;
                OnEditDeviceInfoButtonClick(sender, e);
            }
        }
        private void SignalDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnSignalDeviceButtonClick != null)
            {
                _commonSetting.CurrentLSMVM = this.DataContext as ViewModel;
                OnSignalDeviceButtonClick(sender, e);
            }
        }
    }
}
