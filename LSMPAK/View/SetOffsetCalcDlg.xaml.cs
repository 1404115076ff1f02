/*
 * Modal dialog for editing the calculation offset held by the shared CommonSettingViewModel
 * singleton, which is also the binding target. On load, the stored offset is formatted into the
 * text box. On OK, the text must pass IsMatchRealNumberValue and decimal parsing; it is then
 * passed through DecimalToDigitTruncate with CommonDecimalDigit and stored before DialogResult is
 * set to true. A failed check clears OffsetValueValid and keeps the dialog open, and focusing the
 * box sets the flag back to true. Cancel only clears the help guidance text and closes with false,
 * so the stored offset is not changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Threading;
using LSMPAK.Model;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// SetOffsetCalcDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class SetOffsetCalcDlg : System.Windows.Window
    {
        /// <summary>
        /// Shared settings instance; values written here are the ones the XAML bindings and other
        /// views read.
        /// </summary>
        private CommonSettingViewModel _commonSetting;

        public SetOffsetCalcDlg()
        {
            InitializeComponent();

            // CommonSettingの取得(singleton)
            this._commonSetting = CommonSettingViewModel.Instance;
            // DataContext設定(Binding先)
            this.DataContext = this._commonSetting;
        }

        /// <summary>
        /// HELP表示ボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            this._commonSetting.HelpButtonVisible = !this._commonSetting.HelpButtonVisible;
        }

        // 取消ボタン
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Guidance text is cleared on load, on cancel and on OK, so no help message stays
            // behind when the dialog closes.
            this._commonSetting.HelpGuidanceItem = "";
            this._commonSetting.HelpGuidanceMessage = "";

            this.DialogResult = false;
        }

        // OKボタン
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this._commonSetting.HelpGuidanceItem = "";
            this._commonSetting.HelpGuidanceMessage = "";

            //入力チェック
            this._commonSetting.Calculation.OffsetValueValid.Value = true;

            //数値チェック
            if (!this._commonSetting.IsMatchRealNumberValue(this.tbOffsetValue.Text, true))
            {
                // Returning without setting DialogResult leaves the dialog open so the value can
                // be corrected.
                this._commonSetting.Calculation.OffsetValueValid.Value = false;
                e.Handled = true;
                return;
            }

            //小数点以下桁数チェック and 直接入力値確認
            decimal d;
            // Commas are turned into dots and the text is parsed with the invariant culture, so
            // "1,5" and "1.5" both give 1.5.
            if (decimal.TryParse(this.tbOffsetValue.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
            {
                this._commonSetting.Calculation.OffsetValue.Value = this._commonSetting.DecimalToDigitTruncate(d, this._commonSetting.CommonDecimalDigit.Value);
            }
            else
            {
                this._commonSetting.Calculation.OffsetValueValid.Value = false;
                e.Handled = true;
                return;
            }
            // Writes the stored value back into the box, so the text shows what was actually kept.
            this.tbOffsetValue.Text = this._commonSetting.ConvertDecimalToDigitString(this._commonSetting.Calculation.OffsetValue.Value);

            this.DialogResult = true;
        }

        /// <summary>
        /// ロード時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this._commonSetting.HelpGuidanceItem = "";
            this._commonSetting.HelpGuidanceMessage = "";

            //数値入力
            this.tbOffsetValue.Text = this._commonSetting.ConvertDecimalToDigitString(this._commonSetting.Calculation.OffsetValue.Value);

            //フォーカスを設定し、入力しやすくする
            this.tbOffsetValue.Focus();
        }

        /// <summary>
        /// 値入力にフォーカスを取った際のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbOffsetValue_GotFocus(object sender, RoutedEventArgs e)
        {
            // Entering the box again clears the error state set by a failed OK check.
            this._commonSetting.Calculation.OffsetValueValid.Value = true;
        }


    }
}
