/*
 * Runs a five-page wizard for measurement settings inside the FrameEditMeasSettings frame, keeping
 * all button and help state on the view model from CommonSettingViewModel.Instance. Next and Prev
 * find the target page from the position of the frame's CurrentSource in _uriListSetting, load LSM
 * settings at certain steps, and navigate. After each move, the Navigated handler recomputes which
 * buttons are enabled and empties the back journal. Complete sends the stored parameter condition
 * behind a wait dialog and sets DialogResult to true, which closes the window and runs
 * Window_Closing; there the user confirms, and the main and sub parameter set numbers are derived
 * and selected. The title-bar system menu and Alt+F4 are suppressed, so the dialog is left only
 * through its own buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;
using LSMPAK.ViewModels;

namespace LSMPAK.View {
    /// <summary>
    /// EditMeasSettingsDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class EditMeasSettingsDlg : Window {

        /// <summary>
        /// GWL_STYLE and WS_SYSMENU are the Win32 style index and bit that OnSourceInitialized uses
        /// to strip the system menu and its close button; WM_SYSKEYDOWN with VK_F4 is the Alt+F4
        /// keystroke that WndProc filters.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x00080000;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int VK_F4 = 0x0073;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(
            IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// The native handle exists from this point on, so GetWindowLong can read the current
        /// style; clearing only the WS_SYSMENU bit leaves all other style bits as they were.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            int style = GetWindowLong(hWnd, GWL_STYLE);
            style &= ~WS_SYSMENU;
            SetWindowLong(hWnd, GWL_STYLE, style);
        }

        /// <summary>
        /// Added as an HwndSource hook in the Loaded handler. Marking Alt+F4 as handled stops the
        /// default close, and every other message passes on because handled stays false.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam,
                                      IntPtr lParam, ref bool handled) {
            if (msg == EditMeasSettingsDlg.WM_SYSKEYDOWN) {
                if (wParam.ToInt32() == EditMeasSettingsDlg.VK_F4) {
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Set as the window's DataContext; the handlers below drive the wizard's button enable
        /// flags and help text through its properties.
        /// </summary>
        private CommonSettingViewModel _commonSetting;

        /// <summary>
        /// Guards FrameEditMeasSettings_Loaded, because a WPF Loaded event can fire more than once;
        /// this way the frame is pointed at the first page only on the first call.
        /// </summary>
        bool initialLoadMainwindow;
        NavigationService _naviSetting;

        /// <summary>
        /// Page order of the wizard. The position of the frame's CurrentSource in this list is what
        /// Next, Prev and Navigated use as the step number, so inserting or reordering entries
        /// shifts the case numbers in those handlers.
        /// </summary>
        readonly List<Uri> _uriListSetting = new List<Uri>()
        {
            new Uri("View/PageEditMeasSettingCommon1.xaml", UriKind.Relative),
            new Uri("View/PageEditMeasSettingCommon2.xaml", UriKind.Relative),
            new Uri("View/PageEditMeasSettingCommon3.xaml", UriKind.Relative),
            new Uri("View/PageEditMeasSettingParameterSet.xaml", UriKind.Relative),
            new Uri("View/PageEditMeasSettingCheck.xaml", UriKind.Relative)
        };

        /// <summary>
        /// Starts with an empty delegate, so OnPropertyChanged can raise it without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public EditMeasSettingsDlg() {
            InitializeComponent();

            initialLoadMainwindow = false;

            _commonSetting = CommonSettingViewModel.Instance;

            this.DataContext = _commonSetting;

            _naviSetting = FrameEditMeasSettings.NavigationService;

            // The HwndSource is looked up in Loaded because the window handle does not exist yet
            // while the constructor runs.
            this.Loaded += (o, e) => {
                HwndSource source = HwndSource.FromHwnd(
                    new WindowInteropHelper(this).Handle);

                // フックプロシージャ関数を HwndSource フックに追加
                source.AddHook(EditMeasSettingsDlg.WndProc);
            };
        }

        private void FrameEditMeasSettings_Loaded(object sender, RoutedEventArgs e) {
            if (initialLoadMainwindow) {
                return;
            }
            initialLoadMainwindow = true;

            _naviSetting.Navigate(_uriListSetting[0]);
        }

        /// <summary>
        /// Cancelボタンによる設定取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            var messageDlgTitle = (string)Application.Current.FindResource("CRDKS_Confirmation");
            var messageDlgMessage = (string)Application.Current.FindResource("CRDKS_MeasurementSettingMsg5");
            var yes = (string)Application.Current.FindResource("CRDKS_YES");
            var no = (string)Application.Current.FindResource("CRDKS_NO");


            MessageDlgNoneIcon dlgIsEndSet = new MessageDlgNoneIcon(messageDlgTitle, messageDlgMessage, yes, no, true) {
                Owner = Window.GetWindow(this),
            };
            // Only a Yes answer (ShowDialog returning true) cancels. Setting DialogResult to false
            // closes the window, and Window_Closing then skips its confirmation branch.
            if (dlgIsEndSet.ShowDialog() == true) {
                // 設定取消の確認DLGでYESを選択
                _commonSetting.HelpGuidanceItem = "";
                _commonSetting.HelpGuidanceMessage = "";
                _commonSetting.EnabledHelpButton.Value = true;
                // falseを返して終了
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// 測定設定呼び出し
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e) {
            // Jumps straight to the parameter set page at position 3, making the same load and
            // IsEqualsParameterSet calls that Next makes on its way to that page.
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LoadLSMSettingsFromLSM();
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.IsEqualsParameterSet();
            _naviSetting.Navigate(_uriListSetting[3]);
        }

        /// <summary>
        /// Nextボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextButton_Click(object sender, RoutedEventArgs e) {
            // index is the page being moved to: the current position plus one, or 0 when FindIndex
            // finds no match and returns -1. Example: on PageEditMeasSettingCommon3 (position 2),
            // index is 3, so the THL check applies.
            int index = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) + 1;
            bool canMove = true;
            switch (index) {
            case 1:
                // 抽出開始エッジ
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LoadLSMSettingsFromLSM();
                break;
            case 2:
                // 測定終了エッジ
                break;
            case 3:
                // 基準面～測定面距離
                canMove = _commonSetting.CurrentLSMVM.THLValueValid.Value;
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LoadLSMSettingsFromLSM();
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.IsEqualsParameterSet();
                break;
            default:
                break;
            }

            if (canMove) {
                // Navigated removes only back entries, so a forward entry may still exist; when it
                // does not, the page is created fresh from the list.
                if (_naviSetting.CanGoForward) {
                    _naviSetting.GoForward();
                }
                else {
                    _naviSetting.Navigate(_uriListSetting[index]);
                }
            }
            else {
                WindowManager.ShowInputValueError();
            }
        }

        /// <summary>
        /// 前のページへ戻る
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>Prevボタン</remarks>
        private void PrevButton_Click(object sender, RoutedEventArgs e) {
            // index is the page being returned to. Example: on the parameter set page (position
            // 3), index is 2, so the settings are reloaded and UpdateParameterSetsRef runs; on the
            // check page (position 4), index is 3 and nothing extra runs.
            int index = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) - 1;

            switch (index) {
            case 1:
                // 抽出開始エッジ
                break;
            case 2:
                // 測定終了エッジ
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LoadLSMSettingsFromLSM();
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.UpdateParameterSetsRef();
                break;
            case 3:
                // 基準面～測定面距離
                break;
            default:
                break;
            }

            // The Navigated handler empties the back journal after each move, so this normally
            // falls through to Navigate by index. Prev is disabled on the first page, which keeps
            // index from going below 0.
            if (_naviSetting.CanGoBack) {
                _naviSetting.GoBack();
            }
            else {
                _naviSetting.Navigate(_uriListSetting[index]);
            }
        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>完了ボタン</remarks>
        private void CloseButton_Click(object sender, RoutedEventArgs e) {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            var caption = "LSMPAK";
            var message = (string)Application.Current.FindResource("CRDKS_SearchLSMMsg2");

            // ShowDialog blocks until the wait dialog, which is given
            // Send_StoreParameterCondition_Async as FuncToAwait, is closed. Only then is
            // DialogResult set, which closes this window and triggers Window_Closing.
            var dialog1 = new MessageDlgWait(caption, message) {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,   // 画面中央
                FuncToAwait = _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.Send_StoreParameterCondition_Async,
                Owner = this,
            };
            dialog1.ShowDialog();

            _commonSetting.EnabledHelpButton.Value = true;
            this.DialogResult = true;
        }

        /// <summary>
        /// フレーム遷移後に発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrameEditMeasSettings_Navigated(object sender, NavigationEventArgs e) {
            // IndexOf returns -1 for a source that is not in the list, and the first branch treats
            // that like the first page.
            int index = _uriListSetting.IndexOf(_naviSetting.CurrentSource);

            // 最初のページ
            // もどるボタン不可.キャンセルボタン可
            if (index <= 0) {
                _commonSetting.IsCancelButtonEnableEditMeas = true;
                _commonSetting.IsPrevButtonEnableEditMeas = false;
                _commonSetting.EnabledHelpButton.Value = true;
            }
            // それ以外
            else {
                _commonSetting.IsCancelButtonEnableEditMeas = false;
                _commonSetting.IsPrevButtonEnableEditMeas = true;
                _commonSetting.EnabledHelpButton.Value = true;
            }

            // 最後ページ
            // 完了ボタン可,NEXTボタン不可, ヘルプ不可
            if ((index + 1) == _uriListSetting.Count) {
                _commonSetting.IsNextButtonEnableEditMeas = false;
                _commonSetting.IsCompleteButtonEnableEditMeas = true;
                _commonSetting.EnabledHelpButton.Value = false;
                _commonSetting.HelpButtonVisible = false;
            }
            else {
                _commonSetting.IsNextButtonEnableEditMeas = true;
                _commonSetting.IsCompleteButtonEnableEditMeas = false;
                _commonSetting.EnabledHelpButton.Value = true;
            }

            // セットされたページのフレームグ履歴を削除
            RemoveAllJournals();

            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        /// <summary>
        /// Leaves the back journal empty after each navigation, so Prev normally rebuilds the
        /// earlier page from _uriListSetting rather than going back through the journal.
        /// </summary>
        private void RemoveAllJournals() {
            // 戻る
            while (_naviSetting.CanGoBack) {
                _naviSetting.RemoveBackEntry();
            }
        }

        private void OnPropertyChanged(string name) {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private void Hint_OnButtonClick(object sender, RoutedEventArgs e) {
            // Flips HelpButtonVisible; the Navigated handler forces it to false on the last page.
            _commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // ガイダンス項目非表示
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            // Runs on every close, but only a true DialogResult, set by CloseButton_Click, asks
            // for confirmation. Declining sets e.Cancel, so the window stays open.
            if (this.DialogResult.Value) {
                var dlg = new ConfirmSelectedParametersetDlg() {
                    Owner = Window.GetWindow(this),
                };

                if (dlg.ShowDialog() != true) {
                    e.Cancel = true;
                    return;
                }

                var mainParameterSetNo = _commonSetting.CurrentLSMVM.MainParameterSetNo.Value;
                var infoParameterSetNo = _commonSetting.CurrentLSMVM.InfoParameterSetNo.Value;

                // With TwoItems, set numbers 5–9 and 15–19 are moved down by 5, so for info values
                // 0–19 the main number lands in 0–4 or 10–14. Example: info 7 gives main 2, info
                // 15 gives main 10, and info 3 stays 3.
                if (_commonSetting.CurrentLSMVM.TwoItems.Value == true) {
                    if ((5 <= infoParameterSetNo && infoParameterSetNo <= 9)
                        || (15 <= infoParameterSetNo && infoParameterSetNo <= 19)) {
                        mainParameterSetNo = infoParameterSetNo - 5;
                    }
                    else {
                        mainParameterSetNo = infoParameterSetNo;
                    }
                }
                else {
                    mainParameterSetNo = infoParameterSetNo;
                }

                _commonSetting.CurrentLSMVM.MainParameterSetNo.Value = mainParameterSetNo;

                // The sub set is the partner five away from the main set. Without TwoItems the sub
                // set is cleared to null before Send_SelectParameterSet sends the selection.
                if (_commonSetting.CurrentLSMVM.TwoItems.Value == true) {
                    _commonSetting.CurrentLSMVM.SubParameterSetNo.Value = SubParemeterSetNoFromMainOne(mainParameterSetNo);
                }
                else {
                    _commonSetting.CurrentLSMVM.SubParameterSetNo.Value = null;
                }

                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.Send_SelectParameterSet();
            }
        }

        /// <summary>
        /// Pairs numbers within each block of ten: a units digit of 0–4 adds 5, and 5–9 subtracts
        /// 5. Example: 2 gives 7, 10 gives 15, and 17 gives 12.
        /// </summary>
        private int SubParemeterSetNoFromMainOne(int MainParameterSetNo) {
            int result;

            if (MainParameterSetNo % 10 <= 4) {
                result = MainParameterSetNo + 5;
            }
            else {
                result = MainParameterSetNo - 5;
            }

            return result;
        }
    }
}
