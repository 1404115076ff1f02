/*
 * Runs two light-intensity actions from buttons, each behind the same password loop. When
 * SecurityEnable and LockEnable are both on, the password dialog repeats until the entry equals
 * RuntimeSecurity.Value or is cancelled; any other setting passes at once. Auto pauses measurement
 * polling, lets a wait dialog await the automatic light-amount command, resumes polling and
 * reports completion. Adjust opens AdjustLaserLightIntensityDlg. Both reach the device view model
 * only through the shared CommonSettingViewModel instance.
 */
using System.Windows;
using System.Windows.Controls;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlAdjustLighIntensity.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlAdjustLighIntensity : UserControl
    {
        /// <summary>
        /// Shared settings instance, also used as this control's DataContext.
        /// </summary>
        private CommonSettingViewModel _commonSetting;

        public UserControlAdjustLighIntensity()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;

            this.DataContext = _commonSetting;
        }

        private void AutoButton_Click(object sender, RoutedEventArgs e)
        {
            // Check Password
            bool matched = false;
            MainWindow mainwnd = Application.Current.MainWindow as MainWindow;

            // Each pass does one of three things: it returns on cancel, it shows a mismatch
            // message and asks again, or it sets matched and runs the action once, which ends the
            // loop.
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

                        // Cancelling or closing the password dialog leaves the handler without
                        // running anything.
                        if (result.Value == true)
                        {
                            // matched is true only when Equals reports the entry equal to
                            // RuntimeSecurity.Value.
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

                // A wrong password shows an OK-only message, and the loop shows the password
                // dialog again.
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
                    // Polling is paused only while the wait dialog runs the command and resumes
                    // right after it closes.
                    _commonSetting.CurrentLSMVM.Measurement.StopPolling();

                    string message = "LSMPAK";
                    string title = (string)Application.Current.FindResource("CRDKS_SearchLSMMsg2");

                    // The command method is handed to FuncToAwait without being called; ShowDialog
                    // blocks this handler until the wait dialog closes.
                    new MessageDlgWait(message, title)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        FuncToAwait = _commonSetting.CurrentLSMVM.LighAmountAuto_Command_Execute,
                        Owner = mainwnd
                    }.ShowDialog();

                    _commonSetting.CurrentLSMVM.Measurement.StartPolling();

                    // The completion message follows whenever the wait dialog closes; this handler
                    // reads no result from it.
                    string title2 = (string)Application.Current.FindResource("CRDKS_Confirmation");
                    string message2 = (string)Application.Current.FindResource("CRDKS_MemorizeLightAmountMsg5");
                    string messageOkText = (string)Application.Current.FindResource("CRDKS_OK");
                    bool visibleCancelButton = false;

                    new MessageDlgNoneIcon(title2, message2, messageOkText, "", visibleCancelButton)
                    {
                        Owner = mainwnd
                    }.ShowDialog();
                }
            }
        }

        private void AdjustButton_Click(object sender, RoutedEventArgs e)
        {
            // Check Password
            bool matched = false;
            // The main window owns every dialog here, so each one opens over it.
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
                    // Show Dialog 
                    var dlg = new AdjustLaserLightIntensityDlg
                    {
                        Owner = mainwnd
                    };

                    // The adjust dialog's result is not used; once it closes, the loop ends
                    // because matched is true.
                    dlg.ShowDialog();
                }
            }
        }
    }
}
