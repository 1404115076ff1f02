/*
 * Modal dialog, bound to CommonSettingViewModel.Instance, from which the user edits the selected
 * parameter set, copies sets, or closes. Its DialogResult tells the caller which was chosen: true
 * for edit, false for close. The window's system menu is removed and Alt+F4 is swallowed, so
 * neither the title-bar close nor that key closes it. The shared help text is cleared on load and
 * by each closing button.
 */
using LSMPAK.ViewModels;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace LSMPAK.View
{
    /// <summary>
    /// SelectParameterSetDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectParameterSetDlg : Window
    {
        #region P/Invoke

        /// <summary>
        /// GWL_STYLE selects the window style for Get/SetWindowLong; WS_SYSMENU is the style bit
        /// for the system menu and its close box.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x00080000;
        const int WM_SYSKEYDOWN = 0x0104;
        const int VK_F4 = 0x0073;

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The native window handle exists only from OnSourceInitialized on, so the style
            // change and hook are set up here.
            IntPtr hWnd = new WindowInteropHelper(this).Handle;

            int iStyle = GetWindowLong(hWnd, GWL_STYLE);
            // Clears only the WS_SYSMENU bit and keeps all other style bits.
            iStyle &= ~(WS_SYSMENU);

            SetWindowLong(hWnd, GWL_STYLE, iStyle);
            // Hooks the window procedure so WndProc sees keyboard messages before default
            // handling.
            HwndSource.FromHwnd(hWnd).AddHook(WndProc);
        }

        static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Alt+F4 arrives as WM_SYSKEYDOWN with VK_F4, and marking it handled stops the default
            // close. Other messages are left unhandled.
            if ((msg == WM_SYSKEYDOWN) && (wParam.ToInt32() == VK_F4))
            {
                handled = true;
            }

            return IntPtr.Zero;
        }
        #endregion

        CommonSettingViewModel _commonSetting;
        public SelectParameterSetDlg()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }

        #region イベント

        #region ボタン

        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Toggles the shared HelpButtonVisible flag, which other windows bound to the same
            // instance also see.
            _commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            // Setting DialogResult closes the modal window; false makes the caller skip the edit
            // dialog.
            this.DialogResult = false;
        }

        private void EditParameterSetButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            // True makes the caller go on to the edit dialog.
            this.DialogResult = true;
        }

        private void CopyParameterSetButton_Click(object sender, RoutedEventArgs e)
        {
            CopyParameterSetDlg dlg = new CopyParameterSetDlg();
            dlg.Owner = Window.GetWindow(this);
            // The copy dialog's result is ignored; the reload below runs either way.
            dlg.ShowDialog();
            // A copy may have changed sets on the instrument. The settings are reloaded and
            // compared while this dialog stays open. The reload sets the edited set back to the
            // main one, so the set chosen for this dialog is put back after it.
            int editParameterSetNo = _commonSetting.CurrentLSMVM.EditParameterSetNo.Value;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LoadLSMSettingsFromLSM();
            _commonSetting.CurrentLSMVM.EditParameterSetNo.Value = editParameterSetNo;
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.IsEqualsParameterSet();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
        }
        #endregion
        #endregion
    }
}
