/*
 * WPF list control whose detail button raises OnDetailButtonClick for its parent. Unlike
 * ConnectedDeviceItem, it passes the click on without writing anything to the shared settings.
 */
using System.Windows;
using System.Windows.Controls;
namespace LSMPAK.Component.List
{
    /// <summary>
    /// ItemD1play.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemD1play : UserControl
    {
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);
        private ViewModels.CommonSettingViewModel _commonSetting;
        public event ClickEventHandler OnDetailButtonClick;


        public ItemD1play()
        {
            InitializeComponent();
            _commonSetting = ViewModels.CommonSettingViewModel.Instance;
        }
        private void GotoDetail_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click is simply ignored.
            if (OnDetailButtonClick != null)
            {
                OnDetailButtonClick(sender, e);
            }
        }
    }
}
