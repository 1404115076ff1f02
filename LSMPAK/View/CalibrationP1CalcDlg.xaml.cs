/*
 * Runs a two-page wizard for the P1 High calibration in its own frame: the first page takes the
 * High CAL value and the second runs the calibration. It shares the CommonSettingViewModel
 * singleton with the main window. It takes a snapshot of High CAL when the frame first loads and
 * restores it on Cancel. Next, Prev and the Navigated handler move between the two page URIs and
 * switch which of Cancel, Prev, Next and Execute is enabled. Execute hands the calibration command
 * to a wait dialog and closes with DialogResult set from IsCalibrated. The system menu is removed
 * and Alt+F4 is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Navigation;

using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// CalibrationP1CalcDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class CalibrationP1CalcDlg : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x00080000;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int VK_F4 = 0x73;

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var hwnd = new WindowInteropHelper(this).Handle;
            int style = GetWindowLong(hwnd, GWL_STYLE);
            // Removing WS_SYSMENU hides the system menu and close button; the Alt+F4 hook is
            // attached later, in the Loaded handler.
            style &= ~(WS_SYSMENU);
            SetWindowLong(hwnd, GWL_STYLE, style);
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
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

        private CommonSettingViewModel _commonSetting;  // 共通設定
        /// <summary>
        /// Guards FrameCalibrationP1_Loaded so the snapshot and first navigation happen once per
        /// dialog.
        /// </summary>
        private bool initialLoadMainwindow;             // メインページの遷移
        /// <summary>
        /// High CAL from before the wizard opened, put back on Cancel.
        /// </summary>
        public decimal? CalibValueP1;
        // 画面遷移
        private System.Windows.Navigation.NavigationService _naviSetting;
        /// <summary>
        /// Page order defines the wizard steps: index 0 enters the value and index 1 executes. The
        /// Next, Prev and Navigated handlers find the current page by its position here.
        /// </summary>
        private readonly List<Uri> _uriListSetting = new List<Uri>
        {
            new Uri("View/PageCalibrationP1SetValueCalc.xaml", System.UriKind.Relative),
            new Uri("View/PageCalibrationP1HighCALExecute.xaml", System.UriKind.Relative), 
        };

        public CalibrationP1CalcDlg()
        {
            InitializeComponent();

            initialLoadMainwindow = false;

            // 画面遷移
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;

            _naviSetting = FrameCalibrationP1.NavigationService;

            // The hook needs a window handle, so it is attached once the window has loaded.
            this.Loaded += (o, e) =>
            {
                var hwnd = new WindowInteropHelper(this).Handle;
                var source = HwndSource.FromHwnd(hwnd);
                source.AddHook(WndProc);
            };
        }

        /// <summary>
        /// ヘルプ表示切り替え処理
        /// </summary>
        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // ヘルプ表示可否を変更する
            _commonSetting.HelpButtonVisible = !(_commonSetting.HelpButtonVisible);
        }

        /// <summary>
        /// 初期表示のページ
        /// </summary>
        private void FrameCalibrationP1_Loaded(object sender, RoutedEventArgs e)
        {
            // 1回限りの実施
            if (initialLoadMainwindow == true)
            {
                return;
            }

            initialLoadMainwindow = true;
            // Taken before the first page can edit the value; null when no High CAL was set.
            CalibValueP1 = _commonSetting.Calculation.HighCal.Value;

            _naviSetting.Navigate(_uriListSetting[0]);
        }

        // キャンセルボタン押下時
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // ヘルプガイダンス表示テキストを空にする
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            // エラー情報表示位置の赤枠表示を戻しておく
            _commonSetting.Calculation.HighCalValid.Value = true;
            _commonSetting.Calculation.LowCalValid.Value = true;
            // Puts back the snapshot from FrameCalibrationP1_Loaded, so edits made in the wizard
            // are dropped.
            _commonSetting.Calculation.HighCal.Value = CalibValueP1;

            // Help text, validity flags and High CAL are reset before closing because the view
            // model is a shared instance that outlives this dialog.
            DialogResult = false;
        }
        // 次へボタン押下時
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // FindIndex compares each URI with the frame's CurrentSource; from page 0 this gives
            // 1, and a source not in the list gives -1 + 1 = 0.
            var nextIdx = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) + 1;

            bool nextFlag = true;
            // The High CAL check runs only when moving to the execute page; an empty value marks
            // the field invalid for the red outline and blocks navigation.
            if (nextIdx == 1)
            {
                // ---校正時、一定値の測定と平均値取得するページに遷移する際の入力値のチェック---
                // ○High校正値
                if (!(_commonSetting.Calculation.HighCal.Value.HasValue))
                {
                    _commonSetting.Calculation.HighCalValid.Value = false;
                    nextFlag = false;
                }
            }

            if (nextFlag == true)
            {
                // After Prev there is a forward journal entry, which GoForward returns to;
                // otherwise the next URI is navigated to.
                if (_naviSetting.CanGoForward)
                    _naviSetting.GoForward();
                else
                    _naviSetting.Navigate(_uriListSetting[nextIdx]);
            }
            else
            {
                WindowManager.ShowInputValueError();
            }
        }
        // 戻るボタン押下時
        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            // The computed index is used only when the frame has no back entry; for example, from
            // page 1 without history it navigates to page 0.
            var nextIdx = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) - 1;

            if (_naviSetting.CanGoBack)
                _naviSetting.GoBack();
            else
                _naviSetting.Navigate(_uriListSetting[nextIdx]);
        }

        // 実行ボタン押下時
        private void ExecuteButton_Click(object sender, RoutedEventArgs e)
        {
            // 校正実施
            string prompt = "LSMPAK";
            string description = (string)Application.Current.FindResource("CRDKS_SearchLSMMsg2");
            var messageWindow = new MessageDlgWait(prompt, description);
            messageWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The calibration command is handed to the wait dialog, and IsCalibrated is read only
            // after that modal dialog has closed.
            messageWindow.FuncToAwait = () => _commonSetting.Calculation.P1CAL_ClearAndHighCAL_Command_Execute();
            messageWindow.Owner = this;
            messageWindow.ShowDialog();

            // On failure an OK-only message is shown, with empty No text, and the wizard closes
            // with false; this path does not restore the High CAL snapshot or validity flags the
            // way Cancel does.
            if(_commonSetting.Calculation.IsCalibrated.Value == false)
            {
                // 校正失敗のメッセージを表示する
                string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
                string strmessage = (string)Application.Current.FindResource("CRDKS_ErrorCalibration");
                strmessage += "\r\n";
                strmessage += (string)Application.Current.FindResource("CRDKS_CalibrationMsg11");
                string buttonYes = (string)Application.Current.FindResource("CRDKS_OK");
                string buttonNo = "";
                bool nHeightAdjustment = false;

                MessageDlgNoneIcon messageDialog = new MessageDlgNoneIcon(title, strmessage, buttonYes, buttonNo, nHeightAdjustment);
                messageDialog.Owner = this;
                messageDialog.ShowDialog();

                // ヘルプガイダンス表示テキストを空にする
                _commonSetting.HelpGuidanceItem = "";
                _commonSetting.HelpGuidanceMessage = "";

                // ダイアログを閉じる
                DialogResult = false;
                return;
            }

            // ヘルプガイダンス表示テキストを空にする
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            // ダイアログを閉じる
            DialogResult = true;
        }

        // 遷移後にボタンの有効状態を更新する
        private void FrameCalibrationP1_Navigated(object sender, NavigationEventArgs e)
        {
            // IndexOf returns -1 for a source not in the list, which is treated like the first
            // page. With two pages, page 0 enables Cancel and Next, and page 1 enables Prev and
            // Execute.
            var prevIdx = _uriListSetting.IndexOf(_naviSetting.CurrentSource);
            if (prevIdx <= 0)
            {
                _commonSetting.IsCancelButtonEnableCalibrationP1 = true;
                _commonSetting.IsPrevButtonEnableCalibrationP1 = false;
            }
            else
            {
                _commonSetting.IsCancelButtonEnableCalibrationP1 = false;
                _commonSetting.IsPrevButtonEnableCalibrationP1 = true;
            }
            
            if (prevIdx + 1 == _uriListSetting.Count)//2
            {
                _commonSetting.IsNextButtonEnableCalibrationP1 = false;
                _commonSetting.IsExecuteButtonEnableCalibrationP1 = true;
            }
            else
            {
                _commonSetting.IsNextButtonEnableCalibrationP1 = true;
                _commonSetting.IsExecuteButtonEnableCalibrationP1 = false;
            }

            // ヘルプガイダンス表示テキストを空にする
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        /// <summary>
        ///      ウィンドウが読み込まれたとき
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ヘルプガイダンス表示テキストを空にする
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }
    }
}
