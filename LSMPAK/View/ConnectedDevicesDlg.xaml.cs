/*
 * Lists the managed measuring devices as item controls, lets the user edit a device's settings
 * behind an optional password, and toggles a device's LED. As in the calibration dialog, the
 * title-bar system menu and Alt+F4 are disabled. On load, each device from LSMsManager gets a
 * numbered ConnectedDeviceItem whose edit and signal events route back to this window. Non-null IP
 * addresses are gathered into IPAddressList, and CheckDuplicateDeviceItemList flags connected
 * devices whose address repeats. Every edit rebuilds that list and repeats the check, so the
 * warning flags always follow the current addresses. Closing turns off LED blinking on every
 * device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

using LSMPAK.Component.List;
using LSMPAK.ViewModels;
using ComLib;
using System.Net;

namespace LSMPAK.View
{
    /// <summary>
    /// ConnectedDevicesDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class ConnectedDevicesDlg : Window
    {
        #region サポート機能の無効化
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int VK_F4 = 0x0073;

        /// <summary>
        /// The handle exists here, so the style can be changed and the Alt+F4 hook registered in
        /// one place.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var helper = new WindowInteropHelper(this);
            int style = GetWindowLong(helper.Handle, GWL_STYLE);

            style &= ~WS_SYSMENU;
            SetWindowLong(helper.Handle, GWL_STYLE, style);
            HwndSource.FromHwnd(helper.Handle).AddHook(WndProc);

        }

        /// <summary>
        /// Marking Alt+F4 as handled stops the keyboard close, leaving the close button handler as
        /// the way out.
        /// </summary>
        static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSKEYDOWN)
            {
                if (wParam.ToInt32() == VK_F4)
                {
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }
        #endregion

        //subwindowで呼び出しているのでmain側の所有情報を取得
        CommonSettingViewModel _commonSetting = null;

        //check duplicate device item value initialize
        List<IPAddress> IPAddressList = new List<IPAddress>();

        public ConnectedDevicesDlg()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = (CommonSettingViewModel)_commonSetting;
        }

        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpButtonVisible = !(_commonSetting.HelpButtonVisible);
        }

        /// <summary>
        /// LED blinking is switched off on every managed device, not only the selected one, before
        /// DialogResult true closes the dialog.
        /// </summary>
        private void DevicesInfoListCloseButtonClick(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            //ダイアログクローズ時に全部の計測器を消灯
            foreach (LSMclass obj in LSMsManager.GetInstance().LSMsList)
                obj.TheLSMModel.Send_LEDBlinkingOff();

            DialogResult = true;
        }

        /// <summary>
        /// With both security and lock on, the password is asked for again after each wrong entry
        /// until it matches. Leaving the password dialog without confirming it returns without
        /// editing. With either setting off the check passes at once, and one edit ends the loop.
        /// </summary>
        private void EditDeviceInfoButtonClick(object sender, RoutedEventArgs e)
        {
            bool bPWCheck = false;
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            while (bPWCheck == false)
            {
                //パスワードセキュリティ有効時にパスワード確認ダイアログを表示
                if ((_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn)
                    && (_commonSetting.LockEnable.Value == enumLock.LockOn))
                {
                    InputPasswordDlg dialogInputPassword = new InputPasswordDlg();
                    dialogInputPassword.Owner = (Window)mainWindow;
                    bool? dialogresult = dialogInputPassword.ShowDialog();

                    if (dialogresult.Value == true)
                    {
                        //入力したパスワードと現在のパスワードが一致するか
                        bPWCheck = (dialogInputPassword.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value));
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    bPWCheck = true;
                }

                if (bPWCheck == true)
                {
                    // The edit dialog runs modally. Afterwards the NG flags are cleared and
                    // IPAddressList is rebuilt from the current devices, so the duplicate check
                    // sees any edited address.
                    EditDeviceInfomationDlg dialog = new EditDeviceInfomationDlg();
                    dialog.Owner = Window.GetWindow(this);
                    dialog.ShowDialog();

                    // check duplicate device item value initialize
                    IPAddressList.Clear();
                    foreach (LSMclass lsmobj in LSMsManager.GetInstance().LSMsList)
                    {
                        // warning icon off
                        lsmobj.TheLSMModel.IPAddressSettingNG = false;
                        lsmobj.TheLSMModel.SubnetMaskSettingNG = false;
                        lsmobj.TheLSMModel.DefaultGatewaySettingNG = false;
                        lsmobj.TheLSMModel.IFBoardSettingNG = false;

                        // check duplicate device item value
                        if(lsmobj.TheLSMModel.IPAddress != null) IPAddressList.Add(lsmobj.TheLSMModel.IPAddress);
                    }
                    // check duplicate device item value
                    CheckDuplicateDeviceItemList();
                }
                else
                {
                    string messageTitle = (string)Application.Current.FindResource("CRDKS_InputPassword"); //パスワード入力
                    string message = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1"); // パスワードが違います
                    string leftBtnMsg = (string)Application.Current.FindResource("CRDKS_OK"); //MainWindowの[閉じるボタン]のタイトル
                    bool isWarning = false;
                    Window w = new MessageDlgNoneIcon(
                        messageTitle,
                        message,
                        leftBtnMsg: leftBtnMsg,
                        rightBtnMsg: "",
                        Icon: isWarning)
                    { Owner = mainWindow };
                    w.ShowDialog();
                }
            }
        }
        //sender 
        //ConnectedDeviceItem該当のインスタンス
        //信号ボタンON/OFFの処理
        private void SignalDeviceButtonClick(object sender, RoutedEventArgs e)
        {
            // The toggle's state after the click chooses the command, and the command goes to
            // CurrentLSMVM.
            if (((System.Windows.Controls.Primitives.ToggleButton)sender).IsChecked.Value == true)
            {
                _commonSetting.CurrentLSMVM.LEDBlinkingOn_Command.Execute();
            }
            else
            {
                _commonSetting.CurrentLSMVM.LEDBlinkingOff_Command.Execute();
            }
        }

        #region トグル表示用
        /// <summary>
        /// The item list must be built first because it fills IPAddressList, which the duplicate
        /// check reads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            UpdateConnectedDeviceItemList();

            // check duplicate device item value
            CheckDuplicateDeviceItemList();
        }
        //接続済みみ計測器の情報をコンポーネントに追加
        private void UpdateConnectedDeviceItemList()
        {
            // The local function increments this counter, so devices are numbered from 1 in list
            // order.
            int ItemNo = 0;
            void AddItem(LSMclass LSMobj)
            {
                ConnectedDeviceItem item = new ConnectedDeviceItem();
                string devName = string.Empty;
                item.DataContext = new ViewModel(LSMobj, item);
                // Hyphens are replaced so the name is valid for an element. For example, the
                // second device with ID "AB-12" gets DeviceEntryNo "2" and Name "No2_AB_12", which
                // RegisterName makes findable by name.
                devName = LSMobj.ID.Replace("-", "_");
                LSMobj.TheLSMModel.DeviceEntryNo = (++ItemNo).ToString();       // No
                devName = string.Format("No{0}_{1}", ItemNo, devName);
                item.OnEditDeviceInfoButtonClick += this.EditDeviceInfoButtonClick;
                item.OnSignalDeviceButtonClick += this.SignalDeviceButtonClick;
                item.Name = devName;
                this.spDeviceListItem.RegisterName(devName, item);
                this.spDeviceListItem.Children.Add(item);
            }

            // check duplicate device item value initialize
            IPAddressList.Clear();

            // Warning flags are cleared before the check so they reflect only this pass, and
            // devices without an address are left out of the duplicate list.
            foreach (LSMclass obj in LSMsManager.GetInstance().LSMsList)
            {
                // warning icon off
                obj.TheLSMModel.IPAddressSettingNG = false;
                obj.TheLSMModel.SubnetMaskSettingNG = false;
                obj.TheLSMModel.DefaultGatewaySettingNG = false;
                obj.TheLSMModel.IFBoardSettingNG = false;

                AddItem(obj);

                // check duplicate device item value
                if (obj.TheLSMModel.IPAddress != null) IPAddressList.Add(obj.TheLSMModel.IPAddress);
            }
        }

        //IPAddressの重複チェック
        private void CheckDuplicateDeviceItemList()
        {
            // The first pass groups the addresses and, for each address seen more than once, flags
            // IPAddressSettingNG on every connected device holding it, compared by string form.
            // The second pass sets each connected device's IFBoardSettingNG to the OR of its IP,
            // subnet and gateway flags. Example: with addresses A, A and B, all connected, the two
            // A devices get both flags. Disconnected devices keep whatever flags they already had.
            int iLSMcnt = LSMsManager.GetInstance().LSMsList.Count;

            // IPAddress
            if (IPAddressList.Count > 0)
            {
                var IPAddressDuplicateValueList = IPAddressList
                    .GroupBy(name => name)
                    .Where(name => name.Count() > 1)
                    .Select(group => group.Key)
                    .ToList();
                for (int ConnectLSMcnt = 0; ConnectLSMcnt < IPAddressDuplicateValueList.Count(); ConnectLSMcnt++)
                {
                    for (int ListLSMcnt = 0; ListLSMcnt < iLSMcnt; ListLSMcnt++)
                    {
                        if (LSMsManager.GetInstance().LSMsList[ListLSMcnt].TheLSMModel.NetIFisConnected == true)
                        {
                            if (LSMsManager.GetInstance().LSMsList[ListLSMcnt].TheLSMModel.IPAddress?.ToString() == IPAddressDuplicateValueList[ConnectLSMcnt].ToString())
                            {
                                LSMsManager.GetInstance().LSMsList[ListLSMcnt].TheLSMModel.IPAddressSettingNG = true;
                            }
                        }
                    }
                }
            }

            // device item warning icon display
            bool bResult = false;
            for (int ListLSMcnt = 0; ListLSMcnt < iLSMcnt; ListLSMcnt++)
            {
                if (LSMsManager.GetInstance().LSMsList[ListLSMcnt].TheLSMModel.NetIFisConnected == true)
                {
                    // bResult is reset for each device, so one device's warning does not carry
                    // over to the next.
                    bResult = false;
                    bResult |= LSMsManager.GetInstance().LSMsList[ListLSMcnt].TheLSMModel.IPAddressSettingNG;
                    bResult |= LSMsManager.GetInstance().LSMsList[ListLSMcnt].TheLSMModel.SubnetMaskSettingNG;
                    bResult |= LSMsManager.GetInstance().LSMsList[ListLSMcnt].TheLSMModel.DefaultGatewaySettingNG;
                    LSMsManager.GetInstance().LSMsList[ListLSMcnt].TheLSMModel.IFBoardSettingNG = bResult;
                }
            }
        }
        #endregion
    }
}
