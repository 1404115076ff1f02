/*
 * Forwards the home menu bar's button clicks to public events for the hosting window, with this
 * control as sender. Device, hint, manual, setting and info clicks raise their events directly.
 * Calculation and clear-calculation first pass a password loop that prompts only when security and
 * lock are both on in the shared CommonSettingViewModel singleton. A wrong password shows an error
 * dialog and prompts again, and cancelling stops without raising anything. The singleton is also
 * the DataContext for the XAML bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlMenuBarHome.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlMenuBarHome : UserControl
    {
        // 個別設定用
        private CommonSettingViewModel _commonSetting;

        public UserControlMenuBarHome()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            // Because the singleton is shared, security settings changed elsewhere apply to the
            // very next click here.
            this.DataContext = _commonSetting;
        }

        #region イベント関連
        // イベントハンドラの定義
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);
        /// <summary>
        /// Calculation and clear-calculation are raised only after the password check; the other
        /// events fire whenever they have subscribers.
        /// </summary>
        public event ClickEventHandler OnConnectedDevicesButtonClick;
        public event ClickEventHandler OnCalculationButtonClick;
        public event ClickEventHandler OnClearCalculationButtonClick;
        public event ClickEventHandler OnHintButtonClick;
        public event ClickEventHandler OnManualButtonClick;
        public event ClickEventHandler OnSettingButtonClick;
        public event ClickEventHandler OnInfoButtonClick;
        #endregion

        #region メニューボタン押下
        // 接続デバイス設定ボタン押下
        private void ShowConnectedDevices_Click(object sender, RoutedEventArgs e)
        {
            if (OnConnectedDevicesButtonClick != null)
            {
                OnConnectedDevicesButtonClick(this, e);
            }
        }

        // 演算機能ボタン押下
        private void ShowCalculation_Click(object sender, RoutedEventArgs e)
        {
            // The loop ends when a password matches or when none is required; cancelling the
            // prompt returns instead.
            bool isPasswordOK = false;
            MainWindow mainForm = Application.Current.MainWindow as MainWindow;

            while (!isPasswordOK)
            {
                // パスワード入力
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn &&
                    _commonSetting.LockEnable.Value == enumLock.LockOn)
                {
                    InputPasswordDlg dlg = new InputPasswordDlg();
                    dlg.Owner = mainForm;

                    var result = dlg.ShowDialog();
                    // A true result compares the input exactly and case-sensitively with the
                    // stored runtime password; false means cancel and leaves without raising the
                    // event.
                    if (result.Value)
                    {
                        isPasswordOK = dlg.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    isPasswordOK = true;
                }
                // Example: with security on and lock off, no prompt appears and the event is
                // raised on the first pass.
                if (isPasswordOK)
                {
                    if (OnCalculationButtonClick != null)
                    {
                        OnCalculationButtonClick(this, e);
                    }
                }
                else
                {
                    // パスワード入力エラー
                    var heading = (string)Application.Current.FindResource("CRDKS_InputPassword");
                    // A wrong entry shows this message, then the loop reopens the password dialog.
                    var message = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                    var okText = (string)Application.Current.FindResource("CRDKS_OK");
                    var iconVisibility = false;

                    var dlg = new MessageDlgNoneIcon(heading, message, okText, "", iconVisibility);
                    dlg.Owner = mainForm;
                    dlg.ShowDialog();
                }
            }
        }
        
        // 演算機能消去ボタン押下
        private void ClearCalculation_Click(object sender, RoutedEventArgs e)
        {
            // Same gate as the calculation button; only the raised event differs.
            bool isPasswordOK = false;
            MainWindow mainForm = Application.Current.MainWindow as MainWindow;

            while (!isPasswordOK)
            {
                // パスワード入力
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn &&
                    _commonSetting.LockEnable.Value == enumLock.LockOn)
                {
                    InputPasswordDlg dlg = new InputPasswordDlg();
                    dlg.Owner = mainForm;

                    var result = dlg.ShowDialog();
                    if (result.Value)
                    {
                        isPasswordOK = dlg.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    isPasswordOK = true;
                }
                if (isPasswordOK)
                {
                    // Raised once per successful password, after which the loop ends.
                    if (OnClearCalculationButtonClick != null)
                    {
                        OnClearCalculationButtonClick(this, e);
                    }
                }
                else
                {
                    // パスワード入力エラー
                    var heading = (string)Application.Current.FindResource("CRDKS_InputPassword");
                    var message = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                    var okText = (string)Application.Current.FindResource("CRDKS_OK");
                    var iconVisibility = false;

                    var dlg = new MessageDlgNoneIcon(heading, message, okText, "", iconVisibility);
                    dlg.Owner = mainForm;
                    dlg.ShowDialog();
                }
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
            // Hint, manual, setting and info need no password and do nothing when unsubscribed.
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
