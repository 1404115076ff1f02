/*
 * Modal dialog for editing the preset value and preset direction held by the shared
 * CommonSettingViewModel singleton. The constructor checks the Plus or Minus radio button from the
 * stored direction, and Window_Loaded saves that direction in PrevPresetDirection and fills the
 * text box. OK validates the text the same way as the value dialogs: it checks it, parses it with
 * the invariant culture and passes it through DecimalToDigitTruncate. Only after that does OK
 * write the chosen direction and close with true. Cancel writes the saved direction back before
 * closing with false, so the value and direction are left as they were when the dialog opened.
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
    /// SetPresetCalcDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class SetPresetCalcDlg : System.Windows.Window
    {
        private CommonSettingViewModel _commonSetting;
        /// <summary>
        /// Direction captured in Window_Loaded and restored by Cancel; although public, any value
        /// set before the window loads is overwritten when Loaded runs.
        /// </summary>
        public ComLib.Commander.enumPresetDirection PrevPresetDirection;

        public SetPresetCalcDlg()
        {
            InitializeComponent();

            // CommonSettingの取得(singleton)
            this._commonSetting = CommonSettingViewModel.Instance;
            // DataContext設定(Binding先)
            this.DataContext = this._commonSetting;

            //プリセット方向
            switch (this._commonSetting.Calculation.PresetDirection.Value)
            {
                case ComLib.Commander.enumPresetDirection.Plus:
                    this.rbPresetPlus.IsChecked = true;
                    break;
                case ComLib.Commander.enumPresetDirection.Minus:
                    this.rbPresetMinus.IsChecked = true;
                    break;
                // Any stored value other than Plus or Minus is shown as Plus.
                default:
                    this.rbPresetPlus.IsChecked = true;
                    break;
            }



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
            // Restoring PrevPresetDirection below undoes any change made to PresetDirection while
            // the dialog was open; the preset value needs no restore because only OK writes it.
            this._commonSetting.HelpGuidanceItem = "";
            this._commonSetting.HelpGuidanceMessage = "";

            //取消し時,元に戻す.
            this._commonSetting.Calculation.PresetDirection.Value = this.PrevPresetDirection;

            this.DialogResult = false;
        }

        // OKボタン
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this._commonSetting.HelpGuidanceItem = "";
            this._commonSetting.HelpGuidanceMessage = "";

            //入力チェック
            this._commonSetting.Calculation.PresetValueValid.Value = true;

            //数値チェック
            if (!this._commonSetting.IsMatchRealNumberValue(this.tbPresetValue.Text, true))
            {
                // A failed check clears PresetValueValid and returns without a DialogResult, so
                // the dialog stays open and the direction is not stored.
                this._commonSetting.Calculation.PresetValueValid.Value = false;
                e.Handled = true;
                return;
            }

            //小数点以下桁数チェック and 直接入力値確認
            decimal d;
            // Commas become dots before invariant-culture parsing, so "2,25" and "2.25" give the
            // same decimal.
            if (decimal.TryParse(this.tbPresetValue.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
            {
                this._commonSetting.Calculation.PresetValue.Value = this._commonSetting.DecimalToDigitTruncate(d, this._commonSetting.CommonDecimalDigit.Value);
            }
            else
            {
                this._commonSetting.Calculation.PresetValueValid.Value = false;
                e.Handled = true;
                return;
            }
            // Shows the stored value back in the box, so the text matches what was kept.
            this.tbPresetValue.Text = this._commonSetting.ConvertDecimalToDigitString(this._commonSetting.Calculation.PresetValue.Value);

            //プリセット方向
            if (this.rbPresetPlus.IsChecked==true)
            {
                // The direction is stored only after the value has passed both checks. If neither
                // radio button is checked, the stored direction stays as it was.
                this._commonSetting.Calculation.PresetDirection.Value = ComLib.Commander.enumPresetDirection.Plus;
            }
            else if (this.rbPresetMinus.IsChecked == true)
            {
                this._commonSetting.Calculation.PresetDirection.Value = ComLib.Commander.enumPresetDirection.Minus;
            }

            this.DialogResult = true;
        }

        /// <summary>
        /// ロード時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing the guidance here means text left from another screen does not show when
            // the dialog opens.
            this._commonSetting.HelpGuidanceItem = "";
            this._commonSetting.HelpGuidanceMessage = "";

            //プリセット方向　初期表示
            this.PrevPresetDirection = this._commonSetting.Calculation.PresetDirection.Value;

            //数値入力
            this.tbPresetValue.Text = this._commonSetting.ConvertDecimalToDigitString(this._commonSetting.Calculation.PresetValue.Value);

            //フォーカスを設定し、入力しやすくする
            this.tbPresetValue.Focus();
        }

        /// <summary>
        /// 値入力にフォーカスを取った際のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbPresetValue_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the box resets the error flag that a failed OK check cleared.
            this._commonSetting.Calculation.PresetValueValid.Value = true;
        }

    }
}
