/*
 * Forwards the detail menu bar's button clicks to public events, each raised with this control as
 * sender and the original routed arguments, so the hosting window decides what home, hint, manual,
 * setting and info do. No check or dialog runs here, and a click with no subscriber does nothing.
 * The shared CommonSettingViewModel singleton serves only as the DataContext for the XAML
 * bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlMenuBarDetail.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlMenuBarDetail : UserControl
    {
        // 個別設定用
        private CommonSettingViewModel _commonSetting;

        public UserControlMenuBarDetail()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            // Binding to the singleton means this bar shows the same settings as every other
            // control bound to it.
            this.DataContext = _commonSetting;
        }

        #region イベント関連
        // イベントハンドラの定義
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);
        /// <summary>
        /// Each event is raised by one click handler below and nowhere else in this class.
        /// </summary>
        public event ClickEventHandler OnGotoHomeButtonClick;
        public event ClickEventHandler OnHintButtonClick;
        public event ClickEventHandler OnManualButtonClick;
        public event ClickEventHandler OnSettingButtonClick;
        public event ClickEventHandler OnInfoButtonClick;
        #endregion


        #region メニューボタン押下
        // トップページに戻るボタン押下処理
        private void GotoHome_Click(object sender, RoutedEventArgs e)
        {
            // The null check skips raising when nothing has subscribed, which would otherwise
            // throw.
            if (OnGotoHomeButtonClick != null)
            {
                OnGotoHomeButtonClick(this, e);
            }
        }

        // エラー情報表示ボタン押下処理
        private void ShowError_Click(object sender, RoutedEventArgs e)
        {
        }

        // ワーニング情報表示ボタン押下処理
        private void ShowWarning_Click(object sender, RoutedEventArgs e)
        {
        }

        // NG情報表示ボタン押下処理
        private void ShowNG_Click(object sender, RoutedEventArgs e)
        {
        }

        // ヒント情報表示ボタン押下処理
        private void ShowHint_Click(object sender, RoutedEventArgs e)
        {
            if (OnHintButtonClick != null)
            {
                OnHintButtonClick(this, e);
            }
        }

        // マニュアル情報表示ボタン押下処理
        private void ShowManual_Click(object sender, RoutedEventArgs e)
        {
            if (OnManualButtonClick != null)
            {
                OnManualButtonClick(this, e);
            }
        }

        // 設定情報表示ボタン押下処理
        private void ShowSetting_Click(object sender, RoutedEventArgs e)
        {
            if (OnSettingButtonClick != null)
            {
                OnSettingButtonClick(this, e);
            }
        }

        // バージョン情報表示ボタン押下処理
        private void ShowInfo_Click(object sender, RoutedEventArgs e)
        {
            if (OnInfoButtonClick != null)
            {
                OnInfoButtonClick(this, e);
            }
        }
        #endregion
    }
}
