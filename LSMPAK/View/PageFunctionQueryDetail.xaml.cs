/*
 * Code-behind for a device detail page bound to the shared CommonSettingViewModel, whose
 * CurrentLSMVM is the LSM being shown. The page builds two rows of gridDetailDevice in code: row 0
 * is a device list item and row 1 is a settings tab whose three events are wired back to this
 * page's handlers. Toolbar handlers open the manual, version and environment settings windows; a
 * connection-method change ends the application, and a length-unit change flags every LSM for
 * reset. The edit handler saves the configuration, stops polling and runs the edit dialog, then
 * either saves all LSMs or restores the previous parameter sets before rebuilding both rows and
 * resuming polling.
 */
using LSMPAK.Component;
using LSMPAK.Component.List;
using LSMPAK.ViewModels;

using ComLib;
using static ComLib.Commander;

using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace LSMPAK.View
{
    public partial class PageContentDetailDeviceView : Page
    {
        /// <summary>
        /// Shared singleton view model; it is also the page DataContext, so bindings and handlers
        /// see the same instance.
        /// </summary>
        private CommonSettingViewModel _commonSetting = null;
        /// <summary>
        /// Connection method captured just before the environment settings dialog opens, compared
        /// with the value after the dialog is accepted.
        /// </summary>
        ComLib.enumConnectionMethod CommunicationMethodPrev;

        public PageContentDetailDeviceView()
        {
            InitializeComponent();

            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;
  
        }

        /// <summary>
        /// Navigate(0) is the same target used after a unit change and by the tab's
        /// initialize-setting event.
        /// </summary>
        private void GotoHome_OnButtonClick(object sender, RoutedEventArgs e)
        {
            var mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.Navigate(0);
        }

        private void Hint_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Flips the shared flag, so any view bound to HelpButtonVisible toggles with it.
            _commonSetting.HelpButtonVisible = !_commonSetting.HelpButtonVisible;
        }

        private void Manual_OnButtonClick(object sender, RoutedEventArgs e)
        {
            var mainWindow = Application.Current.MainWindow as MainWindow;
            // The viewer is obtained through GetInstance rather than constructed, then shown
            // modelessly with Show, so the main window stays usable while it is open.
            var ownerWindow = PDFView.GetInstance();

            ownerWindow.Owner = mainWindow;
            ownerWindow.IsQueryDetail = false;
            ownerWindow.WindowState = WindowState.Normal;
            ownerWindow.Show();
        }

        private void Setting_OnButtonClick(object sender, RoutedEventArgs e)
        {

            // Unit and connection method are recorded before the dialog so that changes made in an
            // accepted dialog can be detected by comparison; on cancel nothing further happens.
            enumLengthUnit currentLengthUnit = _commonSetting.CommonUnit.Value;
            EnvironmentSettingDlg environmentsettingDlg = new EnvironmentSettingDlg();
            var mainWindow = Application.Current.MainWindow as MainWindow;
            environmentsettingDlg.Owner = mainWindow;
            
            CommunicationMethodPrev = _commonSetting.ConnectionMethod.Value;
            //環境設定ダイアログを開く
            if (environmentsettingDlg.ShowDialog() == true)
            {
                //通信方式を変えて、LSMを認識しなくなったので終了させ、LSMの再起動させる
                if (CommunicationMethodPrev != _commonSetting.ConnectionMethod.Value)
                {
                    // FindResource throws if a key is missing, so each resource key used for these
                    // dialogs must exist in the application resources.
                    var dlgTitle = (string)Application.Current.FindResource("CRDKS_Confirmation");
                    var dlgMessage1 = (string)Application.Current.FindResource("CRDKS_ReConnectMsg") + "\n"
                        + (string)Application.Current.FindResource("CRDKS_QueryRestartMessage2");
                    var dlgSingleButtonText = (string)Application.Current.FindResource("CRDKS_ExitButton");
                    var dlgIsChangeVisibleHelpButton = false;
                    var messsageDlgNoneIcon = new MessageDlgNoneIcon(dlgTitle,
                                     dlgMessage1,
                                     dlgSingleButtonText, "",
                                     dlgIsChangeVisibleHelpButton);
                    // Centered on screen rather than owned by the main window, unlike the error
                    // dialogs on this page.
                    messsageDlgNoneIcon.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    messsageDlgNoneIcon.ShowDialog();
                    // ForceExit is set before Shutdown is requested; the return stops the
                    // language, list and unit steps below from running while the application
                    // closes.
                    _commonSetting.ForceExit.Value = true;
                    Application.Current.Shutdown();
                    

                    return;
                }

                // Language and common settings are applied first, so the two rows rebuilt next are
                // created after them.
                mainWindow.SetLanguage(_commonSetting.LanguageCulture.Value);
                mainWindow.UpdateCommonSettings();

                UpdateDetailDeviceItemList();
                UpdateDetailSettingInfo();

                ///select combo listitem depend on language setting
                _commonSetting.CurrentLSMVM.UpdateComboBoxItemsDependLanguage_Command.Execute();

                //単位を変えた場合、すべてのLSMを最初から認識し直す
                if (currentLengthUnit != _commonSetting.CommonUnit.Value)
                {
                    var dlgTitle = (string)Application.Current.FindResource("CRDKS_Confirmation");
                    var dlgMessage1 = (string)Application.Current.FindResource("CRDKS_RestartLSMMessage2");
                    var dlgSingleButtonText = (string)Application.Current.FindResource("CRDKS_OK");
                    var dlgIsChangeVisibleHelpButton = false;
                    var messsageDlgNoneIcon = new MessageDlgNoneIcon (dlgTitle,
                                     dlgMessage1,
                                     dlgSingleButtonText, "",
                                     dlgIsChangeVisibleHelpButton);
                    messsageDlgNoneIcon.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    messsageDlgNoneIcon.ShowDialog();
                    // Every LSM known to the manager, not only the current one, is flagged for
                    // reset and loses its measurement setting file name; the page then navigates
                    // to target 0.
                    foreach(var lsm in ComLib.LSMsManager.GetInstance().LSMsList)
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
            // Version window shown modally with the main window as owner.
            var versionView = new VersionView();
            var mainWindow = Application.Current.MainWindow as MainWindow;

            versionView.Owner = mainWindow;
            versionView.ShowDialog();
        }

        /// <summary>
        /// Saves the current configuration to file, aborting with an error dialog if that fails,
        /// then stops polling, reloads settings from the device and shows the edit dialog.
        /// Accepting saves every LSM's configuration; cancelling restores the saved parameter set
        /// numbers and re-syncs the device. Both outcomes pick the info tab, rebuild the two rows
        /// and restart polling.
        /// </summary>
        private void QueryEditDeviceSetting_OnButtonClick(object sender, RoutedEventArgs e)
        {
            //Save current parameter set, access to shared settings will be changed to other parameter sets.
            var mainParameterSetNum = _commonSetting.CurrentLSMVM.MainParameterSetNo.Value;
            var subParameterSetNum = _commonSetting.CurrentLSMVM.SubParameterSetNo.Value;
            var infoParameterSetNum = _commonSetting.CurrentLSMVM.InfoParameterSetNo.Value;

            var mainWindow = Application.Current.MainWindow as MainWindow;

            string serialNumber = "";
            // The controller serial number names the per-device folder that the configuration file
            // is written to.
            serialNumber = _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.ControllerSerialNo;

            _commonSetting.SettingFilename.Value = "";

            // The folder is the common Documents folder plus a fixed relative path plus the
            // serial; for serial "A100" the file becomes
            // <CommonDocuments>\...\ProgramData\A100\MeasurementConfig.xml. CreateDirectory runs
            // only when the folder is missing.
            string settingfileDir = string.Format("{0}\\{1}\\{2}", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments), "Mivorio\\LSMPAK\\3.0\\ProgramData", serialNumber);
            if (!System.IO.Directory.Exists(settingfileDir))
            {
                System.IO.Directory.CreateDirectory(settingfileDir);
            }
            string settingfile = string.Format("{0}\\{1}", settingfileDir, "MeasurementConfig.xml");

            // On a failed save the handler shows an error and returns before StopPolling, so
            // polling keeps running and the device settings are not reloaded; e.Handled marks the
            // routed event as handled.
            if (!_commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.SaveMeasurementConfigFile(settingfile))
            {
                var dlgTitle = (string)Application.Current.FindResource("CRDKS_Error");
                var dlgMessage1 = (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg1") + "\n"
                                    + (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg2");
                var dlgSingleButtonText = (string)Application.Current.FindResource("CRDKS_OK");
                var dlgIsChangeVisibleHelpButton = false;
                var messsageDlgError = new MessageDlgError(dlgTitle,
                                 dlgMessage1,
                                 dlgSingleButtonText, "",
                                 dlgIsChangeVisibleHelpButton);
                messsageDlgError.Owner = mainWindow;
                messsageDlgError.ShowDialog();
                e.Handled = true;
                return;
            }
            
            // Polling is stopped before settings are read from the device and is restarted at the
            // end of the handler on both dialog outcomes.
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LSMMeasurementModel.StopPolling();

            ///Get Parameter from PIO
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LoadLSMSettingsFromLSM();
            ///Update Reference data
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.UpdateParameterSetsRef();
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.ClearAutoAdjustStatus();

            var environmentsettingDlg = new EditMeasSettingsDlg();
            environmentsettingDlg.Owner = mainWindow;
            environmentsettingDlg.Title = (string)Application.Current.FindResource("CRDKS_EditMeasuermentSettings");


            // ShowDialog returns a nullable bool; true takes the save branch, and false takes the
            // restore branch.
            var ret = environmentsettingDlg.ShowDialog();
            if (ret.Value == true)
            {
                var completeDialog = new MessageDlgCompleteMeasSetting();
                completeDialog.Owner = mainWindow;
                // The completion message is modal, so the reload and saves below run only after it
                // is closed.
                completeDialog.ShowDialog();

                //Reset ParameterSet to target
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LoadLSMSettingsFromLSM();

                ///Save all LSM(s)
                var LSMCount = ComLib.LSMsManager.GetInstance().LSMsList.Count;
                string temporarySerialNumber = "";
                // Saves each LSM in the manager, not just the edited one, each to its own
                // serial-number folder built the same way as above and created when missing.
                for (int i = 0; i < LSMCount; i++)
                {
                    temporarySerialNumber = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerSerialNo;

                    _commonSetting.SettingFilename.Value = "";
                    string temporarysettingfileDir = string.Format("{0}\\{1}\\{2}", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments), "Mivorio\\LSMPAK\\3.0\\ProgramData", temporarySerialNumber);
                    if (!System.IO.Directory.Exists(temporarysettingfileDir))
                    {
                        System.IO.Directory.CreateDirectory(temporarysettingfileDir);
                    }
                    string temporarysettingfile = string.Format("{0}\\{1}", temporarysettingfileDir, "MeasurementConfig.xml");

                    ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.SaveMeasurementConfigFile(temporarysettingfile);
                }
                
                // Tab rule: with TwoItems true, an info set of 0–4 or 10–14 selects tab 0 and any
                // other number selects tab 1; for example 12 gives tab 0, while 7 or 17 gives tab
                // 1. With TwoItems false, tab 0 is always used.
                var tmpNum = _commonSetting.CurrentLSMVM.InfoParameterSetNo.Value;

                if (_commonSetting.CurrentLSMVM.TwoItems.Value == true)
                {
                    if ((tmpNum >= 0 && tmpNum <= 4) || (tmpNum >= 10 && tmpNum <= 14))
                    {
                        _commonSetting.CurrentLSMVM.TabInfoParameterSet.Value = 0;
                        _commonSetting.CurrentLSMVM.SelectedParameterSetTabIndex.Value = 0;
                    }
                    else
                    {
                        _commonSetting.CurrentLSMVM.TabInfoParameterSet.Value = 1;
                        _commonSetting.CurrentLSMVM.SelectedParameterSetTabIndex.Value = 1;
                    }
                }
                else
                {
                    _commonSetting.CurrentLSMVM.TabInfoParameterSet.Value = 0;
                    _commonSetting.CurrentLSMVM.SelectedParameterSetTabIndex.Value = 0;
                }

            }
            else
            {
                ///Restore 
                _commonSetting.CurrentLSMVM.MainParameterSetNo.Value = mainParameterSetNum;
                // The sub set number is restored only when TwoItems is true and is otherwise
                // cleared to null; the restored selection is then sent to the device before
                // settings are written back and reloaded.
                if (_commonSetting.CurrentLSMVM.TwoItems.Value == true)
                {
                    _commonSetting.CurrentLSMVM.SubParameterSetNo.Value = subParameterSetNum;
                }
                else
                {
                    _commonSetting.CurrentLSMVM.SubParameterSetNo.Value = null;
                }
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.Send_SelectParameterSet();
                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.WriteBackLSMSettingsFromLSM();

                _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LoadLSMSettingsFromLSM();

                // The info set number is restored after the reload, then the same tab rule as in
                // the accepted branch is applied.
                _commonSetting.CurrentLSMVM.InfoParameterSetNo.Value = infoParameterSetNum;
                var tmpNum = _commonSetting.CurrentLSMVM.InfoParameterSetNo.Value;

                if (_commonSetting.CurrentLSMVM.TwoItems.Value == true)
                {
                    if ((tmpNum >= 0 && tmpNum <= 4) || (tmpNum >= 10 && tmpNum <= 14))
                    {
                        _commonSetting.CurrentLSMVM.TabInfoParameterSet.Value = 0;
                        _commonSetting.CurrentLSMVM.SelectedParameterSetTabIndex.Value = 0;
                    }
                    else
                    {
                        _commonSetting.CurrentLSMVM.TabInfoParameterSet.Value = 1;
                        _commonSetting.CurrentLSMVM.SelectedParameterSetTabIndex.Value = 1;
                    }
                }
                else
                {
                    _commonSetting.CurrentLSMVM.TabInfoParameterSet.Value = 0;
                    _commonSetting.CurrentLSMVM.SelectedParameterSetTabIndex.Value = 0;
                }
            }

            // Rows are rebuilt on both outcomes; this also replaces the tab whose event invoked
            // this handler.
            UpdateDetailDeviceItemList();
            UpdateDetailSettingInfo();
            _commonSetting.CurrentLSMVM.EditParameterSet.Value.TheLSMModel.LSMMeasurementModel.StartPolling();

        }

        private void QueryInitializeSetting_OnButtonClick(object sender, RoutedEventArgs e)
        {
            var mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.Navigate(0);
        }
        
        /// <summary>
        /// Loaded can fire again each time the page re-enters the visual tree, and each time both
        /// rows are rebuilt before the grid is placed in the border.
        /// </summary>
        private void DetailDeviceFrame_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateDetailDeviceItemList();
            UpdateDetailSettingInfo();

            spDetailDeviceBorder.Child = gridDetailDevice;
        }

        /// <summary>
        /// Removes any existing device row of either type, then adds one new row in grid row 0
        /// bound to CurrentLSMVM; the Ethernet variant is used only when NetIFisInstallled is true.
        /// </summary>
        private void UpdateDetailDeviceItemList()
        {
            Style itemListStyle = (Style)this.TryFindResource("LsmDetailListItem");

            // ToList takes a snapshot, since removing from Children while enumerating it directly
            // would throw.
            foreach (var oldItem in gridDetailDevice.Children.OfType<ListItemDetailModeDeviceEthernet>().ToList())
            {
                gridDetailDevice.Children.Remove(oldItem);
            }
            foreach (var oldItem in gridDetailDevice.Children.OfType<ListItemDetailModeDevice>().ToList())
            {
                gridDetailDevice.Children.Remove(oldItem);
            }

            if (_commonSetting.CurrentLSMVM.NetIFisInstallled.Value == true)
            {
                ListItemDetailModeDeviceEthernet listItem = new ListItemDetailModeDeviceEthernet();
                listItem.Style = itemListStyle;
                listItem.DataContext = _commonSetting.CurrentLSMVM;
                listItem.UpdateChildListConrol();

                // Name must be a valid XAML name, so hyphens become underscores and a prefix with
                // the item number is added; ItemNo 3 with ID "AB-12" gives "No3_AB_12".
                string itemName = _commonSetting.CurrentLSMVM.LSMItemID.Value.Replace("-", "_");
                itemName = string.Format("No{0}_{1}", _commonSetting.CurrentLSMVM.LSMItemNo.Value, itemName);
                listItem.Name = itemName;

                Grid.SetRow(listItem, 0);
                gridDetailDevice.Children.Add(listItem);
            }
            else
            {
                ListItemDetailModeDevice listItem = new ListItemDetailModeDevice();
                listItem.Style = itemListStyle;
                listItem.DataContext = _commonSetting.CurrentLSMVM;
                listItem.UpdateChildListConrol();

                string itemName = _commonSetting.CurrentLSMVM.LSMItemID.Value.Replace("-", "_");
                itemName = string.Format("No{0}_{1}", _commonSetting.CurrentLSMVM.LSMItemNo.Value, itemName);
                listItem.Name = itemName;

                Grid.SetRow(listItem, 0);
                gridDetailDevice.Children.Add(listItem);
            }
        }

        /// <summary>
        /// Unsubscribes the three events from any old tab before removing it, so a discarded tab no
        /// longer calls these handlers, then adds a new tab in row 1. The tab gets the page
        /// DataContext, the whole CommonSettingViewModel, while the device row gets only
        /// CurrentLSMVM.
        /// </summary>
        private void UpdateDetailSettingInfo()
        {
            foreach (var oldTab in gridDetailDevice.Children.OfType<UserControlDetailDeviceTab>().ToList())
            {
                oldTab.OnQueryEditDeviceSetting -= QueryEditDeviceSetting_OnButtonClick;
                oldTab.OnQueryInitializeSetting -= QueryInitializeSetting_OnButtonClick;
                oldTab.OnQueryLoadMeasurementSetting -= QueryLoadMeasurementSetting_OnButtonClick;
                gridDetailDevice.Children.Remove(oldTab);
            }

            UserControlDetailDeviceTab detailDeviceTab = new UserControlDetailDeviceTab();
            detailDeviceTab.DataContext = this.DataContext;
            detailDeviceTab.OnQueryEditDeviceSetting += QueryEditDeviceSetting_OnButtonClick;
            detailDeviceTab.OnQueryInitializeSetting += QueryInitializeSetting_OnButtonClick;
            detailDeviceTab.OnQueryLoadMeasurementSetting += QueryLoadMeasurementSetting_OnButtonClick;

            Grid.SetRow(detailDeviceTab, 1);
            gridDetailDevice.Children.Add(detailDeviceTab);
        }


        /// <summary>
        /// Handler for the tab's load event. A cancelled file dialog does nothing; a chosen file is
        /// loaded into CurrentLSMVM, where success refreshes the parameter set info and both rows
        /// and failure shows an error dialog.
        /// </summary>
        private async void QueryLoadMeasurementSetting_OnButtonClick(object sender, RoutedEventArgs e)
        {
            //Open Load measurement setting dlg, select a file.
            //Check it, then call load dlg.
            OpenFileDialog FileOpenDialog = new OpenFileDialog();
            FileOpenDialog.Filter = (string)Application.Current.FindResource("CRDKS_LSMSettingFileFilter");

            bool errorOccured = false;
            if (FileOpenDialog.ShowDialog() == true)
            {
                // The file name is stored before loading, so it stays set even when the load
                // fails.
                _commonSetting.CurrentLSMVM.MeasurementSettingFileName.Value = FileOpenDialog.FileName;

                //Load settings
                if (_commonSetting.CurrentLSMVM.LoadCurrentMeasurementConfig(FileOpenDialog.FileName))
                {
                    //Update parameterset to latest.
                    _commonSetting.CurrentLSMVM.UpdateParameterSetInfo();
                    UpdateDetailDeviceItemList();
                    UpdateDetailSettingInfo();

                    MessageDlgLoadMeasSetting dlg = new MessageDlgLoadMeasSetting();
                    // This success dialog has no owner set, unlike the error dialog below.
                    dlg.ShowDialog();
                }
                else
                {
                    errorOccured = true;
                }
            }
            if (errorOccured)
            {
                var dlgTitle = (string)Application.Current.FindResource("CRDKS_Error");
                var dlgMessage1 = (string)Application.Current.FindResource("CRDKS_ErrorLoadSettingFileMsg1") + "\n"
                                    + (string)Application.Current.FindResource("CRDKS_ErrorLoadSettingFileMsg2");
                var dlgSingleButtonText = (string)Application.Current.FindResource("CRDKS_OK");
                var dlgIsChangeVisibleHelpButton = false; 
                var messsageDlgError = new MessageDlgError(dlgTitle,
                                 dlgMessage1,
                                 dlgSingleButtonText, "",
                                 dlgIsChangeVisibleHelpButton);

                var mainWindow = (Application.Current.MainWindow) as MainWindow;
                messsageDlgError.Owner = mainWindow;

                messsageDlgError.ShowDialog();
            }
            
        }

        /// <summary>
        /// Get matching SubParameterSetNo from Input MainParameterSetNo
        /// Now, only best pair is defined.
        /// </summary>
        /// <returns>SubParameterSetNo</returns>
        private int SubParemeterSetNoFromMainOne(int MainParameterSetNo)
        {
            // Pairs a main set with a sub set five apart within the same block of ten: a units
            // digit of 0–4 adds 5, and any other units digit subtracts 5. For example, 3 gives 8,
            // 12 gives 17, 7 gives 2 and 19 gives 14. For a negative input, C# % yields a
            // non-positive remainder, so -3 gives 2.
            int retNo;

            if ((MainParameterSetNo % 10) <= 4) //0, 1, 2, 3, 4, 10, 11, 12, 13 and 14
            {
                retNo = (MainParameterSetNo + 5);
            }
            else //5, 6, 7, 8, 9, 15, 16, 17, 18, 19
            {
                retNo = (MainParameterSetNo - 5);
            }
            return retNo;
        }

    }
}
