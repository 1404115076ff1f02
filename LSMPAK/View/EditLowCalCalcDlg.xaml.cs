/*
 * Edits the value typed in tbLowCAL for the shared Calculation settings. The caller sets
 * EditedValue, and Window_Loaded shows it formatted and focused. OK runs the pattern check on
 * non-empty text, parses with commas read as decimal points, and truncates to CommonDecimalDigit
 * places. It then stores the result and closes with true. A failure keeps the window open with
 * Calculation.LowCalValid set to false; Cancel, OK and regaining focus set it back to true.
 */
using System.Globalization;
using System.Windows;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
	/// <summary>
	/// EditLowCalCalcDlg.xaml の相互作用ロジック
	/// </summary>
	public partial class EditLowCalCalcDlg : Window
	{
		CommonSettingViewModel _commonSetting;

		/// <summary>
		/// Seeded before ShowDialog and meaningful to the caller only after a true result. A failed
		/// parse leaves it null.
		/// </summary>
		public decimal? EditedValue;

		public EditLowCalCalcDlg()
		{
			InitializeComponent();

			_commonSetting = CommonSettingViewModel.Instance;
			this.DataContext = _commonSetting;
		}

		private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpGuidanceItem = "";       //ヘルプ：項目クリア
			_commonSetting.HelpGuidanceMessage = "";
			// Reset so that a cancelled edit does not leave the error flag set.
			_commonSetting.Calculation.LowCalValid.Value = true;
			this.DialogResult = false;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpGuidanceItem = "";       //ヘルプ：項目クリア
			_commonSetting.HelpGuidanceMessage = "";
			_commonSetting.Calculation.LowCalValid.Value = true;
			if (!string.IsNullOrEmpty(tbLowCAL.Text))
			{
				// true is passed to the pattern check; a failure shows no message box.
				if (!_commonSetting.IsMatchRealNumberValue(tbLowCAL.Text, true))
				{
					_commonSetting.Calculation.LowCalValid.Value = false;	// 小数点桁数を超えている場合は、エラー表示
					e.Handled = true;
					return;	// 小数点桁数を超えている場合は、入力を反映させない
				}
			}

			decimal d;
			// Empty or non-numeric text fails to parse and leads to the input error. "7,25" is
			// read as 7.25.
			if (decimal.TryParse(tbLowCAL.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
			{
				// DecimalToDigitTruncate drops extra digits rather than rounding them.
				EditedValue = _commonSetting.DecimalToDigitTruncate(d, _commonSetting.CommonDecimalDigit.Value);
			}
			else
			{
				EditedValue = null;
			}

			// Any parsed value counts, zero and negatives included.
			if (EditedValue.HasValue)
			{
				// 表示を再度ローカライズした後にセット
				tbLowCAL.Text = _commonSetting.ConvertDecimalToDigitString(EditedValue);

				this.DialogResult = true;
				return;
			}

			// 入力エラー
			WindowManager.ShowInputValueError();
			_commonSetting.Calculation.LowCalValid.Value = false;
			e.Handled = true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpGuidanceItem = "";       //ヘルプ：項目クリア
			_commonSetting.HelpGuidanceMessage = "";
			// 低位発熱量
			// 表示を再度ローカライズした後にセット
			tbLowCAL.Text = _commonSetting.ConvertDecimalToDigitString(EditedValue);
			// Focus goes to the box, which also triggers tbLowCAL_GotFocus and clears the flag.
			tbLowCAL.Focus();
		}

		private void tbLowCAL_GotFocus(object sender, RoutedEventArgs e)
		{
			// 再度入力に戻った際は無効フラグをクリア
			_commonSetting.Calculation.LowCalValid.Value = true;
		}

	}
}
