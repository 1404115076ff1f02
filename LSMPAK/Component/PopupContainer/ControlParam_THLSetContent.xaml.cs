/*
 * A WPF user control for editing a THL number and switching a THL setting on or off, working
 * through the shared CommonSettingViewModel singleton. Keystrokes are filtered as they are typed,
 * and the text is checked, normalised and stored when the box loses focus. Each accepted value or
 * toggle is written to the current view model, and then its command is executed. On load, the text
 * box and the radio buttons are filled from the view model's current state.
 */
using static ComLib.LSMModel;
using LSMPAK.View;
using LSMPAK.ViewModels;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LSMPAK.Component.PopupContainer
{
    /// <summary>
    /// Interaction logic for ControlParam_THLSetContent.xaml
    /// </summary>
    public partial class MeasureSetting3Content : UserControl
    {
        CommonSettingViewModel _commonSetting;
        public MeasureSetting3Content()
        {
            InitializeComponent();

            // Using the singleton as DataContext means the XAML bindings and these handlers read
            // and write the same view model.
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box marks the value invalid and resets the stored value to 0.1 without
            // running the value command.
            if (tbTHL.Text == "")
            {
                _commonSetting.CurrentLSMVM.THLValueValid.Value = false;
                _commonSetting.CurrentLSMVM.THLValue.Value = 0.1m;
                return;
            }

            // The pattern check comes first; text that fails it stays as typed, and only the valid
            // flag is cleared.
            _commonSetting.CurrentLSMVM.THLValueValid.Value = _commonSetting.IsMatchTHLValue(tbTHL.Text);
            if (_commonSetting.CurrentLSMVM.THLValueValid.Value)
            {
                decimal tmpDec;
                // Commas become dots and parsing uses the invariant culture, so "1,5" and "1.5"
                // both give 1.5.
                if (Decimal.TryParse(tbTHL.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out tmpDec))
                {
                    // The accepted range is 0 to 5 inclusive; for example, 5.1 passes parsing but
                    // only clears the valid flag.
                    if (tmpDec >= 0.00M && 5.0M >= tmpDec)
                    {
                        tbTHL.Text = _commonSetting.ConvertTHLDecimalToDigitString(tmpDec);
                        // The stored value is parsed back from the formatted text, so it matches
                        // what the box displays.
                        _commonSetting.CurrentLSMVM.THLValue.Value = decimal.Parse(tbTHL.Text);
                        _commonSetting.CurrentLSMVM.THLValueValid.Value = true;
                        _commonSetting.CurrentLSMVM.THLValue_Command.Execute();
                    }
                    else
                    {
                        _commonSetting.CurrentLSMVM.THLValueValid.Value = false;
                    }
                }
                else
                {
                    _commonSetting.CurrentLSMVM.THLValueValid.Value = false;
                }
            }
        }

        private void tbTHL_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears any invalid marking while the user is editing.
            _commonSetting.CurrentLSMVM.THLValueValid.Value = true;
        }

        private void tbTHL_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBoxObj = (TextBox)sender;
            string currentData = textBoxObj.Text;
            string newChar = e.Text;

            // Only digits, dots and commas pass. A second dot or a second comma is blocked, but
            // one of each may coexist, as in "1.2,3", which is left to the lost-focus check.
            Regex r = new Regex("[0-9.,]");
            if (r.IsMatch(newChar) == false)
            {
                e.Handled = true;
                return;
            }

            if (currentData.Contains(".") && newChar == ".")
            {
                e.Handled = true;
                return;
            }

            if (currentData.Contains(",") && newChar == ",")
            {
                e.Handled = true;
                return;
            }
        }

        private void THLSetting_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioBtn = sender as RadioButton;
            if (radioBtn == RaTHL_On)
            {
                if (_commonSetting.CurrentLSMVM.THLSettingEnabled.Value == enumEnabledSelection.DISABLE)
                {
                    // Turning THL on from the disabled state asks for confirmation; any result
                    // other than true sets the state back to disabled and checks Off.
                    ConfirmUseTHLSettingDlg dlg = new ConfirmUseTHLSettingDlg();
                    dlg.Owner = Window.GetWindow(this);
                    bool? result = dlg.ShowDialog();

                    if (result.Value == true)
                    {
                        _commonSetting.CurrentLSMVM.THLSettingEnabled.Value = enumEnabledSelection.ENABLE;
                        RaTHL_On.IsChecked = true;
                    }
                    else
                    {
                        _commonSetting.CurrentLSMVM.THLSettingEnabled.Value = enumEnabledSelection.DISABLE;
                        RaTHL_Off.IsChecked = true;
                    }
                }
            }
            else if (radioBtn == RaTHL_Off)
            {
                // Selecting Off changes the state only when the setting is currently enabled.
                if (_commonSetting.CurrentLSMVM.THLSettingEnabled.Value == enumEnabledSelection.ENABLE)
                {
                    _commonSetting.CurrentLSMVM.THLSettingEnabled.Value = enumEnabledSelection.DISABLE;
                    RaTHL_Off.IsChecked = true;
                }
            }

            // Runs after every Checked event on either button, even when the state did not change.
            _commonSetting.CurrentLSMVM.THLSettingEnabled_Command.Execute();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Formats the stored value with the same converter used on lost focus; a state that is
            // neither ENABLE nor DISABLE leaves both buttons unchanged.
            tbTHL.Text = _commonSetting.ConvertTHLDecimalToDigitString(_commonSetting.CurrentLSMVM.THLValue.Value);

            if (_commonSetting.CurrentLSMVM.THLSettingEnabled.Value == enumEnabledSelection.ENABLE)
                RaTHL_On.IsChecked = true;
            else if (_commonSetting.CurrentLSMVM.THLSettingEnabled.Value == enumEnabledSelection.DISABLE)
                RaTHL_Off.IsChecked = true;
        }
    }
}
