/*
 * Handles the buttons on the measurement-settings panel. Editing, initialising and loading are
 * gated behind an optional password check, and passing it forwards the click through a public
 * event for the host to act on. Renaming the label and saving settings act directly on the shared
 * CommonSettingViewModel singleton. That singleton is also the DataContext and supplies the
 * security flags, the stored password and the current measurement view model. Each
 * password-protected handler repeats one loop: prompt while security and lock are both on, retry
 * after a mismatch with an error dialog, and stop on cancel. The selected parameter tab is
 * mirrored into the view model and restored when the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlMeasSettingInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlMeasSettingInfo : UserControl
    {
        /// <summary>
        /// Shared settings singleton; it is assigned in the constructor only after
        /// InitializeComponent, so it is still null while the XAML is being built.
        /// </summary>
        private CommonSettingViewModel _commonSetting;

        public UserControlMeasSettingInfo()
        {
            InitializeComponent();
            _commonSetting = CommonSettingViewModel.Instance;
            // Bindings in the XAML resolve against the singleton, so every instance of this
            // control reflects the same settings state.
            this.DataContext = _commonSetting;
        }

        /// <summary>
        /// Subscribers receive this control as sender and the original click arguments, which the
        /// protected handlers have already marked handled.
        /// </summary>
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);
        /// <summary>
        /// Raised only after the password check passes or is not required; initialisation also
        /// waits for its confirmation dialog to return true.
        /// </summary>
        public event ClickEventHandler OnEditSettingInfoButtonClick;
        public event ClickEventHandler OnInitializeSettingInfoButtonClick;
        public event ClickEventHandler OnLoadMeasurementSettingButtonClick;

        // モード切替ボタン押下
        private void ShowEditSettingInfo_Click(object sender, RoutedEventArgs e)
        {
            // The main window serves only as owner of the modal dialogs, keeping them above it.
            MainWindow mainForm = Application.Current.MainWindow as MainWindow;

            // (データ表示中は切り替え不可)
            if (_commonSetting.CurrentLSMVM.Measurement.ListLines.Count > 0)
            {
                // Mode switching is refused while any measurement lines exist: the two message
                // resources are joined with a newline and shown in an OK dialog, and the handler
                // returns before any password prompt or event.
                var heading = (string)Application.Current.FindResource("CRDKS_Confirmation");
                var message = (string)Application.Current.FindResource("CRDKS_MeasDataExistMessage1")
                    + '\n' + (string)Application.Current.FindResource("CRDKS_MeasDataExistMessage2");
                var okText = (string)Application.Current.FindResource("CRDKS_OK");
                var iconVisibility = false;

                var dlg = new MessageDlgNoneIcon(heading, message, okText, "", iconVisibility);
                dlg.Owner = mainForm;
                dlg.ShowDialog();

                return;
            }

            // The loop repeats until a password matches; the only other exit is cancelling the
            // password dialog.
            bool isPasswordOK = false;

            while (!isPasswordOK)
            {
                // A prompt is needed only when both security and lock are on; otherwise the check
                // passes on the first iteration with no dialog at all.
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn &&
                    _commonSetting.LockEnable.Value == enumLock.LockOn)
                {
                    InputPasswordDlg dlg = new InputPasswordDlg();
                    dlg.Owner = mainForm;

                    var result = dlg.ShowDialog();
                    // ShowDialog returns a nullable bool whose Value is read directly; true means
                    // the user confirmed input, false means cancel, which leaves without raising
                    // the event.
                    if (result.Value)
                    {
                        // Exact, case-sensitive ordinal comparison of the entered text with the
                        // stored runtime password.
                        isPasswordOK = dlg.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    isPasswordOK = true;
                }

                if (isPasswordOK)
                {
                    // Marking the click handled stops the routed event from bubbling further, and
                    // subscribers receive the same arguments.
                    e.Handled = true;
                    if (OnEditSettingInfoButtonClick != null)
                    {
                        OnEditSettingInfoButtonClick(this, e);
                    }
                }
                else
                {
                    // パスワード入力エラー
                    var heading = (string)Application.Current.FindResource("CRDKS_InputPassword");
                    // After a mismatch this message is shown and the loop runs again, reopening
                    // the password dialog.
                    var message = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                    var okText = (string)Application.Current.FindResource("CRDKS_OK");
                    var iconVisibility = false;

                    var dlg = new MessageDlgNoneIcon(heading, message, okText, "", iconVisibility);
                    dlg.Owner = mainForm;
                    dlg.ShowDialog();
                }
            }
        }
        
        // ラベル名改名ボタン押下
        private void EditLabelNameButton_Click(object sender, RoutedEventArgs e)
        {
            EditLabelNameDlg dlg = new EditLabelNameDlg(true);
            MainWindow mainForm = Application.Current.MainWindow as MainWindow;
            dlg.Owner = mainForm;

            // The dialog starts with the current label; only on confirmation does its edited text
            // replace it.
            dlg.EditedLabel = _commonSetting.CurrentLSMVM.LSMLabel.Value;

            var result = dlg.ShowDialog();
            if (result.Value)
            {
                // The edited flag is set before the label value changes, so anything reacting to
                // the label change already sees the flag as true.
                _commonSetting.CurrentLSMVM.LSMLabelEdited.Value = true;
                _commonSetting.CurrentLSMVM.LSMLabel.Value = dlg.EditedLabel;

                // Calculation arguments are rebuilt only when calculation is enabled; otherwise
                // the new label is stored without that update.
                if (_commonSetting.Calculation.Enabled.Value)
                {
                    _commonSetting.Calculation.UpdateCalcArguments_Command.Execute();
                }
            }
        }

        // 測定情報初期化ボタン押下
        private void InitMeasSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Same password loop as mode switching, but passing it opens a confirmation dialog
            // instead of raising the event directly.
            bool isPasswordOK = false;
            MainWindow mainForm = Application.Current.MainWindow as MainWindow;

            while (!isPasswordOK)
            {
                // パスワード入力
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn &&
                    _commonSetting.LockEnable.Value == enumLock.LockOn)
                {
                    InputPasswordDlg dlg = new InputPasswordDlg();
                    dlg.Owner = mainForm;

                    var result = dlg.ShowDialog();
                    if (result.Value)
                    {
                        isPasswordOK = dlg.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    isPasswordOK = true;
                }

                if (isPasswordOK)
                {
                    // 「測定情報初期化ダイアログ」を開く
                    var dlg = new InitMeasSettingsDlg();
                    dlg.Owner = (Window)mainForm;
                    var result = dlg.ShowDialog();

                    // The event fires only on a true result; false or null ends the handler
                    // quietly, because the password already passed and the loop exits.
                    if (result == true)
                    {
                        e.Handled = true;
                        if (OnInitializeSettingInfoButtonClick != null)
                        {
                            OnInitializeSettingInfoButtonClick(this, e);
                        }
                    }
                }
                else
                {
                    // パスワード入力エラー
                    var heading = (string)Application.Current.FindResource("CRDKS_InputPassword");
                    var message = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                    var okText = (string)Application.Current.FindResource("CRDKS_OK");
                    var iconVisibility = false;

                    var dlg = new MessageDlgNoneIcon(heading, message, okText, "", iconVisibility);
                    dlg.Owner = mainForm;
                    dlg.ShowDialog();
                }
            }
        }

        // 測定条件保存ボタン押下
        private void SaveMeasSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs no password; the file filter string is read from the application
            // resources.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = (string)Application.Current.FindResource("CRDKS_LSMSettingFileFilter");

            var result = dlg.ShowDialog();

            if (result == true)
            {
                // A false return from SaveCurrentMeasurementConfig shows an error dialog and
                // leaves the stored file name unchanged.
                if (!_commonSetting.CurrentLSMVM.SaveCurrentMeasurementConfig(dlg.FileName))
                {
                    // ファイル保存エラー
                    var heading = (string)Application.Current.FindResource("CRDKS_Error");
                    var message = (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg1")
                        + "\n" + (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg2");
                    var okText = (string)Application.Current.FindResource("CRDKS_OK");
                    var iconVisibility = false;

                    MainWindow mainForm = Application.Current.MainWindow as MainWindow;
                    MessageDlgError dlgErr = new MessageDlgError(heading, message, okText, "", iconVisibility);
                    dlgErr.Owner = mainForm;

                    dlgErr.ShowDialog();

                    return;
                }
                else
                {
                    // Only a successful save records the chosen path as the current settings file
                    // name.
                    _commonSetting.CurrentLSMVM.MeasurementSettingFileName.Value = dlg.FileName;
                }
            }
        }

        // 測定条件読み込みボタン押下
        private void LoadMeasSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Password loop identical to mode switching; success only raises the load event, and
            // this control reads no file itself.
            bool isPasswordOK = false;
            MainWindow mainForm = Application.Current.MainWindow as MainWindow;

            while (!isPasswordOK)
            {
                // パスワード入力
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn &&
                    _commonSetting.LockEnable.Value == enumLock.LockOn)
                {
                    InputPasswordDlg dlg = new InputPasswordDlg();
                    dlg.Owner = mainForm;

                    var result = dlg.ShowDialog();
                    if (result.Value)
                    {
                        isPasswordOK = dlg.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    isPasswordOK = true;
                }

                if (isPasswordOK)
                {
                    e.Handled = true;
                    if (OnLoadMeasurementSettingButtonClick != null)
                    {
                        OnLoadMeasurementSettingButtonClick(this, e);
                    }
                }
                else
                {
                    // パスワード入力エラー
                    var heading = (string)Application.Current.FindResource("CRDKS_InputPassword");
                    var message = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1");
                    var okText = (string)Application.Current.FindResource("CRDKS_OK");
                    var iconVisibility = false;

                    var dlg = new MessageDlgNoneIcon(heading, message, okText, "", iconVisibility);
                    dlg.Owner = mainForm;
                    dlg.ShowDialog();
                }
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check covers selection changes raised before the constructor assigns the
            // field, and an index of -1 (no tab selected) is never stored.
            if (_commonSetting == null || tabInfoParameterSet.SelectedIndex < 0) return;
            _commonSetting.CurrentLSMVM.TabInfoParameterSet.Value = tabInfoParameterSet.SelectedIndex;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the tab saved in the view model; if the index differs, this raises
            // SelectionChanged, which writes the same value back.
            tabInfoParameterSet.SelectedIndex = _commonSetting.CurrentLSMVM.TabInfoParameterSet.Value;
        }
    }
}
