/*
 * Edits the value typed in tbHighCAL for the shared Calculation settings. The caller sets
 * EditedValue before showing the dialog, and Window_Loaded formats it into the text box. OK
 * checks, parses and truncates the text, writes the result to EditedValue and closes with true. On
 * failure the window stays open and Calculation.HighCalValid is set to false. Cancel, OK and
 * refocusing the box reset that flag to true.
 */
using System.Globalization;
using System.Windows;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
	/// <summary>
	/// EditHighCalCalcDlg.xaml の相互作用ロジック
	/// </summary>
	public partial class EditHighCalCalcDlg : Window
	{
		CommonSettingViewModel _commonSetting;

		/// <summary>
		/// Set by the caller before showing and read back after a true result. OK overwrites it,
		/// with null when parsing fails.
		/// </summary>
		public decimal? EditedValue;

		public EditHighCalCalcDlg()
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
			// Cleared so the error flag does not outlive the dialog.
			_commonSetting.Calculation.HighCalValid.Value = true;
			this.DialogResult = false;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpGuidanceItem = "";       //ヘルプ：項目クリア
			_commonSetting.HelpGuidanceMessage = "";
			_commonSetting.Calculation.HighCalValid.Value = true;
			if (!string.IsNullOrEmpty(tbHighCAL.Text))
			{
				// Text that fails the pattern check only raises the flag; no message box is shown.
				if (!_commonSetting.IsMatchRealNumberValue(tbHighCAL.Text, true))
				{
					_commonSetting.Calculation.HighCalValid.Value = false;	// 小数点桁数を超えている場合は、エラー表示
					e.Handled = true;
					return;	// 小数点桁数を超えている場合は、入力を反映させない
				}
			}

			decimal d;
			// Commas become dots and the invariant culture is used, so "1,5" and "1.5" both give
			// 1.5. Empty text fails here and ends in the input error below.
			if (decimal.TryParse(tbHighCAL.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
			{
				// Truncated, not rounded, to CommonDecimalDigit places by DecimalToDigitTruncate.
				EditedValue = _commonSetting.DecimalToDigitTruncate(d, _commonSetting.CommonDecimalDigit.Value);
			}
			else
			{
				EditedValue = null;
			}

			// Any parsed value is accepted here, including zero and negatives.
			if (EditedValue.HasValue)
			{
				// 表示を再度ローカライズした後にセット
				tbHighCAL.Text = _commonSetting.ConvertDecimalToDigitString(EditedValue);

				this.DialogResult = true;
				return;
			}

			// 入力エラー
			WindowManager.ShowInputValueError();
			// Set after the message box, so the box shows in error state once it closes.
			_commonSetting.Calculation.HighCalValid.Value = false;
			e.Handled = true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpGuidanceItem = "";       //ヘルプ：項目クリア
			_commonSetting.HelpGuidanceMessage = "";
			// 高位発熱量
			// 表示を再度ローカライズした後にセット
			tbHighCAL.Text = _commonSetting.ConvertDecimalToDigitString(EditedValue);
			tbHighCAL.Focus();
		}

		private void tbHighCAL_GotFocus(object sender, RoutedEventArgs e)
		{
			// 再度入力に戻った際は無効フラグをクリア
			_commonSetting.Calculation.HighCalValid.Value = true;
		}

	}
}
