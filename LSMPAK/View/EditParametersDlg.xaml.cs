/*
 * Runs a three-page wizard for editing a parameter set inside FrameEditParameterSet, keeping state
 * on the view model from CommonSettingViewModel.Instance. On window load, every validity flag on
 * EditParameterSet that the two check routines read is reset to true. Next and Prev then check the
 * flags for the page being left, commit that page through SetParametersetCondition, and move
 * through the frame's journal or by URI. After each move, the Navigated handler recomputes the
 * enable flags for Cancel, Prev, Next, Complete and help. Complete clears the help text and
 * returns true at once, while Cancel asks for confirmation first and returns false. The system
 * menu and Alt+F4 are suppressed, so only the dialog's own buttons close it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;
using LSMPAK;
using LSMPAK.ViewModels;

namespace LSMPAK.View {
    /// <summary>
    /// EditParametersDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class EditParametersDlg : Window {
        /// <summary>
        /// GWL_STYLE and WS_SYSMENU are the Win32 style index and bit cleared in
        /// OnSourceInitialized; WM_SYSKEYDOWN with VK_F4 is the Alt+F4 keystroke swallowed in
        /// WndProc.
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
        /// The native handle first exists here. Reading the style and clearing only WS_SYSMENU
        /// removes the system menu and close button and keeps every other bit.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            int style = GetWindowLong(hWnd, GWL_STYLE);
            style &= ~WS_SYSMENU;
            SetWindowLong(hWnd, GWL_STYLE, style);
        }

        /// <summary>
        /// Hook registered in the Loaded handler. It sets handled only for Alt+F4, which stops the
        /// default close; all other messages go on to normal processing.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam,
                                      IntPtr lParam, ref bool handled) {
            if (msg == EditParametersDlg.WM_SYSKEYDOWN) {
                if (wParam.ToInt32() == EditParametersDlg.VK_F4) {
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Set as DataContext; every wizard button flag and help text change below goes through
        /// this object.
        /// </summary>
        private CommonSettingViewModel _commonSetting;

        /// <summary>
        /// Guards FrameEditParameterSet_Loaded, because a WPF Loaded event can fire more than once;
        /// the frame is pointed at the first page only on the first call.
        /// </summary>
        bool initialLoadMainwindow;
        NavigationService _naviSetting;

        /// <summary>
        /// Page order of the wizard. A page's position here is also the condition number that
        /// selects its validation routine and is passed to SetParametersetCondition, so reordering
        /// pages changes which checks and commits run.
        /// </summary>
        readonly List<Uri> _uriListSetting = new List<Uri>()
        {
            new Uri("View/PageEditParamSetCondtion1.xaml", UriKind.Relative),
            new Uri("View/PageEditParamSetCondtion2.xaml", UriKind.Relative),
            new Uri("View/PageEditParamSetCheck.xaml", UriKind.Relative)
        };

        public EditParametersDlg() {
            InitializeComponent();

            initialLoadMainwindow = false;

            _commonSetting = CommonSettingViewModel.Instance;

            this.DataContext = _commonSetting;

            // Captured once; every later Navigate, GoBack and GoForward in this window goes
            // through this service.
            _naviSetting = FrameEditParameterSet.NavigationService;

            // The HwndSource is fetched in Loaded because no window handle exists yet while the
            // constructor runs.
            this.Loaded += (o, e) => {
                HwndSource source = HwndSource.FromHwnd(
                    new WindowInteropHelper(this).Handle);

                // フックプロシージャ関数を HwndSource フックに追加
                source.AddHook(EditParametersDlg.WndProc);
            };
        }

        private void FrameEditParameterSet_Loaded(object sender, RoutedEventArgs e) {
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
            var messageDlgMessage = (string)Application.Current.FindResource("CRDKS_EditParametersetMsg5");
            var yes = (string)Application.Current.FindResource("CRDKS_YES");
            var no = (string)Application.Current.FindResource("CRDKS_NO");


            MessageDlgNoneIcon dlgIsEndSet = new MessageDlgNoneIcon(messageDlgTitle, messageDlgMessage, yes, no, true) {
                Owner = Window.GetWindow(this),
            };
            // Only Yes cancels; DialogResult false closes the window, and the edits stay where
            // they are on EditParameterSet.
            if (dlgIsEndSet.ShowDialog() == true) {
                _commonSetting.HelpGuidanceItem = "";
                _commonSetting.HelpGuidanceMessage = "";
                _commonSetting.EnabledHelpButton.Value = true;

                // 設定取消の確認DLGでYESを選択
                // falseを返して終了
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// 前のページへ戻る
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>Prevボタン</remarks>
        private void PrevButton_Click(object sender, RoutedEventArgs e) {
            // index is the page being returned to. Only the move from PageEditParamSetCondtion2
            // (position 1) back to position 0 is checked: condition 2 must be valid, and it is
            // committed with SetParametersetCondition(2) before leaving. Going back from the check
            // page gives index 1 and skips both steps.
            int index = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) - 1;
            bool isValidationSucceeded = true;

            if (index == 0) {
                isValidationSucceeded = IsValidationParameterSetCondition2();
            }

            if (isValidationSucceeded) {
                if (index == 0) {
                    _commonSetting.CurrentLSMVM.EditParameterSet.Value.SetParametersetCondition(2);
                }

                // This dialog never removes journal entries, so after a forward move GoBack
                // restores the earlier page from the journal; Navigate by index is the fallback.
                if (_naviSetting.CanGoBack) {
                    _naviSetting.GoBack();
                }
                else {
                    _naviSetting.Navigate(_uriListSetting[index]);
                }
            }
            else {
                // Any failed flag keeps the user on the current page and only shows the input
                // error.
                WindowManager.ShowInputValueError();
            }
        }

        /// <summary>
        /// 次のページへ進む
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>Nextボタン</remarks>
        private void NextButton_Click(object sender, RoutedEventArgs e) {
            // index is the page being moved to, which equals the condition number of the page
            // being left. Example: on Condtion1 (position 0), index is 1, so condition 1 is
            // validated and SetParametersetCondition(1) commits it; on Condtion2, index 2 selects
            // condition 2. The Navigated handler disables Next on the check page.
            int index = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) + 1;
            bool isValidationSucceeded = true;
            switch (index) {
            case 1:
                isValidationSucceeded = IsValidationParameterSetCondition1();
                break;
            case 2:
                isValidationSucceeded = IsValidationParameterSetCondition2();
                break;
            }      

            if (isValidationSucceeded) {
                // The page that was just validated is committed before the frame moves, so the
                // check page sees the updated condition.
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.SetParametersetCondition(index);

                // After a GoBack the journal holds a forward entry, and GoForward reuses it
                // instead of creating the page again.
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
        /// Flips HelpButtonVisible; the Navigated handler forces it to false on the last page.
        /// </summary>
        private void Hint_OnButtonClick(object sender, RoutedEventArgs e) {
            _commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>完了ボタン</remarks>
        private void CloseButton_Click(object sender, RoutedEventArgs e) {
            // Unlike Cancel there is no confirmation here; DialogResult true closes the window,
            // and the committed conditions stay on EditParameterSet.
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            _commonSetting.EnabledHelpButton.Value = true;
            this.DialogResult = true;
        }

        /// <summary>
        /// フレーム遷移後に発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrameEditParameterSet_Navigated(object sender, NavigationEventArgs e) {
            // Returns -1 when the source is not in the list, and the first branch handles that
            // like the first page.
            int index = _uriListSetting.IndexOf(_naviSetting.CurrentSource);

            // 最初のページ
            // もどるボタン不可.キャンセルボタン可
            if (index <= 0) {
                _commonSetting.IsCancelButtonEnableEditParamSet = true;
                _commonSetting.IsPrevButtonEnableEditParamSet = false;
                _commonSetting.EnabledHelpButton.Value = true;
            }
            // それ以外
            else {
                _commonSetting.IsCancelButtonEnableEditParamSet = false;
                _commonSetting.IsPrevButtonEnableEditParamSet = true;
                _commonSetting.EnabledHelpButton.Value = true;
            }

            // 最後ページ
            if ((index + 1) == _uriListSetting.Count) {
                _commonSetting.IsNextButtonEnableEditParamSet = false;
                _commonSetting.IsCompleteButtonEnableEditParamSet = true;
                _commonSetting.EnabledHelpButton.Value = false;
                _commonSetting.HelpButtonVisible = false;
            }
            else {
                _commonSetting.IsNextButtonEnableEditParamSet = true;
                _commonSetting.IsCompleteButtonEnableEditParamSet = false;
                _commonSetting.EnabledHelpButton.Value = true;
            }

            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // ガイダンス項目非表示
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            // Every flag that IsValidationParameterSetCondition1 and
            // IsValidationParameterSetCondition2 read is set to true here. Checks in this window
            // therefore start from a passing state rather than from values left on
            // EditParameterSet beforehand.
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimitValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimitValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLimitRelationValid = true;

            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid = true;

            _commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.EdgeValueRelationValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid = true;

            _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimitValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimitValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLimitRelationValid = true;

            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid = true;

            _commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominalValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimitValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimitValid = true;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLimitRelationValid = true;

            _commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReferenceValid = true;
        }

        /// <summary>
        /// Check for the first page. It passes only when the start edge, end edge, edge relation
        /// and sample count flags are all true. The flags are read as stored on EditParameterSet;
        /// nothing is recomputed here, so the initial true values are always overwritten.
        /// </summary>
        private bool IsValidationParameterSetCondition1() {
            var valid = true;

            bool checkConditionItem1 = true;
            bool checkConditionItem2 = true;
            bool checkConditionItem3 = true;

            // 抽出開始エッジ
            checkConditionItem1 = _commonSetting.CurrentLSMVM.EditParameterSet.Value.StartEdgeValid;

            // 抽出終了エッジ
            checkConditionItem2 = _commonSetting.CurrentLSMVM.EditParameterSet.Value.EndEdgeValid;

            // 抽出エッジ間の抽出位置数
            checkConditionItem3 = _commonSetting.CurrentLSMVM.EditParameterSet.Value.EdgeValueRelationValid;

            // 抽出エッジ間距離の抽出データ点数
            valid = _commonSetting.CurrentLSMVM.EditParameterSet.Value.NumberOfSamplesValid;

            valid = valid && checkConditionItem1 && checkConditionItem2 && checkConditionItem3;

            return valid;
        }

        /// <summary>
        /// Check for the second page. The abnormal-value, auto-detection and analog output flags
        /// always count, while the limit flags count only for the judge method currently selected
        /// in JudgeMethod.
        /// </summary>
        private bool IsValidationParameterSetCondition2() {
            var valid = true;

            bool checkConditionItem1 = true;
            bool checkConditionItem2 = true;
            bool checkConditionItem3 = true;
            bool checkConditionItem4 = true;

            // 異常値判定条件
            checkConditionItem1 = _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLowerLimitValid &&
                                  _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationUpperLimitValid &&
                                  _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationCountValid &&
                                  _commonSetting.CurrentLSMVM.EditParameterSet.Value.AbnormalValueEliminationLimitRelationValid;

            // 判定方式
            switch (_commonSetting.CurrentLSMVM.JudgeMethod.Value) {
            // Only the flag group for the active JudgeMethod is checked, so an invalid value in
            // another method's fields does not block the move.
            case ComLib.enumJudgeMethod.LowerUpperLimit:
                // 上下限値判定用パラメータ
                checkConditionItem2 = _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLowerLimitValid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodUpperLimitValid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.JudgeMethodLimitRelationValid;
                break;

            case ComLib.enumJudgeMethod.MultiLimit:
                // ステージ判定用パラメータ
                checkConditionItem2 = _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1Valid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2Valid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3Valid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4Valid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5Valid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL6Valid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL1andL2RelationValid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL2andL3RelationValid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL3andL4RelationValid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL4andL5RelationValid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.MultilimitsStageLimitL5andL6RelationValid;
                break;

            case ComLib.enumJudgeMethod.NominalTolerance:
                // 基準値・公差用判定パラメータ
                checkConditionItem2 = _commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceNominalValid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLowerLimitValid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceUpperLimitValid &&
                                      _commonSetting.CurrentLSMVM.EditParameterSet.Value.NominalToleranceLimitRelationValid;
                break;

            // Any other judge method leaves checkConditionItem2 at its initial true, so no limit
            // flags are checked at all.
            default:
                break;
            }

            // 自動検出用判定パラメータ
            checkConditionItem3 = _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionNumberOfMeasurementValid &&
                                  _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionInvalidTimeValid &&
                                  _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionUpperLimitValid &&
                                  _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLowerLimitValid &&
                                  _commonSetting.CurrentLSMVM.EditParameterSet.Value.AutoDetectionLimitLRelationValid;

            // Analog Out Ref
            checkConditionItem4 = _commonSetting.CurrentLSMVM.EditParameterSet.Value.AnalogOutputReferenceValid;

            // Example: with every flag true except AnalogOutputReferenceValid, the result is
            // false, and the Next or Prev handler shows the input error instead of moving.
            valid = checkConditionItem1 && checkConditionItem2 && checkConditionItem3 && checkConditionItem4;

            return valid;
        }
    }
}
