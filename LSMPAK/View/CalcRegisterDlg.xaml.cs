/*
 * A modal choice dialog. Cancel closes with DialogResult false, and New or Load File closes with
 * true after storing 0 or 1 in CalcRegistMethod for the caller. The system menu is removed and
 * Alt+F4 is swallowed, so only the buttons close it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace LSMPAK.View
{
    /// <summary>
    /// CalcRegisterDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class CalcRegisterDlg : Window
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
            // Clearing WS_SYSMENU removes the title bar's system menu and close button.
            style &= ~(WS_SYSMENU);
            SetWindowLong(hwnd, GWL_STYLE, style);
            HwndSource.FromHwnd(hwnd).AddHook(WndProc);
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSKEYDOWN)
            {
                if (wParam.ToInt32() == VK_F4)
                {
                    // Marking Alt+F4 as handled stops default processing from closing the window.
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Read only after ShowDialog returns true; Cancel leaves it unchanged, so a fresh dialog
        /// reports 0.
        /// </summary>
        public uint CalcRegistMethod;

        public CalcRegisterDlg()
        {
            InitializeComponent();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            CalcRegistMethod = 0;
            this.DialogResult = true;
        }

        private void LoadFileButton_Click(object sender, RoutedEventArgs e)
        {
            CalcRegistMethod = 1;
            this.DialogResult = true;
        }
    }
}
