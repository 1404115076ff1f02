/*
 * A dialog for choosing a length unit. Clicks on the radio buttons update SelectedUnit, and the
 * caller reads SelectedUnit after ShowDialog returns true from OK. Cancel returns false, and
 * millimetres is the starting and fallback choice.
 */
using static ComLib.Commander;
using System.Windows;
using System.Windows.Controls;

namespace LSMPAK.View
{
    /// <summary>
    /// Interaction logic for CheckUnitConfig3Dlg.xaml
    /// </summary>
    public partial class CheckUnitConfig3Dlg : Window
    {
        ComLib.Commander.enumLengthUnit _SelectedUnit;
        public ComLib.Commander.enumLengthUnit SelectedUnit
        {
            get { return _SelectedUnit; }
            set { _SelectedUnit = value; }
        }

        /// <summary>
        /// The property and the radio button are both preset to mm, so pressing OK without any
        /// click still yields a value that matches the display.
        /// </summary>
        public CheckUnitConfig3Dlg()
        {
            InitializeComponent();
            SelectedUnit = enumLengthUnit.mm;
            rbUnitmm.IsChecked = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Chooses the unit by the clicked radio button's Name; any name other than rbUnitmm or
        /// rbUnitIN falls back to mm.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            switch (((RadioButton)sender).Name)
            {
                case "rbUnitmm":
                    SelectedUnit = enumLengthUnit.mm;
                    break;
                case "rbUnitIN":
                    SelectedUnit = enumLengthUnit.IN;
                    break;
                default:
                    SelectedUnit = enumLengthUnit.mm;
                    break;
            }
        }
    }
}
