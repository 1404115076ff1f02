/*
 * Panel buttons for clearing the calculation calibration and for starting point 1 or point 2
 * calibration, bound to the shared CommonSettingViewModel. Each of the three handlers uses the
 * same guard loop. When both security and lock are on, it asks for a password through
 * InputPasswordDlg and compares it with RuntimeSecurity. A wrong password shows an error and asks
 * again, and cancelling the prompt leaves the handler with nothing changed. Once the password
 * passes, or when none is required, the clear handler asks for Yes/No confirmation before running
 * ClearCAL_Command. The point handlers open CalibrationP1CalcDlg or CalibrationP2CalcDlg and
 * report completion when that dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

using LSMPAK.Model;
using LSMPAK.ViewModels;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlCalibrationCalc.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControlCalibrationCalc : UserControl
    {
        private CommonSettingViewModel _commonSetting;

        public UserControlCalibrationCalc()
        {
            InitializeComponent();

            //CommonSettingの取得(singleton)
            this._commonSetting = CommonSettingViewModel.Instance;
            //DataContext設定(Binding先)
            this.DataContext = this._commonSetting;

        }


        /// <summary>
        /// 演算キャリブレーション解除ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnCalibrationButton_Click(object sender, RoutedEventArgs e)
        {
            // Stays false until a password matches or no password is needed; the while loop below
            // runs until then, so a wrong entry leads back to the prompt.
            bool _isPasswordOk = false;
            // Main window used as Owner for every dialog opened here, so they stay on top of it
            // and are modal to it.
            MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;

            while (!_isPasswordOk)
            {
                //パスワードチェック
                if (this._commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn && this._commonSetting.LockEnable.Value == enumLock.LockOn)
                {
                    //パスワードが設定されている場合
                    InputPasswordDlg dlg = new InputPasswordDlg();
                    dlg.Owner = window as Window;

                    // The entry must equal RuntimeSecurity.Value exactly, using a case-sensitive
                    // ordinal string comparison. Cancelling the prompt returns at once without any
                    // confirmation or change.
                    if (dlg.ShowDialog().Value)
                    {
                        //PWチェック
                        _isPasswordOk = dlg.InputPassword.Equals(this._commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    //パスワードが設定されていない場合
                    _isPasswordOk = true;
                }

                // Once the password passes, the loop condition is false, so this block runs once
                // and the handler ends after it whether or not the user confirms.
                if (_isPasswordOk)
                {
                    //OKの場合
                    //メッセージボックス表示
                    String title = (String)App.Current.FindResource("CRDKS_Confirmation");
                    String msg = (String)App.Current.FindResource("CRDKS_CalibrationMsg10");
                    String button1 = (String)App.Current.FindResource("CRDKS_YES");
                    String button2 = (String)App.Current.FindResource("CRDKS_NO");
                    //ダイアログ表示
                    bool? dlgResult = new MessageDlgNoneIcon(title, msg, button1, button2, true) { Owner = window as Window }.ShowDialog();
                    //結果チェック
                    String msg2 = "";
                    String button = (String)App.Current.FindResource("CRDKS_OK");
                    bool isTimeout = false;

                    // Only a true result from the Yes/No dialog runs ClearCAL_Command and shows
                    // the completion message. A false or null result leaves calibration as it is
                    // and shows nothing more.
                    if (dlgResult.HasValue && dlgResult.GetValueOrDefault())
                    {
                        //calibration解除
                        this._commonSetting.Calculation.ClearCAL_Command.Execute();

                        //正常終了メッセージ
                        String title2 = (String)App.Current.FindResource("CRDKS_Confirmation");
                        msg2 = (String)App.Current.FindResource("CRDKS_CalibrationMsg11");
                        new MessageDlgNoneIcon(title2, msg2, button, "", isTimeout) { Owner = window as Window }.ShowDialog();
                    }
                }
                else
                {
                    //NGの場合
                    // パスワード入力　エラー⇒ダイアログ出力して処理抜け 
                    String title1 = (String)App.Current.FindResource("CRDKS_InputPassword");
                    String msg1 = (String)App.Current.FindResource("CRDKS_InputPasswordMsg1");
                    String button1 = (String)App.Current.FindResource("CRDKS_OK");
                    bool isTimeout = false;

                    // After this error the loop goes round and opens the password prompt again,
                    // until the right password is entered or the prompt is cancelled.
                    new MessageDlgNoneIcon(title1, msg1, button1, "", isTimeout) { Owner = window as Window }.ShowDialog();
                }                    
            }
        }

        /// <summary>
        /// 演算キャリブレーション押下ボタン(Point1)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CalibrationP1Button_Click(object sender, RoutedEventArgs e)
        {
            // Same password loop as the clear handler. Here the accepted path opens
            // CalibrationP1CalcDlg, and this handler writes nothing itself; it only shows a
            // message when that dialog returns true.
            bool _isPasswordOk = false;
            MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;

            while (!_isPasswordOk)
            {
                //パスワードチェック
                if (this._commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn && this._commonSetting.LockEnable.Value == enumLock.LockOn)
                {
                    //パスワードが設定されている場合
                    InputPasswordDlg dlg = new InputPasswordDlg();
                    dlg.Owner = window as Window;

                    if (dlg.ShowDialog().Value)
                    {
                        _isPasswordOk = dlg.InputPassword.Equals(this._commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    //パスワードが設定されていない場合
                    _isPasswordOk = true;
                }

                if (_isPasswordOk)
                {
                    //OKの場合
                    //画面生成
                    CalibrationP1CalcDlg dlg = new CalibrationP1CalcDlg();
                    // A false result from the point 1 dialog ends the handler silently, because
                    // the password already passed and the loop does not repeat.
                    dlg.Owner = window as Window;

                    //計測値のキャリブレーション
                    if (dlg.ShowDialog().Value)
                    {
                        //OKの場合
                        //メッセージボックス表示
                        String title = (String)App.Current.FindResource("CRDKS_Confirmation");
                        // Same completion message resource as the point 2 handler.
                        String msg = (String)App.Current.FindResource("CRDKS_CalibrationMsg9");
                        String button = (String)App.Current.FindResource("CRDKS_OK");
                        bool isTimeout = false;

                        //ダイアログ表示
                        new MessageDlgNoneIcon(title, msg, button, "", isTimeout) { Owner = window as Window }.ShowDialog();
                    }
                }
                else
                {
                    //NGの場合
                    // パスワード入力　エラー⇒ダイアログ出力して処理抜け 
                    String title = (String)App.Current.FindResource("CRDKS_InputPassword");
                    String msg = (String)App.Current.FindResource("CRDKS_InputPasswordMsg1");
                    String button = (String)App.Current.FindResource("CRDKS_OK");
                    bool isTimeout = false;

                    // The loop then prompts for the password again.
                    new MessageDlgNoneIcon(title, msg, button, "", isTimeout) { Owner = window as Window }.ShowDialog();
                }
            }
        }

        /// <summary>
        /// 演算キャリブレーション押下ボタン(Point2)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CalibrationP2Button_Click(object sender, RoutedEventArgs e)
        {
            // Identical flow to the point 1 handler, but it opens CalibrationP2CalcDlg instead.
            bool _isPasswordOk = false;
            MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;

            while (!_isPasswordOk)
            {
                //パスワードチェック
                if (this._commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn && this._commonSetting.LockEnable.Value == enumLock.LockOn)
                {
                    //パスワードが設定されている場合
                    InputPasswordDlg dlg = new InputPasswordDlg();
                    dlg.Owner = window as Window;

                    if (dlg.ShowDialog().Value)
                    {
                        _isPasswordOk = dlg.InputPassword.Equals(this._commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    //パスワードが設定されていない場合
                    _isPasswordOk = true;
                }

                if (_isPasswordOk)
                {
                    //OKの場合
                    //画面生成
                    CalibrationP2CalcDlg dlg = new CalibrationP2CalcDlg();
                    // If the point 2 dialog returns false, the handler ends without a message.
                    dlg.Owner = window as Window;

                    //計測値のキャリブレーション
                    if (dlg.ShowDialog().Value)
                    {
                        //OKの場合
                        //メッセージボックス表示
                        String title = (String)App.Current.FindResource("CRDKS_Confirmation");
                        String msg = (String)App.Current.FindResource("CRDKS_CalibrationMsg9");
                        String button = (String)App.Current.FindResource("CRDKS_OK");
                        bool isTimeout = false;

                        //ダイアログ表示
                        new MessageDlgNoneIcon(title, msg, button, "", isTimeout) { Owner = window }.ShowDialog();
                    }
                }
                else
                {
                    //NGの場合
                    // パスワード入力　エラー⇒ダイアログ出力して処理抜け 
                    String title = (String)App.Current.FindResource("CRDKS_InputPassword");
                    String msg = (String)App.Current.FindResource("CRDKS_InputPasswordMsg1");
                    String button = (String)App.Current.FindResource("CRDKS_OK");
                    bool isTimeout = false;

                    // Wrong password: after this message the loop asks for the password again.
                    new MessageDlgNoneIcon(title, msg, button, "", isTimeout) { Owner = window as Window }.ShowDialog();
                }
            }
        }



    }
}
