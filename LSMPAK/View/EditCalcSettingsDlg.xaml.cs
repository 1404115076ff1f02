/*
 * Runs a modal four-page wizard for calculation settings: a frame shows one page at a time from a
 * fixed URI list, and the Prev and Next buttons move through it. Button states, help guidance and
 * the settings themselves live in the shared CommonSettingViewModel singleton, which is also the
 * DataContext. Each time the frame navigates, the Navigated handler recomputes which buttons are
 * enabled. Leaving the third page in either direction first runs the judge-method limit checks.
 * The system menu is stripped and Alt+F4 is swallowed, so the dialog closes only through Cancel
 * (after a Yes confirmation) or Complete.
 */
namespace LSMPAK.View
{
    using LSMPAK.Model;
    using LSMPAK.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Navigation;

    /// <summary>
    /// Interaction logic for EditCalcSettingsDlg.xaml
    /// </summary>
    public partial class EditCalcSettingsDlg : Window
    {
        /// ウィンドウスタイルを指定するための値
        private const int GWL_STYLE = -16;
        /// システムメニューが含まれるかを指定するフラグ
        private const int WS_SYSMENU = 0x80000;
        /// ウィンドウメッセージ: キーが押された
        private const int WM_SYSKEYDOWN = 0x0104;
        /// ファンクションキーの番号: F4
        private const int VK_F4 = 0x73;


        /// 共有中のプロパティを格納した共有体
        private CommonSettingViewModel _commonSetting;
        /// フレームの初回読み込みが済んでいるか
        private bool initialLoadMainwindow;
        /// 設定画面フレームに対するナビゲーション機能
        private NavigationService _naviSetting;

        /// <summary>
        /// ウィンドウのソースが初期化されたときに呼ばれるメソッド
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // ベースクラスを呼び出す
            base.OnSourceInitialized(e);

            // ウィンドウハンドルを取得する
            var windowHandle = new WindowInteropHelper(this).Handle;

            // ウィンドウスタイルを読み込む
            var style = GetWindowLong(windowHandle, GWL_STYLE);

            // システムメニューを無効化する
            style &= ~WS_SYSMENU;

            // ウィンドウスタイルを設定する
            SetWindowLong(windowHandle, GWL_STYLE, style);
        }

        // ウィンドウスタイルを取得する
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        // ウィンドウスタイルを設定する
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// ウィンドウのフック
        /// </summary>
        /// <param name="hwnd">ウィンドウのハンドル</param>
        /// <param name="msg">wndproc[HWND]に送られたメッセージを表す値</param> 
        /// <param name="wParam">メッセージ固有の付加情報</param> 
        /// <param name="lParam">メッセージ固有の付加情報</param> 
        /// <param name="handled">このメッセージが処理済みであった場合はtrue</param>
        /// <returns>メッセージ処理メソッドの戻り値</returns>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // 無効にするショートカットキーを指定する
            if (msg == WM_SYSKEYDOWN
                && wParam.ToInt32() == VK_F4)
            {
                // Marking the message handled stops it from reaching default window processing,
                // which is what turns Alt+F4 into a close request. Other system keys still pass
                // through.
                handled = true;
            }

