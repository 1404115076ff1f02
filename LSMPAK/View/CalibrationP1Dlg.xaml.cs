/*
 * Runs a two-page high-calibration wizard. The first page edits HighCal, and the second offers
 * Execute, which runs the clear and high-calibration commands. When the frame first loads, the
 * current HighCal value is saved in CalibValueP1 so Cancel can put it back. Next validates the
 * first page before moving on. Navigation state drives which of the Cancel, Prev, Next and Execute
 * buttons are enabled, through flags on the shared CommonSettingViewModel. As in the other
 * dialogs, the caption close button and Alt+F4 are suppressed.
 */
using LSMPAK.ViewModels;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace LSMPAK.View
{
    /// <summary>
    /// CalibrationP1Dlg.xaml の相互作用ロジック
    /// </summary>
    public partial class CalibrationP1Dlg : Window
    {
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Removes the WS_SYSMENU bit once the handle exists, hiding the caption's system menu and
        /// close button.
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            var hWnd = new WindowInteropHelper(this).Handle;
            var style = GetWindowLong(hWnd, GWL_STYLE);
            style &= ~WS_SYSMENU;
            SetWindowLong(hWnd, GWL_STYLE, style);
        }

        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x00080000;

        const int WM_SYSKEYDOWN = 0x0104;
        const int VK_F4 = 0x73;
        /// <summary>
        /// Marks Alt+F4 (WM_SYSKEYDOWN with VK_F4) as handled so it cannot close the window. Other
        /// messages pass through.
        /// </summary>
        static private System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSKEYDOWN && wParam.ToInt32() == VK_F4)
            {
                handled = true;
            }
            return System.IntPtr.Zero;
        }

        private CommonSettingViewModel _commonSetting;
        /// <summary>
        /// Holds HighCal as it was before the user edited it. A null value is stored and restored
        /// as null.
        /// </summary>
        public decimal? CalibValueP1;
        private bool initialLoadMainwindow;
        /// <summary>
        /// Index 0 is the page where HighCal is entered, and index 1 is the execute page. The Next
        /// and Prev arithmetic and the Navigated handler depend on this order.
        /// </summary>
        private System.Collections.Generic.List<System.Uri> _uriListSetting =
            new System.Collections.Generic.List<System.Uri>()
            {
                 new System.Uri("View/PageCalibrationP1SetValue.xaml", System.UriKind.Relative),
                 new System.Uri("View/PageCalibrationP1HighCALExecute.xaml", System.UriKind.Relative),
            };
        private System.Windows.Navigation.NavigationService _naviSetting;

        public CalibrationP1Dlg()
        {
            InitializeComponent();
            initialLoadMainwindow = false;

            _commonSetting = CommonSettingViewModel.Instance;
            DataContext = _commonSetting;

            _naviSetting = FrameCalibrationP1.NavigationService;

            Loaded += delegate
            {
                HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                source.AddHook(new HwndSourceHook(WndProc));
            };
        }

        private void Hint_OnButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            _commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
        }

        /// <summary>
        /// The snapshot is taken before the first navigation, so it reflects the value from before
        /// any input on page 0.
        /// </summary>
        private void FrameCalibrationP1_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (initialLoadMainwindow)
                return;
            initialLoadMainwindow = true;
            CalibValueP1 = _commonSetting.CurrentLSMVM.HighCal.Value;
            _naviSetting.Navigate(_uriListSetting[0]);
        }

        /// <summary>
        /// Resets both validity flags so no error marking persists, then restores the HighCal
        /// snapshot, discarding edits.
        /// </summary>
        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            _commonSetting.CurrentLSMVM.HighCalValid.Value = true;
            _commonSetting.CurrentLSMVM.LowCalValid.Value = true;
            _commonSetting.CurrentLSMVM.HighCal.Value = CalibValueP1;
            DialogResult = false;
        }

        private void NextButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Example: on page 0 FindIndex returns 0, so i is 1, which is the case where HighCal
            // is checked before leaving the input page.
            int i = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) + 1;
            bool ok = true;
            if (i == 1)
            {
                // A null HighCal marks the field invalid and blocks navigation. The error dialog
                // below is then shown, owned by the main window.
                if (_commonSetting.CurrentLSMVM.HighCal.Value == null)
                {
                    _commonSetting.CurrentLSMVM.HighCalValid.Value = false;
                    ok = false;
                }
            }

            if (ok)
            {
                // After Prev, the journal holds a forward entry, which is reused. Otherwise page i
                // is navigated to fresh.
                if (_naviSetting.CanGoForward)
                {
                    _naviSetting.GoForward();
                }
                else
                {
                    _naviSetting.Navigate(_uriListSetting[i]);
                }
            }
            else
            {
                var dr = WindowManager.ShowInputValueError();
            }
        }

        /// <summary>
        /// From page 1, i is 0, and GoBack normally applies because page 0 was navigated to first.
        /// </summary>
        private void PrevButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            int i = _uriListSetting.FindIndex(p => p == _naviSetting.CurrentSource) - 1;
            if (_naviSetting.CanGoBack)
            {
                _naviSetting.GoBack();
            }
            else
            {
                _naviSetting.Navigate(_uriListSetting[i]);
            }
        }

        /// <summary>
        /// ClearCAL runs before HighCAL, so the calibration starts from cleared values.
        /// </summary>
        private void ExecuteButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _commonSetting.CurrentLSMVM.ClearCAL_Command.Execute();
            _commonSetting.CurrentLSMVM.HighCAL_Command.Execute();
            // A nonzero HighCAL_ReturnCode clears again and nulls both HighCal and LowCal. It then
            // shows an OK-only error message and closes with DialogResult false. A zero code
            // closes with DialogResult true.
            if (_commonSetting.CurrentLSMVM.HighCAL_ReturnCode != 0)
            {
                _commonSetting.CurrentLSMVM.ClearCAL_Command.Execute();
                _commonSetting.CurrentLSMVM.HighCal.Value = null;
                _commonSetting.CurrentLSMVM.LowCal.Value = null;

                string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
                string message = (string)Application.Current.FindResource("CRDKS_ErrorCalibration")
                + "\r\n" + (string)Application.Current.FindResource("CRDKS_CalibrationMsg11");
                string textOK = (string)Application.Current.FindResource("CRDKS_OK");
                string textCancel = "";
                bool showingCancel = false;
                var dlg = new MessageDlgNoneIcon(title, message, textOK, textCancel, showingCancel);
                dlg.Owner = this;
                dlg.ShowDialog();
                _commonSetting.HelpGuidanceItem = "";
                _commonSetting.HelpGuidanceMessage = "";
                DialogResult = false;
            }
            else
            {
                _commonSetting.HelpGuidanceItem = "";
                _commonSetting.HelpGuidanceMessage = "";
                DialogResult = true;
            }
        }

        /// <summary>
        /// With two pages: page 0 (or -1 for an unknown source) enables Cancel and Next. Page 1
        /// enables Prev and Execute. The two checks are independent, so for -1, Next stays enabled
        /// because -1 + 1 is not Count.
        /// </summary>
        private void FrameCalibrationP1_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            var index = _uriListSetting.IndexOf(_naviSetting.CurrentSource);
            if (index <= 0)
            {
                _commonSetting.IsCancelButtonEnableCalibrationP1 = true;
                _commonSetting.IsPrevButtonEnableCalibrationP1 = false;
            }
            else
            {
                _commonSetting.IsCancelButtonEnableCalibrationP1 = false;
                _commonSetting.IsPrevButtonEnableCalibrationP1 = true;
            }
            if (index + 1 == _uriListSetting.Count)
            {
                _commonSetting.IsNextButtonEnableCalibrationP1 = false;
                _commonSetting.IsExecuteButtonEnableCalibrationP1 = true;
            }
            else
            {
                _commonSetting.IsNextButtonEnableCalibrationP1 = true;
                _commonSetting.IsExecuteButtonEnableCalibrationP1 = false;
            }

            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        /// <summary>
        /// Clears help text left in the shared singleton by earlier windows.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }
    }
}
