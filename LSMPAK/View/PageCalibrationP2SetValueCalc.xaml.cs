using System;
using LSMPAK.ViewModels;
using Reactive.Bindings;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// Calculation twin of PageCalibrationP2SetValue: step 1 of CalibrationP2CalcDlg, editing
    /// Calculation.HighCal / LowCal through EditHighCalCalcDlg / EditLowCalCalcDlg.
    /// </summary>
    public partial class PageCalibrationP2SetValueCalc : Page
    {
        private CommonSettingViewModel _commonSetting = null;

        public PageCalibrationP2SetValueCalc()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }

        private void EditHighCalButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new EditHighCalCalcDlg { EditedValue = _commonSetting.Calculation.HighCal.Value };
            EditCalValue(dlg, _commonSetting.Calculation.HighCal, () => dlg.EditedValue);
        }

        private void EditLowCalButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new EditLowCalCalcDlg { EditedValue = _commonSetting.Calculation.LowCal.Value };
            EditCalValue(dlg, _commonSetting.Calculation.LowCal, () => dlg.EditedValue);
        }

        /// <summary>
        /// As the device pages do: both validity flags are set before the dialog opens (editing
        /// either value marks both valid), and only OK writes the edited value back.
        /// </summary>
        internal static void EditCalValue(Window dlg, ReactiveProperty<decimal?> value, Func<decimal?> editedValue)
        {
            var calculation = CommonSettingViewModel.Instance.Calculation;
            dlg.Owner = Application.Current.MainWindow as MainWindow;
            calculation.HighCalValid.Value = true;
            calculation.LowCalValid.Value = true;

            if (dlg.ShowDialog().Value == true)
            {
                value.Value = editedValue();
            }
        }
    }
}
