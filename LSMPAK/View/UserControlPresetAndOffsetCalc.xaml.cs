/*
 * Runs four actions on the shared CommonSettingViewModel's Calculation object: cancelling a
 * preset, cancelling an offset, applying a preset and applying an offset. Every handler passes
 * through the same gate: when both security and lock are on, a password dialog is shown and
 * repeated until the entry matches RuntimeSecurity.Value or the user cancels; otherwise the gate
 * passes at once. After the gate, a confirmation step is shown, the matching calculation command
 * runs only if it is accepted, and a completion message follows. Every dialog is modal and owned
 * by the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlPresetAndOffsetCalc
    /// </summary>
    public partial class UserControlPresetAndOffsetCalc : UserControl
    {
        /// <summary>
        /// 共通設定VM
        /// </summary>
        private CommonSettingViewModel _commonSetting;
        /// <summary>
        /// 初期化
        /// </summary>
        public UserControlPresetAndOffsetCalc()
        {
            // Builds the buttons whose Click handlers follow.
            InitializeComponent();

            // 共通設定VMを取得
            this._commonSetting = CommonSettingViewModel.Instance;

            // Every handler reads security, lock and Calculation from this same singleton.
            this.DataContext = this._commonSetting;
        }

        /// <summary>
        /// [プリセット取消] ボタンクリックイベント
        /// 　プリセット演算無しで計算を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancePresetButton_Click(object sender, RoutedEventArgs e)
        {
            // ret drives the loop. It stays false only after a wrong password, which shows a
            // message and asks again. Once a password matches or none is needed, the loop ends
            // after a single confirmation attempt, whether or not the user confirms.
            bool ret = false;
            // Used as Owner for every dialog opened by this handler.
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // ロックOFFじゃないなら、複数回パスワード入力
            while (!ret)
            {
                // セキュリティーがONでロック中なら、入力フィールド入力
                if ((this._commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn) && (this._commonSetting.LockEnable.Value == enumLock.LockOn))
                {
                    //パスワード入力
                    InputPasswordDlg inputPasswordDlg = new InputPasswordDlg();
                    inputPasswordDlg.Owner = mainWindow;
                    // If the password dialog is cancelled or closed (ShowDialog not true), the
                    // handler returns at once, with no action and no message.
                    if (inputPasswordDlg.ShowDialog() == true)
                    {
                        // The entered password is compared with RuntimeSecurity.Value using
                        // Equals. A mismatch keeps ret false, which leads to the retry message
                        // below and another pass of the loop.
                        ret = inputPasswordDlg.InputPassword.Equals(this._commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // With security off or the lock released, no password is asked, so the loop
                    // body runs exactly once.
                    ret = true;
                }

                // Yes/No confirmation. PresetOff_Command runs, followed by its completion message,
                // only when Yes makes ShowDialog return true. Choosing No still ends the loop,
                // because ret is already true.
                if (ret)
                {
                    // 確認メッセージ
                    MessageDlgNoneIcon messageDlgNone = new MessageDlgNoneIcon(
                        (string)Application.Current.FindResource("CRDKS_Confirmation"),
                        (string)Application.Current.FindResource("CRDKS_PresetAndOffsetMsg5"),
                        (string)Application.Current.FindResource("CRDKS_YES"),
                        (string)Application.Current.FindResource("CRDKS_NO"),
                        true);
                    messageDlgNone.Owner = mainWindow;

                    // Yesが押されているか
                    if (messageDlgNone.ShowDialog() == true)
                    {
                        // [プリセット演算無し]ボタン
                        _commonSetting.Calculation.PresetOff_Command.Execute();

                        // 完了メッセージ
                        messageDlgNone = new MessageDlgNoneIcon((string)Application.Current.FindResource("CRDKS_Confirmation"),
                                                (string)Application.Current.FindResource("CRDKS_PresetAndOffsetMsg6"),
                                                (string)Application.Current.FindResource("CRDKS_OK"),
                                                "",
                                                false);
                        messageDlgNone.Owner = mainWindow;
                        messageDlgNone.ShowDialog();
                    }
                }
                else
                {
                    // 確認キャンセルメッセージ
                    MessageDlgNoneIcon messageDlg = new MessageDlgNoneIcon(
                        (string)Application.Current.FindResource("CRDKS_InputPassword"),
                        (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1"),
                        (string)Application.Current.FindResource("CRDKS_OK"),
                        "",
                        false);
                    // Reports the wrong password; the loop then opens a fresh password dialog.
                    messageDlg.Owner = mainWindow;
                    messageDlg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// [オフセット取消] ボタンクリックイベント
        /// 　オフセット演算無しで計算を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanceOffsetButton_Click(object sender, RoutedEventArgs e)
        {
            // Same gate and loop as the preset-cancel handler; only the confirmation text and the
            // command, OffsetOff_Command, differ.
            bool ret = false;
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // ロックOFFじゃないなら、複数回パスワード入力
            while (!ret)
            {
                // セキュリティーがONでロック中なら、入力フィールド入力
                if ((this._commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn) && (this._commonSetting.LockEnable.Value == enumLock.LockOn))
                {
                    //パスワード入力
                    InputPasswordDlg inputPasswordDlg = new InputPasswordDlg();
                    inputPasswordDlg.Owner = mainWindow;
                    if (inputPasswordDlg.ShowDialog() == true)
                    {
                        ret = inputPasswordDlg.InputPassword.Equals(this._commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    ret = true;
                }

                // On Yes, the offset is cleared through OffsetOff_Command and a completion message
                // is shown; on No, the handler ends with nothing done.
                if (ret)
                {
                    // 確認メッセージ
                    MessageDlgNoneIcon messageDlgNone = new MessageDlgNoneIcon(
                        (string)Application.Current.FindResource("CRDKS_Confirmation"),
                        (string)Application.Current.FindResource("CRDKS_PresetAndOffsetMsg8"),
                        (string)Application.Current.FindResource("CRDKS_YES"),
                        (string)Application.Current.FindResource("CRDKS_NO"),
                        true);
                    messageDlgNone.Owner = mainWindow;

                    // Yesが押されているか
                    if (messageDlgNone.ShowDialog() == true)
                    {
                        // [オフセット演算無し]ボタン
                        _commonSetting.Calculation.OffsetOff_Command.Execute();

                        // 完了メッセージ
                        messageDlgNone = new MessageDlgNoneIcon((string)Application.Current.FindResource("CRDKS_Confirmation"),
                                                (string)Application.Current.FindResource("CRDKS_PresetAndOffsetMsg9"),
                                                (string)Application.Current.FindResource("CRDKS_OK"),
                                                "",
                                                false);
                        messageDlgNone.Owner = mainWindow;
                        messageDlgNone.ShowDialog();
                    }
                }
                else
                {
                    // 確認キャンセルメッセージ
                    MessageDlgNoneIcon messageDlg = new MessageDlgNoneIcon(
                        (string)Application.Current.FindResource("CRDKS_InputPassword"),
                        (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1"),
                        (string)Application.Current.FindResource("CRDKS_OK"),
                        "",
                        false);
                    messageDlg.Owner = mainWindow;
                    messageDlg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// [プリセットする] ボタンクリックイベント
        /// 　プリセット演算で計算を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void SetPresetButton_Click(object sender, RoutedEventArgs e)
        {
            // Same password gate, but the confirmation step here is SetPresetCalcDlg rather than a
            // Yes/No message.
            bool ret = false;
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // ロックOFFじゃないなら、複数回パスワード入力
            while (!ret)
            {
                // セキュリティーがONでロック中なら、入力フィールド入力
                if ((this._commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn) && (this._commonSetting.LockEnable.Value == enumLock.LockOn))
                {
                    //パスワード入力
                    InputPasswordDlg inputPasswordDlg = new InputPasswordDlg();
                    inputPasswordDlg.Owner = mainWindow;
                    if (inputPasswordDlg.ShowDialog() == true)
                    {
                        ret = inputPasswordDlg.InputPassword.Equals(this._commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    ret = true;
                }

                if (ret)
                {

                    // 確認メッセージ
                    SetPresetCalcDlg calcDlg = new SetPresetCalcDlg();
                    calcDlg.Owner = mainWindow;
                    bool? result = calcDlg.ShowDialog();
                    // Only a true result starts the preset calculation. False or null ends the
                    // loop with nothing done and no message.
                    if (result == true)
                    {
                        // 処理待ちWindow(ダミー)
                        MessageDlgWait msg_dlg = new MessageDlgWait("LSMPAK", (string)Application.Current.FindResource("CRDKS_SearchLSMMsg2"));
                        // Centred on the screen instead of relative to the owner window.
                        msg_dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        // The lambda defers the PresetOn_Command_Execute call, so nothing runs
                        // until the wait dialog invokes it. Because the dialog is shown modally,
                        // the completion message below appears only after ShowDialog returns.
                        msg_dlg.FuncToAwait = () => { return _commonSetting.Calculation.PresetOn_Command_Execute(); };
                        msg_dlg.Owner = mainWindow;
                        msg_dlg.ShowDialog();

                        // 完了メッセージ
                        MessageDlgNoneIcon messageDlgNone = new MessageDlgNoneIcon((string)Application.Current.FindResource("CRDKS_Confirmation"),
                                                (string)Application.Current.FindResource("CRDKS_PresetAndOffsetMsg4"),
                                                (string)Application.Current.FindResource("CRDKS_OK"),
                                                "",
                                                false);
                        messageDlgNone.Owner = mainWindow;
                        messageDlgNone.ShowDialog();
                    }
                }
                else
                {
                    // 確認キャンセルメッセージ
                    MessageDlgNoneIcon messageDlg = new MessageDlgNoneIcon(
                        (string)Application.Current.FindResource("CRDKS_InputPassword"),
                        (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1"),
                        (string)Application.Current.FindResource("CRDKS_OK"),
                        "",
                        false);
                    messageDlg.Owner = mainWindow;
                    messageDlg.ShowDialog();
                }
            }

        }

        /// <summary>
        /// [オフセットする] ボタンクリックイベント
        /// 　オフセット演算で計算を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetOffsetButton_Click(object sender, RoutedEventArgs e)
        {
            // Same gate. After SetOffsetCalcDlg returns true, OffsetOn_Command runs directly on
            // this thread, with no wait dialog, before the completion message.
            bool ret = false;
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // ロックOFFじゃないなら、複数回パスワード入力
            while (!ret)
            {
                // セキュリティーがONでロック中なら、入力フィールド入力
                if ((this._commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn) && (this._commonSetting.LockEnable.Value == enumLock.LockOn))
                {
                    //パスワード入力
                    InputPasswordDlg inputPasswordDlg = new InputPasswordDlg();
                    inputPasswordDlg.Owner = mainWindow;
                    if (inputPasswordDlg.ShowDialog() == true)
                    {
                        ret = inputPasswordDlg.InputPassword.Equals(this._commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    ret = true;
                }

                if (ret)
                {

                    // 確認メッセージ
                    SetOffsetCalcDlg calcDlg = new SetOffsetCalcDlg();
                    calcDlg.Owner = mainWindow;
                    bool? result = calcDlg.ShowDialog();
                    if (result == true)
                    {
                        // [オフセット演算有り]ボタン
                        _commonSetting.Calculation.OffsetOn_Command.Execute();

                        // 完了メッセージ
                        MessageDlgNoneIcon msg_dlg = new MessageDlgNoneIcon((string)Application.Current.FindResource("CRDKS_Confirmation"),
                                                (string)Application.Current.FindResource("CRDKS_PresetAndOffsetMsg7"),
                                                (string)Application.Current.FindResource("CRDKS_OK"),
                                                "",
                                                false);
                        msg_dlg.Owner = mainWindow;
                        msg_dlg.ShowDialog();
                    }
                }
                else
                {
                    // 確認キャンセルメッセージ
                    MessageDlgNoneIcon messageDlg = new MessageDlgNoneIcon(
                        (string)Application.Current.FindResource("CRDKS_InputPassword"),
                        (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1"),
                        (string)Application.Current.FindResource("CRDKS_OK"),
                        "",
                        false);
                    messageDlg.Owner = mainWindow;
                    // After this message, the loop asks for the password again until it matches or
                    // the dialog is cancelled.
                    messageDlg.ShowDialog();
                }
            }
        }
    }
}
