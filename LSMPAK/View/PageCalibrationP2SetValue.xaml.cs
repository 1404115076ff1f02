/*
 * Code-behind for a calibration value page bound to the shared CommonSettingViewModel, with two
 * handlers that edit HighCal and LowCal of the current LSM through modal dialogs owned by the main
 * window. Each handler seeds its dialog with the current value and writes the edited value back
 * only when the dialog returns true.
 */
using LSMPAK.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LSMPAK.View
{
    /// <summary>
    /// PageCalibrationP2SetValue.xaml の相互作用ロジック
    /// </summary>
    public partial class PageCalibrationP2SetValue : Page
    {
        private CommonSettingViewModel _commonSetting = null;

        public PageCalibrationP2SetValue()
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

            // Both validity flags are set true before the dialog opens, whichever button is used,
            // so they stay true even when the edit is cancelled.
            _commonSetting.CurrentLSMVM.HighCalValid.Value = true;
            _commonSetting.CurrentLSMVM.LowCalValid.Value = true;

            if (dlg.ShowDialog().Value == true)
            {
                _commonSetting.CurrentLSMVM.HighCal.Value = dlg.EditedValue;
            }
        }

        private void EditLowCalButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new EditLowCalDlg();
            var mainWindow = Application.Current.MainWindow as MainWindow;
            dlg.Owner = mainWindow;
            dlg.EditedValue = _commonSetting.CurrentLSMVM.LowCal.Value;

            _commonSetting.CurrentLSMVM.HighCalValid.Value = true;
            _commonSetting.CurrentLSMVM.LowCalValid.Value = true;

            if (dlg.ShowDialog().Value == true)
            {
                _commonSetting.CurrentLSMVM.LowCal.Value = dlg.EditedValue;
            }
        }
    }
}
