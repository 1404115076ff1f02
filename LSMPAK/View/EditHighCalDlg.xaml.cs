/*
 * Edits the value typed in tbHighCAL for the current LSM view model. The caller seeds EditedValue,
 * and Window_Loaded shows it formatted. OK requires non-empty text that passes the pattern check,
 * parses and is greater than zero. The value is truncated to DecimalDigitLSM places before the
 * dialog closes with true. Every failure keeps the window open and sets CurrentLSMVM.HighCalValid
 * to false; Cancel, OK and refocusing the box clear it again.
 */
using System.Globalization;
using System.Windows;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
	/// <summary>
	/// EditHighCalDlg.xaml の相互作用ロジック
	/// </summary>
	public partial class EditHighCalDlg : Window
	{
		CommonSettingViewModel _commonSetting;

		public decimal? EditedValue;

		public EditHighCalDlg()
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
			_commonSetting.CurrentLSMVM.HighCalValid.Value = true;
			this.DialogResult = false;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpGuidanceItem = "";       //ヘルプ：項目クリア
			_commonSetting.HelpGuidanceMessage = "";
			_commonSetting.CurrentLSMVM.HighCalValid.Value = true;
			// 高位発熱量
			if (!string.IsNullOrEmpty(tbHighCAL.Text))
			{
				// Called with false here, unlike the true used by the Calculation dialogs.
				if (!_commonSetting.IsMatchRealNumberValue(tbHighCAL.Text, false))
				{
					// Only the flag is raised for this case; no message box is shown.
					_commonSetting.CurrentLSMVM.HighCalValid.Value = false;	// 小数点桁数を超えている場合は、エラー表示
					e.Handled = true;
					return;	// 小数点桁数を超えている場合は、入力を反映させない
				}
			}
			else
			{
				// 入力エラー
				WindowManager.ShowInputValueError();
				// Empty text is rejected outright with the input error dialog.
				_commonSetting.CurrentLSMVM.HighCalValid.Value = false;
				e.Handled = true;
				return;
			}

			decimal d;
			// Replacing commas lets "12,3" parse like "12.3" under the invariant culture.
			if (decimal.TryParse(tbHighCAL.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
			{
				// Digit count comes from the LSM view model, not the common setting.
				EditedValue = _commonSetting.DecimalToDigitTruncate(d, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
			}
			else
			{
				EditedValue = null;
			}

			// Zero or negative values, such as "0" or "-5", fall through to the input error.
			if (EditedValue.HasValue && EditedValue > 0)
			{
				// 表示を再度ローカライズした後にセット
				tbHighCAL.Text = _commonSetting.ConvertDecimalToDigitString(EditedValue);

				this.DialogResult = true;
				return;
			}

			// 入力エラー
			WindowManager.ShowInputValueError();
			_commonSetting.CurrentLSMVM.HighCalValid.Value = false;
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

		/// <summary>
		/// Lets the user retype without the error state still showing.
		/// </summary>
		private void tbHighCAL_GotFocus(object sender, RoutedEventArgs e)
		{
			// 再度入力に戻った際は無効フラグをクリア
			_commonSetting.CurrentLSMVM.HighCalValid.Value = true;
		}

	}
}
