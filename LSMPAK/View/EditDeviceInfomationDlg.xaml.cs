/*
 * Edits the device's IP address, subnet mask and default gateway. The data path runs from three
 * text boxes through regex and subnet checks to commands on CurrentLSMVM. Checks run only when a
 * network interface is installed, and they stop at the first failure by setting that field's Valid
 * flag to false. After a Yes confirmation, each value is assigned and its command executed, then
 * only the interface board is reset. The save handler polls ResetLSMisCompleted once a second
 * until it returns true, then closes. Focusing a text box clears that field's error flag.
 */
namespace LSMPAK.View
{
    using ExtensionMethods;
    using LSMPAK.ViewModels;
    using System;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for EditDeviceInfomationDlg.xaml
    /// </summary>
    public partial class EditDeviceInfomationDlg : Window
    {
        /// 共有中のプロパティを格納した共有体
        private CommonSettingViewModel _commonSetting;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EditDeviceInfomationDlg()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;

            // The flag starts true. Save sets it false just before the reset and waits for it to
            // become true again.
            _commonSetting.CurrentLSMVM.ResetLSMisCompleted.Value = true;
        }

        /// <summary>
        /// ヘルプボタンを押下したらヘルプボタン表示状態を切り替える
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpButtonVisible = !(_commonSetting.HelpButtonVisible);
        }

        /// <summary>
        /// キャンセルボタンを押下したらダイアログを閉じる
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            this.DialogResult = false;
        }

        /// <summary>
        /// OKボタンを押下したら変更が取り込まれてダイアログを閉じる
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private async void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            // 入力したIPアドレスが正しいか
            _commonSetting.CurrentLSMVM.IPAddressValid.Value = true;
            // All three flags are reset first, so errors from an earlier attempt disappear. The
            // first failing check below then sets only its own flags.
            _commonSetting.CurrentLSMVM.SubnetMaskValid.Value = true;
            _commonSetting.CurrentLSMVM.DefaultGatewayValid.Value = true;

            string hostIp;  //0.0.0.0 ～ 255.255.255.255
            string loopbackIp;  //127.0.0.0/8
            string multicastIp;  //224.0.0.0 ～ 239.255.255.255
            string subnetNetmask;   //有効なサブネットマスク

            //###正規表現表示###
            hostIp = @"^((25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])\.){3}(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])$";
            // This pattern matches any address whose first octet is 127, such as 127.0.0.1.
            loopbackIp = @"^(127\.)((25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])\.){2}(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])$";
            // This pattern matches first octets 224–239, such as 224.0.0.1.
            multicastIp = @"^((23[0-9]|22[4-9])\.)((25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])\.){2}(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])$";
            subnetNetmask = @"^(0|128|192|224|240|248|252|254|255)(\.0){3}$|^(255\.)(128|192|224|240|248|252|254|255)(\.0){2}$|^(255\.){2}(128|192|224|240|248|252|254|255)(\.0)$|^(255\.){3}(128|192|224|240|248|252|254|255)$";

            //###チェック範囲###
            //ネットワークインターフェースが搭載されている場合のみ判定する
            if (_commonSetting.CurrentLSMVM.NetIFisInstallled.Value)
            {
                // IPアドレス
                if (!Regex.IsMatch(tbIPAddress.Text, hostIp))
                {
                    _commonSetting.CurrentLSMVM.IPAddressValid.Value = false;
                    // The event is marked handled and the method returns, so the dialog stays open
                    // and shows the field error.
                    e.Handled = true;
                    return;
                }

                if (Regex.IsMatch(tbIPAddress.Text, loopbackIp))
                {
                    _commonSetting.CurrentLSMVM.IPAddressValid.Value = false;
                    e.Handled = true;
                    return;
                }

                if (Regex.IsMatch(tbIPAddress.Text, multicastIp))
                {
                    _commonSetting.CurrentLSMVM.IPAddressValid.Value = false;
                    e.Handled = true;
                    return;
                }

                // サブネットマスク
                if (!Regex.IsMatch(tbSubnetMask.Text, hostIp))
                {
                    // The mask must first be a well-formed dotted quad before it is tested for
                    // contiguity.
                    _commonSetting.CurrentLSMVM.SubnetMaskValid.Value = false;
                    e.Handled = true;
                    return;
                }

                if (!Regex.IsMatch(tbSubnetMask.Text, subnetNetmask))
                {
                    _commonSetting.CurrentLSMVM.SubnetMaskValid.Value = false;
                    e.Handled = true;
                    return;
                }

                // デフォルトゲートウェイ
                if (!Regex.IsMatch(tbDefaultgateway.Text, hostIp))
                {
                    // The gateway gets the same format, loopback and multicast checks as the IP
                    // address.
                    _commonSetting.CurrentLSMVM.DefaultGatewayValid.Value = false;
                    e.Handled = true;
                    return;
                }

                if (Regex.IsMatch(tbDefaultgateway.Text, loopbackIp))
                {
                    _commonSetting.CurrentLSMVM.DefaultGatewayValid.Value = false;
                    e.Handled = true;
                    return;
                }

                if (Regex.IsMatch(tbDefaultgateway.Text, multicastIp))
                {
                    _commonSetting.CurrentLSMVM.DefaultGatewayValid.Value = false;
                    e.Handled = true;
                    return;
                }

                // ############
                IPAddress ip_address = IPAddress.Parse(tbIPAddress.Text);
                // The preceding regex checks passed, so these strings are valid dotted quads for
                // IPAddress.Parse.
                IPAddress subnetmask = IPAddress.Parse(tbSubnetMask.Text);
                IPAddress gateway_ip = IPAddress.Parse(tbDefaultgateway.Text);

                IPAddress NoUse = IPAddress.Parse("0.0.0.0");

                // The network and broadcast addresses come from the ExtensionMethods helpers,
                // computed with the entered subnet mask.
                IPAddress network_address = ip_address.GetNetworkAddress(subnetmask);
                IPAddress broadcast_address = ip_address.GetBroadcastAddress(subnetmask);
                IPAddress g_network_address = gateway_ip.GetNetworkAddress(subnetmask);

                //IPアドレスがブロードキャストアドレスと一致した場合はエラー
                if (ip_address.Equals(broadcast_address))
                {
                    _commonSetting.CurrentLSMVM.IPAddressValid.Value = false;
                    e.Handled = true;
                    return;
                }

                //ゲートウェイがIPアドレスと異なるネットワークにあり、0.0.0.0でもない場合はエラー
                if ((!network_address.Equals(g_network_address)) && (!g_network_address.Equals(NoUse)))
                {
                    _commonSetting.CurrentLSMVM.IPAddressValid.Value = false;
                    _commonSetting.CurrentLSMVM.DefaultGatewayValid.Value = false;
                    e.Handled = true;
                    return;
                }
            }

            // 確認：入力した値を反映しますか？
            string confirm = (string)Application.Current.FindResource("CRDKS_Confirmation");
            string msgContent = (string)Application.Current.FindResource("CRDKS_EditConnectedDeviceMsg1");
            string button1Sentenses = (string)Application.Current.FindResource("CRDKS_YES");
            string button2Sentenses = (string)Application.Current.FindResource("CRDKS_NO");

            bool? res;
            var dlg = new MessageDlgNoneIcon(confirm, msgContent, button1Sentenses, button2Sentenses, true);
            dlg.Owner = Window.GetWindow(this);
            res = dlg.ShowDialog();

            // Anything other than an explicit Yes leaves the dialog open without applying values.
            if (res.HasValue && res.Value) //「はい」が押されていたら
            {
                // The wait cursor stays until the reset-completion loop ends.
                this.Cursor = Cursors.Wait;
                if (_commonSetting.CurrentLSMVM.NetIFisInstallled.Value)
                {
                    //○入力した値を反映する。
                    IPAddress ip = IPAddress.Parse(tbIPAddress.Text);
                    // Each value is stored in the view model before its command executes, and the
                    // commands run in this order: IP, mask, then gateway.
                    _commonSetting.CurrentLSMVM.IPAddress.Value = ip;
                    _commonSetting.CurrentLSMVM.IPAddress_Command.Execute();

                    IPAddress sm = IPAddress.Parse(tbSubnetMask.Text);
                    _commonSetting.CurrentLSMVM.SubnetMask.Value = sm;
                    _commonSetting.CurrentLSMVM.SubnetMask_Command.Execute();

                    IPAddress dg = IPAddress.Parse(tbDefaultgateway.Text);
                    _commonSetting.CurrentLSMVM.DefaultGateway.Value = dg;
                    _commonSetting.CurrentLSMVM.DefaultGateway_Command.Execute();

                    //インターフェースボードのみリセットし、完了を待つ。
                    _commonSetting.CurrentLSMVM.ResetLSMisCompleted.Value = false;
                    _commonSetting.CurrentLSMVM.ResetLSM_Command.Execute(ComLib.Commander.enumResetOption.OnlyInterfaceBoard);

                    // Each await lets the UI thread keep running between checks. The loop has no
                    // timeout and continues until the flag becomes true.
                    while (_commonSetting.CurrentLSMVM.ResetLSMisCompleted.Value != true)
                    {
                        await Task.Delay(1000);
                    }
                }
                _commonSetting.HelpGuidanceItem = "";
                _commonSetting.HelpGuidanceMessage = "";
                this.Cursor = null;
                // The awaits let the window close meanwhile. WPF throws when DialogResult is set
                // on a window that is not showing as a dialog, so the visibility check is needed.
                if (this.IsVisible) DialogResult = true;
            }
        }

        /// <summary>
        /// 初期表示時に実施
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //初期設定
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            // Text boxes are filled only when an interface exists. Otherwise they keep their XAML
            // defaults.
            if (_commonSetting.CurrentLSMVM.NetIFisInstallled.Value)
            {
                tbIPAddress.Text = _commonSetting.CurrentLSMVM.IPAddressText.Value;
                tbSubnetMask.Text = _commonSetting.CurrentLSMVM.SubnetMaskText.Value;
                tbDefaultgateway.Text = _commonSetting.CurrentLSMVM.DefaultGatewayText.Value;

                // The error flags are cleared when the dialog opens, so earlier failures are not
                // shown.
                _commonSetting.CurrentLSMVM.IPAddressValid.Value = true;
                _commonSetting.CurrentLSMVM.SubnetMaskValid.Value = true;
                _commonSetting.CurrentLSMVM.DefaultGatewayValid.Value = true;
            }
        }

        /// <summary>
        /// 入力欄にフォーカスを移動した際の動作
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void Text_GotFocus(object sender, RoutedEventArgs e)
        {
            // The control's Name picks which flag to clear, so renaming a text box in XAML
            // requires updating these cases.
            string itemName = ((TextBox)sender).Name.ToString();
            switch (itemName)
            {
                case "tbIPAddress":
                    _commonSetting.CurrentLSMVM.IPAddressValid.Value = true;
                    break;
                case "tbSubnetMask":
                    _commonSetting.CurrentLSMVM.SubnetMaskValid.Value = true;
                    break;
                case "tbDefaultgateway":
                    _commonSetting.CurrentLSMVM.DefaultGatewayValid.Value = true;
                    break;

                // Any other control name leaves every flag unchanged.
                default:
                    return;
            }
        }
    }
}
