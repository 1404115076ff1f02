/*
 * Runs a three-page wizard dialog for one laser light-intensity adjustment. When its frame first
 * loads it shows the execute page. Execute stops measurement polling, runs the light-amount
 * command inside a MessageDlgWait, restarts polling, and then navigates to the success or failed
 * page according to the resulting status. After every navigation the Navigated handler sets which
 * buttons are enabled through flags on the shared CommonSettingViewModel singleton. The window's
 * caption close button and Alt+F4 are suppressed, so the dialog's buttons set DialogResult
 * instead.
 */
using LSMPAK.ViewModels;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace LSMPAK.View
{
    /// <summary>
    /// AdjustLaserLightIntensityDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class AdjustLaserLightIntensityDlg : Window
    {
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Runs once the native handle exists, which is the earliest point its style can be edited.
        /// Clearing WS_SYSMENU removes the caption's system menu and close button.
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            var hWnd = new WindowInteropHelper(this).Handle;
            var style = GetWindowLong(hWnd, GWL_STYLE);
            style &= ~WS_SYSMENU;
            SetWindowLong(hWnd, GWL_STYLE, style);
        }

        /// <summary>
        /// GWL_STYLE selects the window-style value read and written by
        /// GetWindowLong/SetWindowLong, and WS_SYSMENU is the single bit cleared from it.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x00080000;

        const int WM_SYSKEYDOWN = 0x0104;
        const int VK_F4 = 0x73;
        /// <summary>
        /// Alt+F4 arrives as WM_SYSKEYDOWN with VK_F4 in wParam. Setting handled to true stops
        /// WPF's default processing, which would close the window. Every other message leaves
        /// handled false and passes through.
        /// </summary>
        static private System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSKEYDOWN && wParam.ToInt32() == VK_F4)
            {
                handled = true;
            }
            return System.IntPtr.Zero;
        }

        /// <summary>
        /// The singleton is also the DataContext, so the enablement and help flags set below reach
        /// the XAML through bindings.
        /// </summary>
        private CommonSettingViewModel _commonSetting;
        /// <summary>
        /// Guards FrameAdjustLightIntensity_Loaded so the first-page navigation happens once, even
        /// if the frame's Loaded event fires again.
        /// </summary>
        private bool initialLoadMainwindow;
        /// <summary>
        /// The order is relied on by the Navigated handler: index 0 is the start page, the last
        /// index is the failed page, and anything between is the success page.
        /// </summary>
        private System.Collections.Generic.List<System.Uri> _uriListSetting =
            new System.Collections.Generic.List<System.Uri>()
            {
                 new System.Uri("View/PageAdjustLightIntensityExecute.xaml", System.UriKind.Relative),
                 new System.Uri("View/PageAdjustLightIntensitySuccess.xaml", System.UriKind.Relative),
                 new System.Uri("View/PageAdjustLightIntensityFailed.xaml", System.UriKind.Relative),
            };
        private System.Windows.Navigation.NavigationService _naviSetting;

        public AdjustLaserLightIntensityDlg()
        {
            InitializeComponent();
            initialLoadMainwindow = false;

            _commonSetting = CommonSettingViewModel.Instance;
            DataContext = _commonSetting;

            _naviSetting = FrameAdjustLightIntensity.NavigationService;

            // The hook is attached on Loaded because the HwndSource for this window must exist
            // before a hook can be added.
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

        private void FrameAdjustLightIntensity_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (initialLoadMainwindow)
                return;
            initialLoadMainwindow = true;
            _naviSetting.Navigate(_uriListSetting[0]);
        }

        /// <summary>
        /// Clears the shared help text so it does not carry over into the next window that uses the
        /// singleton. DialogResult false then closes the dialog as cancelled.
        /// </summary>
        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            DialogResult = false;
        }

        /// <summary>
        /// ShowDialog blocks until MessageDlgWait has awaited
        /// LightAmountMemoryEnabled_Command_Execute and closed itself. Polling therefore stays
        /// stopped for exactly that span.
        /// </summary>
        private void ExecuteButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _commonSetting.CurrentLSMVM.Measurement.StopPolling();
            string title = "LSMPAK";
            string message = (string)Application.Current.FindResource("CRDKS_SearchLSMMsg2");
            var dlg = new MessageDlgWait(title, message);
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dlg.FuncToAwait = _commonSetting.CurrentLSMVM.LightAmountMemoryEnabled_Command_Execute;
            dlg.Owner = this;
            dlg.ShowDialog();
            _commonSetting.CurrentLSMVM.Measurement.StartPolling();

            // A status of 0 selects the success page (index 1). Any other value selects the failed
            // page (index 2).
            if (_commonSetting.CurrentLSMVM.LightAmountMemoryStatus.Value == 0)
            {
                _naviSetting.Navigate(_uriListSetting[1]);
            }
            else
            {
                _naviSetting.Navigate(_uriListSetting[2]);
            }
        }

        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            DialogResult = true;
        }

        /// <summary>
        /// Returning to page 0 makes the Navigated handler enable Execute again, so the adjustment
        /// can be repeated.
        /// </summary>
        private void RetryButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _naviSetting.Navigate(_uriListSetting[0]);
        }

        /// <summary>
        /// Traced with three pages: index 0, or -1 for a source not in the list, enables Cancel and
        /// Execute. Index 2 (2 + 1 == Count) enables Cancel and Retry. Index 1 enables Close only.
        /// </summary>
        private void FrameAdjustLightIntensity_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            int i = _uriListSetting.IndexOf(_naviSetting.CurrentSource);
            if (i <= 0)
            {
                _commonSetting.IsCancelButtonEnableAdjustLight = true;
                _commonSetting.IsExecuteButtonEnableAdjustLight = true;
                _commonSetting.IsCloseButtonEnableAdjustLight = false;
                _commonSetting.IsRetryButtonEnableAdjustLight = false;
            }
            else if (i + 1 == _uriListSetting.Count)
            {
                _commonSetting.IsCancelButtonEnableAdjustLight = true;
                _commonSetting.IsExecuteButtonEnableAdjustLight = false;
                _commonSetting.IsCloseButtonEnableAdjustLight = false;
                _commonSetting.IsRetryButtonEnableAdjustLight = true;
            }
            else
            {
                _commonSetting.IsCancelButtonEnableAdjustLight = false;
                _commonSetting.IsExecuteButtonEnableAdjustLight = false;
                _commonSetting.IsCloseButtonEnableAdjustLight = true;
                _commonSetting.IsRetryButtonEnableAdjustLight = false;
            }
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }

        /// <summary>
        /// Starts the dialog with empty help text, because the singleton may still hold text from
        /// another window.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }
    }
}
