/*
 * Modal OK/Cancel confirmation window. OK sets DialogResult to true and Cancel sets it to false,
 * which closes the window and becomes the ShowDialog return value.
 */
using System.Windows;

namespace LSMPAK.View
{
	/// <summary>
	/// ConfirmUnitChangeDlg.xaml の相互作用ロジック
	/// </summary>
	public partial class ConfirmUnitChangeDlg : Window
	{
		public ConfirmUnitChangeDlg()
		{
			InitializeComponent();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

    }
}
