using System.Windows;
using System.Windows.Input;

namespace LSMPAK.View
{
    /// <summary>
    /// WarningCommon1ModifyDlg
    /// </summary>
    public partial class WarningCommon1ModifyDlg : Window
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public WarningCommon1ModifyDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// マウスダウンのイベント
        /// 　ウィンドウをドラッグ移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, so presses of other buttons are
            // ignored here.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }

}
