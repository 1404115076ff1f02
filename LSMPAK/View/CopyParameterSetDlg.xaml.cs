/*
 * Lets the user pick another parameter set to copy into the one being edited. On load, the combo
 * box is filled with every set except the edited one, and each entry's real set index is recorded
 * in a parallel list. OK maps the selected combo position back through that list and runs the
 * current view model's copy command with it. Both buttons clear the shared help text before
 * closing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
	/// <summary>
	/// CopyParameterSetDlg.xaml の相互作用ロジック
	/// </summary>
	public partial class CopyParameterSetDlg : Window
	{
		CommonSettingViewModel _commonSetting;
		/// <summary>
		/// Parallel to the combo items: entry k holds the set index shown at combo position k.
		/// Positions and indexes differ because the edited set is skipped.
		/// </summary>
		private List<int> ListOfParametersetItems;

		public CopyParameterSetDlg()
		{
			InitializeComponent();
			ListOfParametersetItems = new List<int>();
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
			this.DialogResult = false;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// No selection, for example when every set was skipped and the combo is empty. The
			// dialog then stays open.
			if (cbParameterSetList.SelectedIndex < 0)
			{
				return;
			}
			// Example: with sets 0 to 3 and set 1 being edited, the list is [0,2,3], so combo
			// position 1 copies set 2.
			int selectedNo = ListOfParametersetItems[cbParameterSetList.SelectedIndex];
			_commonSetting.CurrentLSMVM.CopyParameterset_Command.Execute(selectedNo);

			_commonSetting.HelpGuidanceItem = "";       //ヘルプ：項目クリア
			_commonSetting.HelpGuidanceMessage = "";
			this.DialogResult = true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			cbParameterSetList.Items.Clear();

			int i;
			string ComboItem = "";
			for (i = 0; i <= _commonSetting.CurrentLSMVM.ParameterSets.Value.Count() - 1; i++)
			{
				if (_commonSetting.CurrentLSMVM.EditParameterSetNo.Value != i)
				{
					string analyzerControlName = _commonSetting.CurrentLSMVM.ParameterSets.Value[i].ParameterSetLabel;
					ComboItem = "No." + i.ToString() + " " + analyzerControlName;
					cbParameterSetList.Items.Add(ComboItem);
					ListOfParametersetItems.Add(i);
				}
			}

			// Preselects the first remaining set so OK works without an explicit choice.
			if (cbParameterSetList.Items.Count > 0)
			{
				cbParameterSetList.SelectedIndex = 0;
			}
		}
		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			// Emptied so that loading the same window again does not append a second copy of the
			// indexes.
			ListOfParametersetItems.Clear();
		}
	}
}
