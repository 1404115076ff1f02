/*
 * Shows the current calculation settings and forwards edit and load requests to whoever subscribes
 * to its two events. On each load it rebuilds a panel of ItemEgridItem entries from the selected
 * target measurement items. Editing is refused while measurement lines exist; otherwise it goes
 * through the password loop used across these views and then raises OnEditSettingInfoButtonClick.
 * It also renames the calculation label through EditLabelNameDlg. It saves the settings to a file
 * chosen in a save dialog and records that file name in the view model and App.AppSettings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using LSMPAK.ViewModels;
using LSMPAK.Component.List;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlCalcSettingInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlCalcSettingInfo : UserControl
    {
        /// <summary>
        /// Same shape as RoutedEventHandler; both events below are raised with this control as
        /// sender.
        /// </summary>
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);
        /// <summary>
        /// Raised only after the measurement-data check and the password loop have passed.
        /// </summary>
        public event ClickEventHandler OnEditSettingInfoButtonClick;
        /// <summary>
        /// Raised by the Load button; this control only forwards the request, and the subscriber
        /// does the loading.
        /// </summary>
        public event ClickEventHandler OnQueryLoadCalculationSetting;

        /// <summary>
        /// Shared settings instance read by every handler here.
        /// </summary>
        private CommonSettingViewModel _commonSetting;

        public UserControlCalcSettingInfo()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again each time the control re-enters the visual tree, so the panel
            // is emptied first to avoid duplicate entries.
            wpanelCalcItems.Children.Clear();

            // Example: with five target items of which only the first and fourth are selected, two
            // ItemEgridItem controls are added, in that order.
            int calcCnt = _commonSetting.Calculation.TagertMeasurementItems.Value.Count;
            // TryFindResource returns null if the style is missing, which leaves the items with
            // their default style.
            Style style = (Style)TryFindResource("CalcItemStyle");
            for (int i = 0; i < calcCnt; i++)
            {
                if (_commonSetting.Calculation.TagertMeasurementItems.Value[i].IsSelected)
                {
                    ItemEgridItem calcItem = new ItemEgridItem(_commonSetting.Calculation.TagertMeasurementItems.Value[i]);
                    calcItem.Style = style;
                    wpanelCalcItems.Children.Add(calcItem);
                }
            }
        }

        private void ShowEditSettingInfo_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainwnd = Application.Current.MainWindow as MainWindow;

            // 測定データが存在する場合は、計算設定を変更できない
            if (_commonSetting.Calculation.ListLines.Count > 0)
            {
                string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
                string message = (string)Application.Current.FindResource("CRDKS_MeasDataExistMessage1") + "\n" +
                                (string)Application.Current.FindResource("CRDKS_MeasDataExistMessage2");
                string buttonOkText = (string)Application.Current.FindResource("CRDKS_OK");
                bool visibleCancelButton = false;

                new MessageDlgNoneIcon(title, message, buttonOkText, "", visibleCancelButton)
                {
                    Owner = mainwnd
                }.ShowDialog();

                // Returns before the password check, so no password is asked for while measurement
                // lines exist.
                return;
            }

            // Check Password
            bool matched = false;

            // Same loop as the other views: cancel returns, a mismatch shows a message and asks
            // again, and a match or disabled security/lock raises the event once.
            while (matched == false)
            {
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn)
                {
                    if (_commonSetting.LockEnable.Value == enumLock.LockOn)
                    {
                        var loginput = new InputPasswordDlg
                        {
                            Owner = mainwnd
                        };

                        var result = loginput.ShowDialog();

                        if (result.Value == true)
                        {
                            matched = (loginput.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value) == false) ? false : true;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        matched = true;
                    }
                }
                else
                {
                    matched = true;
                }

                if (matched == false)
                {
                    string title = (string)Application.Current.FindResource("CRDKS_InputPassword");
                    string message = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                    string buttonOkText = (string)Application.Current.FindResource("CRDKS_OK");
                    bool visibleCancelButtonIfNoRemembered = false;

                    new MessageDlgNoneIcon(title, message, buttonOkText, "", visibleCancelButtonIfNoRemembered)
                    {
                        Owner = mainwnd
                    }.ShowDialog();
                }
                else
                {
                    // Marked handled before the event is raised; the subscriber receives this same
                    // args object.
                    e.Handled = true;

                    // With no subscriber nothing happens, but the loop still ends because matched
                    // is true.
                    if (OnEditSettingInfoButtonClick != null)
                    {
                        OnEditSettingInfoButtonClick(this, e);
                    }
                }
            }
        }

        private void EditLabelNameButton_Click(object sender, RoutedEventArgs e)
        {
            EditLabelNameDlg dlg = new EditLabelNameDlg(false);
            MainWindow mainwnd = Application.Current.MainWindow as MainWindow;
            
            dlg.Owner = mainwnd;

            // The dialog starts from the current label; CalcLabel changes only when the dialog
            // returns true.
            dlg.EditedLabel = _commonSetting.Calculation.CalcLabel.Value;

            var result = dlg.ShowDialog();

            if (result.Value == true)
            {
                _commonSetting.Calculation.CalcLabel.Value = dlg.EditedLabel;
            }
        }

        private void DeleteCalcSettingButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void SaveCalcSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = (string)Application.Current.FindResource("CRDKS_CalcSettingFileFilter");

            // ShowDialog returns bool?; only a true result saves, so cancelling or closing leaves
            // everything unchanged.
            var ret = saveFileDialog.ShowDialog();

            if (ret == true)
            {
                // A false return from SaveCalculationConfig shows an error dialog and leaves the
                // stored file name as it was.
                if (!_commonSetting.SaveCalculationConfig(saveFileDialog.FileName))
                {
                    string title = (string)Application.Current.FindResource("CRDKS_Error");
                    string message = (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg1") + "\n" +
                                     (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg2");
                    string buttonOkText = (string)Application.Current.FindResource("CRDKS_OK");
                    bool visibleCancelButton = false;
                    MessageDlgError messageDlg = new MessageDlgError(title, message, buttonOkText, "", visibleCancelButton);
                    MainWindow mainwnd = Application.Current.MainWindow as MainWindow;
                    messageDlg.Owner = mainwnd;
                    messageDlg.ShowDialog();
                }
                else
                {
                    // On success the chosen path becomes the current settings file, and
                    // App.AppSettings records it together with whether calculation is enabled.
                    _commonSetting.CalcSettingFilename.Value = saveFileDialog.FileName;
                    App.AppSettings.UseCaluculation = _commonSetting.Calculation.Enabled.Value;
                    App.AppSettings.CalcSettingfilename = _commonSetting.CalcSettingFilename.Value;
                }
            }
        }

        private void QueryLoadCaliculationSetting(object sender, RoutedEventArgs e)
        {
            if (null != OnQueryLoadCalculationSetting)
            {
                // The original sender is replaced by this control when the request is forwarded.
                OnQueryLoadCalculationSetting(this, e);
            }
        }

        
        private void LoadCalcSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Loading is only forwarded through the OnQueryLoadCalculationSetting event.
            QueryLoadCaliculationSetting(sender, e);
        }
    }
}
