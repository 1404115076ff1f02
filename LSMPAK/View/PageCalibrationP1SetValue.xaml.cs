/*
 * Code-behind for a calibration value page bound to the shared CommonSettingViewModel. Its button
 * opens a modal HighCal editor owned by the main window, seeded with the current LSM's value, and
 * stores the result only when the dialog is accepted.
 */
using LSMPAK.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LSMPAK.View
{
    public partial class PageCalibrationP1SetValue : Page
    {
        private CommonSettingViewModel _commonSetting = null;

        public PageCalibrationP1SetValue()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }

        private void EditHighCalButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new EditHighCalDlg();
            var mainWindow = Application.Current.MainWindow as MainWindow;
            dlg.Owner = mainWindow;
            dlg.EditedValue = _commonSetting.CurrentLSMVM.HighCal.Value;

            // Both validity flags become true before the dialog opens, so they stay true even if
            // the edit is then cancelled.
            _commonSetting.CurrentLSMVM.HighCalValid.Value = true;
            _commonSetting.CurrentLSMVM.LowCalValid.Value = true;

            if (dlg.ShowDialog().Value == true)
            {
                _commonSetting.CurrentLSMVM.HighCal.Value = dlg.EditedValue;
            }
        }
    }

}
