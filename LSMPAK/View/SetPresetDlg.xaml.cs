/*
 * Edits the device preset value and direction in a modal dialog bound to the shared
 * CommonSettingViewModel instance. The constructor ticks the radio button for the current
 * direction. Window_Loaded records that direction and fills the text box. OK validates, parses and
 * stores the value and direction, then closes with true. Cancel writes the recorded direction back
 * and closes with false, and all three clear the help guidance text.
 */
using System.Windows;

using LSMPAK.ViewModels;

using static ComLib.Commander;

namespace LSMPAK.View
{
    /// <summary>
    /// SetPresetDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class SetPresetDlg : Window
    {
        /// <summary>
        /// The single shared settings instance; it is also the DataContext, so bindings and these
        /// handlers work on the same CurrentLSMVM.
        /// </summary>
        private CommonSettingViewModel _commonSetting;

        /// <summary>
        /// Set in Window_Loaded and written back to PresetDirection by Cancel; before the window
        /// loads it holds the enum's default value.
        /// </summary>
        public enumPresetDirection PrevPresetDirection;
        public SetPresetDlg()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;

            this.DataContext = _commonSetting;

            // Any direction other than Minus, including an unexpected value, shows Plus as ticked.
            switch(_commonSetting.CurrentLSMVM.PresetDirection.Value)
            {
                case enumPresetDirection.Plus:
                    rbPresetPlus.IsChecked = true;
                    break;
                case enumPresetDirection.Minus:
                    rbPresetMinus.IsChecked = true;
                    break;
                default:
                    rbPresetPlus.IsChecked = true;
                    break;
            }

        }

        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            // Restore previous preset setting
            _commonSetting.CurrentLSMVM.PresetDirection.Value = PrevPresetDirection;

            // Setting DialogResult closes the modal window and makes ShowDialog return false to
            // the caller.
            this.DialogResult = false;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            // Marked valid first so that a failed earlier attempt does not leave the invalid flag
            // set when this one passes.
            _commonSetting.CurrentLSMVM.PresetValueValid.Value = true;

            if (_commonSetting.IsMatchRealNumberValue(this.tbPresetValue.Text, false) == false)
            {
                _commonSetting.CurrentLSMVM.PresetValueValid.Value = false;
                // Returning without setting DialogResult keeps the dialog open so the entry can be
                // corrected.
                e.Handled = true;
                return;
            }

            decimal data;
            // Commas become dots and the invariant culture is used, so "1,5" and "1.5" both parse
            // to 1.5; a text holding both, such as "1,234.5", turns into "1.234.5" and fails to
            // parse.
            if (decimal.TryParse(this.tbPresetValue.Text.Replace(',', '.'),
                            System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture,
                            out data))
            {
                // The parsed value is stored only after DecimalToDigitTruncate with the device's
                // DecimalDigitLSM digit count.
                _commonSetting.CurrentLSMVM.PresetValue.Value = _commonSetting.DecimalToDigitTruncate(data, _commonSetting.CurrentLSMVM.DecimalDigitLSM.Value);
            }
            else
            {
                _commonSetting.CurrentLSMVM.PresetValueValid.Value = false;
                e.Handled = true;
                return;
            }

            // Shows the stored value back in the text box as ConvertDecimalToDigitString formats
            // it.
            this.tbPresetValue.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.PresetValue.Value);

            // If neither radio button is ticked, the direction stays as it was.
            if (this.rbPresetPlus.IsChecked.Value == true)
            {
                _commonSetting.CurrentLSMVM.PresetDirection.Value = enumPresetDirection.Plus;
            }
            else if (this.rbPresetMinus.IsChecked.Value == true)
            {
                _commonSetting.CurrentLSMVM.PresetDirection.Value = enumPresetDirection.Minus;
            }

            this.DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpGuidanceItem = "";
            _commonSetting.HelpGuidanceMessage = "";

            // Recorded here, after the constructor has ticked the radio button, so Cancel can put
            // it back.
            PrevPresetDirection = _commonSetting.CurrentLSMVM.PresetDirection.Value;
            this.tbPresetValue.Text = _commonSetting.ConvertDecimalToDigitString(_commonSetting.CurrentLSMVM.PresetValue.Value);

            tbPresetValue.Focus();
        }

        private void tbPresetValue_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the invalid flag whenever the user returns to the text box to correct the
            // entry.
            _commonSetting.CurrentLSMVM.PresetValueValid.Value = true;
        }
    }
}
