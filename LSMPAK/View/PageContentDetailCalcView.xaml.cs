/*
 * Shows the calculation detail page: a grid whose row 0 holds a list item bound to the shared
 * Calculation settings and whose row 1 holds a tab that raises edit and load requests. Both rows
 * are rebuilt on load and after settings changes, edits and loads, and each rebuild replaces the
 * earlier controls. On their successful paths, editing and loading stop the LSM calculation, write
 * the settings to a working CalculationConfig.xml under the common documents folder, store the
 * enable flag and file name in App.AppSettings, and start calculation again. The toolbar handlers
 * go home, toggle hints, open the manual window, show version info or run the environment settings
 * dialog, which can shut the application down.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static ComLib.Commander;
using Microsoft.Win32;
	
namespace LSMPAK.View
{
	/// <summary>
	/// PageContentDetailCalcView.xaml の相互作用ロジック
	/// </summary>
	public partial class PageContentDetailCalcView : Page
	{
        /// <summary>
        /// Shared settings singleton; it is also the page's DataContext, and its Calculation object
        /// is what the list item binds to.
        /// </summary>
        private LSMPAK.ViewModels.CommonSettingViewModel _commonSetting;
        /// <summary>
        /// Connection method captured before the settings dialog opens; a different value
        /// afterwards leads to a forced shutdown.
        /// </summary>
        private ComLib.enumConnectionMethod CommunicationMethodPrev;

		public PageContentDetailCalcView()
		{
			InitializeComponent();

            _commonSetting = LSMPAK.ViewModels.CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
		}


        private void GotoHome_OnButtonClick(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
			// Navigate(0) is the same call used below to return to the home screen after a unit
			// change.
			mainWindow.Navigate(0);
        }

        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Flips the shared flag that controls hint visibility.
            _commonSetting.HelpButtonVisible = !(_commonSetting.HelpButtonVisible);
		}
		private void Manual_OnButtonClick(object sender, RoutedEventArgs e)
		{
			MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // Reuses the single manual window. IsQueryDetail false makes activation return to the
            // last viewed page, and Normal restores it if it was minimized.
            PDFView pdfView = PDFView.GetInstance();
            pdfView.Owner = mainWindow;
            pdfView.IsQueryDetail = false;
            pdfView.WindowState = WindowState.Normal;
            pdfView.Show();
        }


        private void Setting_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Captured before the dialog so a change of length unit can be detected afterwards.
            enumLengthUnit currentCommonUnit = _commonSetting.CommonUnit.Value;

            EnvironmentSettingDlg dlg = new EnvironmentSettingDlg();
			
			MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            dlg.Owner = mainWindow;
            this.CommunicationMethodPrev = this._commonSetting.ConnectionMethod.Value;

            // If the dialog is cancelled, nothing is applied.
            if(dlg.ShowDialog() == true)
            {
				// A changed connection method shows a message, then sets ForceExit and shuts the
				// application down. The return skips every later settings step.
				if (this.CommunicationMethodPrev != this._commonSetting.ConnectionMethod.Value)
                {
                    // 「情報確認」
                    string cmsg1 = (string)Application.Current.FindResource("CRDKS_Confirmation");
                    // 「接続を復帰してください。\nアプリケーションを再起動します。」、「Please restore the connection.\nApplication is restarted.」
                    string cmsg2 = (string)Application.Current.FindResource("CRDKS_ReConnectMsg") + "\n" + (string)Application.Current.FindResource("CRDKS_QueryRestartMessage2");
                    //「終了」
                    string btnRts = (string)Application.Current.FindResource("CRDKS_ExitButton");

                    bool icon = false;
                    MessageDlgNoneIcon dialog = new MessageDlgNoneIcon(cmsg1, cmsg2, btnRts, "", icon);
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dialog.ShowDialog();
                    _commonSetting.ForceExit.Value = true;
                    Application.Current.Shutdown();
                    return;
                }

                // The language is applied first, then the common settings, then both grid rows are
                // rebuilt from the updated settings.
                mainWindow.SetLanguage(_commonSetting.LanguageCulture.Value);
                mainWindow.UpdateCommonSettings();

                // 測定結果画面は登録しているLSMのデータで表示しているので、LSM数変更時も反映する
                this.UpdateDetailDeviceItemList();
                this.UpdateDetailSettingInfo();

                // After a unit change, the user is told to restart. Every registered LSM is
                // flagged with QueryResetLSM and has its measurement setting file name cleared,
                // then the app returns to the home screen.
                if (currentCommonUnit != _commonSetting.CommonUnit.Value)
                {
                    // 情報確認
                    string cmsg1 = (string)Application.Current.FindResource("CRDKS_Confirmation");
                    // 「設定を適用するには、アプリケーションを再起動してください。\n設定変更をしたLSM機は未接続状態です。」、「Please restart the application to apply the settings.\nMove any LSM you changed settings to offline status.」
                    string cmsg2 = (string)Application.Current.FindResource("CRDKS_RestartLSMMessage2");
                    // OK
                    string btnOk = (string)Application.Current.FindResource("CRDKS_OK");

                    bool icon = false;
                    MessageDlgNoneIcon dialog = new MessageDlgNoneIcon(cmsg1, cmsg2, btnOk, "", icon);
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dialog.ShowDialog();

                    //ホーム画面へ
                    foreach (ComLib.LSMclass lsm in (ComLib.LSMsManager.GetInstance()).LSMsList)
                    {
                        lsm.TheLSMModel.QueryResetLSM = true;
                        lsm.TheLSMModel.MeasurementSettingFileName = "";
                    }
                    mainWindow.Navigate(0);
                }
            }
        }

        private void Info_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Shown modally, owned by the main window.
            VersionView infoView = new VersionView();

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            infoView.Owner = mainWindow;
            infoView.ShowDialog();
        }

		/// <summary>
		/// Stops calculation, saves the current settings to the working file and opens the edit
		/// dialog. OK enables calculation from the working file. Cancel reloads the previous file.
		/// Both paths rebuild the rows and start calculation again.
		/// </summary>
		private void QueryEditCalcSetting(object sender, RoutedEventArgs e)
        {
            // 起動時のLSMの1つでカウント実行中であったら、解除しておく
            ComLib.LSMsManager.GetInstance().Calculation_Stop();

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

            // 相対パス情報
            string file_CalcPath = "";    // %CommonDocuments%\Mivorio\LSMPAK
            // Working copy path, common documents plus
            // Mivorio\LSMPAK\3.0\ProgramData\CalculationConfig.xml. If saving here fails, an error
            // is shown and the handler returns before the edit dialog, with calculation still
            // stopped and the rows not rebuilt.
            file_CalcPath = string.Format(@"{0}\{1}",
                            System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments),
                            @"Mivorio\LSMPAK\3.0\ProgramData\CalculationConfig.xml");

            //　保存フォルダをみる。
            if (this._commonSetting.SaveCalculationConfig(file_CalcPath) == false)
            {
                // エラー情報
				string cmsg1 = (string)Application.Current.FindResource("CRDKS_Error");
                // 「計算条件ファイルの保存に失敗しました。\n指定した保存先を確認してください。
                string cmsg2 = (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg1") + "\n" + (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg2");
                string btnOk = (string)Application.Current.FindResource("CRDKS_OK");

                bool icon = false;
                MessageDlgError dialog = new MessageDlgError(cmsg1, cmsg2, btnOk, "", icon);
                dialog.Owner = mainWindow;
                dialog.ShowDialog();
                // Marks the routed event as handled so it does not travel further up the tree.
                e.Handled = true;

                return;
            }


            // 算出条件ファイルの編集
            EditCalcSettingsDlg dlg = new EditCalcSettingsDlg();
            dlg.Owner = mainWindow;

            // OK means the edited settings are accepted: a completion message is shown, then
            // calculation is switched on.
            if (dlg.ShowDialog() == true)
            {
                // 算出条件ファイルの選択が完了しました。以降の測定結果に計算結果が反映されます。
                // 算出条件ファイルの適用を「オン」にします。
                MessageDlgCompleteCalcSetting dialog2 = new MessageDlgCompleteCalcSetting();
                dialog2.Owner = mainWindow;
                dialog2.ShowDialog();

                // 算出条件ファイル名の設定
                this._commonSetting.Calculation.Enabled.Value = true;
                // An empty file name means the working file is the source. The cancel branch
                // relies on this to choose which file to reload.
                this._commonSetting.CalcSettingFilename.Value = "";

                file_CalcPath = string.Format(@"{0}\{1}",
                                System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments),
                                @"Mivorio\LSMPAK\3.0\ProgramData\CalculationConfig.xml");

                // 計算条件ファイルの保存はここにやってくるまでにしているので、エラーはない。
				this._commonSetting.SaveCalculationConfig(file_CalcPath);

                // Stores the enable flag and file name in the application settings.
                App.AppSettings.UseCaluculation = _commonSetting.Calculation.Enabled.Value;
                App.AppSettings.CalcSettingfilename = _commonSetting.CalcSettingFilename.Value;

            }
            else
            {
                // 計算条件ファイルの復帰か？
                if (this._commonSetting.CalcSettingFilename.Value == "")
                {
                    // On cancel, the file to reload is the stored name or, when that is empty, the
                    // working file. If the file is missing or fails to load, the name is cleared
                    // and no settings are reloaded.
                    file_CalcPath = string.Format(@"{0}\{1}",
                                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments),
                                    @"Mivorio\LSMPAK\3.0\ProgramData\CalculationConfig.xml");
                }
                else
                {
                    file_CalcPath = this._commonSetting.CalcSettingFilename.Value;
                }

                if (System.IO.File.Exists(file_CalcPath))
                {
                    if (!this._commonSetting.LoadCalculationConfig2(file_CalcPath))
                    {
                        file_CalcPath = "";
                        this._commonSetting.CalcSettingFilename.Value = "";
                    }
                }
                else
                {
                    file_CalcPath = "";
                    this._commonSetting.CalcSettingFilename.Value = "";
                }
            }

 

			// Load完了
            // ListItemをリロードする
            // Both calls replace the controls in the grid (see UpdateDetailDeviceItemList).
            this.UpdateDetailDeviceItemList();
            this.UpdateDetailSettingInfo();

            // Puts the rebuilt grid inside the border on the page.
            spDetailCalcBorder.Child = gridDetailCalc;


            //　算出条件を初期化算出開始
            ComLib.LSMsManager.GetInstance().Calculation_Start();

        }


        /// <summary>
        /// Loops until the password check passes. The password is asked only when security and lock
        /// are both on; a wrong entry shows a message and asks again, and cancelling leaves without
        /// changes. A chosen file is loaded with calculation stopped around the load. On success,
        /// calculation is enabled, the file name is kept and a working copy is saved. Failure shows
        /// an error and returns without rebuilding the rows.
        /// </summary>
        private void QueryLoadCalcSetting(object sender, RoutedEventArgs e)
		{
            bool isPasswordOk = false;
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            bool errordirectory = false;

            while(!isPasswordOk)
            {
                //　パスワード保護確認
                if (_commonSetting.SecurityEnable.Value == enumSecurity.SecurityOn
                && _commonSetting.LockEnable.Value == enumLock.LockOn)
                {
                    // パスワード入力

                    InputPasswordDlg inputPasswordDlg = new InputPasswordDlg();

                    //　親ウィンドウにMainWindowを指定
                    inputPasswordDlg.Owner = mainWindow;
                    bool? bRet = inputPasswordDlg.ShowDialog();
                    if (bRet == true)
                    {
                        // string.Equals compares ordinally, so the entered password must match
                        // RuntimeSecurity exactly, including case.
                        isPasswordOk = inputPasswordDlg.InputPassword.Equals(_commonSetting.RuntimeSecurity.Value);
                    }
                    else
                    {
                        // Cancelling the password prompt leaves settings, calculation and rows
                        // unchanged.
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Without security and lock both on, no password is asked.
                    isPasswordOk = true;
                }

                // 一度キャンセルして、再度データ編集シートの設定を実行してきた場合、
                // Loadは走っていないので、直前の、データ編集シートで作成した算出条件ファイルは読み込まれない。

                // 算出条件ファイルの読み込み
                if (isPasswordOk)
                {
                    // 算出条件ファイルの選択
                    OpenFileDialog fileDialog = new OpenFileDialog();
                    // The filter string comes from application resources, so it follows the UI
                    // language.
                    fileDialog.Filter = (string)Application.Current.FindResource("CRDKS_CalcSettingFileFilter"); //"xmlファイル|*.xml|すべてのファイル|*.*"

                    // Cancelling the file dialog still ends the loop, because the password check
                    // has passed, and the rows are rebuilt without loading anything.
                    if (fileDialog.ShowDialog() == true)
                    {
                        //算出を止める

                        ComLib.LSMsManager.GetInstance().Calculation_Stop();

                        if (this._commonSetting.LoadCalculationConfig2(fileDialog.FileName))
                        {
                            // normal
                            this._commonSetting.Calculation.Enabled.Value = true;
                            // The user's chosen file is remembered, and a working copy is also
                            // written to the common documents path.
                            this._commonSetting.CalcSettingFilename.Value = fileDialog.FileName;

                            // 「CommonDocuments」フォルダのワーキングファイルに保存
                            string file_CalcPath = string.Format(@"{0}\{1}",
                                                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments),
                                                    @"Mivorio\LSMPAK\3.0\ProgramData\CalculationConfig.xml");

                            // 計算条件ファイルの保存はここにやってくるまでにしているので、エラーはない。
                            this._commonSetting.SaveCalculationConfig(file_CalcPath);

                            App.AppSettings.UseCaluculation = this._commonSetting.Calculation.Enabled.Value;
                            App.AppSettings.CalcSettingfilename = this._commonSetting.CalcSettingFilename.Value;
                        }
                        else
                        {
                            // calulate error
                            errordirectory = true;
                        }

                        // 再開
                        ComLib.LSMsManager.GetInstance().Calculation_Start();

                    }

                    // On a load failure the handler returns after the error message without
                    // rebuilding the rows; calculation has already been restarted above.
                    if (errordirectory)
                    {
                        // エラー情報
						string cmsg1 = (string)Application.Current.FindResource("CRDKS_Error");
						// 「計算条件ファイルの読み込みに失敗しました。\n読み込んだ計算条件ファイルが存在しないか
                        // または計算処理中に指定したＬＳＭが未接続になって正しく読み込めません。
                        string cmsg2 = (string)Application.Current.FindResource("CRDKS_ErrorLoadCalcFileMsg1") + "\n" + (string)Application.Current.FindResource("CRDKS_ErrorLoadCalcFileMsg2");
                        string btnOk = (string)Application.Current.FindResource("CRDKS_OK"); 

                        bool icon = false;
                        MessageDlgError dialog = new MessageDlgError(cmsg1, cmsg2, btnOk, "", icon);
                        dialog.Owner = mainWindow;
                        dialog.ShowDialog();
                        e.Handled = true;
                        return;


                    }

                }
                else
                {
                    // ダイアログ
                    string cmsg1 = (string)Application.Current.FindResource("CRDKS_InputPassword");	// パスワードを入力し
                    string cmsg2 = (string)Application.Current.FindResource("CRDKS_InputPasswordMsg1"); // 「正しいパスワードを入力してください
                    string btnOk = (string)Application.Current.FindResource("CRDKS_OK");

                    bool icon = false;
                    // After this message the loop goes back and asks for the password again.
                    MessageDlgNoneIcon dialog = new MessageDlgNoneIcon(cmsg1, cmsg2, btnOk, "", icon);
                    dialog.Owner = mainWindow;
                    dialog.ShowDialog();

                }
            }

			// Load完了
            // ListItemをリロードする
            this.UpdateDetailDeviceItemList();
            // Reached only after a passed check where the file dialog was cancelled or the load
            // succeeded.
            this.UpdateDetailSettingInfo();

            spDetailCalcBorder.Child = gridDetailCalc;

        }


        private void DetailCalcFrame_Loaded(object sender, RoutedEventArgs e)
        {
  

            // ListItemをリロードする
            this.UpdateDetailDeviceItemList();
            // Builds both grid rows when the page first loads.
            this.UpdateDetailSettingInfo();

            spDetailCalcBorder.Child = gridDetailCalc;

        }

        /// <summary>
        /// Adds the calculation list item to row 0, bound to the shared Calculation settings.
        /// The earlier list item is removed first, so only one stays in the row.
        /// </summary>
        private void UpdateDetailDeviceItemList()
        {
            // ToList takes a snapshot, because removing items from Children while enumerating it
            // would invalidate the enumeration.
            foreach (var oldItem in this.gridDetailCalc.Children.OfType<LSMPAK.Component.List.ListItemDetailModeCalc>().ToList())
            {
                this.gridDetailCalc.Children.Remove(oldItem);
            }

            // TryFindResource returns null if the key is missing, and the item then keeps its
            // default style.
            Style itemBorderStyle = (Style)this.TryFindResource("LsmDetailListItem");

            LSMPAK.Component.List.ListItemDetailModeCalc listItemDetailModeCalc = new LSMPAK.Component.List.ListItemDetailModeCalc();

            listItemDetailModeCalc.Style = itemBorderStyle;
            // バインドする設定値はInstance化したものを渡す
            listItemDetailModeCalc.DataContext = this._commonSetting.Calculation;
            listItemDetailModeCalc.UpdateChildListConrol();

            String name = string.Empty;
            name = "Calc";
            listItemDetailModeCalc.Name = name;

            // The list item always goes in row 0, above the tab in row 1.
            Grid.SetRow(listItemDetailModeCalc, 0);
            this.gridDetailCalc.Children.Add(listItemDetailModeCalc);


        }
		
        /// <summary>
        /// Adds the tab to row 1 and routes its edit and load requests to this page's handlers.
        /// Each call replaces the earlier tab and its subscriptions with a new tab.
        /// </summary>
        private void UpdateDetailSettingInfo()
        {
            foreach (var oldTab in this.gridDetailCalc.Children.OfType<UserControlDetailCalcTab>().ToList())
            {
                // Unsubscribes before removal so the discarded tab can no longer call this page's
                // handlers.
                oldTab.OnQueryEditCalcSetting -= QueryEditCalcSetting;
                oldTab.OnQueryLoadCalcSetting -= QueryLoadCalcSetting;
                this.gridDetailCalc.Children.Remove(oldTab);
            }

            UserControlDetailCalcTab userControlDetailCalcTab = new UserControlDetailCalcTab();
            userControlDetailCalcTab.OnQueryEditCalcSetting += QueryEditCalcSetting;
            userControlDetailCalcTab.OnQueryLoadCalcSetting += QueryLoadCalcSetting;

            // The tab always goes in row 1, below the list item.
            Grid.SetRow(userControlDetailCalcTab, 1);
            this.gridDetailCalc.Children.Add(userControlDetailCalcTab);
        }

        
    }
}
