/*
 * Drives device calibration and preset/offset commands from buttons, each behind a password loop.
 * When SecurityEnable and LockEnable are both on, the password dialog repeats until the entry
 * equals RuntimeSecurity.Value or is cancelled. Clearing calibration asks Yes/No, and the P1 and
 * P2 buttons open their calibration dialogs. The four preset/offset buttons share
 * SendPresetOffset, which shows an edit dialog or a Yes/No question, then sends the command behind
 * a wait dialog with polling paused and reports completion. After changes, on load and when the
 * target item switches, the handlers re-run the CurrentParametersetCalib and
 * CurrentParametersetPresetOffset commands, all through the shared CommonSettingViewModel instance
 * that is also the DataContext.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlCalibration.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlCalibration : UserControl
    {
        /// <summary>
        /// Shared settings instance; as the DataContext, its bindings see the same CurrentLSMVM
        /// that these handlers drive.
        /// </summary>
        private CommonSettingViewModel _commonSetting;

        public UserControlCalibration()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;

            this.DataContext = _commonSetting;
        }

        private void UnCalibrationButton_Click(object sender, RoutedEventArgs e)
        {
            // Check Password
            bool matched = false;
            MainWindow mainwnd = Application.Current.MainWindow as MainWindow;

            // Each pass either returns on cancel, repeats after a mismatch message, or runs the
            // action once and ends the loop.
            while (matched == false)
            {
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn)
                {
                    if (_commonSetting.LockEnable.Value == enumLock.LockOn)
                    {
                        var loginput = new InputPasswordDlg
                        {
                            Owner = mainwnd
                        };

                        var result = loginput.ShowDialog();

                        if (result.Value == true)
                        {
                            // matched is true only when Equals reports the entry equal to
                            // RuntimeSecurity.Value.
                            matched = (loginput.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value) == false) ? false : true;
                        }
                        else
                        {
                            // Cancelling the password dialog leaves without clearing anything.
                            return;
                        }
                    }
                    else
                    {
                        matched = true;
                    }
                }
                else
                {
                    matched = true;
                }

                if (matched == false)
                {
                    string title = (string)Application.Current.FindResource("CRDKS_InputPassword");
                    string message = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                    string buttonOkText = (string)Application.Current.FindResource("CRDKS_OK");
                    bool visibleCancelButtonIfNoRemembered = false;

                    new MessageDlgNoneIcon(title, message, buttonOkText, "", visibleCancelButtonIfNoRemembered)
                    {
                        Owner = mainwnd
                    }.ShowDialog();

                }
                else
                {
                    string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
                    string message =(string)Application.Current.FindResource("CRDKS_CalibrationMsg10");

                    string buttonYesText = (string)Application.Current.FindResource("CRDKS_YES");
                    // Despite its name, this holds the NO text, which labels the second button of
                    // the Yes/No question.
                    string buttonOkText = (string)Application.Current.FindResource("CRDKS_NO");
                    // The cancel-button flag is true only for this question, where the second
                    // button answers No.
                    bool visibleCancelButton = true;

                    var ret = new MessageDlgNoneIcon(title, message, buttonYesText, buttonOkText, visibleCancelButton)
                    {
                        Owner = mainwnd
                    }.ShowDialog();

                    string message2 = "";
                    string buttonOkText2 = (string)Application.Current.FindResource("CRDKS_OK");
                    bool visibleCancelButton2 = false;

                    // Only Yes clears the calibration; No or closing the question skips both the
                    // clear and the re-read.
                    if (ret == true)
                    {
                        // Called directly, without the wait dialog or polling pause that
                        // SendPresetOffset uses.
                        _commonSetting.CurrentLSMVM.ClearCAL_Command.Execute();

                        string title2 = (string)Application.Current.FindResource("CRDKS_Confirmation");
                        message2 = (string)Application.Current.FindResource("CRDKS_CalibrationMsg11");
                        
                        new MessageDlgNoneIcon(title2, message2, buttonOkText2, "", visibleCancelButton2)
                        {
                            Owner = mainwnd
                        }.ShowDialog();

                        // Re-reads both parameter sets after the clear, calibration first and then
                        // preset and offset.
                        _commonSetting.CurrentLSMVM.CurrentParametersetCalib_Command.Execute();
                        _commonSetting.CurrentLSMVM.CurrentParametersetPresetOffset_Command.Execute();
                    }
                }
            }
        }

        private void CalibrationP1Button_Click(object sender, RoutedEventArgs e)
        {
            // Check Password
            bool matched = false;
            MainWindow mainwnd = Application.Current.MainWindow as MainWindow;

            while (matched == false)
            {
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn)
                {
                    if (_commonSetting.LockEnable.Value == enumLock.LockOn)
                    {
                        var loginput = new InputPasswordDlg
                        {
                            Owner = mainwnd
                        };

                        var result = loginput.ShowDialog();

                        if (result.Value == true)
                        {
                            matched = (loginput.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value) == false) ? false : true;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        matched = true;
                    }
                }
                else
                {
                    matched = true;
                }

                if (matched == false)
                {
                    string title = (string)Application.Current.FindResource("CRDKS_InputPassword");
                    string message = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                    string buttonOkText = (string)Application.Current.FindResource("CRDKS_OK");
                    bool visibleCancelButtonIfNoRemembered = false;

                    new MessageDlgNoneIcon(title, message, buttonOkText, "", visibleCancelButtonIfNoRemembered)
                    {
                        Owner = mainwnd
                    }.ShowDialog();
                }
                else
                {
                    var diag = new CalibrationP1Dlg
                    {
                        Owner = mainwnd
                    };

                    // The completion message appears only when the calibration dialog returns
                    // true.
                    if (diag.ShowDialog().Value == true)
                    {
                        string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
                        string message = (string)Application.Current.FindResource("CRDKS_CalibrationMsg9");
                        string buttonOkText = (string)Application.Current.FindResource("CRDKS_OK");
                        bool visibleCancelButton = false;

                        new MessageDlgNoneIcon(title, message, buttonOkText, "", visibleCancelButton)
                        {
                            Owner = mainwnd
                        }.ShowDialog();
                    }

                    // These re-reads run whatever the calibration dialog returned, including a
                    // cancel.
                    _commonSetting.CurrentLSMVM.CurrentParametersetCalib_Command.Execute();
                    _commonSetting.CurrentLSMVM.CurrentParametersetPresetOffset_Command.Execute();
                }
            }
        }

        private void CalibrationP2Button_Click(object sender, RoutedEventArgs e)
        {
            // Check Password
            bool matched = false;
            MainWindow mainwnd = Application.Current.MainWindow as MainWindow;

            while (matched == false)
            {
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn)
                {
                    if (_commonSetting.LockEnable.Value == enumLock.LockOn)
                    {
                        var loginput = new InputPasswordDlg
                        {
                            Owner = mainwnd
                        };

                        var result = loginput.ShowDialog();

                        if (result.Value == true)
                        {
                            matched = (loginput.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value) == false) ? false : true;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        matched = true;
                    }
                }
                else
                {
                    matched = true;
                }

                if (matched == false)
                {
                    string title = (string)Application.Current.FindResource("CRDKS_InputPassword");
                    string message = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                    string buttonOkText = (string)Application.Current.FindResource("CRDKS_OK");
                    bool visibleCancelButtonIfNoRemembered = false;

                    new MessageDlgNoneIcon(title, message, buttonOkText, "", visibleCancelButtonIfNoRemembered)
                    {
                        Owner = mainwnd
                    }.ShowDialog();
                }
                else
                {
                    var diag = new CalibrationP2Dlg
                    {
                        Owner = mainwnd
                    };

                    if (diag.ShowDialog().Value == true)
                    {
                        string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
                        string message = (string)Application.Current.FindResource("CRDKS_CalibrationMsg9");
                        string buttonOkText = (string)Application.Current.FindResource("CRDKS_OK");
                        bool visibleCancelButton = false;

                        new MessageDlgNoneIcon(title, message, buttonOkText, "", visibleCancelButton)
                        {
                            Owner = mainwnd
                        }.ShowDialog();
                    }

                    // As for P1, both sets are re-read whatever CalibrationP2Dlg returned.
                    _commonSetting.CurrentLSMVM.CurrentParametersetCalib_Command.Execute();
                    _commonSetting.CurrentLSMVM.CurrentParametersetPresetOffset_Command.Execute();
                }
            }
        }

        // Device preset / offset, on the pattern of UserControlPresetAndOffsetCalc: the set
        // buttons edit the value in SetPresetDlg / SetOffsetDlg, the cancel buttons ask Yes/No.
        private void SetPresetButton_Click(object sender, RoutedEventArgs e) =>
            SendPresetOffset(() => new SetPresetDlg(), null, _commonSetting.CurrentLSMVM.PresetOn_Command_Execute, "CRDKS_PresetAndOffsetMsg4");
        /// <summary>
        /// Cancel buttons pass no edit dialog, so SendPresetOffset asks the Yes/No question under
        /// this message key before sending.
        /// </summary>
        private void CancelPresetButton_Click(object sender, RoutedEventArgs e) =>
            SendPresetOffset(null, "CRDKS_PresetAndOffsetMsg5", _commonSetting.CurrentLSMVM.PresetOff_Command_Execute, "CRDKS_PresetAndOffsetMsg6");
        /// <summary>
        /// Like the set-preset button, but the factory builds SetOffsetDlg and the command sent is
        /// OffsetOn_Command_Execute.
        /// </summary>
        private void SetOffsetButton_Click(object sender, RoutedEventArgs e) =>
            SendPresetOffset(() => new SetOffsetDlg(), null, _commonSetting.CurrentLSMVM.OffsetOn_Command_Execute, "CRDKS_PresetAndOffsetMsg7");
        /// <summary>
        /// Like cancel preset, but with the offset-off command and its own message keys.
        /// </summary>
        private void CancelOffsetButton_Click(object sender, RoutedEventArgs e) =>
            SendPresetOffset(null, "CRDKS_PresetAndOffsetMsg8", _commonSetting.CurrentLSMVM.OffsetOff_Command_Execute, "CRDKS_PresetAndOffsetMsg9");

        /// <summary>
        /// Asks for the password (security and lock on) until it matches or is cancelled, then for
        /// the edit dialog's OK or a Yes; sends to the device behind the wait dialog, shows the
        /// completion message and reads preset and offset back.
        /// </summary>
        private void SendPresetOffset(Func<Window> editDialog, string confirmKey, Func<Task> send, string doneKey)
        {
            // FindResource throws when a key is missing, so every key passed to this helper must
            // exist as an application resource.
            string Text(string key) => (string)Application.Current.FindResource(key);
            MainWindow mainwnd = Application.Current.MainWindow as MainWindow;
            bool matched = false;
            while (!matched)
            {
                // One combined condition, behaving the same as the nested checks in the other
                // handlers.
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn && _commonSetting.LockEnable.Value == enumLock.LockOn)
                {
                    var loginput = new InputPasswordDlg { Owner = mainwnd };
                    // != true also treats a null result as a cancel.
                    if (loginput.ShowDialog() != true)
                    {
                        return;
                    }
                    matched = loginput.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value);
                }
                else
                {
                    matched = true;
                }
                // A mismatch shows an OK-only message, and the loop asks for the password again.
                if (!matched)
                {
                    new MessageDlgNoneIcon(Text("CRDKS_InputPassword"), Text("CRDKS_InputPasswordMsg1"), Text("CRDKS_OK"), "", false) { Owner = mainwnd }.ShowDialog();
                }
            }

            // editDialog is a factory, so each call builds a new window, because a closed WPF
            // Window cannot be shown again; confirmKey is read only when editDialog is null, which
            // is why the set buttons pass null for it.
            Window dlg = editDialog != null ? editDialog()
                : new MessageDlgNoneIcon(Text("CRDKS_Confirmation"), Text(confirmKey), Text("CRDKS_YES"), Text("CRDKS_NO"), true);
            dlg.Owner = mainwnd;
            // OK in the edit dialog or Yes in the question continues; anything else returns before
            // polling is touched.
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            // Polling is stopped while the store is awaited, so no polling tick reads its reply.
            _commonSetting.CurrentLSMVM.Measurement.StopPolling();
            // send is handed to the wait dialog without being called; ShowDialog blocks until the
            // wait dialog closes.
            new MessageDlgWait("LSMPAK", Text("CRDKS_SearchLSMMsg2"))
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                FuncToAwait = send,
                Owner = mainwnd
            }.ShowDialog();
            // Polling resumes right after the wait dialog closes.
            _commonSetting.CurrentLSMVM.Measurement.StartPolling();
            // The completion message is shown without checking any result of send.
            new MessageDlgNoneIcon(Text("CRDKS_Confirmation"), Text(doneKey), Text("CRDKS_OK"), "", false) { Owner = mainwnd }.ShowDialog();
            // Only the preset/offset parameter set is re-read here, unlike the calibration
            // handlers, which re-read both sets.
            _commonSetting.CurrentLSMVM.CurrentParametersetPresetOffset_Command.Execute();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Calibration is read before preset and offset, the same order the calibration
            // handlers use.
            _commonSetting.CurrentLSMVM.CurrentParametersetCalib_Command.Execute();
            _commonSetting.CurrentLSMVM.CurrentParametersetPresetOffset_Command.Execute();
        }

        /// <summary>
        /// 計算対象（メイン/サブ）を切り替えたら、その項目の校正とプリセット・オフセットを読み直す
        /// </summary>
        private void TargetItem_Click(object sender, RoutedEventArgs e) => UserControl_Loaded(sender, e);
    }
}
