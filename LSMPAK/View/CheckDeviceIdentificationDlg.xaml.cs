/*
 * A confirmation dialog that shows how many LSM devices were added and deleted. The caller sets
 * LSMAddedCount and LSMDeletedCount, whose setters forward the values into the dialog's own
 * DeviceIdentificationVM, which is bound as DataContext. OK and Cancel close the dialog with
 * DialogResult true or false.
 */
using LSMPAK.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// Interaction logic for CheckDeviceIdentificationDlg.xaml
    /// </summary>
    public partial class CheckDeviceIdentificationDlg : Window
    {
        private int _LSMAddedCount;
        private int _LSMDeletedCount;
        DeviceIdentificationVM deviceIdentificationVM = new DeviceIdentificationVM();

        public CheckDeviceIdentificationDlg()
        {
            InitializeComponent();
            this.DataContext = deviceIdentificationVM;
        }

        /// <summary>
        /// The getter returns the local copy; the setter also pushes the value into the view model
        /// so that the bound view shows it.
        /// </summary>
        public int LSMAddedCount
        {
            get { return _LSMAddedCount; }
            set 
            {
                _LSMAddedCount = value;
                deviceIdentificationVM.LSMAddedCount = _LSMAddedCount;
            }
        }

        public int LSMDeletedCount
        {
            get { return _LSMDeletedCount; }
            set 
            {
                _LSMDeletedCount = value;
                deviceIdentificationVM.LSMDeletedCount = _LSMDeletedCount;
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
