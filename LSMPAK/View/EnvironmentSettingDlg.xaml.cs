/*
 * Edits the application-wide settings held in the CommonSettingViewModel singleton, which also
 * serves as the window's data context. Window_Loaded copies the current values into the *Temp
 * fields and syncs the radio buttons and combo box. The language, communication, security, lock
 * and unit radio handlers write each change straight into the view model, asking for a password or
 * a confirmation first where the rules require it. Cancel writes the copied values back. OK
 * validates the Ethernet search range typed in the text boxes and derives the range's end address.
 * It then saves the decimal digits and either pushes the unit to each LSM or reloads that LSM's
 * settings, and finally closes with DialogResult true; a failed check leaves the dialog open with
 * a validity flag set to false.
 */
using ComLib;
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static ComLib.Commander;
using LSMPAK.ViewModels;
namespace LSMPAK.View
{
    /// <summary>
    /// EnvironmentSettingDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class EnvironmentSettingDlg : Window
    {
        /// <summary>
        /// Shared singleton instance: the radio handlers below write into it right away, so the
        /// live settings change before OK is pressed, and Cancel depends on the snapshot to undo
        /// them.
        /// </summary>
        CommonSettingViewModel _commonSetting;

        // For comfirming unit changed when LSM pass authentication.
        bool unitChangedComfirmed;
        // Temporary stored comparison element for cancel button click.
        string LanguageCultureTemp;
        /// <summary>
        /// These snapshot fields are assigned only in Window_Loaded, so Cancel and the unit
        /// comparison in the OK handler assume the window has loaded; until then they hold default
        /// values.
        /// </summary>
        enumConnectionMethod CommunicationMethodTemp;
        string IPAddressSearchRange_MinTemp;
        string IPAddressSearchRange_MaxTemp;
        string IPAddressSearchCountTemp;
        enumLengthUnit CommonUnitTemp;
        int DecimalDigitTemp;
        string RuntimeSecurityTemp;
        /// <summary>
        /// Security and lock are stored as uint and turned back into their enums with Enum.ToObject
        /// when Cancel restores them.
        /// </summary>
        uint SecurityEnableTemp;
        uint LockEnableTemp;

        /// <summary>
        /// 機　　能：初期化処理
        /// 戻 り 値：なし
        /// 引　　数：なし
        /// </summary>
        public EnvironmentSettingDlg()
        {
            // Must run before any named control such as tbIPAddressSearchRangeMin is touched,
            // because those fields are created by InitializeComponent.
            InitializeComponent();

            // Initialize the viewmodel & set data context.
            _commonSetting = CommonSettingViewModel.Instance;
            // Setting the data context to the singleton lets the XAML bindings read and write the
            // same object that the handlers change.
            this.DataContext = _commonSetting;

            // The two text boxes are filled by hand rather than read back through the view model,
            // and the OK handler reads the text boxes; the range maximum is never typed in and is
            // derived on OK.
            tbIPAddressSearchRangeMin.Text = _commonSetting.IPAddressSearchRange_Min.Value;
            tbIPAddressSearchCount.Text = _commonSetting.IPAddressSearchCount.Value;
            // Together with the digit-only input filter and the blocked paste, this limits the
            // count box to 0–999 made only of digits; values above 255 are still rejected on OK.
            tbIPAddressSearchCount.MaxLength = 3;
        }

        /// <summary>
        /// 機　　能：OKボタンを押したときの処理
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　RoutedEventArgs
        /// </summary>
        private void SaveEnvConfigButton_Click(object sender, RoutedEventArgs e)
        {
            // Starts as true so that, when the unit is unchanged, saving goes ahead without any
            // confirmation dialog.
            bool? result = true;

            // 単位系変更の場合
            if (CommonUnitTemp != _commonSetting.CommonUnit.Value)
            {
                // 確認ダイアログを表示する
                string strTitle = (string)Application.Current.FindResource("CRDKS_Confirmation");
                string strMessage = (string)Application.Current.FindResource("CRDKS_RestartLSMMessage1") + "\n" + (string)Application.Current.FindResource("CRDKS_UnitMsg4");
                string strBtn1Name = (string)Application.Current.FindResource("CRDKS_YES");
                string strBtn2Name = (string)Application.Current.FindResource("CRDKS_NO");
                // The final true enables the second (No) button; the password-error messages
                // further down pass false there and show only OK.
                MessageDlgNoneIcon MessageWindow = new MessageDlgNoneIcon(strTitle, strMessage, strBtn1Name, strBtn2Name, true)
                {
                    Owner = Window.GetWindow(this)
                };
                // A result of false or null skips all the saving below and leaves the dialog open;
                // the new unit stays in the view model until Cancel restores it.
                result = MessageWindow.ShowDialog();
            }
            // Only an explicit true from the unit dialog, or the initial true when no dialog was
            // shown, lets the save go ahead.
            if (result == true)
            {
                // Clear help guidance screen when press OK.
                _commonSetting.HelpGuidanceItem = "";
                _commonSetting.HelpGuidanceMessage = "";
                // Both validity flags are reset before checking again, so an error from an earlier
                // OK press does not persist when the input is now correct.
                _commonSetting.IPAddressSearchRange_MinValid.Value = true;
                _commonSetting.IPAddressSearchCountValid.Value = true;

                // The previous culture is kept so the PDF language is refreshed only on a real
                // change.
                string temp = _commonSetting.LanguageCulture.Value;
                // Index 0 maps to ja-JP; index 1 and every other index, including -1 when nothing
                // is selected, map to en-US.
                if (cbSelectLanguage.SelectedIndex == 0)
                {
                    _commonSetting.LanguageCulture.Value = "ja-JP";
                }
                else if (cbSelectLanguage.SelectedIndex == 1)
                {
                    _commonSetting.LanguageCulture.Value = "en-US";
                }
                else
                {
                    _commonSetting.LanguageCulture.Value = "en-US";
                }
                // The language is applied before the IP checks, so if a check below fails the
                // dialog stays open with the new culture already in effect.
                if (temp != _commonSetting.LanguageCulture.Value)
                {
                    // Update PDF view's language
                    PDFView.GetInstance().UpdatePDFLanguage();
                }
                    
                // IPアドレスチェック
                string pattern = @"^((25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])\.){3}(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])$";
                // 接続方法：Ethernetの場合、IP検索範囲の最小アドレスをチェックする。
                if (_commonSetting.ConnectionMethod.Value == enumConnectionMethod.Ethernet)
                {
                    if (!Regex.IsMatch(tbIPAddressSearchRangeMin.Text, pattern))
                    {
                        _commonSetting.IPAddressSearchRange_MinValid.Value = false;
                        // Marking the routed event handled and returning without setting
                        // DialogResult keeps the dialog open so the user can correct the address.
                        e.Handled = true;
                        return;
                    }

                    // The typed values reach the view model only after the address passes, and
                    // only for Ethernet; with USB the text boxes are not read at all.
                    _commonSetting.IPAddressSearchRange_Min.Value = tbIPAddressSearchRangeMin.Text;
                    _commonSetting.IPAddressSearchCount.Value = tbIPAddressSearchCount.Text;

                    int cnt;
                    // Empty or non-numeric text becomes 0, which the range check below rejects as
                    // an invalid count.
                    if (!int.TryParse(tbIPAddressSearchCount.Text, out cnt))
                    {
                        cnt = 0;
                    }
                    // Counts from 1 to 255 are accepted; for example, 0 or 300 sets only the count
                    // validity flag to false.
                    if (cnt >= 1 && cnt <= 255)
                    {
                        // 最大IPアドレス値
                        byte[] maxaddresbytes = IPAddress.Parse("255.255.255.255").GetAddressBytes();
                        // GetAddressBytes returns network byte order, so reversing before
                        // BitConverter.ToUInt32 gives the numeric address on a little-endian
                        // machine.
                        Array.Reverse(maxaddresbytes);
                        uint maxIpAddressValue = BitConverter.ToUInt32(maxaddresbytes, 0);

                        // 入力した最小アドレス
                        byte[] mInAddressBytes = IPAddress.Parse(tbIPAddressSearchRangeMin.Text).GetAddressBytes();
                        Array.Reverse(mInAddressBytes);
                        uint mInIpAddressValue = BitConverter.ToUInt32(mInAddressBytes, 0);
                        if (mInIpAddressValue > maxIpAddressValue)
                        {
                            _commonSetting.IPAddressSearchRange_MinValid.Value = false;
                            e.Handled = true;
                            return;
                        }

                        // IP検索範囲の検索数量
                        uint nMaxSearchValue = mInIpAddressValue + (uint)(cnt - 1);
                        if (mInIpAddressValue > nMaxSearchValue)
                        {
                            _commonSetting.IPAddressSearchRange_MinValid.Value = false;
                            _commonSetting.IPAddressSearchCountValid.Value = false;
                            e.Handled = true;
                            return;
                        }
                            
                        if (nMaxSearchValue > maxIpAddressValue)
                        {
                            _commonSetting.IPAddressSearchCountValid.Value = false;
                            e.Handled = true;
                            return;
                        }

                        // 最大IP検索範囲
                        byte[] MIPbytes = BitConverter.GetBytes(nMaxSearchValue);
                        Array.Reverse(MIPbytes);
                        string MinIpAddress = new System.Net.IPAddress(MIPbytes).ToString();
                        // The derived end address is stored as the range maximum; the user does
                        // not edit this value directly.
                        _commonSetting.IPAddressSearchRange_Max.Value = MinIpAddress;
                    }
                    else
                    {
                        // 検索数量がエラーの場合
                        _commonSetting.IPAddressSearchCountValid.Value = false;
                        // A count outside 1–255 ends the save here, before the decimal digits or
                        // the LSM list are touched.
                        e.Handled = true;
                        return;
                    }
                }

                // 小数点桁数を保存する
                App.AppSettings.DecimalDigit = _commonSetting.DecimalDigit.Value;

                // Change all LSM's command list and connect method after application setting is changed.
                int iCount = LSMsManager.GetInstance().LSMsList.Count;
                // Each managed LSM is either brought to the common unit or asked to reload its
                // settings.
                for (int i = 0; i < iCount; i++)
                {
                    // The unit test is made per LSM against its model's LengthUnit, not against
                    // CommonUnitTemp, so an LSM that already differed is updated even when the
                    // user did not change the unit.
                    if (LSMsManager.GetInstance().LSMsList[i].TheLSMModel.LengthUnit != _commonSetting.CommonUnit.Value)
                    {
                        //単位系を一致するように更新する
                        LSMsManager.GetInstance().LSMsList[i].TheLSMModel.LengthUnit = _commonSetting.CommonUnit.Value;
                        // The model's unit is updated first, and then the unit command is sent
                        // through that LSM's commander.
                        LSMsManager.GetInstance().LSMsList[i].TheCommander.SSYS_UNIT(_commonSetting.CommonUnit.Value);
                        // change unit ,need polling measurement data again
                        foreach (LSMclass LSM in LSMsManager.GetInstance().LSMsList)
                        {
                            // This inner loop stops polling on every LSM in the list, and it runs
                            // once for each LSM whose unit did not match.
                            LSM.TheLSMModel.LSMMeasurementModel.StopPolling();
                        }
                    }
                    else
                    {
                        // Read all LSMs' settings when common settings changed.
                        LSMsManager.GetInstance().LSMsList[i].TheLSMModel.LoadLSMSettingsFromLSM();
                    }
                }

                // Setting DialogResult closes the modal dialog and makes its ShowDialog call
                // return true.
                this.DialogResult = true;
            }
        }
        /// <summary>
        /// IP 形式文字列を整数に変換する
        /// </summary>
        /// <param name="ipAddress">IP 形式文字列</param>
        /// <returns>整数</returns>
        private long IPAddressToInt(string ipAddress)
        {
            // The address bytes are reversed into little-endian order and then copied into the low
            // half of an 8-byte buffer, so the Int64 read is non-negative.
            byte[] bytes = IPAddress.Parse(ipAddress).GetAddressBytes().Reverse().ToList().ToArray();
            byte[] temp = new byte[8];
            // For IPv4 this copies 4 bytes; a 16-byte IPv6 address does not fit the 8-byte buffer
            // and makes Array.Copy throw, and an unparsable string already throws in
            // IPAddress.Parse.
            Array.Copy(bytes, temp, bytes.Length);
            return BitConverter.ToInt64(temp.ToArray(), 0);
        }
        /// <summary>
        /// 機　　能：キャンセルボタンを押したときの処理
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　RoutedEventArgs
        /// </summary>
        private void CancelEncConfigButton_Click(object sender, RoutedEventArgs e)
        {
            // Clear help guidance screen when press Cancel.
            _commonSetting.HelpGuidanceItem = "";
            // Cancel clears the help text just as OK and Window_Loaded do, so no guidance remains
            // when the dialog closes.
            _commonSetting.HelpGuidanceMessage = "";

            // Every setting the handlers may have changed is written back from the snapshot taken
            // in Window_Loaded, which undoes the immediate writes those handlers made.
            _commonSetting.LanguageCulture.Value = LanguageCultureTemp;

            _commonSetting.ConnectionMethod.Value = CommunicationMethodTemp;
            _commonSetting.IPAddressSearchRange_Min.Value = IPAddressSearchRange_MinTemp;
            // The maximum is restored as well, because OK may have replaced it with a derived end
            // address before a later check failed.
            _commonSetting.IPAddressSearchRange_Max.Value = IPAddressSearchRange_MaxTemp;
            _commonSetting.IPAddressSearchCount.Value = IPAddressSearchCountTemp;

            _commonSetting.CommonUnit.Value = CommonUnitTemp;
            _commonSetting.DecimalDigit.Value = DecimalDigitTemp;
            _commonSetting.RuntimeSecurity.Value = RuntimeSecurityTemp;
            // The uint snapshots are converted back into the enum types the view model properties
            // expect.
            _commonSetting.SecurityEnable.Value = (enumSecurity)System.Enum.ToObject(typeof(enumSecurity), SecurityEnableTemp);
            _commonSetting.LockEnable.Value = (enumLock)System.Enum.ToObject(typeof(enumLock), LockEnableTemp);


            // A false DialogResult closes the dialog, and ShowDialog returns false to the caller.
            this.DialogResult = false;
        }
        /// <summary>
        /// 機　　能：ヒントボタンを押したときの処理
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　RoutedEventArgs
        /// </summary>
        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Each click flips the help-button visibility flag in the view model.
            _commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
        }
        /// <summary>
        /// 機　　能：接続方法（USB　・　Ethernet）が選択された場合
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　RoutedEventArgs
        /// </summary>
        private void CommunicationRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // rb is null for any sender that is not a RadioButton, and then neither branch below
            // matches.
            RadioButton rb = sender as RadioButton;

