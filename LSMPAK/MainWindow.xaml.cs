/*
 * Hosts the application's main frame and binds the window to the shared CommonSettingViewModel
 * singleton. At construction it copies App.AppSettings into that view model and applies the
 * display language. Applying the language swaps the culture resource dictionary and reloads the
 * help CSV and the error list. It also registers an app-wide mouse-enter handler that feeds help
 * keys to the view model. On close it saves per-device and calculation files, writes the view
 * model back into App.AppSettings and exports calibration data. Minimising or maximising records
 * the external PDF viewer's state, which is rebuilt when the window returns to Normal.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;

using ComLib;
using LSMPAK.Model;
using LSMPAK.View;
using LSMPAK.ViewModels;

namespace LSMPAK
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The dialogs take this same singleton instance, so help state and calculation values set
        /// here are seen there and the other way round.
        /// </summary>
        private CommonSettingViewModel _commonSetting;        // 共通設定
        /// <summary>
        /// Set on the first MainFrame Loaded event so the home page is navigated to only once.
        /// </summary>
        private bool initialLoadMainwindow;                 // メインページの遷移

        // 外部PDFディスプレイの状態保存
        private int pdfZoomOption;
        /// <summary>
        /// Filled by ref from the PDF viewer when the window is minimised or maximised, and applied
        /// back when it returns to Normal.
        /// </summary>
        private double pdfZoomFactor;
        private double pdfWidth;
        private double pdfHeight;
        private bool pdffacingPages;
        private int pdfpageColumns;
        private int pdfpageRows;
        private int pdfrotateView;
        /// <summary>
        /// Starts at 1, so a restore before any capture opens page 1; the other saved PDF fields
        /// start at zero or false.
        /// </summary>
        private int pdfPageNuumberBefore = 1;
        
        // 画面遷移
        private System.Windows.Navigation.NavigationService _naviSetting;
        /// <summary>
        /// Pages addressed by Navigate(int): index 0 is the home page, 1 the device detail page and
        /// 2 the calculation detail page.
        /// </summary>
        private readonly List<Uri> _uriListSetting = new List<Uri>
        {
            new Uri("View/PageContentHomeView.xaml", System.UriKind.Relative),       
            new Uri("View/PageContentDetailDeviceView.xaml", System.UriKind.Relative),
            new Uri("View/PageContentDetailCalcView.xaml", System.UriKind.Relative),  
        };

        public MainWindow()
        {
            InitializeComponent();

            initialLoadMainwindow = false;

            // Cached for the one-time home navigation in MainFrame_Loaded.
            _naviSetting = MainFrame.NavigationService;

            // ウィンドウを表示する画面の位置をデスクトップの中央に変更する
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            // 共通設定用ダイアログのViewModel設定
            _commonSetting = CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;

            // App.AppSettingsで読み込んだ設定をビューモデルにセットする
            LoadCommonSettings();

            // ヘルプ：Tag にヘルプキーを持つコントロール（メニューバー、詳細タブ、設定・校正・光量のダイアログ）を指すと
            // そのガイダンスを表示する
            EventManager.RegisterClassHandler(typeof(FrameworkElement), MouseEnterEvent, new System.Windows.Input.MouseEventHandler(HelpItem_MouseEnter));
        }

        /// <summary>
        /// ヘルプ表示中に指したコントロールの Tag が helplink CSV のキーなら、それをヘルプ項目にする
        /// </summary>
        private void HelpItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The class handler is registered for FrameworkElement, so the cast holds; only a
            // string Tag is treated as a help key.
            string key = ((FrameworkElement)sender).Tag as string;
            // A key is taken only while help display is on and only if the loaded help CSV has an
            // entry for it; otherwise the current help item is left as it is.
            if (_commonSetting.HelpButtonVisible && key != null
                && _commonSetting.HelpGuidanceDictionary != null && _commonSetting.HelpGuidanceDictionary.ContainsKey(key))
            {
                _commonSetting.HelpGuidanceItem = key;
            }
        }

        /// <summary>
        /// 画面表示言語を切り替える
        /// </summary>
        /// <param name="cultureCode"></param>
        public void SetLanguage(string cultureCode)
        {
            // The Source setter loads the XAML at once, so a missing culture folder throws here,
            // before the current language dictionary is removed; that is what lets
            // LoadCommonSettings retry with en-US.
            var languageResource = new ResourceDictionary();
            languageResource.Source = new Uri("Culture/" + cultureCode + "/CultureResourceDictionary.xaml", UriKind.Relative);
            // Only the first merged dictionary whose source ends with
            // CultureResourceDictionary.xaml is replaced, and later FindResource calls resolve
            // against the new one.
            var rsrcDict = Application.Current.Resources.MergedDictionaries.FirstOrDefault(m => m.Source.OriginalString.EndsWith("CultureResourceDictionary.xaml"));
            if (rsrcDict != null)
            {
                Application.Current.Resources.MergedDictionaries.Remove(rsrcDict);
            }
            // The help CSV and error list are reloaded after the swap so all three use the same
            // language; the help file is chosen from LanguageCulture.Value, not from cultureCode,
            // so that value must be set before this method is called, as LoadCommonSettings does.
            Application.Current.Resources.MergedDictionaries.Add(languageResource);

            // ヘルプデータを読み込み
            LoadHelpLinkData(_commonSetting.LanguageCulture.Value);

            // 表示言語に合わせてエラーリストを更新
            classLSMErrorDictionaries.Instance.UpdateErrorsListContent();
        }

        private void MainFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the frame re-enters the visual tree; the flag stops the
            // home page from replacing the current page.
            if (initialLoadMainwindow == true)
            {
                return;
            }

            initialLoadMainwindow = true;
            _naviSetting.Navigate(_uriListSetting[0]);
        }

        /// <summary>
        /// Navigates the main frame to any page URI; an exception from Navigate is caught and
        /// passed to ShowNavigationError with the same URI.
        /// </summary>
        public void Navigate(Uri targetUri)
        {
            try
            {
                MainFrame.Navigate(targetUri);
            }
            catch (Exception)
            {
                ShowNavigationError(targetUri);
            }
        }

        /// <summary>
        /// Index-based form: nPageID selects from _uriListSetting, valid values 0 to 2.
        /// </summary>
        public void Navigate(int nPageID)
        {
            try
            {
                MainFrame.Navigate(_uriListSetting[nPageID]);
            }
            catch (Exception)
            {
                ShowNavigationError(_uriListSetting[nPageID]);
            }
        }

        private void ShowNavigationError(Uri targetUri)
        {
        }

        /// <summary>
        /// Answering no in the confirmation sets e.Cancel and returns before any file is written;
        /// when ForceExit is set, the dialog is skipped and every save below runs.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 強制終了でなければ確認ダイアログを出す
            if (_commonSetting.ForceExit.Value == false)
            {
                // プログラムを終了しますか？
                string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
                string strmessage = (string)Application.Current.FindResource("CRDKS_ExitMsg");
                string buttonYes = (string)Application.Current.FindResource("CRDKS_YES");
                string buttonNo = (string)Application.Current.FindResource("CRDKS_NO");

                MessageDlgNoneIcon messageDialog = new MessageDlgNoneIcon(title, strmessage, buttonYes, buttonNo, true);
                // Owner is the application's main window, so the confirmation stays above it.
                var window = Application.Current.MainWindow as MainWindow;
                messageDialog.Owner = window;
                // A false result cancels the close; any other result continues with the saves.
                if (messageDialog.ShowDialog() == false)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // LSMデバイスの設定ファイルのパスを取得
            var count = LSMsManager.GetInstance().LSMsList.Count;
            string serial = "";

            //LSM機種毎の設定ファイルを保存するフォルダを作成
            for (var i = 0; i< count; i++)
            {
                // SettingFilename is reset inside this loop, so only when at least one device is
                // listed; UpdateCommonSettings then copies it into App.AppSettings when ForceExit
                // is false, so with one or more devices the stored name becomes empty, and with
                // none the previous name is kept.
                serial = LSMsManager.GetInstance().LSMsList[i].TheLSMModel.ControllerSerialNo;
                
                // メインウィンドウ終了時に、制御デバイスの設定ファイル参照パスをリセットする
                _commonSetting.SettingFilename.Value = "";

                // Each controller gets its own folder named after its serial number under the
                // common Documents ProgramData path; CreateDirectory also creates missing parent
                // folders.
                string folderName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments)
               + @"\" + "Mivorio\\LSMPAK\\3.0\\ProgramData\\" + serial;
                if (!System.IO.Directory.Exists(folderName))
                {
                    System.IO.Directory.CreateDirectory(folderName);
                }

                // 制御デバイスの設定ファイルを保存する
                string filePath = folderName + @"\" + "MeasurementConfig.xml";
                // The file name is fixed, so two devices with the same serial write to the same
                // file and the later one in the list wins.
                LSMsManager.GetInstance().LSMsList[i].TheLSMModel.SaveMeasurementConfigFile(filePath);
            }

            // 計算実行設定の保存
            if (_commonSetting.Calculation.Enabled.Value == true)
            {
                // Written only when calculation is enabled; one file serves all devices, unlike
                // the per-serial measurement files.
                string FilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments)
                    + @"\" + "Mivorio\\LSMPAK\\3.0\\ProgramData\\CalculationConfig.xml";
                _commonSetting.SaveCalculationConfig(FilePath);
            }

            // 共通情報を保存する
            UpdateCommonSettings();

            // 校正・補正情報をCSVファイルに出力する
            classCalculationModel.GetInstance().SaveCalPreOff();
        }

        /// <summary>
        /// ヘルプデータを読み込み
        /// </summary>
        /// <param name="cultureCode"></param>
        private void LoadHelpLinkData(string cultureCode)
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Any failure while reading or adding records only goes to the console; the help
            // dictionaries on the view model then keep their previous contents, because they are
            // assigned only after every record has been read.
            try
            {
                // Any culture other than ja-JP uses the English file; File.Exists resolves this
                // relative path against the process's current directory.
                string strFileName = "Resources/helplink_us.csv";

                if (_commonSetting.LanguageCulture.Value == "ja-JP")
                {
                    strFileName = "Resources/helplink_jp.csv";
                }
                else if(_commonSetting.LanguageCulture.Value == "en-US")
                {
                    strFileName = "Resources/helplink_us.csv";
                }

                Dictionary<string, string> guidanceDictionary = new Dictionary<string, string>();
                Dictionary<string, string> guidanceDictionary2 = new Dictionary<string, string>();
                Dictionary<string, string> guidanceDictionary3 = new Dictionary<string, string>();
                Dictionary<string, string> guidanceDictionary4 = new Dictionary<string, string>();
                // A missing file is not an error: empty dictionaries are published, so
                // HelpItem_MouseEnter finds no keys and no guidance appears.
                if (File.Exists(strFileName))
                {
                    CsvFile csv = new CsvFile();
    
                    IEnumerable<List<string>> records = csv.Read(strFileName, null);      // ファイルの読み込み
                    // Each record needs at least five fields, with column 0 as a unique key; a
                    // short row gives an index error and a repeated key makes Dictionary.Add
                    // throw, and both end in the catch below.
                    foreach (List<string> record in records)
                    {
                        guidanceDictionary.Add(record[0], record[1]);
                        guidanceDictionary2.Add(record[0], record[2]);
                        guidanceDictionary3.Add(record[0], record[3]);
                        guidanceDictionary4.Add(record[0], record[4]);
                    }
                }

                // Columns 2, 3 and 4 become the guidance text, first keyword and second keyword
                // maps, all keyed by column 0.
                _commonSetting.HelpGuidanceDictionary = guidanceDictionary2;
                _commonSetting.HelpKeyword1Dictionary = guidanceDictionary3;
                _commonSetting.HelpKeyword2Dictionary = guidanceDictionary4;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// App.AppSettingsで読み込んだ設定をビューモデルにセットする
        /// </summary>
        private void LoadCommonSettings()
        {
            // 表示言語
            var cultureCode = App.AppSettings.LanguageCulture;
            // A null or empty stored language falls back to the OS culture name, for example ja-JP
            // or en-US.
            if(App.AppSettings.LanguageCulture == null || App.AppSettings.LanguageCulture == "")
            {
                cultureCode = CultureInfo.CurrentCulture.Name;
            }
            // Set before SetLanguage because the help CSV is chosen from this value, and set again
            // in the catch so the fallback language and the stored value agree.
            _commonSetting.LanguageCulture.Value = cultureCode;
            try
            {
                this.SetLanguage(cultureCode);
            }
            catch (Exception)
            {
                // A culture with no folder under Culture, e.g. "de-DE", falls back to en-US.
                cultureCode = "en-US";
                _commonSetting.LanguageCulture.Value = cultureCode;
                this.SetLanguage(cultureCode);
            }

            // 通信方式
            _commonSetting.ConnectionMethod.Value = App.AppSettings.ConnectionMethod;
            // Only Ethernet copies the IP search range and count; every other method is recorded
            // as USB and the view model's search values stay as they were.
            if (_commonSetting.ConnectionMethod.Value == enumConnectionMethod.Ethernet)
            {
                App.AppSettings.CommunicationMethod = "Ethernet";

                _commonSetting.IPAddressSearchRange_Min.Value = App.AppSettings.IPAddressSearchRange_Min;
                _commonSetting.IPAddressSearchRange_Max.Value = App.AppSettings.IPAddressSearchRange_Max;
                _commonSetting.IPAddressSearchCount.Value = App.AppSettings.IPAddressSearchCount;
            }
            else
            {
                App.AppSettings.CommunicationMethod = "USB";
            }

            // 表示単位系
            _commonSetting.InchUnitEnable.Value = App.AppSettings.InchUnitEnable;

            // 表示単位
            _commonSetting.CommonUnit.Value = App.AppSettings.CommonUnit;

            // 表示小数点以下桁数
            _commonSetting.DecimalDigit.Value = App.AppSettings.DecimalDigit;

            // 実行時セキュリティ
            if (App.AppSettings.RuntimeSecurity == "")
            {
                // An empty value skips decryption and stays empty; any other value is decrypted,
                // the reverse of the Encrypt call in UpdateCommonSettings, so both must use the
                // same CryptographyManager scheme.
                _commonSetting.RuntimeSecurity.Value = App.AppSettings.RuntimeSecurity;
            }
            else
            {
                CryptographyManager crypto = new CryptographyManager();
                _commonSetting.RuntimeSecurity.Value = crypto.Decrypt(App.AppSettings.RuntimeSecurity);
            }

            // 機能設定の状態（変更中フラグ、変更完了フラグ）
            _commonSetting.SecurityEnable.Value = (enumSecurity)Enum.ToObject(typeof(enumSecurity), App.AppSettings.SecurityEnable);
            // Enum.ToObject converts the stored numbers without checking that they name a defined
            // member; since UpdateCommonSettings always saves LockEnable as 1, every start after a
            // normal save reads the enum value 1 here.
            _commonSetting.LockEnable.Value = (enumLock)Enum.ToObject(typeof(enumLock), App.AppSettings.LockEnable);

            // 制御デバイスの設定ファイル（操作メニュー）
            _commonSetting.SettingFilename.Value = App.AppSettings.Settingfilename;

            // 計算実行設定
            _commonSetting.UseCaluculation.Value = App.AppSettings.UseCaluculation;

            // 計算設定のファイル
            _commonSetting.CalcSettingFilename.Value = App.AppSettings.CalcSettingfilename;
        }

        /// <summary>
        /// 共通設定をApp.AppSettingsに最資本設定する
        /// </summary>
        public void UpdateCommonSettings()
        {
            // 表示言語
            App.AppSettings.LanguageCulture = _commonSetting.LanguageCulture.Value;

            // 通信方式
            App.AppSettings.ConnectionMethod = _commonSetting.ConnectionMethod.Value;
            // Mirrors LoadCommonSettings: the CommunicationMethod string follows the enum, and the
            // IP values are written only for Ethernet, so switching to USB keeps the last saved
            // Ethernet values.
            if (_commonSetting.ConnectionMethod.Value == enumConnectionMethod.Ethernet)
            {
                App.AppSettings.CommunicationMethod = "Ethernet";
                App.AppSettings.IPAddressSearchRange_Min = _commonSetting.IPAddressSearchRange_Min.Value;
                App.AppSettings.IPAddressSearchRange_Max = _commonSetting.IPAddressSearchRange_Max.Value;
                App.AppSettings.IPAddressSearchCount = _commonSetting.IPAddressSearchCount.Value;
            }
            else
            { 
                App.AppSettings.CommunicationMethod = "USB";
            }

            // 表示単位
            App.AppSettings.CommonUnit = _commonSetting.CommonUnit.Value;

            // 表示小数点以下桁数
            App.AppSettings.DecimalDigit = _commonSetting.DecimalDigit.Value;

            // 実行時セキュリティ
            if (_commonSetting.RuntimeSecurity.Value == "")
            {
                App.AppSettings.RuntimeSecurity = _commonSetting.RuntimeSecurity.Value;
            }
            else
            {
                CryptographyManager crypto = new CryptographyManager();
                // Stored encrypted; LoadCommonSettings decrypts it on the next start.
                App.AppSettings.RuntimeSecurity = crypto.Encrypt(_commonSetting.RuntimeSecurity.Value);
            }

            // 機能設定の状態（変更中フラグ、変更完了フラグ）
            // 常にロック設定にする
            App.AppSettings.SecurityEnable = (uint)_commonSetting.SecurityEnable.Value;
            App.AppSettings.LockEnable = 1u;

            // 強制終了でなければ
            if(_commonSetting.ForceExit.Value == false)
            {
                // 制御デバイスの設定ファイル（操作メニュー）
                App.AppSettings.Settingfilename = _commonSetting.SettingFilename.Value;

                // 計算実行設定のファイルを保存する
                App.AppSettings.UseCaluculation = _commonSetting.Calculation.Enabled.Value;

                // 校正・補正に使用する設定ファイル
                App.AppSettings.CalcSettingfilename = _commonSetting.CalcSettingFilename.Value;
            }
        }

        /// <summary>
        /// 遷移終了後、ヘルプガイダンス表示をクリアする。
        /// </summary>
        private void MainFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // ヘルプガイダンス表示テキストを空にする
            _commonSetting.HelpGuidanceItem = "";
            // Runs after every frame navigation, so guidance set on one page does not carry over
            // to the next.
            _commonSetting.HelpGuidanceMessage = "";
        }


        /// <summary>
        /// 画面最小化・最大化時はPDFウィンドウの表示状態を保存し、
        /// 画面標準表示時はPDFウィンドウを保存した状態で標準表示にする。
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // A null result skips all PDF handling.
            var pdfView = PDFView.IsExistInstance();
            if (pdfView != null)
            {
                // 外部参照PDFを同じ画面領域内で表示する
                pdfView.Owner = Application.Current.MainWindow as MainWindow;

                // Minimising and maximising both take a snapshot of page, zoom, size and layout,
                // so the most recent such change supplies the values used on restore.
                if ((this.WindowState == WindowState.Minimized) || (this.WindowState == WindowState.Maximized))
                {
                    // 最大化、最小化の直前の状態を保存する
                    pdfPageNuumberBefore = pdfView.GetCurrentPageNumber();
                    pdfZoomOption = pdfView.GetZoomOption(ref pdfZoomFactor);
                    pdfView.GetViewSize(ref pdfWidth, ref pdfHeight);
                    pdfView.GetViewLayout(ref pdffacingPages, ref pdfpageColumns, ref pdfpageRows, ref pdfrotateView);
                }
                else if (this.WindowState == WindowState.Normal)
                {
                    // 標準状態で表示するPDFウィンドウは、遅延ロードするため、最新の状態に更新する
                    pdfView.Close();
                    // The old viewer is closed and GetInstance supplies a new one; owner, window
                    // state and the saved values are applied before Show.
                    pdfView = PDFView.GetInstance();

                    // 外部参照PDFを同じ画面領域内で表示する
                    pdfView.Owner = Application.Current.MainWindow as MainWindow;
                    pdfView.IsQueryDetail = false;

                    // 確実にNomal状態にする。
                    pdfView.WindowState = WindowState.Normal;

                    // If no minimise or maximise has happened yet, this restores page 1 with zero
                    // zoom, size and layout values and facing pages off.
                    pdfView.SetCurrentPageNumber(pdfPageNuumberBefore);
                    pdfView.SetZoomOption(pdfZoomOption, pdfZoomFactor);
                    pdfView.SetViewSize(pdfWidth, pdfHeight);
                    pdfView.SetViewLayout(pdffacingPages, pdfpageColumns, pdfpageRows, pdfrotateView);

                    pdfView.Show();
                }
            }
        }

    }
}
