/*
 * OK checks the current password before the new one, so a mismatched confirmation is reported only
 * once the current password is right. Each failure shows a resource message in tbCautionMessage
 * and leaves the dialog open. An empty new password with an empty confirmation passes, and Cancel
 * closes with false.
 */
using System.Windows;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// EditPasswordDlg.xaml の相互作用ロジック
    /// 現在のパスワードが合い、新しいパスワードと確認が一致したときだけ
    /// CommonSettingViewModel.RuntimeSecurity を書き換えて true を返す。
    /// </summary>
    public partial class EditPasswordDlg : Window
    {
        private CommonSettingViewModel _commonSetting;

        public EditPasswordDlg()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (!pbCurrentPassword.Password.Equals(_commonSetting.RuntimeSecurity.Value))
            {
                tbCautionMessage.Text = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                return;
            }
            if (!pbNewPassword.Password.Equals(pbConfirmPassword.Password))
            {
                tbCautionMessage.Text = (string)Application.Current.FindResource("CRDKS_EditPasswordMsg1");
                return;
            }
            _commonSetting.RuntimeSecurity.Value = pbNewPassword.Password;
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
