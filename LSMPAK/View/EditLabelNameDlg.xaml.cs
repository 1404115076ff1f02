/*
 * Edits a label name of up to 13 characters in the tbLSMLabelName box, with typed letters shown in
 * upper case. The caller seeds EditedLabel, and Window_Loaded puts it in the box. OK accepts the
 * text only if it holds nothing but A–Z, 0–9 and underscore, stores it in EditedLabel and closes
 * with true. Otherwise an error dialog owned by the main window is shown and this window stays
 * open. Paste commands on the box are swallowed.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
	/// <summary>
	/// EditLabelNameDlg.xaml の相互作用ロジック
	/// </summary>
	public partial class EditLabelNameDlg : Window
	{
		CommonSettingViewModel _commonSetting;

		/// <summary>
		/// Input and output: read on load and replaced only by an accepted OK.
		/// </summary>
		public string EditedLabel = "";

		public EditLabelNameDlg(bool useMessage = false)
		{
			InitializeComponent();


			_commonSetting = CommonSettingViewModel.Instance;
			this.DataContext = _commonSetting;

			tbLSMLabelName.MaxLength = 13;
			tbLSMLabelName.CharacterCasing = CharacterCasing.Upper;

			// Adds two resource strings, joined by a newline, as the caution text.
			if (useMessage)
			{
				string message = (string)Application.Current.FindResource("CRDKS_EditLabelNameMsg2") + "\n" + (string)Application.Current.FindResource("CRDKS_EditLabelNameMsg3");
				tbCautionMessage.Text = message;
			}
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpGuidanceItem = "";       //ヘルプ：項目クリア
			_commonSetting.HelpGuidanceMessage = "";
			// Empty text passes this check; any other character fails it. For example, "AB-1" is
			// rejected because of the hyphen.
			if (!string.IsNullOrEmpty(tbLSMLabelName.Text) && Regex.IsMatch(tbLSMLabelName.Text, "[^A-Z0-9_]"))
			{
				string messageTitle = (string)Application.Current.FindResource("CRDKS_Error");
				string messageText = (string)Application.Current.FindResource("CRDKS_ErrorMsg1");
				string OKButtonText = (string)Application.Current.FindResource("CRDKS_OK");
				bool bCancelButton_Enable = false;

				// An empty cancel caption and false leave the error dialog with only its OK
				// button.
				var mb = new MessageDlgError(messageTitle, messageText, OKButtonText, "", bCancelButton_Enable);
				MainWindow mw;
				mw = Application.Current.MainWindow as MainWindow;
				mb.Owner = mw;
				mb.ShowDialog();
				e.Handled = true;
				return;	// 有効な文字以外を含んでいる場合は、入力を反映させない
			}

			// Also reached for empty text, so EditedLabel can become empty.
			EditedLabel = tbLSMLabelName.Text;
			this.DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpGuidanceItem = "";       //ヘルプ：項目クリア
			_commonSetting.HelpGuidanceMessage = "";
			this.DialogResult = false;
		}

		private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			_commonSetting.HelpGuidanceItem = "";       //ヘルプ：項目クリア
			_commonSetting.HelpGuidanceMessage = "";
			// 現場管理ラベル
			tbLSMLabelName.Text = EditedLabel;
			tbLSMLabelName.Focus();
		}

		private void tbLSMLabelName_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Only Paste is cancelled; other commands such as Copy still run.
			if (e.Command == ApplicationCommands.Paste)
			{
				e.Handled = true;
			}
		}

	}
}
