/*
 * Code-behind for the home page: it fills a stack panel with one list item per device and, when
 * calculation is enabled, one calculation item, and it handles the page's buttons. Shared state
 * lives in the settings view model singleton, which is also the DataContext, and in the device
 * manager's LSMsList. Handlers change those and then call UpdateListItems to rebuild the list from
 * scratch. On load the page decides whether calculation is allowed, reloads a saved calculation
 * config and runs queued device resets or reboots. Button handlers open dialogs that can stop and
 * restart calculation, reset devices or shut the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;
using System.Net;
using Microsoft.Win32;

using LSMPAK.View;
using LSMPAK.Component.List;
using LSMPAK.Model;


using System.Collections.Concurrent;
using System.Windows.Threading;
using LSMPAK.ViewModels;
using ComLib;
using System.Windows.Markup;

namespace LSMPAK.View
{
    /// <summary>
    /// PageContentHomeView.xaml の相互作用ロジック
    /// </summary>
    public partial class PageContentHomeView : Page
    {
        /// <summary>
        /// IP addresses of the devices in list order, with null ones left out.
        /// UpdateMeasurementItemList refills it and CheckDuplicateDeviceItemList reads it, so it is
        /// only current right after a list rebuild.
        /// </summary>
        private List<IPAddress> IPAddressList = new List<IPAddress>();
        /// <summary>
        /// Cached reference to CommonSettingViewModel.Instance, also set as the page's DataContext,
        /// so XAML bindings and this code work on one object.
        /// </summary>
        private CommonSettingViewModel _commonSetting = null;
        /// <summary>
        /// Connection method captured just before the settings dialog opens, then compared
        /// afterwards to detect a change that ends the application.
        /// </summary>
        private enumConnectionMethod CommunicationMethodPrev;
        public Action<object, object> Closing { get; private set; }
        public PageContentHomeView()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
        }

        // メインページ表示のタイミングで実行します
        private async void MeasurementListFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // The device count decides whether calculation is available. With 0 devices the user
            // is offered settings and then a shutdown. With 1 device calculation is allowed only
            // if that device's model reports TwoItems. With 2 or more it is always allowed. The
            // count is also published through ConnectedDevicesCount.
            var deviceCount = LSMsManager.GetInstance().LSMsList.Count;
            _commonSetting.ConnectedDevicesCount = deviceCount;

            if(deviceCount == 0)
            {
                // A true result from the error dialog forces exit: ForceExit is raised, the
                // settings dialog and the shutdown message are shown, then Shutdown is called. If
                // the dialog returns false, loading goes on with an empty device list.
                if(ShowConnectedDevicesError())
                {
                    _commonSetting.ForceExit.Value = true;
                    ShowSettingDlg();
                    ShowShutdownMessage();
                    Application.Current.Shutdown();
                    // Return so nothing below runs against zero devices while the application
                    // shuts down.
                    return;
                }
            }
            else if (deviceCount == 1)
            {
                // LSMが1台なので演算出来ない。
                _commonSetting.IsEnabledCalc = false;
                foreach (var lsm in LSMsManager.GetInstance().LSMsList)
                {
                    if (lsm.TheLSMModel.TwoItems)
                    {
                        // 2次元測定機なので演算ボタンを有効化
                        _commonSetting.IsEnabledCalc = true;
                        break;
                    }
                }
            }
            else if (deviceCount > 1)
            {
                // LSMが複数台接続されているので、演算を有効化しておきます。
                _commonSetting.IsEnabledCalc = true;

                // If any device's label was edited, all devices are refreshed with one UpdateLSMs
                // call, and the edited flag on the current device view model is cleared. For
                // example, three devices with only the second one edited still give a single
                // UpdateLSMs call.
                var updlsmlabel = false;

                foreach (var lsm in LSMsManager.GetInstance().LSMsList)
                {
                    if (lsm.TheLSMModel.LSMLabelEdited)
                    {
                        // ユーザが lsmlabel を編集した場合はlsmlabel を背景に反映させる。
                        updlsmlabel = true;
                        break;
                    }
                }
                if (updlsmlabel)
                {
                    LSMsManager.GetInstance().UpdateLSMs();
                    _commonSetting.CurrentLSMVM.LSMLabelEdited.Value = false;
                }
            }

            if (_commonSetting.UseCaluculation.Value) // 設定ファイルが指定されている場合は演算設定を再接続してるLSMで更新する
            {
                var filePath = "";
                // Fixed config path built from the CommonDocuments folder plus a relative subpath.
                // Calculation_OnButtonClick builds the same path, so both places read and write
                // one file.
                filePath = String.Format(@"{0}\{1}", System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Mivorio\\LSMPAK\\3.0\\ProgramData\\CalculationConfig.xml");
                // The recorded file name is cleared, so the loaded settings are tied to the fixed
                // path and not to a user-picked file. A failed load also leaves it empty.
                _commonSetting.CalcSettingFilename.Value = "";
                
                if (File.Exists(filePath))
                {
                    if (!_commonSetting.LoadCalculationConfig2(filePath))
                    {
                        _commonSetting.CalcSettingFilename.Value = "";
                    }
                    // Calculation is started whenever the file exists, even if
                    // LoadCalculationConfig2 returned false.
                    ComLib.LSMsManager.GetInstance().Calculation_Start();
                }
                else
                {
                    _commonSetting.CalcSettingFilename.Value = "";
                }
                // Cleared so that later Loaded events skip this reload unless something sets
                // UseCaluculation back to true. Loaded fires each time the page is shown again.
                _commonSetting.UseCaluculation.Value = false;
            }

            // With calculation disabled, both the full and the current target item sets are
            // rebuilt. With it enabled, only the current set is rebuilt and the full set is left
            // as is.
            if (!_commonSetting.Calculation.Enabled.Value)
            {
                _commonSetting.Calculation.ClearTagertMeasurementItems_Command.Execute();
                _commonSetting.Calculation.MakeTagertMeasurementItems_Command.Execute();
            }
            _commonSetting.Calculation.ClearTagertMeasurementItemsCurrent_Command.Execute();
            _commonSetting.Calculation.MakeTagertMeasurementItemsCurrent_Command.Execute();

            App.AppSettings.DecimalDigit = _commonSetting.DecimalDigit.Value;  // app.configを使用して測定値の小数点以下桁数を保持する
            // First rebuild of the list. It also resets the counters and runs the duplicate IP
            // check before any reset starts.
            UpdateListItems();

            // 測定機がリセット中 or 再起動中の場合はリセットする
            var tasksLSMResetAll = new List<Task>();
            foreach (var lsm in LSMsManager.GetInstance().LSMsList)
            {
                // LSMリセット
                if (lsm.TheLSMModel.QueryResetLSM)
                {
                    // Displayed values, polling, history and statistics are cleared before the
                    // reset starts, so the list does not keep showing data from before it.
                    lsm.TheLSMModel.LSMMeasurementModel.CurrentAValue = "";
                    lsm.TheLSMModel.LSMMeasurementModel.CurrentBValue = "";
                    lsm.TheLSMModel.LSMMeasurementModel.StopPolling();
                    lsm.TheLSMModel.LSMMeasurementModel.ClearMeasurementHistory();
                    lsm.TheLSMModel.LSMMeasurementModel.ClearStatisticsData();

                    // The flag is cleared before ResetLSM is started, so a later Loaded event does
                    // not queue the same reset again.
                    lsm.TheLSMModel.QueryResetLSM = false;
                    var task = lsm.TheLSMModel.ResetLSM(ComLib.Commander.enumResetOption.System);
                    tasksLSMResetAll.Add(task);
                }

                // LSM再起動
                if (lsm.TheLSMModel.QueryReboot)
                {
                    // A reboot also clears TwoItems and the labels of 20 parameter sets.
                    // ParameterSets must hold at least 20 entries, or the indexing throws.
                    lsm.TheLSMModel.TwoItems = false;
                    lsm.TheLSMModel.LSMMeasurementModel.CurrentAValue = "";
                    lsm.TheLSMModel.LSMMeasurementModel.CurrentBValue = "";
                    lsm.TheLSMModel.LSMMeasurementModel.StopPolling();
                    lsm.TheLSMModel.LSMMeasurementModel.ClearMeasurementHistory();
                    lsm.TheLSMModel.LSMMeasurementModel.ClearStatisticsData();

                    for (int i = 0; i < 20; i++)
                        lsm.TheLSMModel.ParameterSets[i].ParameterSetLabel = "";
                    
                    // Cleared before InitializeLSM starts, for the same reason as QueryResetLSM
                    // above. A reboot uses InitializeLSM rather than ResetLSM.
                    lsm.TheLSMModel.QueryReboot = false;
                    var task = lsm.TheLSMModel.InitializeLSM();
                    tasksLSMResetAll.Add(task);
                }
            }

            // The second rebuild is skipped when nothing was queued. If any task faults, await
            // rethrows and the rebuild does not run. Because the handler is async void, the
            // exception goes to the dispatcher.
            if (tasksLSMResetAll.Count > 0)
            {
                await Task.WhenAll(tasksLSMResetAll);
                UpdateListItems();
            }
        }

        // 演算リストを作成・更新する
        private void UpdateCalculationItemList()
        {
            // Builds the single calculation item inside the named border spListBorder and appends
            // that border to spListItems. lsmNo is always 1 here, so the item name is always
            // No1_Calc.
            var lsmNo = 0;
            var lsmName = string.Empty;

            // TryFindResource searches from the border's resources upward. If the style is missing
            // it returns null and the item keeps its default style.
            var LsmGrupBorder = (Style)spListBorder.TryFindResource("LsmGroupBorder");

            var item = new ListItemHomeModeCalc();
            item.Style = LsmGrupBorder;
            item.DataContext = _commonSetting.Calculation;
            item.UpdateChildListConrol();
            lsmName = "Calc";

            lsmNo++;
            lsmName = String.Format("No{0}_{1}", lsmNo, lsmName);
            item.OnQueryGoHomeView += ListItemHomeMode_OnQueryGoHomeView;
            item.Name = lsmName;

            // The same border instance is reused on every rebuild. It can be added to spListItems
            // again only because UpdateListItems clears the panel first, since a WPF element may
            // have just one logical parent.
            this.spListBorder.Child = item;
            spListItems.Children.Add(spListBorder);
        }

        // 測定機リストを作成・更新する
        private void UpdateMeasurementItemList()
        {
            // Adds one item per entry in LSMsList, in list order, and collects the devices' IP
            // addresses.
            var LsmListItemStyle = (Style)spListItems.TryFindResource("LsmListItem");

            var ItemNo = 0;
            // Local helper that picks ListItemHomeModeDeviceEthernet when the model reports
            // NetIFisConnected and ListItemHomeModeDevice otherwise. Both kinds get a new
            // ViewModel, a 1-based ItemNo counted across both kinds, and a name built from the
            // device ID.
            void AddItem(LSMclass LSMobj)
            {
                if(LSMobj.TheLSMModel.NetIFisConnected)
                {
                    var itemEthernet = new ListItemHomeModeDeviceEthernet();
                    itemEthernet.Style = LsmListItemStyle;

                    itemEthernet.DataContext = new ViewModel(LSMobj, itemEthernet);
                    itemEthernet.UpdateChildListConrol();

                    // Element names may not contain & or -, so those characters are replaced. For
                    // example, ID AB&C-1 with ItemNo 2 gives No2_AB_Amp_C_1.
                    var lsmName = LSMobj.ID;
                    lsmName = lsmName.Replace("&", "_Amp_");
                    lsmName = lsmName.Replace("-", "_");
                    ItemNo++;

                    (itemEthernet.DataContext as ViewModel).LSMItemNo.Value = ItemNo;

                    lsmName = String.Format("No{0}_{1}", ItemNo, lsmName);
                    itemEthernet.OnQueryGoHomeView += ListItemHomeMode_OnQueryGoHomeView;
                    itemEthernet.Name = lsmName;

                    spListItems.Children.Add(itemEthernet);
                    // The device keeps a reference to its new view model, which replaces the one
                    // from the previous rebuild.
                    LSMobj.ViewModel = (ViewModel)itemEthernet.DataContext;
                }
                else
                {
                    var itemUsb = new ListItemHomeModeDevice();
                    itemUsb.Style = LsmListItemStyle;
                    itemUsb.OnQueryGoHomeView += ListItemHomeMode_OnQueryGoHomeView;

                    itemUsb.DataContext = new ViewModel(LSMobj, itemUsb);
                    itemUsb.UpdateChildListConrol();

                    var lsmName = LSMobj.ID;
                    lsmName = lsmName.Replace("&", "_Amp_");
                    lsmName = lsmName.Replace("-", "_");
                    ItemNo++;


                    (itemUsb.DataContext as ViewModel).LSMItemNo.Value = ItemNo;
                    lsmName = String.Format("No{0}_{1}", ItemNo, lsmName);
                    itemUsb.Name = lsmName;

                    spListItems.Children.Add(itemUsb);
                    LSMobj.ViewModel = (ViewModel)itemUsb.DataContext;
                }
            }

            // Cleared first because this runs on every rebuild, and the list must hold only the
            // current devices' addresses.
            IPAddressList.Clear();

            foreach (var m in LSMsManager.GetInstance().LSMsList)
            {
                // The NG flags are reset before the item is created. CheckDuplicateDeviceItemList
                // recomputes IPAddressSettingNG and IFBoardSettingNG afterwards.
                m.TheLSMModel.IPAddressSettingNG = false;
                m.TheLSMModel.SubnetMaskSettingNG = false;
                m.TheLSMModel.DefaultGatewaySettingNG = false;
                m.TheLSMModel.IFBoardSettingNG = false;
                AddItem(m);

                // Devices without an address are left out, so the duplicate check only compares
                // known addresses.
                if (m.TheLSMModel.IPAddress != null)
                {
                    IPAddressList.Add(m.TheLSMModel.IPAddress);
                }
            }
        }

        // リスト表示分をすべてクリアして、LSM接続状態でリストを更新する。
        private void UpdateListItems()
        {
            // Full rebuild in this order: the panel is emptied, the calculation item goes first
            // when enabled, then the device items, then counters and status flags are
            // reinitialized and the duplicate check runs. The duplicate check must come after
            // UpdateMeasurementItemList, because it reads IPAddressList and the NG flags that
            // method resets.
            spListItems.Children.Clear();
            if (_commonSetting.Calculation.Enabled.Value)
            {
                UpdateCalculationItemList();
                // The zero-run target list and the argument check are refreshed only while
                // calculation is enabled.
                _commonSetting.Calculation.UpdateCalcTargetLSMsZerorunList_Command.Execute();
                _commonSetting.Calculation.CheckCalcArgumentsZeroRun_Command.Execute();
            }
            UpdateMeasurementItemList();

            _commonSetting.ErrorsWarningsNGsCounterInitialize_Command.Execute();
            _commonSetting.AnyLSMIsMeasuring_Initialize_Command.Execute();
            _commonSetting.AnyLSMIsFatal_Initialize_Command.Execute();

            CheckDuplicateDeviceItemList();
        }


        // Connected Devices表示ボタン
        private void ConnectedDevices_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Modal dialog owned by the main window, so this handler waits until it closes.
            ConnectedDevicesDlg dlg = new ConnectedDevicesDlg();
            MainWindow _mainWindow = Application.Current.MainWindow as MainWindow;
            dlg.Owner = _mainWindow;
            dlg.ShowDialog();
        }

        // 演算ボタン
        private void Calculation_OnButtonClick(object sender, RoutedEventArgs e)
        {
            MainWindow _mainWindow = Application.Current.MainWindow as MainWindow;

            // 演算設定方法の選択ダイアログ
            CalcRegisterDlg calcRegDlg = new CalcRegisterDlg();
            calcRegDlg.Owner = _mainWindow;
            bool errFlag = false;
            var dlgRet = calcRegDlg.ShowDialog();
            if (dlgRet == true)
            {
                uint registMethod = calcRegDlg.CalcRegistMethod;
                switch (registMethod)
                {
                    case 0:         // 作成
                        // 演算を停止
                        ComLib.LSMsManager.GetInstance().Calculation_Stop();
                        // Current targets are unselected, and the arguments, label and function
                        // are reset to Sum, so the editor opens with an empty setting.
                        _commonSetting.Calculation.UnSelectTagertMeasurementItemsCurrent_Command.Execute();
                        _commonSetting.Calculation.Arguments.Value = null;
                        _commonSetting.Calculation.CalcLabel.Value = "";
                        _commonSetting.Calculation.FunctionID.Value = classCalculationModel.enumFunctionID.Sum;

                        var dlg = new EditCalcSettingsDlg();
                        dlg.Owner = _mainWindow;
                        var fd = dlg.ShowDialog();
                        if (fd.Value)
                        {
                            // On OK the new setting is enabled and saved to the fixed config path
                            // with no user file name. The result is then mirrored into
                            // App.AppSettings and the list is rebuilt.
                            var dlg2 = new MessageDlgCompleteCalcSetting();
                            dlg2.Owner = _mainWindow;
                            dlg2.ShowDialog();
                            _commonSetting.Calculation.Enabled.Value = true;
                            _commonSetting.CalcSettingFilename.Value = "";

                            var filePath = String.Format(@"{0}\{1}", System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Mivorio\\LSMPAK\\3.0\\ProgramData\\CalculationConfig.xml");
                            _commonSetting.SaveCalculationConfig(filePath);

                            App.AppSettings.UseCaluculation = _commonSetting.Calculation.Enabled.Value;
                            App.AppSettings.CalcSettingfilename = _commonSetting.CalcSettingFilename.Value;
                            UpdateListItems();
                        }
                        else
                        {
                            // On cancel, the fields cleared above are restored by reloading the
                            // previous setting when App.AppSettings says calculation was in use.
                            // The setting is read from the user-chosen file if one is recorded,
                            // otherwise from the fixed path.
                            if (App.AppSettings.UseCaluculation)
                            {
                                var filename = "";
                                if (_commonSetting.CalcSettingFilename.Value == "")
                                {
                                    filename = String.Format(@"{0}\{1}", System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Mivorio\\LSMPAK\\3.0\\ProgramData\\CalculationConfig.xml");
                                }
                                else
                                {
                                    filename = _commonSetting.CalcSettingFilename.Value;
                                }

                                if (File.Exists(filename))
                                {
                                    if (!_commonSetting.LoadCalculationConfig2(filename))
                                    {
                                        _commonSetting.CalcSettingFilename.Value = "";
                                    }
                                }
                                else
                                {
                                    // A missing file only clears the recorded name. No error is
                                    // shown on this path.
                                    _commonSetting.CalcSettingFilename.Value = "";
                                }
                                UpdateListItems();
                            }
                        }
                        // 演算を再開
                        ComLib.LSMsManager.GetInstance().Calculation_Start();

                        break;
                    case 1:  // ファイルから読み込み
                        // 演算を停止
                        ComLib.LSMsManager.GetInstance().Calculation_Stop();
                        // Cancelling the file dialog leaves everything as it was, and calculation
                        // is simply restarted.
                        var openFileDlg = new OpenFileDialog();
                        openFileDlg.Filter = (string)Application.Current.FindResource("CRDKS_CalcSettingFileFilter");
                        var dialogResult = openFileDlg.ShowDialog();
                        if (dialogResult == true)
                        {
                            // On a successful load the chosen file name is kept, the loaded
                            // setting is also saved to the fixed path, and both values are
                            // mirrored into App.AppSettings. On failure, errFlag defers the error
                            // dialog until after calculation is restarted.
                            if (_commonSetting.LoadCalculationConfig2(openFileDlg.FileName))
                            {
                                _commonSetting.Calculation.Enabled.Value = true;
                                _commonSetting.CalcSettingFilename.Value = openFileDlg.FileName; 
                                
                                var filePath = String.Format(@"{0}\{1}", System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Mivorio\\LSMPAK\\3.0\\ProgramData\\CalculationConfig.xml");
                                _commonSetting.SaveCalculationConfig(filePath);

                                App.AppSettings.UseCaluculation = _commonSetting.Calculation.Enabled.Value;
                                App.AppSettings.CalcSettingfilename = _commonSetting.CalcSettingFilename.Value;
                                UpdateListItems();
                            }
                            else
                            {
                                errFlag = true;
                            }
                        }
                        // 演算を再開
                        ComLib.LSMsManager.GetInstance().Calculation_Start();

                        break;
                }
            }

            // Shown only after a failed file load. By this point calculation has already been
            // restarted.
            if (errFlag)
            {
                // 設定ファイル読込エラー
                string title = (string)Application.Current.FindResource("CRDKS_Error");
                string strMsg = (string)Application.Current.FindResource("CRDKS_ErrorLoadCalcFileMsg1") + "\n" + (string)Application.Current.FindResource("CRDKS_ErrorLoadCalcFileMsg2");
                string okstring = (string)Application.Current.FindResource("CRDKS_OK");
                string cancelstring = string.Empty;
                bool showhelp = false;

                var dispDlg = new MessageDlgError(title, strMsg, okstring, cancelstring, showhelp);
                dispDlg.Owner = _mainWindow;
                dispDlg.ShowDialog();
            }
        }

        // 演算クリア
        private void ClearCalculation_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // After a Yes, calculation is stopped and disabled, and the file name is cleared in
            // both the view model and App.AppSettings. The target item sets are then rebuilt, the
            // list is redrawn without the calculation item, and calculation is started again.
            string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
            string strMsg = (string)Application.Current.FindResource("CRDKS_CalcSettingMsg8");
            string okstring = (string)Application.Current.FindResource("CRDKS_YES");
            string cancelstring = (string)Application.Current.FindResource("CRDKS_NO");
            bool showhelp = true;

            var dlg = new MessageDlgNoneIcon(title, strMsg, okstring, cancelstring, showhelp);
            MainWindow window = Application.Current.MainWindow as MainWindow;
            dlg.Owner = window;
            var fd = dlg.ShowDialog();
            if (fd.Value)
            {
                // 演算を停止
                ComLib.LSMsManager.GetInstance().Calculation_Stop();
                _commonSetting.Calculation.Enabled.Value = false;
                _commonSetting.CalcSettingFilename.Value = "";
                App.AppSettings.UseCaluculation = _commonSetting.Calculation.Enabled.Value;
                App.AppSettings.CalcSettingfilename = _commonSetting.CalcSettingFilename.Value;

                _commonSetting.Calculation.ClearTagertMeasurementItems_Command.Execute();
                _commonSetting.Calculation.MakeTagertMeasurementItems_Command.Execute();
                _commonSetting.Calculation.ClearTagertMeasurementItemsCurrent_Command.Execute();
                _commonSetting.Calculation.MakeTagertMeasurementItemsCurrent_Command.Execute();

                UpdateListItems();
                // 演算を再開
                ComLib.LSMsManager.GetInstance().Calculation_Start();
            }
        }

        // Help表示ボタン
        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            _commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
        }

        // 取扱説明表示ボタン
        private void Manual_OnButtonClick(object sender, RoutedEventArgs e)
        {
            MainWindow window = Application.Current.MainWindow as MainWindow;

            // Show rather than ShowDialog, so the window is modeless and this handler returns at
            // once.
            var dlg = PDFView.GetInstance();
            dlg.Owner = window;
            dlg.IsQueryDetail = false;
            dlg.WindowState = WindowState.Normal;
            dlg.Show();
        }

        // Setting表示ボタン
        private async void Setting_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // The unit and connection method are captured before the dialog opens, so changes made
            // in it can be detected afterwards.
            var prevUnit = _commonSetting.CommonUnit.Value;
            var dlg = new EnvironmentSettingDlg();
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            dlg.Owner = mainWindow;
            CommunicationMethodPrev = _commonSetting.ConnectionMethod.Value;
            var fd = dlg.ShowDialog();
            if (fd == true)
            {
                // A changed connection method ends the app: after the message, ForceExit is set
                // and Shutdown is called. The return skips the list rebuild and the unit handling.
                if (CommunicationMethodPrev != _commonSetting.ConnectionMethod.Value)
                {
                    // 通信方式が変更された場合はアプリ再起動する。
                    string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
                    string strMsg = (string)Application.Current.FindResource("CRDKS_ReConnectMsg") + "\n" + (string)Application.Current.FindResource("CRDKS_QueryRestartMessage2");
                    string okstring = (string)Application.Current.FindResource("CRDKS_ExitButton");
                    bool showhelp = false;

                    var dispDlg = new MessageDlgNoneIcon(title, strMsg, okstring, "", showhelp);
                    dispDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dispDlg.ShowDialog();

                    _commonSetting.ForceExit.Value = true;  // 通信中止中であることを通知
                    Application.Current.Shutdown();
                    return;
                }

                mainWindow.SetLanguage(_commonSetting.LanguageCulture.Value);
                mainWindow.UpdateCommonSettings();
                UpdateListItems();

                // On a unit change, each device's setting file name, displayed values, polling,
                // history and statistics are cleared and the user is told. Then every device gets
                // a System reset, all started in parallel and awaited together. The list is not
                // rebuilt after these resets.
                if (prevUnit != _commonSetting.CommonUnit.Value)
                {
                    foreach (var lsm in LSMsManager.GetInstance().LSMsList)
                    {
                        lsm.TheLSMModel.MeasurementSettingFileName = "";
                        lsm.TheLSMModel.LSMMeasurementModel.CurrentAValue = "";
                        lsm.TheLSMModel.LSMMeasurementModel.CurrentBValue = "";
                        lsm.TheLSMModel.LSMMeasurementModel.StopPolling();
                        lsm.TheLSMModel.LSMMeasurementModel.ClearMeasurementHistory();
                        lsm.TheLSMModel.LSMMeasurementModel.ClearStatisticsData();
                    }
                    {
                        // 単位系が変更された場合は、LSMをリセットしてください。というメッセージを表示する
                        var string_title = (string)Application.Current.FindResource("CRDKS_Confirmation");
                        var string_Msg = (string)Application.Current.FindResource("CRDKS_RestartLSMMessage2");
                        var string_okBtn = (string)Application.Current.FindResource("CRDKS_OK");
                        bool showhelp = false;

                        var dispDlg = new MessageDlgNoneIcon(string_title, string_Msg, string_okBtn, "", showhelp);
                        dispDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        dispDlg.ShowDialog();
                    }

                    var tasksLSMResetAll = new List<Task>();
                    foreach (var lsm in LSMsManager.GetInstance().LSMsList)
                    {
                        var task = lsm.TheLSMModel.ResetLSM(ComLib.Commander.enumResetOption.System);
                        tasksLSMResetAll.Add(task);
                    }
                    await Task.WhenAll(tasksLSMResetAll);

                }
            }
        }


        // Info表示ボタン
        private void Info_OnButtonClick(object sender, RoutedEventArgs e)
        {
            VersionView item = new VersionView();
            MainWindow window = Application.Current.MainWindow as MainWindow;
            item.Owner = window;
            item.ShowDialog();
        }


        // Home画面からのページ移動処理
        private void ListItemHomeMode_OnQueryGoHomeView(object sender, RoutedEventArgs e)
        {
            // The clicked Button's Tag selects the target page: HomeModeDevice navigates to 1 and
            // HomeModeCalc to 2. Any other tag does nothing.
            string strTag = (sender as Button).Tag.ToString();
            MainWindow window = Application.Current.MainWindow as MainWindow;

            switch (strTag)
            {
                case "HomeModeDevice":
                    {
                        window.Navigate(1);
                        break;
                    }
                case "HomeModeCalc":
                    {
                        window.Navigate(2);
                        break;
                    }
            }
        }

        /// <summary>
        /// Shows the no-devices error, whose single button uses the communication settings text.
        /// The dialog result is cast to bool, and a true result makes the caller open settings and
        /// shut down.
        /// </summary>
        private bool ShowConnectedDevicesError()
        {
            // デバイスエラー
            string errTitle = (string)Application.Current.FindResource("CRDKS_Error");
            string errStrMsg = (string)Application.Current.FindResource("CRDKS_CommunicationError") + (string)Application.Current.FindResource("CRDKS_NotFoundDevices");
            string errHelp = (string)Application.Current.FindResource("CRDKS_CommunicationSettings");
            string errCancel = "";
            bool errShowhelp = false;

            var errDlg = new MessageDlgError(errTitle, errStrMsg, errHelp, errCancel, errShowhelp);
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            errDlg.Owner = mainWindow;
            return (bool)errDlg.ShowDialog();
        }

        /// <summary>
        /// Same settings flow as Setting_OnButtonClick but without the connection method or unit
        /// checks. It is used on the no-devices path.
        /// </summary>
        private void ShowSettingDlg()
        {
            var dlg = new EnvironmentSettingDlg();
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            dlg.Owner = mainWindow;
            var fd = dlg.ShowDialog();
            if (fd == true)
            {
                mainWindow.SetLanguage(_commonSetting.LanguageCulture.Value);
                mainWindow.UpdateCommonSettings();
                UpdateListItems();
            }
        }

        /// <summary>
        /// Marks IPAddressSettingNG on each network-connected device whose address appears more
        /// than once in IPAddressList. It then derives IFBoardSettingNG from the three
        /// address-related NG flags.
        /// </summary>
        private void CheckDuplicateDeviceItemList()
        {
            var chkCnt = LSMsManager.GetInstance().LSMsList.Count;

            // IPアドレスの重複は、すべての測定機のIPアドレスでなければならない。
            if (IPAddressList.Count > 0)
            {
                List<IPAddress> duplicates = IPAddressList.GroupBy(name => name).Where(name => name != null).Where(name => name.Count() > 1).Select(group => group.Key).ToList();

                for (int i = 0; i < duplicates.Count(); i++)
                {
                    for (int j = 0; j < chkCnt; j++)
                    {
                        if (LSMsManager.GetInstance().LSMsList[j].TheLSMModel.NetIFisConnected)
                        {
                            // On the first duplicate pass, each network-connected device's flag is
                            // cleared before it is tested. Later passes only set the flag, so a
                            // device matching any duplicate stays marked. With no duplicates this
                            // loop does not run, and the flags keep the false value set during the
                            // rebuild.
                            if (i == 0)
                                LSMsManager.GetInstance().LSMsList[j].TheLSMModel.IPAddressSettingNG = false;
                            // Addresses are compared through their string form.
                            if (LSMsManager.GetInstance().LSMsList[j].TheLSMModel.IPAddress != null && duplicates[i] != null && LSMsManager.GetInstance().LSMsList[j].TheLSMModel.IPAddress.ToString() == duplicates[i].ToString())
                            {
                                LSMsManager.GetInstance().LSMsList[j].TheLSMModel.IPAddressSettingNG = true;
                            }
                        }
                    }
                }
            }

            // LSM IFボードのエラーチェック
            bool setting_ng = false;
            for (int j = 0; j < chkCnt; j++)
            {
                if (LSMsManager.GetInstance().LSMsList[j].TheLSMModel.NetIFisConnected)
                {
                    // setting_ng is reset for each device, so one device's error does not carry
                    // over to the next. Devices that are not network-connected keep the
                    // IFBoardSettingNG false set during the rebuild.
                    setting_ng = false;
                    setting_ng |= LSMsManager.GetInstance().LSMsList[j].TheLSMModel.IPAddressSettingNG;
                    setting_ng |= LSMsManager.GetInstance().LSMsList[j].TheLSMModel.SubnetMaskSettingNG;
                    setting_ng |= LSMsManager.GetInstance().LSMsList[j].TheLSMModel.DefaultGatewaySettingNG;

                    LSMsManager.GetInstance().LSMsList[j].TheLSMModel.IFBoardSettingNG = setting_ng;
                }
            }

        }

        /// <summary>
        /// Restart notice shown centered on the screen, not owned by the main window, just before
        /// the no-devices shutdown.
        /// </summary>
        private void ShowShutdownMessage()
        {
            string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
            string strMsg = (string)Application.Current.FindResource("CRDKS_QueryRestartMessage1") + "\n" + (string)Application.Current.FindResource("CRDKS_QueryRestartMessage2");
            string okstring = (string)Application.Current.FindResource("CRDKS_ExitButton");
            bool showhelp = false;

            var dispDlg = new MessageDlgNoneIcon(title, strMsg, okstring, "", showhelp);
            dispDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dispDlg.ShowDialog();
        }
        
    }
}
