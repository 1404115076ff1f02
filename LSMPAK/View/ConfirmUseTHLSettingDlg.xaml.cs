/*
 * Modal OK/Cancel confirmation window that can be dragged with the mouse. Its buttons set
 * DialogResult to true or false, which closes it.
 */
using System.Windows;
using System.Windows.Input;

namespace LSMPAK.View
{
	/// <summary>
	/// ConfirmUseTHLSettingDlg.xaml の相互作用ロジック
	/// </summary>
	public partial class ConfirmUseTHLSettingDlg : Window
	{
		public ConfirmUseTHLSettingDlg()
		{
			InitializeComponent();
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove throws unless the left button is down, so this check guards the call.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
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
