/*
 * A confirmation dialog bound to the shared CommonSettingViewModel singleton, so it shows the same
 * settings instance that other windows use. OK and Cancel close it with DialogResult true or
 * false.
 */
using LSMPAK.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// Interaction logic for ConfirmSelectedParametersetDlg.xaml
    /// </summary>
    public partial class ConfirmSelectedParametersetDlg : Window
    {
        /// <summary>
        /// Holds the singleton instance rather than a new view model, so anything it displays
        /// reflects the current shared settings.
        /// </summary>
        LSMPAK.ViewModels.CommonSettingViewModel _commonSetting;
        public ConfirmSelectedParametersetDlg()
        {
            InitializeComponent();
            _commonSetting = ViewModels.CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
