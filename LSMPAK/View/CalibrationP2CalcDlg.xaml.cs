/*
 * A three-page wizard dialog for a two-point calibration: the first page takes the high and low
 * values, the second runs high CAL and the third runs low CAL. Pages are shown in a Frame, and the
 * Navigated handler sets button-enable flags on the shared CommonSettingViewModel singleton
 * according to the current page index. HighCal and LowCal are copied on the first frame load. On
 * cancel they are put back, unless high CAL has already run, in which case the calibration is
 * cleared instead. The window also removes its system menu and swallows Alt+F4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Threading;

namespace LSMPAK.View
{
    /// <summary>
    /// Interaction logic for CalibrationP2CalcDlg.xaml
    /// </summary>
    public partial class CalibrationP2CalcDlg : Window
    {
        /// <summary>
        /// Win32 style accessors, used only in OnSourceInitialized to edit this window's style
        /// word.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// GWL_STYLE selects the window style word, and WS_SYSMENU is the bit that gives the title
        /// bar its system menu and close button.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        /// <summary>
        /// Runs once the window's HWND exists, so the handle obtained here is valid for the style
        /// change.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            IntPtr handle = new WindowInteropHelper(this).Handle;
            int val = GetWindowLong(handle, GWL_STYLE);

            // Only the system-menu bit is cleared; every other style bit read above is written
            // back unchanged.
            val = val & ~WS_SYSMENU;
            SetWindowLong(handle, GWL_STYLE, val);
        }

        #region F4キーを押しても閉じないようにする処理
        /// <summary>
        /// Alt+F4 arrives as WM_SYSKEYDOWN with VK_F4 as wParam.
        /// </summary>
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int VK_F4 = 0x73;

        /// <summary>
        /// Hook installed in the Loaded handler; marking Alt+F4 as handled stops WPF from
        /// processing it, while other messages leave handled false and pass through.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSKEYDOWN && wParam.ToInt32() == VK_F4)
            {
                //F4キーを押しても閉じないようにする 20200729
                handled = true;
            }

            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// Set true as soon as the high-CAL step has run, even on timeout; CancelButton_Click uses
        /// it to choose between restoring the copied values and clearing the calibration.
        /// </summary>
        bool IsHighcalDone = false;
        LSMPAK.ViewModels.CommonSettingViewModel _commonSetting;
        /// <summary>
        /// Snapshot taken in FrameCalibrationP2_Loaded: CalibValueP1 holds HighCal and CalibValueP2
        /// holds LowCal.
        /// </summary>
        public decimal? CalibValueP1;
        public decimal? CalibValueP2;

        /// <summary>
        /// The navigation service is read after InitializeComponent, because the FrameCalibrationP2
        /// element exists only from then on.
        /// </summary>
        public CalibrationP2CalcDlg()
        {
            InitializeComponent();
            // Starts false so that the first FrameCalibrationP2_Loaded takes the snapshot and
            // opens the first page.
            initialLoadMainwindow = false;
            _commonSetting = ViewModels.CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
            _naviSetting = FrameCalibrationP2.NavigationService;

            //F4キーを押しても閉じないようにする 20200729
            this.Loaded += (o, e) =>
            {
                var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                source.AddHook(WndProc);
            };


        }
        /// <summary>
        /// Toggles the flag on the shared singleton, so every view bound to it sees the change.
        /// </summary>
        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
        }

        bool initialLoadMainwindow;
        System.Windows.Navigation.NavigationService _naviSetting;
        /// <summary>
        /// The guard makes the snapshot and the first navigation happen only once per dialog
        /// instance, even if the Frame raises Loaded again.
        /// </summary>
        private void FrameCalibrationP2_Loaded(object sender, RoutedEventArgs e)
        {
            if (initialLoadMainwindow)
                return;
            initialLoadMainwindow = true;

            CalibValueP1 = _commonSetting.Calculation.HighCal.Value;
            CalibValueP2 = _commonSetting.Calculation.LowCal.Value;
            IsHighcalDone = false;

            // Index 0 of _uriListSetting is the value-entry page.
            _naviSetting.Navigate(_uriListSetting[0]);
        }

        /// <summary>
        /// Resets guidance text and both validity flags, then either undoes or clears the
        /// calibration before closing with DialogResult false.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            _commonSetting.Calculation.HighCalValid.Value = true;
            _commonSetting.Calculation.LowCalValid.Value = true;

            // After high CAL has run, the old values are not restored: ClearCAL_Command runs, both
            // values become null, and a message tells the user before IsHighcalDone is reset.
            if (IsHighcalDone == true)
            {
                _commonSetting.Calculation.ClearCAL_Command.Execute();
                _commonSetting.Calculation.HighCal.Value = null;
                _commonSetting.Calculation.LowCal.Value = null;

                string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
                string message = (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg1");
                message += "\r\n";
                message += (string)Application.Current.FindResource("CRDKS_CalibrationMsg11");

                string okButtonLabel = (string)Application.Current.FindResource("CRDKS_OK");
                string cancelButtonLabel = "";
                bool withCancelButton = false;
                MessageDlgNoneIcon msgDlg = new MessageDlgNoneIcon(title, message, okButtonLabel, cancelButtonLabel, withCancelButton);

                msgDlg.Owner = this;
                msgDlg.ShowDialog();
                IsHighcalDone = false;
            }
            else
            {
                // Before high CAL has run, any edits made on the value page are discarded by
                // restoring the snapshot.
                _commonSetting.Calculation.HighCal.Value = CalibValueP1;
                _commonSetting.Calculation.LowCal.Value = CalibValueP2;
            }
            // Setting DialogResult on a window opened with ShowDialog closes it.
            this.DialogResult = false;
        }

        /// <summary>
        /// Page order doubles as the step number: 0 is value entry, 1 is high CAL and 2 is low CAL.
        /// The button handlers and the Navigated handler rely on these indexes.
        /// </summary>
        List<Uri> _uriListSetting = new List<Uri>()
        {
            new Uri("View/PageCalibrationP2SetValueCalc.xaml", UriKind.Relative),
            new Uri("View/PageCalibrationP2HighCALExecute.xaml", UriKind.Relative),
            new Uri("View/PageCalibrationP2LowCALExecute.xaml", UriKind.Relative),
        };


        /// <summary>
        /// pos is the index of the page after the current one. For example, from the value page
        /// (index 0) pos is 1, so the entered values are validated before moving on.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            int pos = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) + 1;
            bool ret = true;
            if(pos == 1)
            {
                ret = IsValidationSetCalValue();
            }
            if(ret == true)
            {
                // A forward journal entry is reused if there is one; otherwise the next page is
                // navigated to fresh by its index.
                if (_naviSetting.CanGoForward)
                {
                    _naviSetting.GoForward();
                }
                else
                {
                    _naviSetting.Navigate(_uriListSetting[pos]);
                }
            }
            else
            {
                // IsValidationSetCalValue has already cleared the relevant validity flags, so the
                // offending fields are marked when this error appears.
                WindowManager.ShowInputValueError();
            }
        }

        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            // pos is the index of the previous page and is used only when the journal has no back
            // entry.
            int pos = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) - 1;

            if (_naviSetting.CanGoBack)
            {
                _naviSetting.GoBack();
            }
            else
            {
                _naviSetting.Navigate(_uriListSetting[pos]);
            }
        }

        /// <summary>
        /// pos 2 means the current page is the high-CAL page. There high CAL always runs, so it
        /// uses the values currently entered; elsewhere a forward entry only moves forward.
        /// </summary>
        private async void ExecuteHighCALButton_Click(object sender, RoutedEventArgs e)
        {
            // From the high-CAL page (index 1), pos is 2, so the journal is bypassed and the step
            // runs.
            int pos = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) + 1;
            if (_naviSetting.CanGoForward && pos != 2)
            {
                _naviSetting.GoForward();
            }
            else
            {
                if (pos == 2)
                {
                    string title = "LSMPAK";
                    string message = (string)Application.Current.FindResource("CRDKS_SearchLSMMsg2");
                    // MessageDlgWait receives the step-1 function to await; ShowDialog blocks
                    // until it closes, so the flags checked below reflect the finished step.
                    MessageDlgWait cancelTimerMsgDlg = new MessageDlgWait(title, message);
                    cancelTimerMsgDlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    cancelTimerMsgDlg.FuncToAwait = _commonSetting.Calculation.P2CAL_Step1_ClearAndHighCAL_Command_Execute;
                    cancelTimerMsgDlg.Owner = this;
                    cancelTimerMsgDlg.ShowDialog();

                    // Set before the timeout check, so that a later cancel clears the calibration
                    // even when this run timed out.
                    IsHighcalDone = true;


                    //20201204 HighCAL実行後にキャンセル、タイムアウト時は実行していないのでここで抜ける
                    if (_commonSetting.Calculation.CalibrationTimeout.Value == true)
                    {
                        //キャリブレーションエラー 20190806
                        string title2 = (string)Application.Current.FindResource("CRDKS_Confirmation");
                        // The error text is built from two resource strings joined by CRLF, the
                        // same layout used by the cancel message.
                        string message2 = (string)Application.Current.FindResource("CRDKS_ErrorCalibration");
                        message2 += "\r\n";
                        message2 += (string)Application.Current.FindResource("CRDKS_CalibrationMsg11");

                        string okButtonLabel2 = (string)Application.Current.FindResource("CRDKS_OK");
                        string cancelButtonLabel2 = "";
                        bool withCancelButton2 = false;
                        MessageDlgNoneIcon msgDlg2 = new MessageDlgNoneIcon(title2, message2, okButtonLabel2, cancelButtonLabel2, withCancelButton2);

                        msgDlg2.Owner = this;
                        msgDlg2.ShowDialog();
                        // Guidance is cleared and the dialog closes with false, so the low-CAL
                        // page is never shown after a timeout.
                        _commonSetting.HelpGuidanceItem = "";
                        _commonSetting.HelpGuidanceMessage = "";
                        this.DialogResult = false;
                        return;
                    }
                }

                // From the high-CAL page this opens the low-CAL page at index 2; in any other case
                // it opens the page at the computed pos.
                _naviSetting.Navigate(_uriListSetting[pos]);
            }
                    

        }

        /// <summary>
        /// Runs the step-2 function inside the wait dialog, then reads IsCalibrated to decide the
        /// result: false shows an error and closes with false, true closes with true.
        /// </summary>
        private async void ExecuteLowCALButton_Click(object sender, RoutedEventArgs e)
        {
            //低CAL
            string title = "LSMPAK";
            string message = (string)Application.Current.FindResource("CRDKS_SearchLSMMsg2");
            MessageDlgWait cancelTimerMsgDlg = new MessageDlgWait(title, message);
            cancelTimerMsgDlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            cancelTimerMsgDlg.FuncToAwait = _commonSetting.Calculation.P2CAL_Step2_LowCAL_Command_Execute;
            cancelTimerMsgDlg.Owner = this;
            cancelTimerMsgDlg.ShowDialog();

            //LowCAL完了エラー
            if (_commonSetting.Calculation.IsCalibrated.Value == false)
            {
                // The same error message as the high-CAL timeout case: a calibration error line
                // followed by the shared follow-up line.
                string title3 = (string)Application.Current.FindResource("CRDKS_Confirmation");
                string message3 = (string)Application.Current.FindResource("CRDKS_ErrorCalibration");
                message3 += "\r\n";
                message3 += (string)Application.Current.FindResource("CRDKS_CalibrationMsg11");

                string okButtonLabel3 = (string)Application.Current.FindResource("CRDKS_OK");
                string cancelButtonLabel3 = "";
                bool withCancelButton3 = false;
                MessageDlgNoneIcon msgDlg3 = new MessageDlgNoneIcon(title3, message3, okButtonLabel3, cancelButtonLabel3, withCancelButton3);

                msgDlg3.Owner = this;
                msgDlg3.ShowDialog();

                _commonSetting.HelpGuidanceItem = "";
                _commonSetting.HelpGuidanceMessage = "";
                this.DialogResult = false;

                return;
            }

            // Success path: guidance is cleared and the wizard closes with DialogResult true.
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            this.DialogResult = true;

        }

        /// <summary>
        /// Sets the button flags by page index. Index 0, or -1 for an unknown source, enables
        /// Cancel and Next. Index 2 (2+1 equals Count 3) enables Prev and the low-CAL Execute.
        /// Index 1 enables Prev and the high-CAL Execute. With three entries every index falls into
        /// one of the first three branches, and Cancel is enabled only on the first page.
        /// </summary>
        private void FrameCalibrationP2_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            int pos = _uriListSetting.IndexOf(_naviSetting.CurrentSource);
            if (pos < 1) //ページ1
            {
                _commonSetting.IsCancelButtonEnableCalibrationP1 = true;
                _commonSetting.IsPrevButtonEnableCalibrationP1 = false;
                _commonSetting.IsNextButtonEnableCalibrationP1 = true; //20190830
                _commonSetting.IsExecuteButtonEnableCalibrationP1 = false;
                _commonSetting.IsExecuteButtonEnableCalibrationP2 = false;

            }
            else if (pos + 1 == _uriListSetting.Count)
            {
                _commonSetting.IsCancelButtonEnableCalibrationP1 = false;
                _commonSetting.IsPrevButtonEnableCalibrationP1 = true;
                _commonSetting.IsNextButtonEnableCalibrationP1 = false;
                _commonSetting.IsExecuteButtonEnableCalibrationP1 = false;
                _commonSetting.IsExecuteButtonEnableCalibrationP2 = true;

            }
            else if (pos + 1 == 2)
            {
                _commonSetting.IsCancelButtonEnableCalibrationP1 = false;
                _commonSetting.IsPrevButtonEnableCalibrationP1 = true;
                _commonSetting.IsNextButtonEnableCalibrationP1 = false;
                _commonSetting.IsExecuteButtonEnableCalibrationP1 = true;
                _commonSetting.IsExecuteButtonEnableCalibrationP2 = false;
            }
            else
            {
                _commonSetting.IsCancelButtonEnableCalibrationP1 = false;
                _commonSetting.IsPrevButtonEnableCalibrationP1 = true;
                _commonSetting.IsNextButtonEnableCalibrationP1 = true;
                _commonSetting.IsExecuteButtonEnableCalibrationP1 = false;
                _commonSetting.IsExecuteButtonEnableCalibrationP2 = false;
            }
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        /// <summary>
        /// Clears any help guidance left on the shared singleton when the window opens.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        /// <summary>
        /// Returns false when a value is missing or when LowCal is not strictly below HighCal. It
        /// sets the matching validity flags to false but never sets them back to true;
        /// CancelButton_Click does that.
        /// </summary>
        private bool IsValidationSetCalValue()
        {
            bool ret = true;

            if (_commonSetting.Calculation.HighCal.Value != null)
            {
                if (_commonSetting.Calculation.LowCal.Value != null)
                {
                    // Compare returning 0 or more means Low ≥ High. For example, High 10 and Low
                    // 10 give 0, so both fields are marked invalid.
                    if (Decimal.Compare(_commonSetting.Calculation.LowCal.Value.Value, _commonSetting.Calculation.HighCal.Value.Value) >= 0)
                    {
                        _commonSetting.Calculation.HighCalValid.Value = false;
                        _commonSetting.Calculation.LowCalValid.Value = false;
                        ret = false;
                    }
                }
            }

            // This check is separate from the nested one above: if HighCal is null, only
            // HighCalValid is cleared, unless LowCal is null as well.
            if (_commonSetting.Calculation.HighCal.Value == null)
            {
                _commonSetting.Calculation.HighCalValid.Value = false;
                ret = false;
            }

            if (_commonSetting.Calculation.LowCal.Value == null)
            {
                _commonSetting.Calculation.LowCalValid.Value = false;
                ret = false;
            }


            return ret;
        }
    }
}
