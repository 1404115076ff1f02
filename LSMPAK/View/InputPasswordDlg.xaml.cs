/*
 * Focuses the password box on load. InputPassword stays empty unless OK is pressed, and Cancel or
 * closing the window returns false.
 */
using System.Windows;

namespace LSMPAK.View
{
    /// <summary>
    /// InputPasswordDlg.xaml の相互作用ロジック
    /// OK で入力されたパスワードを InputPassword に入れて true を返す。照合は呼び出し側が行う。
    /// </summary>
    public partial class InputPasswordDlg : Window
    {
        public string InputPassword { get; private set; } = "";

        public InputPasswordDlg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            pbPassword.Focus();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            InputPassword = pbPassword.Password;
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