            // USB接続
            if (rb == RaComm_USB)
            {
                // The confirmation appears only when the choice really changes, so checking the
                // radio that already matches the view model, as Window_Loaded does, opens no
                // dialog.
                if (_commonSetting.ConnectionMethod.Value == enumConnectionMethod.Ethernet)
                {
                    ConfirmCommMethodChangeDlg ConfirmDialog = new ConfirmCommMethodChangeDlg();
                    ConfirmDialog.Owner = Window.GetWindow(this);
                    // The confirmation dialog is modal; its result decides whether the switch is
                    // kept or reverted.
                    bool? bResult = new bool?(ConfirmDialog.ShowDialog().Value);
                    if (bResult.Value)
                    {
                        _commonSetting.ConnectionMethod.Value = enumConnectionMethod.USB;
                        RaComm_USB.IsChecked = true;
                    }
                    else
                    {
                        // On refusal the view model is set back before the old radio is checked,
                        // so the Checked event that this raises finds the method unchanged and
                        // does not ask again.
                        _commonSetting.ConnectionMethod.Value = enumConnectionMethod.Ethernet;
                        RaComm_Ethernet.IsChecked = true;
                    }
                }
            }
            else if (rb == RaComm_Ethernet)
            {
                // Ethernet接続
                if (_commonSetting.ConnectionMethod.Value == enumConnectionMethod.USB)
                {
                    // This branch mirrors the USB branch for a switch from USB to Ethernet.
                    ConfirmCommMethodChangeDlg ConfirmDialog = new ConfirmCommMethodChangeDlg();
                    ConfirmDialog.Owner = Window.GetWindow(this);
                    bool? bResult = new bool?(ConfirmDialog.ShowDialog().Value);
                    if (bResult.Value)
                    {
                        _commonSetting.ConnectionMethod.Value = enumConnectionMethod.Ethernet;
                        RaComm_Ethernet.IsChecked = true;
                    }
                    else
                    {
                        // Reverting to USB in the same order, first the value and then the radio,
                        // keeps the nested Checked event from prompting again.
                        _commonSetting.ConnectionMethod.Value = enumConnectionMethod.USB;
                        RaComm_USB.IsChecked = true;
                    }
                }
            }

        }

        /// <summary>
        /// 機　　能：編集ボタンを押したときの処理
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　RoutedEventArgs
        /// </summary>
        private void EditPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            // The password editor runs modally over this dialog; nothing here reads its result.
            EditPasswordDlg ChangeDialog = new EditPasswordDlg();
            ChangeDialog.Owner = Window.GetWindow(this);

            ChangeDialog.ShowDialog();
        }

        /// <summary>
        /// 機　　能：Windowプログラムの最初の描画が実行された時
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　RoutedEventArgs
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Clear help guidance screen when load window.
            _commonSetting.HelpGuidanceItem = "";
            // The help text is cleared first, and then the snapshot is taken before any radio is
            // checked below.
            _commonSetting.HelpGuidanceMessage ="";
            // Store data for comparison with cancel.
            LanguageCultureTemp = _commonSetting.LanguageCulture.Value;

            // The snapshot must be taken before the radios below are checked, because checking
            // them can run the handlers that write to the view model.
            CommunicationMethodTemp = _commonSetting.ConnectionMethod.Value;
            IPAddressSearchRange_MinTemp = _commonSetting.IPAddressSearchRange_Min.Value;
            IPAddressSearchRange_MaxTemp = _commonSetting.IPAddressSearchRange_Max.Value;
            IPAddressSearchCountTemp = _commonSetting.IPAddressSearchCount.Value;
            CommonUnitTemp = _commonSetting.CommonUnit.Value;
            DecimalDigitTemp = _commonSetting.DecimalDigit.Value;
            RuntimeSecurityTemp = _commonSetting.RuntimeSecurity.Value;
            SecurityEnableTemp = (uint)_commonSetting.SecurityEnable.Value;
            LockEnableTemp = (uint)_commonSetting.LockEnable.Value;

            // The validity flags start as true so the dialog opens with no error state carried
            // over from an earlier session.
            _commonSetting.IPAddressSearchRange_MinValid.Value = true;
            _commonSetting.IPAddressSearchCountValid.Value = true;

            // A culture other than ja-JP or en-US leaves the combo box's selection as it is.
            if (_commonSetting.LanguageCulture.Value == "ja-JP")
            {
                cbSelectLanguage.SelectedIndex = 0;
            }
            else if(_commonSetting.LanguageCulture.Value == "en-US")
            {
                cbSelectLanguage.SelectedIndex = 1;
            }

            // Checking the radio that matches the current unit runs CommonUnit_Checked, but that
            // handler returns at once because the unit is unchanged.
            if (_commonSetting.CommonUnit.Value == enumLengthUnit.mm)
            {
                RaUnit_mm.IsChecked = true;
            }
            else if (_commonSetting.CommonUnit.Value == enumLengthUnit.IN)
            {
                RaUnit_inch.IsChecked = true;
            }

            // The same no-prompt rule applies here, since CommunicationRadioButton_Checked asks
            // only when the method differs.
            if (_commonSetting.ConnectionMethod.Value == enumConnectionMethod.USB)
            {
                RaComm_USB.IsChecked = true;
            }
            else if (_commonSetting.ConnectionMethod.Value == enumConnectionMethod.Ethernet)
            {
                RaComm_Ethernet.IsChecked = true;
            }

            if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn)
            {
                RaSecEnabled.IsChecked = true;
            }
            else if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOff)
            {
                RaSecuDisable.IsChecked = true;
            }

            if (_commonSetting.LockEnable.Value == enumLock.LockOn)
            {
                RaLockOn.IsChecked = true;
            }
            else if (_commonSetting.LockEnable.Value == enumLock.LockOff)
            {
                RaLockOff.IsChecked = true;
            }
        }

        /// <summary>
        /// 機　　能：security設定changed時について
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　RoutedEventArgs
        /// </summary>
        private void Security_Checked(object sender, RoutedEventArgs e)
        {
            // Turning security off may require the runtime password; turning it on needs no
            // password at all.
            RadioButton rb = sender as RadioButton;

            if (rb == RaSecuDisable)
            {
                bool pwCheck = false;
                // Password and error dialogs in this handler are owned by the application's main
                // window, not by this dialog.
                MainWindow owner = Application.Current.MainWindow as MainWindow;
                while(!pwCheck)
                {
                    // A password is asked for only when security and lock are both on; in any
                    // other state, disabling goes ahead at once.
                    if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn && _commonSetting.LockEnable.Value == enumLock.LockOn)
                    {
                        // ロック設定中の場合のみ、case1のダイアログ
                        InputPasswordDlg InputPasswordWindow = new InputPasswordDlg();
                        InputPasswordWindow.Owner = owner;
                        // Cancelling the password dialog puts security back on and leaves the
                        // handler without looping.
                        bool? iin = new bool?(InputPasswordWindow.ShowDialog().Value);
                        if (iin.Value)
                        {
                            // The typed password must equal RuntimeSecurity exactly, using
                            // ordinal, case-sensitive string equality.
                            pwCheck = (InputPasswordWindow.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value));
                        }
                        else
                        {
                            _commonSetting.SecurityEnable.Value = enumSecurity.SecurityOn;
                            RaSecEnabled.IsChecked = true;
                            return;
                        }
                    }
                    else
                    {
                        pwCheck = true;
                    }
                    // IN Check 
                    if (pwCheck)
                    {
                        // A correct password, or no password being needed, switches security off
                        // and forces the lock on.
                        _commonSetting.SecurityEnable.Value = enumSecurity.SecurityOff;
                        RaSecuDisable.IsChecked = true;
                        // 画面を一つずつしかないので、セキュリティ設定を設定「OFF」場合、自動的にロック設定を「ON」
                        _commonSetting.LockEnable.Value = enumLock.LockOn;

                        return;
                    }
                    else
                    {
                        //　password wrong ,do message
                        string strTitle = (string)Application.Current.FindResource("CRDKS_InputPassword");
                        string strMessage = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                        string strBtn1Name = (string)Application.Current.FindResource("CRDKS_OK");
                        bool bBtn2Enabled = false;
                        MessageDlgNoneIcon MessageWindow = new MessageDlgNoneIcon(strTitle, strMessage, strBtn1Name, "", bBtn2Enabled)
                        {
                            Owner = owner
                        };
                        MessageWindow.ShowDialog();
                        // After a wrong password, security is put back on and the loop repeats;
                        // because both flags are still on, the password dialog opens again until
                        // the user enters the right one or cancels.
                        _commonSetting.SecurityEnable.Value = enumSecurity.SecurityOn;
                        RaSecEnabled.IsChecked = true;
                    }
                }
                return;
            }
            else if (rb == RaSecEnabled)
            {
                // Enabling security needs no check and only updates the view model to match the
                // radio.
                _commonSetting.SecurityEnable.Value = enumSecurity.SecurityOn;
                RaSecEnabled.IsChecked = true;
                return;
            }
        }

        /// <summary>
        /// 機　　能：lock更新checked時について
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　RoutedEventArgs
        /// </summary>
        private void Lock_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;

            // Turning the lock off follows the same password loop as turning security off; turning
            // it on needs no password.
            if (rb == RaLockOff)
            {
                bool pwCheck = false;
                MainWindow owner = Application.Current.MainWindow as MainWindow;
                while (!pwCheck)
                {
                    // The password is required only while security and lock are both on.
                    if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn && _commonSetting.LockEnable.Value == enumLock.LockOn)
                    {
                        // ロック設定中の場合のみ、case1のダイアログ
                        InputPasswordDlg InputPasswordWindow = new InputPasswordDlg();
                        InputPasswordWindow.Owner = owner;
                        bool? iin = new bool?(InputPasswordWindow.ShowDialog().Value);
                        if (iin.Value)
                        {
                            pwCheck = (InputPasswordWindow.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value));
                        }
                        else
                        {
                            // Cancelling the password dialog restores the lock to on and ends the
                            // handler.
                            _commonSetting.LockEnable.Value = enumLock.LockOn;
                            RaLockOn.IsChecked = true;
                            return;
                        }
                    }
                    else
                    {
                        pwCheck = true;
                    }
                    // IN Check 
                    if (pwCheck)
                    {
                        // Unlike disabling security, unlocking changes no other setting.
                        _commonSetting.LockEnable.Value = enumLock.LockOff;
                        RaLockOff.IsChecked = true;

                        return;
                    }
                    else
                    {
                        //password wrong ,do message
                        string strTitle = (string)Application.Current.FindResource("CRDKS_InputPassword");
                        string strMessage = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                        string strBtn1Name = (string)Application.Current.FindResource("CRDKS_OK");
                        bool bBtn2Enabled = false;
                        MessageDlgNoneIcon MessageWindow = new MessageDlgNoneIcon(strTitle, strMessage, strBtn1Name, "", bBtn2Enabled)
                        {
                            Owner = owner
                        };
                        MessageWindow.ShowDialog();
                        // Because the lock is set back on, the next pass of the loop asks for the
                        // password again.
                        _commonSetting.LockEnable.Value = enumLock.LockOn;
                        RaLockOn.IsChecked = true;
                    }
                }
                return;
            }
            else if (rb == RaLockOn)
            {
                // Locking needs no check and only updates the view model to match the radio.
                _commonSetting.LockEnable.Value = enumLock.LockOn;
                RaLockOn.IsChecked = true;
                return;
            }
        }

        /// <summary>
        /// 機　　能：単位系設定checked時について
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　RoutedEventArgs
        /// </summary>
        private void CommonUnit_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;

            // A unit change runs through two gates, the password (only when security and lock are
            // on) and then the unit-change confirmation, and is reverted if either one is refused.
            if (rb == RaUnit_mm)
            {
                // IN 単位系設定中のみ表示
                if (_commonSetting.CommonUnit.Value == enumLengthUnit.IN)
                {
                    // The loop runs only when the current unit is inch, so checking the mm radio
                    // while mm is already set does nothing.
                    bool pwCheck = false;
                    MainWindow owner = Application.Current.MainWindow as MainWindow;
                    while (!pwCheck)
                    {
                        // パスワード認証を実施
                        if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn && _commonSetting.LockEnable.Value == enumLock.LockOn)
                        {
                            // ロック設定中の場合のみ、case1のダイアログ
                            InputPasswordDlg InputPasswordWindow = new InputPasswordDlg();
                            InputPasswordWindow.Owner = owner;
                            // Cancelling the password dialog keeps inch and ends the handler.
                            bool? iin = new bool?(InputPasswordWindow.ShowDialog().Value);
                            if(iin.Value)
                            {
                                // The typed password must equal RuntimeSecurity exactly, using
                                // ordinal, case-sensitive string equality.
                                pwCheck = (InputPasswordWindow.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value));
                            }
                            else
                            {
                                _commonSetting.CommonUnit.Value = enumLengthUnit.IN;
                                RaUnit_inch.IsChecked = true;
                                return;
                            }
                        }
                        else
                        {
                            pwCheck = true;
                        }
                        // IN Check 
                        if (pwCheck)
                        {
                            // [単位系切換えの確認]ダイアログを表示にする
                            ConfirmUnitChangeDlg ConfirmDialog = new ConfirmUnitChangeDlg();
                            // The unit confirmation is owned by this dialog, while the password
                            // dialogs are owned by the main window.
                            ConfirmDialog.Owner = Window.GetWindow(this);
                            // The decimal digits are reset only when this confirmation is
                            // accepted, after the unit is already set to mm.
                            bool? bResult = new bool?(ConfirmDialog.ShowDialog().Value);
                            if (bResult.Value)
                            {
                                _commonSetting.CommonUnit.Value = enumLengthUnit.mm;
                                RaUnit_mm.IsChecked = true;
                                // [単位系切換えの確認]ダイアログのOKボタンを押したとき、小数点桁位置を変えて、小数点桁数を合わないのエラーを出力されないように修正
                                _commonSetting.ResetDecimalDigit();
                            }
                            else
                            {
                                // A declined confirmation restores inch without asking for the
                                // password again.
                                _commonSetting.CommonUnit.Value = enumLengthUnit.IN;
                                RaUnit_inch.IsChecked = true;
                            }
                            // This return ends the loop whether the confirmation was accepted or
                            // declined.
                            return;
                        }
                        else
                        {
                            //password wrong ,do message
                            string strTitle = (string)Application.Current.FindResource("CRDKS_InputPassword");
                            string strMessage = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                            string strBtn1Name = (string)Application.Current.FindResource("CRDKS_OK");
                            bool bBtn2Enabled = false;
                            MessageDlgNoneIcon MessageWindow = new MessageDlgNoneIcon(strTitle, strMessage, strBtn1Name, "", bBtn2Enabled)
                            {
                                Owner = owner
                            };
                            MessageWindow.ShowDialog();
                            // After a wrong password the unit is set back to inch and the loop
                            // asks for the password again.
                            _commonSetting.CommonUnit.Value = enumLengthUnit.IN;
                            RaUnit_inch.IsChecked = true;
                        }
                    }
                }
            }
            else if (rb == RaUnit_inch)
            {
                // mm 単位系設定中のみ表示
                if (_commonSetting.CommonUnit.Value == enumLengthUnit.mm)
                {
                    // This mirrors the mm branch: the loop runs only when the current unit is mm.
                    bool pwCheck = false;
                    MainWindow owner = Application.Current.MainWindow as MainWindow;
                    while (!pwCheck)
                    {
                        // パスワード認証を実施
                        if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn && _commonSetting.LockEnable.Value == enumLock.LockOn)
                        {
                            // ロック設定中の場合のみ、case1のダイアログ
                            InputPasswordDlg InputPasswordWindow = new InputPasswordDlg();
                            InputPasswordWindow.Owner = owner;
                            bool? iin = new bool?(InputPasswordWindow.ShowDialog().Value);
                            if (iin.Value)
                            {
                                pwCheck = (InputPasswordWindow.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value));
                            }
                            else
                            {
                                // Cancelling the password dialog keeps mm and ends the handler.
                                _commonSetting.CommonUnit.Value = enumLengthUnit.mm;
                                RaUnit_mm.IsChecked = true;
                                return;
                            }
                        }
                        else
                        {
                            pwCheck = true;
                        }
                        // IN Check 
                        if (pwCheck)
                        {
                            // The same confirmation dialog is used in both directions.
                            ConfirmUnitChangeDlg ConfirmDialog = new ConfirmUnitChangeDlg();
                            ConfirmDialog.Owner = Window.GetWindow(this);
                            bool? bResult = new bool?(ConfirmDialog.ShowDialog().Value);
                            if (bResult.Value)
                            {
                                _commonSetting.CommonUnit.Value = enumLengthUnit.IN;
                                RaUnit_inch.IsChecked = true;
                                // [単位系切換えの確認]ダイアログのOKボタンを押したとき、小数点桁位置を変えて、小数点桁数を合わないのエラーを出力されないように修正
                                _commonSetting.ResetDecimalDigit();
                            }
                            else
                            {
                                // A declined confirmation restores mm.
                                _commonSetting.CommonUnit.Value = enumLengthUnit.mm;
                                RaUnit_mm.IsChecked = true;
                            }
                            return;
                        }
                        else
                        {
                            //password wrong ,do message
                            string strTitle = (string)Application.Current.FindResource("CRDKS_InputPassword");
                            string strMessage = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                            string strBtn1Name = (string)Application.Current.FindResource("CRDKS_OK");
                            bool bBtn2Enabled = false;
                            MessageDlgNoneIcon MessageWindow = new MessageDlgNoneIcon(strTitle, strMessage, strBtn1Name, "", bBtn2Enabled)
                            {
                                Owner = owner
                            };
                            MessageWindow.ShowDialog();
                            // After a wrong password the unit is set back to mm and the loop asks
                            // for the password again.
                            _commonSetting.CommonUnit.Value = enumLengthUnit.mm;
                            RaUnit_mm.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 機　　能：TextBoxにフォーカスが当たった時の処理
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　RoutedEventArgs
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The switch relies on the control names matching the XAML element names exactly; any
            // other TextBox falls through to default.
            string name = ((TextBox)sender).Name.ToString();
            switch (name)
            {
                case "tbIPAddressSearchRangeMin":
                    // Focusing a box clears only its own validity flag, which the OK handler may
                    // have set to false.
                    _commonSetting.IPAddressSearchRange_MinValid.Value = true;
                    break;
                case "tbIPAddressSearchCount":
                    _commonSetting.IPAddressSearchCountValid.Value = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 機　　能：IP検索範囲の検索数量テキストボックスのキー入力制限
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　TextCompositionEventArgs
        /// </summary>
        private void tbIPAddressSearchCount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The sender is cast but not used further here.
            TextBox textBoxOwner = (TextBox)sender;

            // e.Text holds the text about to be inserted; marking the event handled keeps it out
            // of the box.
            string textData = e.Text;
            // 入力を0-9までに限定
            Regex regex = new Regex("[0-9]");
            // IsMatch succeeds if the text contains any digit, so a single typed character gets
            // through only when it is a digit.
            if (!regex.IsMatch(textData))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// 機　　能：IP検索範囲の検索数量テキストボックスのCtrlキー処理
        /// 戻 り 値：なし
        /// 引　　数：sender　…　オブジェクト
        ///           e       …　ExecutedRoutedEventArgs
        /// </summary>
        private void tbIPAddressSearchCount_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Ctrl+V, paste: set as handled to disable pasting
            if (e.Command == ApplicationCommands.Paste)
            {
                // Blocking paste stops pasted text from getting past the digit-only typing filter.
                e.Handled = true;
                return;
            }
        }
    }
    /// <summary>
    /// Plain holder of three string properties, with no behaviour of its own.
    /// </summary>
    public class LanguageCulturePerson
    {
        public string Language1 { get; set; }
        public string Language2 { get; set; }
        public string LanguageEng { get; set; }
    }
}
