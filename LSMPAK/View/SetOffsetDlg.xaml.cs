/*
 * Modal dialog for entering an offset value into CurrentLSMVM on the shared view model. On load
 * the current offset is shown. OK validates the text, parses it, passes it through
 * DecimalToDigitTruncate, stores it and closes with true. Invalid input sets OffsetValueValid
 * false and leaves the dialog open, and focusing the box again clears that flag. Cancel closes
 * with false and stores nothing.
 */
using LSMPAK.ViewModels;
using System;
using System.Windows;

namespace LSMPAK.View
{
    /// <summary>
    /// SetOffsetDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class SetOffsetDlg : Window
    {
        CommonSettingViewModel _commonSetting;
        public SetOffsetDlg()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }
        #region イベント
        #region ダイアログ
        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
        }
        #endregion

        #region ボタン
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            this.DialogResult = false;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";
            // Reset to valid before checking, so a past failure does not remain after good input.
            _commonSetting.CurrentLSMVM.OffsetValueValid.Value = true;
            // Text rejected by IsMatchRealNumberValue marks the value invalid and returns without
            // setting DialogResult, so the dialog stays open.
            if (!_commonSetting.IsMatchRealNumberValue(tbOffsetValue.Text, false))
            {
                _commonSetting.CurrentLSMVM.OffsetValueValid.Value = false;
                e.Handled = true;
                return;
            }

            decimal num;
            // Commas become periods and parsing uses the invariant culture, so "1,5" and "1.5"
            // both give 1.5.
            if (decimal.TryParse(tbOffsetValue.Text.Replace(',', '.'),
                                  System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out num))
            {
                // Stored after DecimalToDigitTruncate with the DecimalDigitLSM digit count.
                _commonSetting.CurrentLSMVM.OffsetValue.Value = _commonSetting.DecimalToDigitTruncate(num, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
            }
            else
            {
                _commonSetting.CurrentLSMVM.OffsetValueValid.Value = false;
                e.Handled = true;
                return;
            }

            // Refills the box from the stored value so it shows the formatted result.
            tbOffsetValue.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.OffsetValue.Value);
            this.DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            // Shows the current offset and puts the cursor in the box.
            tbOffsetValue.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.OffsetValue.Value);
            tbOffsetValue.Focus();
        }

        private void tbOffsetValue_GotFocus(object sender, RoutedEventArgs e)
        {
            // 入力チェックNGを解除
            _commonSetting.CurrentLSMVM.OffsetValueValid.Value = true;
        }
        #endregion
        #endregion
    }
}
