/*
 * Page bound to the shared CommonSettingViewModel. Its button opens EditHighCalCalcDlg preloaded
 * with Calculation.HighCal and leaves showing, validity flags and write-back to
 * PageCalibrationP2SetValueCalc.EditCalValue.
 */
using LSMPAK.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// Calculation twin of PageCalibrationP1SetValue: step 1 of CalibrationP1CalcDlg, editing
    /// Calculation.HighCal through EditHighCalCalcDlg.
    /// </summary>
    public partial class PageCalibrationP1SetValueCalc : Page
    {
        private CommonSettingViewModel _commonSetting = null;

        public PageCalibrationP1SetValueCalc()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }

        private void EditHighCalButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new EditHighCalCalcDlg { EditedValue = _commonSetting.Calculation.HighCal.Value };
            // The lambda reads dlg.EditedValue only after the dialog closes, so the value written
            // back is the edited one.
            PageCalibrationP2SetValueCalc.EditCalValue(dlg, _commonSetting.Calculation.HighCal, () => dlg.EditedValue);
        }
    }
}
