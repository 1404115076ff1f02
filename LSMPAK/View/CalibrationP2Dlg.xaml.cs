/*
 * Runs a three-page calibration wizard in a dialog that cannot be closed from the title bar or
 * with Alt+F4. The window clears the system-menu style bit once its handle exists, and hooks its
 * message loop to swallow Alt+F4. Pages are shown in a frame in the order given by
 * _uriListSetting, and every button handler finds its position by matching the frame's
 * CurrentSource against that list. All values live in the shared CommonSettingViewModel
 * singleton's CurrentLSMVM. The dialog saves HighCal and LowCal on first load, so Cancel can
 * restore them or clear the device, depending on whether the high measurement ran.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;

using LSMPAK.ViewModels;
using Application = System.Windows.Application;
using Window = System.Windows.Window;

namespace LSMPAK.View
{
	/// <summary>
	/// CalibrationP2Dlg.xaml の相互作用ロジック
	/// </summary>
	public partial class CalibrationP2Dlg : Window
	{
        #region サポート機能の無効化
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(nint hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(nint hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// GWL_STYLE selects the window style word, and WS_SYSMENU in it controls the title-bar
        /// system menu and its close button; WM_SYSKEYDOWN with VK_F4 is the Alt+F4 key press.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int VK_F4 = 0x0073;

        /// <summary>
        /// The Win32 handle first exists here, so this is the earliest point where the real style
        /// can be read, have WS_SYSMENU masked out, and be written back.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var helper = new WindowInteropHelper(this);
            int style = GetWindowLong(helper.Handle, GWL_STYLE);

            style &= ~WS_SYSMENU;
            SetWindowLong(helper.Handle, GWL_STYLE, style);

        }

        /// <summary>
        /// The constructor attaches this hook in the Loaded handler. Marking Alt+F4 as handled
        /// stops the default close, so the dialog ends only through handlers that set DialogResult.
        /// Every other message passes on with handled left false.
        /// </summary>
        static nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            if (msg == WM_SYSKEYDOWN && wParam.ToInt32() == VK_F4)
            {
                handled = true;
            }
            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// Set only after a successful high calibration; Cancel uses it to choose between clearing
        /// the device and restoring the saved values.
        /// </summary>
        bool IsHighcalDone = false;

        /// <summary>
        /// Index 0 is the value entry page, 1 runs the high calibration and 2 runs the low one.
        /// Every index test in the handlers below assumes this order and count, so adding or
        /// reordering entries changes their behaviour.
        /// </summary>
        private List<Uri> _uriListSetting =
            new List<Uri>
            {
                new Uri("View/PageCalibrationP2SetValue.xaml", UriKind.Relative),
                new Uri("View/PageCalibrationP2HighCALExecute.xaml", UriKind.Relative),
                new Uri("View/PageCalibrationP2LowCALExecute.xaml", UriKind.Relative),
            };

        //subwindowで呼び出しているのでmain側の所有情報を取得
        CommonSettingViewModel _commonSetting = null;
        /// <summary>
        /// Hold HighCal and LowCal as they were when the wizard opened, so Cancel can put them back
        /// when no measurement has run.
        /// </summary>
        public decimal? CalibValueP1 = null;
        public decimal? CalibValueP2 = null;

        /// <summary>
        /// The window binds to the shared singleton, so pages and buttons all edit the same
        /// CurrentLSMVM, and it keeps the frame's NavigationService for every later page change.
        /// </summary>
        public CalibrationP2Dlg()
		{
            InitializeComponent();

            initialLoadMainwindow = false; //初回作成時は、フラグを立てる

            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = (CommonSettingViewModel)_commonSetting;

            _naviSetting = FrameCalibrationP2.NavigationService;

            this.Loaded += (o, e) =>
            {
                var hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                hwndSource.AddHook(WndProc);
            };
        }

        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpButtonVisible = !(_commonSetting.HelpButtonVisible);
        }

        /// <summary>
        /// Stops a later frame Loaded event from overwriting the saved values or jumping back to
        /// the entry page.
        /// </summary>
        bool initialLoadMainwindow;

        NavigationService _naviSetting;

        private void FrameCalibrationP2_Loaded(object sender, RoutedEventArgs e)
        {
            // すでに実行されている場合はPage0を読み込まない
            if (initialLoadMainwindow == true) return;
            initialLoadMainwindow = true;

            // This snapshot is taken once per dialog, before any page can edit the values.
            CalibValueP1 = _commonSetting.CurrentLSMVM.HighCal.Value; //前の値を保存する
            CalibValueP2 = _commonSetting.CurrentLSMVM.LowCal.Value; //前の値を保存する

            IsHighcalDone = false;

            _naviSetting.Navigate(_uriListSetting[0]); //ますは５％の設定点を設定する。
        }

        /// <summary>
        /// The guidance text and both valid flags are always reset. After a high run, the device
        /// and entered values are cleared and a message is shown; otherwise the snapshot is written
        /// back. Either way DialogResult false closes the modal dialog.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            _commonSetting.CurrentLSMVM.HighCalValid.Value = true;
            _commonSetting.CurrentLSMVM.LowCalValid.Value = true;

            if (IsHighcalDone)
            {
                //５％は実施しているので、クリアコマンドを実行しないと次回、5%この前の値からstepUPしてしまう
                //なので、
                //高圧、低圧ともにクリアする。
                _commonSetting.CurrentLSMVM.ClearCAL_Command.Execute();
                _commonSetting.CurrentLSMVM.HighCal.Value = null;
                _commonSetting.CurrentLSMVM.LowCal.Value = null;

                //キャンセルとして処理は完了したから「実施済みのため、計測器を再起動してください」というメッセージ
                string messageTitle = (string)Application.Current.FindResource("CRDKS_Confirmation");
                string message = (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg1"); //データは正常に保存されました
                // The message is built from two string resources joined by a line break.
                message += "\r\n";
                message += (string)Application.Current.FindResource("CRDKS_CalibrationMsg11"); //続けて校正を使用としたときにエラーになる可能性があるため
                string leftBtnMsg = (string)Application.Current.FindResource("CRDKS_OK");  //閉じるボタンのタイトル

                bool isWarning = false;

                Window w = new MessageDlgNoneIcon(
                    messageTitle,
                    message,
                    leftBtnMsg: leftBtnMsg,
                    rightBtnMsg: "",
                    Icon: isWarning) { Owner = this };
                w.ShowDialog();

                IsHighcalDone = false;
            }
            else
            {
                _commonSetting.CurrentLSMVM.HighCal.Value = CalibValueP1; //何もしなければ前の値を代入
                _commonSetting.CurrentLSMVM.LowCal.Value = CalibValueP2; //何もしなければ前の値を代入
            }

            DialogResult = false;
        }

        /// <summary>
        /// currentIndex is the index of the page to show next, so 1 means the frame is on the entry
        /// page, which is the only page whose values are validated. Existing forward history is
        /// reused, so a page already visited comes back as it was left.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            //現在位置を確認して、次へボタンを押下
            int currentIndex = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) + 1;

            bool validation = true;

            if (currentIndex == 1)
            {
                validation = IsValidationSetCalValue();
            }

            if (validation)
            {
                if (_naviSetting.CanGoForward)
                {
                    _naviSetting.GoForward();
                }
                else
                {
                    // If the current page is not in the list, FindIndex returns -1 and this index
                    // becomes 0, the entry page.
                    _naviSetting.Navigate(_uriListSetting[currentIndex]);
                }
            }
            else
            {
                WindowManager.ShowInputValueError();
            }
        }

        /// <summary>
        /// Works like Next without validation, and currentIndex here is the previous page's index.
        /// Back history is used whenever it exists, so the list is consulted only without it.
        /// </summary>
        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            //現在位置を確認して、前へボタンを押下
            int currentIndex = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) - 1;

            if (_naviSetting.CanGoBack)
            {
                _naviSetting.GoBack();
            }
            else
            {
                _naviSetting.Navigate(_uriListSetting[currentIndex]);
            }
        }

        /// <summary>
        /// currentIndex 2 means the frame is showing the high-calibration page; on any other page
        /// this button only moves forward.
        /// </summary>
        private void ExecuteHighCALButton_Click(object sender, RoutedEventArgs e)
        {
            int currentIndex = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) + 1;

            // Off the high-measurement page, forward history only moves forward. On that page the
            // measurement always runs, so it uses the values currently entered.
            if (_naviSetting.CanGoForward && currentIndex != 2)
            {
                _naviSetting.GoForward();
            }
            else
            {
                // The device values are cleared before HighCAL_Command runs, so the measurement
                // starts from a cleared state; swapping the two calls would wipe the new result.
                if (currentIndex == 2) //順番注意。
                {
                    _commonSetting.CurrentLSMVM.ClearCAL_Command.Execute();
                    _commonSetting.CurrentLSMVM.HighCAL_Command.Execute();     //５％の計測を実施

                    // A nonzero return code means failure. Both device and entered values are
                    // cleared, the user is told, and the whole dialog closes with DialogResult
                    // false instead of returning to a page.
                    if (_commonSetting.CurrentLSMVM.HighCAL_ReturnCode != 0)
                    {
                        //実行に失敗したらメッセージを出してentry値をクリア
                        _commonSetting.CurrentLSMVM.ClearCAL_Command.Execute();
                        _commonSetting.CurrentLSMVM.HighCal.Value = null;
                        _commonSetting.CurrentLSMVM.LowCal.Value = null;

                        //メッセージを表形　*実行に失敗したら、測定できていない可能性がありますというメッセージ
                        string messageTitle = (string)Application.Current.FindResource("CRDKS_Confirmation");
                        string message = (string)Application.Current.FindResource("CRDKS_ErrorCalibration"); //計測に失敗しました。\r\n
                        message += "\r\n";
                        message += (string)Application.Current.FindResource("CRDKS_CalibrationMsg11"); //測定できていない可能性があります。
                        string leftBtnMsg = (string)Application.Current.FindResource("CRDKS_OK");  //閉じるボタンのタイトル

                        bool isWarning = false;

                        Window w = new MessageDlgNoneIcon(
                            messageTitle,
                            message,
                            leftBtnMsg: leftBtnMsg,
                            rightBtnMsg: "",
                            Icon: isWarning) { Owner = this };
                        w.ShowDialog();

                        _commonSetting.HelpGuidanceItem = "";
                        _commonSetting.HelpGuidanceMessage = "";
                        DialogResult = false;
                        return;
                    }

                    // From here on, a Cancel must clear the device because it now holds a new high
                    // value.
                    IsHighcalDone = true; //CANCELが押された時の判定用
                }

                // After a successful high run this opens the low page. From an earlier page
                // without forward history, it opens the next page in the list.
                _naviSetting.Navigate(_uriListSetting[currentIndex]); //5％が正常に終了したら、高圧のページを表示
            }
        }

        /// <summary>
        /// This handler follows the same failure path as the high run. Success closes the dialog
        /// with DialogResult true, which is the only place in this class that does so.
        /// </summary>
        private void ExecuteLowCALButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.CurrentLSMVM.LowCAL_Command.Execute();     //95％の処理を実行
            if (_commonSetting.CurrentLSMVM.LowCAL_ReturnCode != 0)
            {
                //実行に失敗したらメッセージを出してentry値をクリア
                _commonSetting.CurrentLSMVM.ClearCAL_Command.Execute();
                _commonSetting.CurrentLSMVM.HighCal.Value = null;
                _commonSetting.CurrentLSMVM.LowCal.Value = null;

                //メッセージを表示　*実行に失敗したら、測定できていない可能性がありますというメッセージ
                string messageTitle = (string)Application.Current.FindResource("CRDKS_Confirmation");
                string message = (string)Application.Current.FindResource("CRDKS_ErrorCalibration"); //計測に失敗しました。\r\n
                message += "\r\n";
                message += (string)Application.Current.FindResource("CRDKS_CalibrationMsg11"); //測定できていない可能性があります。
                string leftBtnMsg = (string)Application.Current.FindResource("CRDKS_OK");  //閉じるボタンのタイトル

                bool isWarning = false;

                Window w = new MessageDlgNoneIcon(
                    messageTitle,
                    message,
                    leftBtnMsg: leftBtnMsg,
                    rightBtnMsg: "",
                    Icon: isWarning) { Owner = this };
                w.ShowDialog();

                _commonSetting.HelpGuidanceItem = "";
                _commonSetting.HelpGuidanceMessage = "";
                DialogResult = false;
                return;
            }

            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            DialogResult = true;
        }

        /// <summary>
        /// IndexOf returns -1 for a source not in the list, and that case falls into the first
        /// branch with the entry page. Cancel is enabled only on the entry page, the high execute
        /// button only on index 1, and the low execute button only on the last page.
        /// </summary>
        private void FrameCalibrationP2_Navigated(object sender, NavigationEventArgs e)
        {
            int currentIndex = _uriListSetting.IndexOf(_naviSetting.CurrentSource);

            if (currentIndex <= 0)
            {
                _commonSetting.IsCancelButtonEnableCalibrationP1 = true;
                _commonSetting.IsPrevButtonEnableCalibrationP1 = false;
                _commonSetting.IsNextButtonEnableCalibrationP1 = true;
                _commonSetting.IsExecuteButtonEnableCalibrationP1 = false;
                _commonSetting.IsExecuteButtonEnableCalibrationP2 = false;
            }
            else if (currentIndex + 1 == _uriListSetting.Count)
            {
                _commonSetting.IsCancelButtonEnableCalibrationP1 = false;
                _commonSetting.IsPrevButtonEnableCalibrationP1 = true;
                _commonSetting.IsNextButtonEnableCalibrationP1 = false;
                _commonSetting.IsExecuteButtonEnableCalibrationP1 = false;
                _commonSetting.IsExecuteButtonEnableCalibrationP2 = true; //5段階ボタンではな値いから、前へやり直すときにFalseにする
            }
            else if (currentIndex + 1 == 2) //５％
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

        #region トグル表示用
        /// <summary>
        /// The help guidance text is cleared each time the window loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        /// <summary>
        /// A missing (null) value marks only itself invalid, and two present values with low not
        /// strictly below high mark both invalid. Example: High 10 and Low 10 gives both flags
        /// false and a false result; High 10 and Low null sets only LowCalValid false. This method
        /// only sets flags to false; Cancel sets them back to true.
        /// </summary>
        bool IsValidationSetCalValue()
        {
            bool isValid = true;

            if (_commonSetting.CurrentLSMVM.HighCal.Value is decimal h)
            {
                if (_commonSetting.CurrentLSMVM.LowCal.Value is decimal l)
                {
                    if (l >= h)
                    {
                        _commonSetting.CurrentLSMVM.HighCalValid.Value = false;
                        _commonSetting.CurrentLSMVM.LowCalValid.Value = false;
                        isValid = false;
                    }
                }
            }

            if (_commonSetting.CurrentLSMVM.HighCal.Value is not decimal)
            {
                _commonSetting.CurrentLSMVM.HighCalValid.Value = false;
                isValid = false;
            }

            if (_commonSetting.CurrentLSMVM.LowCal.Value is not decimal)
            {
                _commonSetting.CurrentLSMVM.LowCalValid.Value = false;
                isValid = false;
            }

            return isValid;
        }
        #endregion
    }
}
