/*
 * A plain confirmation dialog whose OK and Cancel buttons close it with DialogResult true or false
 * for the caller of ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// Interaction logic for ConfirmCommMethodChangeDlg.xaml
    /// </summary>
    public partial class ConfirmCommMethodChangeDlg : Window
    {
        public ConfirmCommMethodChangeDlg()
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