            // The return value only counts when handled is true, and zero is the result for
            // WM_SYSKEYDOWN.
            return IntPtr.Zero;
        }

        /// <summary>
        /// URIリスト
        /// </summary>
        private List<Uri> _uriListSetting = new List<Uri>()
        {
            new Uri(@"View/PageEditCalcSettingMethod.xaml", UriKind.Relative),
            new Uri(@"View/PageEditCalcSettingTargetMeas.xaml", UriKind.Relative),
            new Uri(@"View/PageEditCalcSettingAdvanced.xaml", UriKind.Relative),
            new Uri(@"View/PageEditCalcSettingCheck.xaml", UriKind.Relative)
        };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EditCalcSettingsDlg()
        {
            // InitializeComponent must run before FrameEditCalcSet is read below; otherwise the
            // frame field is still null.
            InitializeComponent();
            // Cleared here so that the first FrameEditCalcSet_Loaded call performs the initial
            // navigation.
            initialLoadMainwindow = false;

            // This is the process-wide instance, so any state written here is seen by other
            // windows that use the same singleton.
            _commonSetting = CommonSettingViewModel.Instance;
            // Bindings in the XAML, such as button enablement, read from this shared instance.
            this.DataContext = _commonSetting;

            // 設定画面フレームのナビゲーション機能を取得する
            _naviSetting = FrameEditCalcSet.NavigationService;

            // The hook is attached on Loaded, when the window already has an HWND that HwndSource
            // can wrap.
            this.Loaded += (o, e) =>
            {
                // FromHwnd returns the HwndSource that WPF created for this window, and only
                // through it can a WndProc hook be added.
                HwndSource windowHwnd = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                windowHwnd.AddHook(WndProc); // フックする
            };
        }

        /// <summary>
        /// 初回読み込み時に最初の設定画面を表示する
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void FrameEditCalcSet_Loaded(object sender, RoutedEventArgs e)
        {
            // 初回の場合のみ、最初の設定画面へ移動する
            if (initialLoadMainwindow)
            {
                // The frame's Loaded event can be raised again. Without this guard, each later
                // raise would reset the wizard to its first page.
                return;
            }
            // The flag is set before navigating, so a Loaded event raised during navigation also
            // returns early.
            initialLoadMainwindow = true;
            // Index 0 is the calculation-method page. All later pages are reached through the Prev
            // and Next handlers.
            _naviSetting.Navigate(_uriListSetting[0]);
        }

        /// <summary>
        /// キャンセルボタンを押したら
        /// 確認後にダイアログを閉じる
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The strings come from application resources, so their text follows the loaded
            // resource dictionaries.
            string msgTitle = (string)App.Current.FindResource("CRDKS_Confirmation");   //確認
            string msgContent = (string)App.Current.FindResource("CRDKS_CalcSettingMsg7");  //計算設定を終了しますか。
            string button1Sentenses = (string)App.Current.FindResource("CRDKS_YES");    //はい
            string button2Sentenses = (string)App.Current.FindResource("CRDKS_NO");  //いいえ

            var dlg = new MessageDlgNoneIcon(msgTitle, msgContent, button1Sentenses, button2Sentenses, true);
            // Setting the owner keeps the confirmation box tied to and shown over this dialog.
            dlg.Owner = Window.GetWindow(this);
            var res = dlg.ShowDialog();

            // ShowDialog returns bool?, and only an explicit true counts as Yes. False or null
            // keeps the wizard open.
            if (res.HasValue && res.Value)
            {
                // Guidance text lives in the shared singleton, so it is cleared here so it does
                // not show up on the next screen.
                _commonSetting.HelpGuidanceItem = "";
                _commonSetting.HelpGuidanceMessage = "";
                // Setting DialogResult closes this modal window, and the caller's ShowDialog then
                // returns false.
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// 前へボタンを押したら
        /// 前の設定画面へ移動する
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            // Uri overloads == as value equality, so the relative URI the frame is showing matches
            // its list entry. FindIndex gives -1 when there is no match.
            int indexCurrentPanel = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource);

            // For example, on the advanced page (index 2) prevIndex is 1, the target-measurement
            // page.
            int prevIndex = indexCurrentPanel - 1;
            bool isMoveEnable = true;

            // 2つ目の設定画面へ戻る前に入力値が正常かを判定する
            if (prevIndex == 1)
            {
                // Moving back off the advanced page needs its limit inputs to be valid, the same
                // rule the Next button applies.
                isMoveEnable = IsValidationLimitCondition();
            }

            if (isMoveEnable != true)
            {
                // 入力エラー時のメッセージボックスを表示
                WindowManager.ShowInputValueError();
                return;
            }

            // The journal entry is reused when one exists, so the earlier page instance is shown
            // again. Direct navigation is the fallback.
            if (_naviSetting.CanGoBack)
            {
                _naviSetting.GoBack();
            }
            else
            {
                // This branch runs only when there is no back entry, and it loads a fresh page
                // from the list.
                _naviSetting.Navigate(_uriListSetting[prevIndex]);
            }
        }

        /// <summary>
        /// 次へボタンを押したら
        /// 次の設定画面へ移動する
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            int indexCurrentPanel = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource);

            // For example, from the advanced page (index 2) nextIndex is 3, the check page, which
            // triggers validation below.
            int nextIndex = indexCurrentPanel + 1;
            bool isMoveEnable = true;

            // 確認画面へ移動する前に入力値が正常かを判定する
            if (nextIndex == 3)
            {
                isMoveEnable = IsValidationLimitCondition();
            }

            if (isMoveEnable != true)
            {
                // 入力エラー時のメッセージボックスを表示
                WindowManager.ShowInputValueError();
                return;
            }

            // A forward entry exists only after a GoBack. Because Prev moves one page back, that
            // entry is the page at nextIndex.
            if (_naviSetting.CanGoForward)
            {
                _naviSetting.GoForward();
            }
            else
            {
                _naviSetting.Navigate(_uriListSetting[nextIndex]);
            }
        }

        /// <summary>
        /// 完了ボタンを押したら
        /// 設定を反映してダイアログを閉じる
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            // The working list is copied into a new List instance, so later edits to the working
            // list do not change the committed list.
            _commonSetting.Calculation.TagertMeasurementItems.Value = new List<classCalculationModel.MeasurementLSMItem>(_commonSetting.Calculation.TargetMeasurementItemsCurrent.Value);
            // Setting DialogResult to true closes the dialog and reports success to the caller.
            this.DialogResult = true;
        }

        /// <summary>
        /// フレーム遷移を行ったときのボタン表示の制御を行う
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">ナビゲーション情報</param>
        private void FrameEditCalcSet_Navigated(object sender, NavigationEventArgs e)
        {
            // IndexOf compares with Uri equality. A source not found in the list gives -1, which
            // the first branch treats like the first page.
            int indexCurrentPanel = _uriListSetting.IndexOf(_naviSetting.CurrentSource);

            // 1つ目の設定画面。このときは「Prev」は表示しない。
            if (indexCurrentPanel <= 0)
            {
                // Cancel is enabled only on the first page, and on later pages it is disabled in
                // the else branch.
                _commonSetting.IsCancelButtonEnableEditCalc = true;
                _commonSetting.IsPrevButtonEnableEditCalc = false;

                // Arriving at the first page resets the method and target-item validity flags to
                // true.
                _commonSetting.IsValidCalcMethod = true;
                _commonSetting.IsValidCalcTargetItems = true;
            }
            else
            {
                _commonSetting.IsCancelButtonEnableEditCalc = false;
                _commonSetting.IsPrevButtonEnableEditCalc = true;
            }

            // 最後の設定画面。このときは「Next」でなく「Complete」を表示する。
            if (indexCurrentPanel + 1 == _uriListSetting.Count)
            {
                // With four URIs, index 3 (the check page) gives 3 + 1 == Count, so Complete
                // replaces Next only there.
                _commonSetting.IsNextButtonEnableEditCalc = false;
                _commonSetting.IsCompleteButtonEnableEditCalc = true;
            }
            else
            {
                _commonSetting.IsNextButtonEnableEditCalc = true;
                _commonSetting.IsCompleteButtonEnableEditCalc = false;
            }

            // Guidance is cleared on every page change, so help text from the previous page does
            // not remain.
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        /// <summary>
        /// ヘルプボタンを押下したらヘルプボタン表示状態を切り替える
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // The toggle is stored in the singleton, and the bound help UI follows it.
            _commonSetting.HelpButtonVisible = !(_commonSetting.HelpButtonVisible);
        }

        /// <summary>
        /// 初期表示時に実施
        /// </summary>
        /// <param name="sender">イベント通知元</param>
        /// <param name="e">イベントハンドラ引数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // This clears any guidance left in the shared singleton by an earlier screen.
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        /// <summary>
        /// 計算設定方法で入力した値が制限に引っ掛かるかを判定する
        /// </summary>
        /// <returns>判定結果。制限に引っかかる場合はfalseを返却する</returns>
        private bool IsValidationLimitCondition()
        {
            // The result starts true, and each &= can only turn it false. All flags in the chosen
            // case are read, because &= does not short-circuit.
            bool isValidate = true;
            
            // A JudgeMethod value that matches none of the three cases skips every check, so the
            // method returns true.
            switch ((ComLib.enumJudgeMethod)_commonSetting.Calculation.JudgeMethod.Value)
            {
                case ComLib.enumJudgeMethod.LowerUpperLimit: // 上下限値
                    isValidate &= _commonSetting.Calculation.JudgeMethodLowerLimitValid.Value;
                    isValidate &= _commonSetting.Calculation.JudgeMethodUpperLimitValid.Value;
                    isValidate &= _commonSetting.Calculation.JudgeMethodLimitRelationValid.Value;
                    break;

                // Multi-limit mode checks each of the six stage limits, plus the relation between
                // each adjacent pair (L1-L2 through L5-L6).
                case ComLib.enumJudgeMethod.MultiLimit: // マルチリミッツ
                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL1Valid.Value;
                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL2Valid.Value;
                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL3Valid.Value;
                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL4Valid.Value;
                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL5Valid.Value;
                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL6Valid.Value;

                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL1andL2RelationValid.Value;
                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL2andL3RelationValid.Value;
                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL3andL4RelationValid.Value;
                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL4andL5RelationValid.Value;
                    isValidate &= _commonSetting.Calculation.MultilimitsStageLimitL5andL6RelationValid.Value;
                    break;

                // Nominal/tolerance mode checks the nominal value, both limits and the relation
                // between the limits.
                case ComLib.enumJudgeMethod.NominalTolerance: // 基準値/公差 
                    isValidate &= _commonSetting.Calculation.NominalToleranceNominalValid.Value;
                    isValidate &= _commonSetting.Calculation.NominalToleranceLowerLimitValid.Value;
                    isValidate &= _commonSetting.Calculation.NominalToleranceUpperLimitValid.Value;
                    isValidate &= _commonSetting.Calculation.NominalToleranceLimitRelationValid.Value;
                    break;
            }

            return isValidate;
        }
    }
}
