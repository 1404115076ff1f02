/*
 * Base message dialog that sets the title, message and button captions at construction. The left
 * button is hidden when its caption is empty, and the right one unless Icon is true and its
 * caption is non-empty. ShowSymbol lets derived dialogs show a colored mark beside the message.
 */
using System.Windows;
using System.Windows.Media;

namespace LSMPAK.View
{
    /// <summary>
    /// MessageDlgNoneIcon.xaml の相互作用ロジック
    /// タイトル、メッセージと最大2つのボタンを表示する。左ボタンで true、右ボタンで false を返す。
    /// 右ボタンは Icon が true で、文字が空でないときだけ表示する。
    /// </summary>
    public partial class MessageDlgNoneIcon : Window
    {
        public MessageDlgNoneIcon(string title, string message, string leftBtnMsg, string rightBtnMsg, bool Icon)
        {
            InitializeComponent();
            Title = title;
            tbMessage.Text = message;
            LeftButton.Content = leftBtnMsg;
            LeftButton.Visibility = string.IsNullOrEmpty(leftBtnMsg) ? Visibility.Collapsed : Visibility.Visible;
            RightButton.Content = rightBtnMsg;
            // Icon decides only this button's visibility. Closing by the title bar leaves
            // DialogResult unset, so ShowDialog then returns false.
            RightButton.Visibility = (Icon && !string.IsNullOrEmpty(rightBtnMsg)) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// エラー・警告ダイアログがメッセージの左に出す記号
        /// </summary>
        protected void ShowSymbol(string symbol, Brush brush)
        {
            tbIcon.Text = symbol;
            tbIcon.Foreground = brush;
            tbIcon.Visibility = Visibility.Visible;
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
