/*
 * Starts a WPF desktop application that finds connected devices through LSMsManager, reconciles
 * their length units with the saved settings, and then opens the main window. The custom Main
 * creates the App, stores it as the singleton, builds the program-data paths and deserializes
 * AppSettings.xml before Run, so OnStartup can rely on AppSettings being loaded. OnStartup allows
 * only one instance through a named mutex, shows a splash, loads the culture resource dictionary,
 * asks for confirmation, searches for devices, compares them with the device list saved last time,
 * and runs unit dialogs that may send unit-change commands to devices. The static fields
 * AppSettings and lsmDeviceConfig are read and written across these steps and saved again in
 * OnExit, which also stops polling and sends a fixed command sequence to every device. Three
 * unhandled-exception hooks count failures, and the domain-level one saves settings, appends a log
 * entry, shows an error dialog and ends the process.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using System.Diagnostics;
using LSMPAK.View;
using ComLib;
using LSMPAK;
using LSMPAK.Model;


namespace LSMPAK
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        #region <プロパティ>

        /// <summary>
        /// Shared settings object. Main replaces this initial instance with the one deserialized
        /// from AppSettings.xml before Run, so any reference taken before that point goes stale.
        /// OnExit and the domain exception handler both serialize whatever instance this field
        /// holds at that moment.
        /// </summary>
        public static classAppSettings AppSettings = new classAppSettings();

        /// <summary>
        /// Starts as a fresh object. LoadLSMDeviceConfig replaces it with the saved file's contents
        /// when that file exists, OnStartup then overwrites it with the current devices, and OnExit
        /// writes it back only when LSMDeviceCount parses to a positive number. When no device is
        /// found, none of this happens and the saved file is left unchanged.
        /// </summary>
        public static LSMDeviceConfig lsmDeviceConfig = new LSMDeviceConfig();

        public static CalculationConfig calculationConfig = new CalculationConfig();

        /// <summary>
        /// Set once in Main to the ProgramData folder under the common documents folder. The
        /// exception handler, OnExit, LoadLSMDeviceConfig and SaveLSMDeviceConfig rebuild the same
        /// folder with string.Format instead of reading this property, so moving the folder means
        /// changing each of those places.
        /// </summary>
        public string ProgramDataFolderPathName
        {
            get { return _ProgramDataFolderPathName; }
            private set { _ProgramDataFolderPathName = value; }
        }
        private string _ProgramDataFolderPathName;

        /// <summary>
        /// Derived in Main by appending the file name to ProgramDataFolderPathName. Because of
        /// that, it is only valid after Main has run.
        /// </summary>
        public string CalculationCalibrationPresetOffsetFile_FullPathName
        {
            get { return _CalculationCalibrationPresetOffsetFile_FullPathName; }
            private set { _CalculationCalibrationPresetOffsetFile_FullPathName = value; }
        }
        private string _CalculationCalibrationPresetOffsetFile_FullPathName;

        #endregion

        #region <参照>

        /// <summary>
        /// シングルトン参照
        /// </summary>	
        public static App Instance
        {
            // Null until Main assigns it after InitializeComponent. Main sets both path properties
            // through it, which works only because the assignment comes first.
            get { return _Instance; }
        }

        #endregion

        #region <変数>
        private static App _Instance = null;

        /// <summary>
        /// Filled in OnStartup with the controller serial number of each found device, before
        /// IsCheckLastConfiguration runs. That method looks up the saved serials in this list, so
        /// the list must be complete before it is called. Duplicate serials are kept as they are.
        /// </summary>
        private List<string> DeviceSerialNoData = new List<string>();

        //UnhandledException Total_Count
        private int Exception_Total = 0;

        //DispatcherUnhandledException Count
        private int App_DispatcherUnhandledException_Count = 0;

        //UnobservedException Count
        private int TaskScheduler_UnobservedTaskException_Count = 0;

        //UnhandledException Count
        private int CurrentDomain_UnhandledException_Count = 0;

        #endregion

        /// <summary>
        /// Hooks run in the constructor, so they are in place before Main loads the settings file.
        /// DispatcherUnhandledException covers exceptions on the UI thread, UnobservedTaskException
        /// covers faulted tasks whose exception was never observed, and
        /// AppDomain.UnhandledException covers exceptions on any thread that end the process.
        /// </summary>
        public App()
        {
            DispatcherUnhandledException +=
                new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

            TaskScheduler.UnobservedTaskException +=
                new EventHandler<UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException);

            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        /// <summary>
        /// アプリケーションレベルのUIスレッド例外をハンドルする
        /// </summary>
        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Only the dispatcher and task handlers increment Exception_Total. The first counted
            // exception is left unhandled, so it escalates to AppDomain.UnhandledException, which
            // logs it and exits; later ones are swallowed. Example: a UI exception with a total of
            // 0 becomes 1 and escalates, but if a task exception came first, the UI exception
            // makes the total 2 and is marked handled.
            App_DispatcherUnhandledException_Count++;
            Exception_Total++;

            if (Exception_Total == 1)
            {
                e.Handled = false;
                return;
            }

            e.Handled = true;

            return;
        }

        /// <summary>
        /// Same first-one-passes rule as the dispatcher handler. When the total reaches 1 the
        /// method returns without SetObserved, which leaves the runtime's default policy in charge;
        /// every later task exception is marked observed.
        /// </summary>
        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            TaskScheduler_UnobservedTaskException_Count++;
            Exception_Total++;

            if (Exception_Total == 1) return;
            e.SetObserved();
        }

        void CurrentDomain_UnhandledException(object sendor, UnhandledExceptionEventArgs eventArgs)
        {
            // Counts only this handler and leaves Exception_Total alone, so it never changes how
            // the other two handlers decide.
            CurrentDomain_UnhandledException_Count++;

            // App Setting Save
            string settingFileName = string.Format("{0}\\{1}",
                                            Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                                            @"Mivorio\LSMPAK\3.0\ProgramData\AppSettings.xml");
            // Settings are saved first, overwriting the file, so they persist even if building the
            // dialog or writing the log fails afterwards.
            var serializer = new XmlSerializer(typeof(classAppSettings));
            using (var sw = new StreamWriter(settingFileName, false, System.Text.Encoding.UTF8))
            {
                serializer.Serialize(sw, App.AppSettings);
            }

            MessageDlgError msgdlg = null;
            // The dialog is created through Dispatcher.Invoke because this handler can run on a
            // worker thread, and WPF windows must be created on the dispatcher thread. The strings
            // come from the merged culture dictionary, so the text follows the current language.
            App.Current.Dispatcher.Invoke(() =>
            {
                string title = (string)App.Current.FindResource("CRDKS_Error");
                string message = (string)App.Current.FindResource("CRDKS_ErrorSystem");
                string buttonname = (string)App.Current.FindResource("CRDKS_ExitButton");
                bool canceldisp = false;
                msgdlg = new MessageDlgError(title, message, buttonname, "", canceldisp);
                msgdlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            });

            StringBuilder sb = new StringBuilder();
            // The log file is opened in append mode, so entries from earlier crashes stay. Each
            // entry is preceded by a line of hash signs.
            using (StreamWriter sw = new StreamWriter(string.Format("{0}\\{1}",
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                            @"Mivorio\LSMPAK\3.0\ProgramData\UnhandledException.txt"), true))
            {
                sb.AppendLine("This program will end.");
                sb.AppendLine(string.Format("Now = {0:yyyy/MM/dd HH:mm:ss}", DateTime.Now));
                sb.AppendLine(string.Format("{0}ms after Startup", GlobalStopWatch.Instance.ElapsedMilliseconds));
                sb.AppendLine("UnhandledException");
                sb.AppendLine("sendor.ToString() = " + sendor.ToString());

                // ExceptionObject is typed as object and need not derive from Exception. Both
                // branches write the entry, show the dialog and call Environment.Exit(0); the else
                // branch does so while the log stream is still open.
                if (eventArgs.ExceptionObject is Exception)
                {
                    Exception ex = eventArgs.ExceptionObject as Exception;
                    sb.AppendLine("eventArgs.ExceptionObject.GetType().Name = " + ex.GetType().Name);
                    sb.AppendLine("eventArgs.ExceptionObject.Message = " + ex.Message);
                    sb.AppendLine("eventArgs.ExceptionObject.TargetSite.Name = " + ex.TargetSite.Name);
                    sb.AppendLine("eventArgs.ExceptionObject.StackTrace = " + "\r\n" + ex.StackTrace);
                    sw.WriteLine("################");
                    sw.WriteLine(sb.ToString());
                }
                else
                {
                    sb.AppendLine("Exception other than System.Exception");
                    sw.WriteLine("################");
                    sw.WriteLine(sb.ToString());

                    // ShowDialog blocks on the UI thread until the user closes the dialog. Its
                    // result is discarded because the process ends right after in either case.
                    _ = App.Current.Dispatcher.Invoke(() => msgdlg.ShowDialog());
                    Environment.Exit(0);
                }
            }

            _ = App.Current.Dispatcher.Invoke(() => msgdlg.ShowDialog());

            Environment.Exit(0);
        }

        #region Native Method
        /// <summary>
        /// Win32 calls used only by WakeupWindow to bring an already running instance to the front.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);
        /// <summary>
        /// Passed to ShowWindowAsync to restore a minimized window to its previous size and
        /// position.
        /// </summary>
        const int SW_RESTORE = 9;
        #endregion

        /// <summary>
        /// WPF requires the STA attribute on the entry thread. The order matters: constructing App
        /// installs the exception hooks, InitializeComponent loads the App.xaml resources, and
        /// _Instance must be set before the path properties are assigned through Instance.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            _Instance = app;

            // Builds the ProgramData folder under the common documents folder. The other file
            // paths in this class are derived from it.
            Instance.ProgramDataFolderPathName = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\Mivorio\LSMPAK\3.0\ProgramData";
            Instance.CalculationCalibrationPresetOffsetFile_FullPathName = Instance.ProgramDataFolderPathName + @"\CalculationCalibrationPresetOffset.xml";

            // App Setting Read
            // AppSettings.xmlを読み込む
            string settingFileName = Instance.ProgramDataFolderPathName + @"\AppSettings.xml";
            XmlSerializer serializer = new XmlSerializer(typeof(classAppSettings));
            // No existence check is made here, so a missing or malformed AppSettings.xml throws
            // before Run, and no window is ever shown.
            using (var sr = new StreamReader(settingFileName, System.Text.Encoding.UTF8))
            {
                AppSettings = (classAppSettings)serializer.Deserialize(sr);
            }

            // Run starts the dispatcher loop and raises Startup, which calls OnStartup. The call
            // returns only after the application shuts down.
            app.Run();
        }

        private static void DebugCommander()
        {
            var lsm = LSMsManager.GetInstance().LSMsList.First();
#pragma warning disable 0219
            var com = lsm.TheCommander;
#pragma warning restore 0219
        }

        /// <summary>
        /// Named mutex shared by every process in the session. The first instance owns it for its
        /// whole lifetime and releases it in OnExit.
        /// </summary>
        private static Mutex _mutex = null;
        /// <summary>
        /// The method is async void, so the code after the first await runs as a continuation on
        /// the UI thread. Any exception thrown after that point surfaces through the dispatcher
        /// handler rather than to the caller.
        /// </summary>
        protected async override void OnStartup(StartupEventArgs e)
        {
            _mutex = new Mutex(false, "LSMPAK");
            // WaitOne(0) tries to take the mutex without waiting. A false result means another
            // process already owns it, so this instance restores that process's window and shuts
            // itself down.
            if (!_mutex.WaitOne(0, false))
            {
                Process prevProcess = GetPreviousProcess();
                if (prevProcess != null)
                {
                    // The handle is zero when the previous instance has no main window yet, and in
                    // that case nothing is brought forward.
                    if (prevProcess.MainWindowHandle != IntPtr.Zero)
                    {
                        WakeupWindow(prevProcess.MainWindowHandle);
                    }
                }
                // _mutex is cleared so that OnExit skips ReleaseMutex. ReleaseMutex throws when
                // the calling thread does not own the mutex.
                _mutex.Close();
                _mutex = null;

                this.Shutdown();
                return;
            }

            base.OnStartup(e);

            // Explicit shutdown mode keeps the app alive while the splash and the startup dialogs
            // open and close without any main window. It is switched to OnMainWindowClose only
            // once MainWindow is created.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            var splash = new SplashView();
            splash.Show();

            {
                // Polls every 100 ms until at least 1000 ms have passed. This runs on the UI
                // thread, so no other dispatcher work runs while the splash is up.
                var watch = Stopwatch.StartNew();
                while(watch.ElapsedMilliseconds < 1000)
                {
                    Thread.Sleep(100);
                }
                splash.Close();
            }

            #region <App言語表示>

            // 最後に使用した言語が設定されていなければシステム言語にする
            string startupLanguage = AppSettings.LanguageCulture;
            // A null or empty saved culture falls back to the OS culture name, for example
            // "ja-JP".
            if (AppSettings.LanguageCulture == null || AppSettings.LanguageCulture == "")
                startupLanguage = System.Globalization.CultureInfo.CurrentCulture.Name;
            // This must run before the first FindResource call below, because every dialog string
            // key used in this method is defined in the culture dictionary.
            try
            {
                SetStartupLanguage(startupLanguage);
            }
            catch (Exception)
            {
                // A culture with no folder under Culture, e.g. "de-DE", falls back to en-US.
                SetStartupLanguage("en-US");
            }

            #endregion
            
            #region <Soft Ver and LSM Ver Check MsgDlg>
            {
                // Startup confirmation dialog. Only a false result exits; true or null continues
                // with the device search.
                string title = (string)App.Current.FindResource("CRDKS_Confirmation");     //確認
                string message = (string)App.Current.FindResource("CRDKS_ConfirmNotInUseLSMMsg1") + "\n"
                               + (string)App.Current.FindResource("CRDKS_ConfirmNotInUseLSMMsg2") + "\n\n"
                               + (string)App.Current.FindResource("CRDKS_ConfirmNotInUseLSMMsg3");
                string okname = (string)App.Current.FindResource("CRDKS_Execute");          //実行
                string cancelname = (string)App.Current.FindResource("CRDKS_ExitButton");   //終了
                bool canceldisp = true;
                var msgdlg = new MessageDlgWarning(title, message, okname, cancelname, canceldisp);
                msgdlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                bool? dlgResult = msgdlg.ShowDialog();
                if (dlgResult == false)
                {
                    // Shutdown still raises OnExit. At this point the device list is normally
                    // still empty, so OnExit only releases the mutex and saves the settings.
                    this.Shutdown();
                    return;
                }
            }
            #endregion

            // The string comparison is exact and case-sensitive. Only for Ethernet is a non-modal
            // notice shown while the search runs; any other value searches without one.
            if(AppSettings.CommunicationMethod == "Ethernet")
            {
                // サーチ中
                string text1 = "LSMPAK";
                string text2 = (string)Current.FindResource("CRDKS_SearchLSMMsg1") + "\n" + (string)Current.FindResource("CRDKS_SearchLSMMsg2");
                var msgdlg1 = new MessageDlgNormal(text1, text2);
                msgdlg1.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                msgdlg1.Show();
                // Awaiting the search frees the UI thread so the notice can render. The notice is
                // closed when control returns to this method.
                await LSMsManager.GetInstance().SearchLSMs();
                msgdlg1.Close();
            }
            else
                await LSMsManager.GetInstance().SearchLSMs();

            if (LSMsManager.GetInstance().LSMsList.Count > 0)
            {
                DebugCommander();
            }



            //LSM管理情報の更新  
            if(LSMsManager.GetInstance().LSMsList.Count > 0)
                foreach(var lsm in LSMsManager.GetInstance().LSMsList)
                    DeviceSerialNoData.Add(lsm.TheLSMModel.ControllerSerialNo);

            // Reset on every start. It becomes true only when one device, or several devices that
            // all agree, report inch capability.
            App.AppSettings.InchUnitEnable = false;

            //検出数チェック
            int cnt = LSMsManager.GetInstance().LSMsList.Count;
            // More than 8 devices ends the app after a notice. With no devices found, none of
            // these branches runs and MainWindow opens with the units unchanged.
            if (cnt > 8)
            {
                string t1 = (string)Current.FindResource("CRDKS_Confirmation");  // 確認
                string t2 = (string)Current.FindResource("CRDKS_UnitExceedMaxMsg1") + "\n"
                          + (string)Current.FindResource("CRDKS_UnitExceedMaxMsg2");
                string cancel = (string)Current.FindResource("CRDKS_ExitButton"); // 終了
                bool okdisp = false;
                var msgdlg = new MessageDlgNoneIcon(t1, t2, cancel, "", okdisp);
                msgdlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                msgdlg.ShowDialog();
                this.Shutdown();
                return;
            }
            else if (cnt == 1) //LSMM一時機
            {
                // With a single device, inch support simply follows that device's
                // InchCompatibleUnit.
                App.AppSettings.InchUnitEnable = LSMsManager.GetInstance().LSMsList[0].TheLSMModel.InchCompatibleUnit;

                //前回起動時から増減が無いか確認する
                int addeditem = 0;
                int deleteditem = 0;
                // IsCheckLastConfiguration reloads lsmDeviceConfig from the saved file. It must
                // therefore run before lsmDeviceConfig is overwritten below, or it would compare
                // the current devices with themselves. A false result shows the added and removed
                // counts, and cancelling that dialog exits.
                if (IsCheckLastConfiguration(ref addeditem, ref deleteditem) == false)
                {
                    CheckDeviceIdentificationDlg checkdeviceidentificationdlg = new CheckDeviceIdentificationDlg();
                    checkdeviceidentificationdlg.LSMAddedCount = addeditem;
                    checkdeviceidentificationdlg.LSMDeletedCount = deleteditem;
                    bool? dlgResult = checkdeviceidentificationdlg.ShowDialog();
                    if (dlgResult == false)
                    {
                        this.Shutdown();
                        return;
                    }
                }

                #region <システム構成変更時の起動処理>
                //システム構成を保存
                lsmDeviceConfig.SystemName = ProductInfo.Product;
                // Snapshot of the current devices, written to LSMDeviceConfig.xml in OnExit. The
                // count is stored as a string and parsed back there.
                lsmDeviceConfig.Version = ProductInfo.VersionString;
                lsmDeviceConfig.LSMDeviceCount = cnt.ToString();
                lsmDeviceConfig.LSMDeviceInfos = new List<LSMDeviceInfo>();
                LSMDeviceInfo lsminfo = null;
                // Copies model name, model code, serial number and COM number for each index, in
                // list order.
                for (int i = 0; i < cnt; i++)
                {
                    lsminfo = new LSMDeviceInfo();
                    lsminfo.ModelName = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerModelName;
                    lsminfo.ModelCode = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerModelCode;
                    lsminfo.SerialNo = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerSerialNo;
                    lsminfo.PortNo = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.COMNo;

                    lsmDeviceConfig.LSMDeviceInfos.Add(lsminfo);
                }

                //単位の設定されていなかったらそのままIN
                var unit = ComLib.LSMsManager.GetInstance().LSMsList[0].TheLSMModel.LengthUnit;
                // When the device's unit differs from the saved CommonUnit, the user must accept
                // CheckUnitConfig1, and the app then adopts the device's unit. DecimalDigit
                // becomes 5 for mm, 6 for IN, and 5 for anything else. Example: saved mm, device
                // reports IN gives CommonUnit IN and DecimalDigit 6; when the two units match,
                // DecimalDigit keeps its saved value.
                if (unit != App.AppSettings.CommonUnit)
                {
                    //CheckUnitConfig1が表示されていないので表示
                    CheckUnitConfig1Dlg checkunitconfigdlg1 = new CheckUnitConfig1Dlg();
                    bool? dlgResult = checkunitconfigdlg1.ShowDialog();
                    if (dlgResult == false)
                    {
                        this.Shutdown();
                        return;
                    }

                    App.AppSettings.CommonUnit = unit;
                    switch (App.AppSettings.CommonUnit)
                    {
                        case ComLib.Commander.enumLengthUnit.mm:
                            AppSettings.DecimalDigit = 5;
                            break;
                        case ComLib.Commander.enumLengthUnit.IN:
                            AppSettings.DecimalDigit = 6;
                            break;
                        default:
                            AppSettings.DecimalDigit = 5;
                            break;
                    }
                }
                #endregion
            }
            else if (cnt > 1) //LSMM複数台
            {
                //前回起動時から増減が無いか確認する
                int addeditem = 0;
                int deleteditem = 0;
                // Same saved-device check as the single-device branch, and it must likewise run
                // before lsmDeviceConfig is overwritten.
                if (IsCheckLastConfiguration(ref addeditem, ref deleteditem) == false)
                {
                    CheckDeviceIdentificationDlg checkdeviceidentificationdlg = new CheckDeviceIdentificationDlg();
                    checkdeviceidentificationdlg.LSMAddedCount = addeditem;
                    checkdeviceidentificationdlg.LSMDeletedCount = deleteditem;
                    bool? dlgResult = checkdeviceidentificationdlg.ShowDialog();
                    if (dlgResult == false)
                    {
                        this.Shutdown();
                        return;
                    }
                }

                //単位系がすべて同じか
                bool unitsame = true; //単位系同一かどうか
                // unitsame stays true only if every device has the same InchCompatibleUnit as the
                // first one. Example: [true, true, false] gives false, which takes the branch that
                // forces mm.
                bool unitinch = ComLib.LSMsManager.GetInstance().LSMsList[0].TheLSMModel.InchCompatibleUnit; //単位系
                for (int i = 1; i < cnt; i++)
                {
                    //inch対応単位を比較
                    unitsame &= (unitinch == ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.InchCompatibleUnit);
                }

                if (unitsame == true) //同一
                {
                    // All devices agree, so inch support follows their shared value.
                    App.AppSettings.InchUnitEnable = unitinch;
                    #region <システム構成変更時の起動処理>
                    //システム構成を保存
                    lsmDeviceConfig.SystemName = ProductInfo.Product;
                    lsmDeviceConfig.Version = ProductInfo.VersionString;
                    lsmDeviceConfig.LSMDeviceCount = cnt.ToString();
                    lsmDeviceConfig.LSMDeviceInfos = new List<LSMDeviceInfo>();
                    LSMDeviceInfo lsminfo = null;
                    for (int i = 0; i < cnt; i++)
                    {
                        lsminfo = new LSMDeviceInfo();
                        lsminfo.ModelName = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerModelName;
                        lsminfo.ModelCode = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerModelCode;
                        lsminfo.SerialNo = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerSerialNo;
                        lsminfo.PortNo = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.COMNo;

                        lsmDeviceConfig.LSMDeviceInfos.Add(lsminfo);
                    }

                    //白黒が混在しているか
                    bool b1 = true; //mm設定対象
                    // b2 stays true only if every device reports the same LengthUnit as the first,
                    // which is un2. A false b2 means the devices use mixed units.
                    bool b2 = true; //システム単位
                    ComLib.Commander.enumLengthUnit un1 = ComLib.Commander.enumLengthUnit.mm;
                    ComLib.Commander.enumLengthUnit un2 = ComLib.LSMsManager.GetInstance().LSMsList[0].TheLSMModel.LengthUnit;
                    for (int i = 1; i < cnt; i++)
                    {
                        b1 |= (un1 == ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.LengthUnit);
                        b2 &= (un2 == ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.LengthUnit);
                    }
                    // With mixed units, CheckUnitConfig3 lets the user choose a single application
                    // unit, and cancelling exits.
                    if (b2 == false) //白黒混在
                    {
                        //アプリの単位を選択
                        CheckUnitConfig3Dlg checkunitconfig3dlg = new CheckUnitConfig3Dlg();
                        bool? dlgResult = checkunitconfig3dlg.ShowDialog();
                        if (dlgResult == false)
                        {
                            this.Shutdown();
                            return;
                        }

                        // DecimalDigit follows the selected unit with the same 5 for mm, 6 for IN
                        // mapping, and it is set before the password is checked.
                        switch (checkunitconfig3dlg.SelectedUnit)
                        {
                            case ComLib.Commander.enumLengthUnit.mm:
                                AppSettings.DecimalDigit = 5;
                                break;
                            case ComLib.Commander.enumLengthUnit.IN:
                                AppSettings.DecimalDigit = 6;
                                break;
                            default:
                                AppSettings.DecimalDigit = 5;
                                break;
                        }

                        // CheckUnitConfig4 is shown only when the choice differs from the saved
                        // CommonUnit. Its result is ignored.
                        if (App.AppSettings.CommonUnit != checkunitconfig3dlg.SelectedUnit)
                        {
                            CheckUnitConfig4Dlg dlg = new CheckUnitConfig4Dlg();
                            dlg.ShowDialog();
                        }

                        //パスワード確認を行うか
                        //パスワード確認したか？
                        bool ispasswordcheck = false;
                        // The loop repeats until the password matches or the user cancels. When
                        // SecurityEnable and LockEnable are not both 1, it passes on the first
                        // round without showing any dialog.
                        while (!ispasswordcheck)
                        {
                            if (App.AppSettings.SecurityEnable == 1 && App.AppSettings.LockEnable == 1)
                            {
                                //PW入力ダイアログを表示
                                InputPasswordExDlg inputpasswordexdlg = new InputPasswordExDlg();
                                inputpasswordexdlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                bool? dlgResult2 = inputpasswordexdlg.ShowDialog();
                                if (dlgResult2 == true)
                                {
                                    string passwd_ref = "";
                                    // An empty RuntimeSecurity means the expected password is the
                                    // empty string. Otherwise the stored value is decrypted and
                                    // compared with Equals, which is case-sensitive and ordinal.
                                    if (App.AppSettings.RuntimeSecurity == "")
                                    {
                                        passwd_ref = "";
                                    }
                                    else
                                    {
                                        CryptographyManager cryptographyManager = new CryptographyManager();
                                        passwd_ref = cryptographyManager.Decrypt(App.AppSettings.RuntimeSecurity);
                                    }

                                    // パスワードチェック
                                    ispasswordcheck = inputpasswordexdlg.InputPassword.Equals(passwd_ref);
                                }
                                else
                                {
                                    //キャンセルで終了
                                    this.Shutdown();
                                    return;
                                }
                            }
                            else
                                ispasswordcheck = true;

                            // パスワード NG
                            if (ispasswordcheck == false)
                            {
                                // A wrong password shows this notice, and the loop then asks
                                // again.
                                string title = (string)Current.FindResource("CRDKS_InputPassword");
                                string message = (string)Current.FindResource("CRDKS_InputPasswordMsg1");
                                string okname = (string)Current.FindResource("CRDKS_YES");
                                bool canceldisp = false;
                                var msgdlg = new MessageDlgNoneIcon(title, message, okname, "", canceldisp);
                                msgdlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                msgdlg.ShowDialog();
                            }
                            else //パスワード OK
                            {
                                //選択した単位にして再度接続
                                for (int i = 0; i < cnt; i++)
                                {
                                    // Only devices whose unit differs from the choice are flagged
                                    // with QueryResetLSM and sent SSYS_UNIT. Example: units [mm,
                                    // IN, mm] with mm chosen sends the command to index 1 only.
                                    if (ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.LengthUnit != checkunitconfig3dlg.SelectedUnit)
                                    {
                                        //接続復帰処理
                                        ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.QueryResetLSM = true;

                                        //ユニット変更コマンドを発行
                                        ComLib.LSMsManager.GetInstance().LSMsList[i].TheCommander.SSYS_UNIT(checkunitconfig3dlg.SelectedUnit);
                                    }
                                }
                                // CommonUnit changes only after the password has passed.
                                App.AppSettings.CommonUnit = checkunitconfig3dlg.SelectedUnit;
                            }
                        }
                    }
                    else //白黒の混在無し
                    {
                        // With a uniform unit, this follows the single-device rule: the user
                        // confirms with CheckUnitConfig1, then the app adopts un2 and sets the
                        // matching DecimalDigit. No command is sent to any device here.
                        if (App.AppSettings.CommonUnit != un2)
                        {
                            //CheckUnitConfig1が表示されていないので表示
                            CheckUnitConfig1Dlg checkunitconfigdlg1 = new CheckUnitConfig1Dlg();
                            bool? dlgResult = checkunitconfigdlg1.ShowDialog();
                            if (dlgResult == false)
                            {
                                this.Shutdown();
                                return;
                            }

                            App.AppSettings.CommonUnit = un2;
                            switch (un2)
                            {
                                case ComLib.Commander.enumLengthUnit.mm:
                                    AppSettings.DecimalDigit = 5;
                                    break;
                                case ComLib.Commander.enumLengthUnit.IN:
                                    AppSettings.DecimalDigit = 6;
                                    break;
                                default:
                                    AppSettings.DecimalDigit = 5;
                                    break;
                            }

                        }
                    }
                    #endregion                    
                }
                else
                {
                    //使用単位メッセージ表示
                    App.AppSettings.InchUnitEnable = false;

                    //システム構成を保存
                    lsmDeviceConfig.SystemName = ProductInfo.Product;
                    // Same device snapshot as in the other branches. It is taken here because the
                    // devices differ in inch capability, so inch support has been forced off.
                    lsmDeviceConfig.Version = ProductInfo.VersionString;
                    lsmDeviceConfig.LSMDeviceCount = cnt.ToString();
                    lsmDeviceConfig.LSMDeviceInfos = new List<LSMDeviceInfo>();
                    LSMDeviceInfo lsminfo = null;
                    for (int i = 0; i < cnt; i++)
                    {
                        lsminfo = new LSMDeviceInfo();
                        lsminfo.ModelName = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerModelName;
                        lsminfo.ModelCode = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerModelCode;
                        lsminfo.SerialNo = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerSerialNo;
                        lsminfo.PortNo = ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.COMNo;

                        lsmDeviceConfig.LSMDeviceInfos.Add(lsminfo);
                    }

                    //白黒が混在しているか
                    bool b1 = true;   //mm設定対象

                    bool b2 = true;  //システム単位
                    ComLib.Commander.enumLengthUnit un1 = ComLib.Commander.enumLengthUnit.mm;
                    ComLib.Commander.enumLengthUnit un2 = ComLib.LSMsManager.GetInstance().LSMsList[0].TheLSMModel.LengthUnit;
                    for (int i = 1; i < cnt; i++)
                    {
                        b1 |= (un1 == ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.LengthUnit);
                        b2 &= (un2 == ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.LengthUnit);
                    }
                    // With mixed units here, CheckUnitConfig2 asks to switch every device to mm,
                    // and cancelling exits.
                    if (b2 == false) //白黒が混在していた
                    {
                        //オートにするか
                        CheckUnitConfig2Dlg checkunitconfig2dlg = new CheckUnitConfig2Dlg();
                        bool? dlgResult = checkunitconfig2dlg.ShowDialog();
                        if (dlgResult == false)
                        {
                            this.Shutdown();
                            return;
                        }
                        else
                        {
                            // The notice appears only when the saved unit is not already mm.
                            if (App.AppSettings.CommonUnit != ComLib.Commander.enumLengthUnit.mm)
                            {
                                CheckUnitConfig4Dlg dlgg = new CheckUnitConfig4Dlg();
                                dlgg.ShowDialog();
                            }

                            //オートにする(パスワード確認を行うか)
                            //パスワード確認したか？
                            bool ispasswordcheck = false;
                            // Same password loop as the mixed-unit path above. Here, though, the
                            // unit commands are sent after the loop ends rather than inside it.
                            while (!ispasswordcheck)
                            {
                                if (App.AppSettings.SecurityEnable == 1 && App.AppSettings.LockEnable == 1)
                                {
                                    //PW入力ダイアログを表示
                                    InputPasswordExDlg inputpasswordexdlg = new InputPasswordExDlg();
                                    inputpasswordexdlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    bool? dlgResult2 = inputpasswordexdlg.ShowDialog();
                                    if (dlgResult2 == true)
                                    {
                                        string passwd_ref = "";
                                        if (App.AppSettings.RuntimeSecurity == "")
                                        {
                                            passwd_ref = "";
                                        }
                                        else
                                        {
                                            CryptographyManager cryptographyManager = new CryptographyManager();
                                            passwd_ref = cryptographyManager.Decrypt(App.AppSettings.RuntimeSecurity);
                                        }

                                        // パスワードチェック
                                        ispasswordcheck = inputpasswordexdlg.InputPassword.Equals(passwd_ref);
                                    }
                                    else
                                    {
                                        //キャンセルで終了
                                        this.Shutdown();
                                        return;
                                    }
                                }
                                else
                                    ispasswordcheck = true;

                                // パスワード NG
                                if (ispasswordcheck == false)
                                {
                                    string title = (string)Current.FindResource("CRDKS_InputPassword");
                                    string message = (string)Current.FindResource("CRDKS_InputPasswordMsg1");
                                    string okname = (string)Current.FindResource("CRDKS_YES");
                                    bool canceldisp = false;
                                    var msgdlg = new MessageDlgNoneIcon(title, message, okname, "", canceldisp);
                                    msgdlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    msgdlg.ShowDialog();
                                }
                            }

                            //オートにして再度接続
                            for (int i = 0; i < cnt; i++)
                            {
                                // Only devices reporting IN get the reset flag and an
                                // SSYS_UNIT(mm) command; devices already in mm are left alone. The
                                // application unit then becomes mm with 5 decimal digits.
                                if (ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.LengthUnit == ComLib.Commander.enumLengthUnit.IN)
                                {
                                    //接続復帰処理
                                    ComLib.LSMsManager.GetInstance().LSMsList[i].TheLSMModel.QueryResetLSM = true;

                                    //ユニット変更コマンドを発行
                                    ComLib.LSMsManager.GetInstance().LSMsList[i].TheCommander.SSYS_UNIT(ComLib.Commander.enumLengthUnit.mm);
                                }
                            }
                            App.AppSettings.CommonUnit = ComLib.Commander.enumLengthUnit.mm;
                            AppSettings.DecimalDigit = 5;
                        }
                    }
                    else //白黒が混在しなかった
                    {
                        //unitをmmにする
                        if (App.AppSettings.CommonUnit != ComLib.Commander.enumLengthUnit.mm)
                        {
                            //CheckUnitConfig1が表示されていないので表示
                            CheckUnitConfig1Dlg checkunitconfigdlg1 = new CheckUnitConfig1Dlg();
                            // With the same unit on every device but differing inch capability,
                            // the app is moved to mm without sending any command. The user is
                            // asked only when the saved unit was not already mm.
                            bool? dlgResult = checkunitconfigdlg1.ShowDialog();
                            if (dlgResult == false)
                            {
                                this.Shutdown();
                                return;
                            }
                            else
                            {
                                App.AppSettings.CommonUnit = ComLib.Commander.enumLengthUnit.mm;
                                AppSettings.DecimalDigit = 5;
                            }
                        }
                    }
                }
            }

            // From here on, closing MainWindow ends the application. This line is also reached
            // when no device was found.
            this.ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow main = new MainWindow();
            main.Show();
         


        }

        /// <summary>
        /// Order of work: release the mutex, stop measurement polling on every device, send the
        /// per-device command sequences, then save settings and the device snapshot. base.OnExit
        /// sits in the finally block, so it runs even if saving fails.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            // _mutex is non-null only in the instance that acquired it, because a second instance
            // clears it in OnStartup.
            if (_mutex != null)
            {
                _mutex.ReleaseMutex();
                _mutex.Close();
                _mutex = null;
            }

            // 測定データポーリング停止
            foreach (var lsm in LSMsManager.GetInstance().LSMsList)
                lsm.TheLSMModel.LSMMeasurementModel.StopPolling();

            // po停止
            foreach (var lsm in LSMsManager.GetInstance().LSMsList)
            {
                // For each device: PMEAS_CL, remember the current GCOND_P value, then for j from 0
                // through 19 (20 values) select it with SCOND_P and call PSTAT_E(false) and
                // PSTAT_C(true). Finally the remembered value is selected again.
                var cmd = lsm.TheCommander;
                cmd.PMEAS_CL();
                var cond = cmd.GCOND_P();
                for (int j = 0; j <= 19; j++)
                {
                    cmd.SCOND_P(j);
                    cmd.PSTAT_E(false);
                    cmd.PSTAT_C(true);
                }
                cmd.SCOND_P(cond);
            }
            // The send and receive halves run as two separate passes, so every device has received
            // the command before any response is read.
            foreach (var lsm in LSMsManager.GetInstance().LSMsList)
                lsm.TheCommander.PCOND_STR_SenndCommand();
            foreach (var lsm in LSMsManager.GetInstance().LSMsList)
                lsm.TheCommander.PCOND_STR_ReceiveResponse();
            foreach (var lsm in LSMsManager.GetInstance().LSMsList)
            {
                var cmd = lsm.TheCommander;
                // SRING_T(0) followed by PRING_C, one device at a time.
                cmd.SRING_T(0);
                cmd.PRING_C();
            }

            try
            {
                // App Setting Save
                string settingFileName =
                    string.Format("{0}\\{1}",
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                                @"Mivorio\LSMPAK\3.0\ProgramData\AppSettings.xml");
                var serializer = new XmlSerializer(typeof(classAppSettings));
                // The file is overwritten, not appended, using UTF-8 encoding.
                using (var sw = new StreamWriter(settingFileName, false, System.Text.Encoding.UTF8))
                {
                    serializer.Serialize(sw, App.AppSettings);
                }

                //検出台数に"1"以上のコンフィグ値があったらシステム構成ファイルを作る
                int val;
                // The count is stored as a string, so text that will not parse counts as 0.
                // Example: "3" saves the snapshot, while null or "" skips saving.
                if (!int.TryParse(lsmDeviceConfig.LSMDeviceCount, out val))
                    val = 0;

                if (val > 0)
                    SaveLSMDeviceConfig();

            }
            catch (Exception)
            { 
            }
            finally
            {
                // Runs whether saving succeeded or failed, because the catch above discards every
                // exception.
                base.OnExit(e);
            }
        }

        /// <summary>
        /// アプリケーションの言語を選択された言語に変更する
        /// </summary>
        /// <param name="cultureCode">カルチャーコード(指定したソースの大文字小文字に注意すること)</param>
        public void SetStartupLanguage(string cultureCode)
        {
            // Builds a relative URI such as Culture/en-US/CultureResourceDictionary.xaml from the
            // culture code. Setting Source loads the file at once and throws if it is missing, and
            // this happens before the old dictionary is removed, so a failed call leaves the
            // current language in place.
            ResourceDictionary xamlCultureResourceDictionary = new ResourceDictionary();
            xamlCultureResourceDictionary.Source = new Uri("Culture/" + cultureCode + "/CultureResourceDictionary.xaml", System.UriKind.Relative);

            //元からあるリソースディクショナリを探す
            ResourceDictionary xamlCultureRemoveRD = Application.Current.Resources.MergedDictionaries.FirstOrDefault(m => m.Source.OriginalString.EndsWith("CultureResourceDictionary.xaml"));

            //リソースディクショナリが見つかった場合はそれを削除する
            if (xamlCultureRemoveRD != null)
                Application.Current.Resources.MergedDictionaries.Remove(xamlCultureRemoveRD);

            //新しいリソースディクショナリを挿入する
            Application.Current.Resources.MergedDictionaries.Add(xamlCultureResourceDictionary);
        }

        /// <summary>
        /// 前回起動時と構成の変更が無いかチェック
        /// 増減数を以下で返却
        /// 追加されたモデル：addeditem
        /// 削除されたモデル：deleteditem
        /// </summary>
        /// <returns></returns>
        private bool IsCheckLastConfiguration(ref int addeditem, ref int deleteditem)
        {
            //コンフィグ読み込み
            LoadLSMDeviceConfig();

            // val is the device count from the saved file. Zero, a missing file or a count that
            // will not parse returns true and leaves both ref arguments unchanged.
            int val;
            if (!int.TryParse(lsmDeviceConfig.LSMDeviceCount, out val))
                val = 0;
            // foundCount counts saved serials still present now, and newCount counts saved serials
            // no longer present. The loop reads LSMDeviceInfos by index up to val, so the list
            // needs at least val entries.
            int foundCount = 0; //前回ファイル検出分
            int newCount = 0; //前回となるファイルに無い

            if (val > 0)
            {
                for (int i = 0; i < val; i++)
                {
                    if (DeviceSerialNoData.Contains(lsmDeviceConfig.LSMDeviceInfos[i].SerialNo))
                        foundCount++;
                    else
                        newCount++;
                }
            }
            else
                return true; //前回ファイルが無かった

            //比較
            if (val == LSMsManager.GetInstance().LSMsList.Count)
            {
                // Example: saved [A, B, C] and current [A, B, D] give equal counts, found 2 and
                // missing 1, so added is 1, deleted is 1, and the result is false. Saved [A, B]
                // with current [A, B, C] has unequal counts, so added is 1, deleted is 0, and the
                // result is false.
                if (foundCount == val && newCount == 0)
                    return true;//何も変更されていない
                else
                {
                    addeditem = LSMsManager.GetInstance().LSMsList.Count - foundCount;
                    deleteditem = newCount;
                    return false;
                }
            }
            else
            {
                addeditem = LSMsManager.GetInstance().LSMsList.Count - foundCount;
                deleteditem = newCount;
                return false;
            }
        }

        /// <summary>
        /// 接続PC構成ファイルをロードする
        /// </summary>
        private void LoadLSMDeviceConfig()
        {
            //接続PC構成ファイルを取得する
            string fileName = string.Format("{0}\\{1}",
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    @"Mivorio\LSMPAK\3.0\ProgramData\LSMDeviceConfig.xml");
            // When the file is absent, lsmDeviceConfig keeps its current contents. A
            // deserialization error propagates to the caller in OnStartup.
            if (System.IO.File.Exists(fileName))
            {
                var serializer = new XmlSerializer(typeof(LSMDeviceConfig));
                using (var sr = new StreamReader(fileName, System.Text.Encoding.UTF8))
                {
                    lsmDeviceConfig = (LSMDeviceConfig)serializer.Deserialize(sr);
                }
            }
        }

        /// <summary>
        /// 接続PC構成ファイル保存処理
        /// </summary>
        /// <returns>出力結果</returns>
        private bool SaveLSMDeviceConfig()
        {
            // Overwrites LSMDeviceConfig.xml with the static lsmDeviceConfig. It returns true on
            // success and false on any exception, and OnExit ignores the return value.
            bool result = false;

            try
            {
                // 設定値セーブを行う
                string fileName = string.Format("{0}\\{1}",
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                            @"Mivorio\LSMPAK\3.0\ProgramData\LSMDeviceConfig.xml");
                var serializer = new XmlSerializer(typeof(LSMDeviceConfig));
                using (var sw = new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
                {
                    serializer.Serialize(sw, App.lsmDeviceConfig);
                }
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// A minimized window is restored first, and then the window is brought to the foreground.
        /// ShowWindowAsync posts the request and returns without waiting for it.
        /// </summary>
        public static void WakeupWindow(IntPtr hWnd)
        {
            if (IsIconic(hWnd))
            {
                ShowWindowAsync(hWnd, SW_RESTORE);
            }
            SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// Returns the first other process with the same process name and the same executable path,
        /// with the path compared case-insensitively. It returns null when no such process exists.
        /// </summary>
        public static Process GetPreviousProcess()
        {
            Process curProcess = Process.GetCurrentProcess();
            Process[] allProcesses = Process.GetProcessesByName(curProcess.ProcessName);
            foreach (Process process in allProcesses)
            {
                if (process.Id != curProcess.Id &&
                  string.Compare(process.MainModule.FileName, curProcess.MainModule.FileName, true) == 0)
                {
                    return process;
                }
            }
            return null;
        }
    }




}
