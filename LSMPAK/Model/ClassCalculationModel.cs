/*
 * Derives one calculated value from several LSM measurement channels, judges it against configured
 * limits, and records it in a chart history, statistics, a list display and a temporary
 * quoted-text file. Calculate drives each pass: it checks the data set for missing or failing
 * channels, reduces the values with CalculateFunction, applies the calibration, preset and offset
 * processor, rounds, judges with OkNgJudge and records the result. Assigning Arguments rebuilds
 * the label-to-LSM dictionary that the measurement commands and clear methods walk. Calibration
 * and preset commands set a wait flag, trigger one measurement and poll until Calculate consumes
 * the next non-idle value or time runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Prism.Mvvm;
using ComLib;
using static ComLib.Commander;

using System.Windows.Media;

using System.Windows.Threading; // DispatcherTimer
using System.Threading.Tasks;
using LSMPAK.ViewModels;
using Reactive.Bindings;

using System.Diagnostics;	// For StopWatch Class
using System.Globalization;
using System.Reactive.Linq;
using System.Reactive.Concurrency;

using System.IO;
using System.Collections.ObjectModel;
using System.Reactive;
using Reactive.Bindings.Extensions;
using System.Reactive.Disposables;

namespace LSMPAK.Model
{
    /// <summary>
    /// Bindable model. Every public property setter goes through SetProperty, which raises change
    /// notification only when the new value differs from the stored one, so bindings and the
    /// chained setters further down react only to real changes.
    /// </summary>
    public class classCalculationModel : BindableBase
    {
        /// <summary>
        /// Backing field for the shared instance; stays null until GetInstance first runs.
        /// </summary>
        private static classCalculationModel _CalculationModelObj;
        public classCalculationVM TheViewModel;

        // Constructors
        /// <summary>
        /// クラスのシングルトンインスタンスを１つだけ取得する手段を提供します。
        /// </summary>
        /// <returns>クラスの１つだけのインスタンス。</returns>
        /// <remarks>
        /// このキーワードを用いて情報インスタンスを１つだけ作成してください。
        /// GetInstance()メソッドを使用して情報インスタンスを取得してください。
        /// </remarks>
        public static classCalculationModel GetInstance()
        {
            // Lazy creation: the first call builds the model and then a classCalculationVM
            // wrapping it, stored in CommonSettingViewModel.Instance.Calculation. Later calls
            // return the same object and never touch the view model again.
            if (_CalculationModelObj == null)
            {
                _CalculationModelObj = new classCalculationModel();
                CommonSettingViewModel.Instance.Calculation = new classCalculationVM(_CalculationModelObj);
            }
            return _CalculationModelObj;
        } // classCalculationModel.GetInstance

        /// <summary>
        /// The order of steps matters. MakeCalcTargetCurrentLSMsList reads
        /// TagertMeasurementItems.Count, so MakeCalcTargetLSMsList must run first. The statistics
        /// processor and the collections must exist before any Calculate call. The temporary writer
        /// is opened last, after its folder is guaranteed to exist.
        /// </summary>
        public classCalculationModel()
        {
            // Item-Group(計算対象)
            MakeCalcTargetLSMsList();
            // Builds the working copy of the target list and copies selection state into it from
            // the master list by referred label.
            MakeCalcTargetCurrentLSMsList();

            // 統計値
            StatisticsProcessor = new classStatisticsProcessor();
            // Mirrors the processor's DataCount into a ReactiveProperty so the UI can bind to the
            // number of statistics samples.
            StatisticsDataCount = StatisticsProcessor
                .ObserveProperty(c => c.DataCount)
                .ToReactiveProperty();
            MeasurementHistory = new ObservableCollection<classLSMMeasurementModel.classOnceData>();
            ListLines = new ObservableCollection<classLSMMeasurementModel.classListLine>();
            ErrorsCollection = new ObservableCollection<classLSMMeasurementModel.classErrorsCollectionElement>();

            // Overrides the field initializer, which is true.
            IsPair = false;

            // Item-Group(計算実行) Cal/Pre/Off, Zero-run
            CalPreOffProcessor = new classCalPreOffProcessor();
            // Saved calibration, preset and offset state is restored only when its file exists.
            // Otherwise the processor keeps its freshly constructed state, and nothing is written
            // until SaveCalPreOff is called.
            if (File.Exists(App.Instance.CalculationCalibrationPresetOffsetFile_FullPathName))
            {
                LoadCalPreOff();
            }
            CalculationFolderPath = App.Instance.ProgramDataFolderPathName + @"\Calculation";
		        // The Calculation folder under the program data folder is created on first use;
		        // CreateDirectory also builds any missing parent folders.
		        if(!System.IO.Directory.Exists(CalculationFolderPath))
		        {
				        System.IO.Directory.CreateDirectory(CalculationFolderPath);
		        }
		        TemporaryOutputFilePathName = CalculationFolderPath + @"\Output.tmp";
		        // Opening with append=false truncates any Output.tmp left from a previous run.
		        // Every start therefore begins with an empty history file, and the first row
		        // Calculate writes to it will be the header.
		        TemporaryStreamWriter = new StreamWriter(TemporaryOutputFilePathName,false); // Clear this TMP file!
        } // classCalculationModel.New

        ~classCalculationModel()
        {

        }
        // Methods

        // UIコンポーネントのデータ定義

        private classStatisticsProcessor StatisticsProcessor;
        public ReactiveProperty<int> StatisticsDataCount{ get; set; }
        /// <summary>
        /// One-shot delay used by GetStatisticsData. At Background priority the tick runs after
        /// higher-priority dispatcher work, and the handler stops the timer on its first tick.
        /// </summary>
        private DispatcherTimer Scroll_Timer = new DispatcherTimer(DispatcherPriority.Background)
        {
            Interval = TimeSpan.FromMilliseconds(500)
        };

        // ZONE-1   Item-Group(計算対象)
        private int MeasurementNo = 1;										// Measuremenを行う毎にカウントアップする。
											              // テキスト保存の際に「凡例」代わりに使用する。
		private int MeasurementNoMax = 100000;					              // 測定履歴最大値

        /// <summary>
        /// The stored value carries no meaning of its own. Code flips it only to force a
        /// PropertyChanged notification.
        /// </summary>
        private bool _OperateFlexChart = false;
        // FlexChartの操作を通知し、リドローを実現する。
        public bool OperateFlexChart
        {
            get { return _OperateFlexChart; }
            set { SetProperty(ref _OperateFlexChart, value); }
        }

        /// <summary>
        /// Holds at most the latest 100 recorded points, because Calculate trims from the front.
        /// The temporary file keeps every row.
        /// </summary>
        public ObservableCollection<classLSMMeasurementModel.classOnceData> MeasurementHistory;
        // 測定履歴
        public ObservableCollection<classLSMMeasurementModel.classListLine> ListLines;
        // ListDisplayで表示するもの
		private string CalculationFolderPath;							// 計測結果用テキストファイル保存フォルダ
		private string TemporaryOutputFilePathName;						// 計測結果用テキストファイルパス
		/// <summary>
		/// Stays open between calls. Calculate flushes after each measurement row, and
		/// ClearMeasurementHistory and SaveHistoryCSV close the writer and replace it.
		/// </summary>
		private StreamWriter TemporaryStreamWriter;						// 計測結果用テキストファイル

        /// <summary>
        /// Becomes true when Calculate records a first value, and false again only through
        /// ClearMeasurementHistory.
        /// </summary>
        private bool _HistoryExists = false;
        public bool HistoryExists
        {
            get { return _HistoryExists; }
            set { SetProperty(ref _HistoryExists, value); }
        }
        /// <summary>
        /// FirstNo and LastNo are the measurement numbers of the oldest and newest points in
        /// MeasurementHistory. For example, after number 150 is recorded the history is trimmed to
        /// 100 points, so they read 51 and 150.
        /// </summary>
        private int _FirstNo = 1;
        public int FirstNo
        {
            get { return _FirstNo; }
            set { SetProperty(ref _FirstNo, value); }
        }
        private int _LastNo = 1;
        public int LastNo
        {
            get { return _LastNo; }
            set { SetProperty(ref _LastNo, value); }
        }

        // ZONE-2   Item-Group(計算実行) メジャー制御
        Stopwatch LatchTimer =
            Stopwatch.StartNew();
        /// <summary>
        /// Calculate sets this true only when every argument channel reports measuring. The
        /// history-overflow branch forces it false.
        /// </summary>
        private bool _IsMeasuring = false;
        public bool IsMeasuring
        {
            get { return _IsMeasuring; }
            set { SetProperty(ref _IsMeasuring, value); }
        }
        private bool _IsError = false;
        public bool IsError
        {
            get { return _IsError; }
            set { SetProperty(ref _IsError, value); }
        }
        /// <summary>
        /// Cleared on each Calculate pass that gets past the early guards, so it shows only the
        /// errors of the latest data set. Severities A and B count as errors and C counts as
        /// warnings.
        /// </summary>
        public ObservableCollection<classLSMMeasurementModel.classErrorsCollectionElement> ErrorsCollection;
        // 最新エラー情報
        private int _NumberOfErrors = 0;
        public int NumberOfErrors
        {
            get { return _NumberOfErrors; }
            set { SetProperty(ref _NumberOfErrors, value); }
        }
        private int _NumberOfWarnings = 0;
        public int NumberOfWarnings
        {
            get { return _NumberOfWarnings; }
            set { SetProperty(ref _NumberOfWarnings, value); }
        }
        /// <summary>
        /// Either 0 or 1: whether the latest recorded or displayed non-idle judge contains NG.
        /// </summary>
        private int _NumberOfNGs = 0;
        public int NumberOfNGs
        {
            get { return _NumberOfNGs; }
            set { SetProperty(ref _NumberOfNGs, value); }
        }
        /// <summary>
        /// True after a data set in which at least one channel was idle while not all were
        /// measuring. Calculate uses it both to blank the judge and to decide whether a value is
        /// recorded.
        /// </summary>
        private bool _IsIdleValue = true;
        public bool IsIdleValue
        {
            get { return _IsIdleValue; }
            set { SetProperty(ref _IsIdleValue, value); }
        }
        private bool _IsPair = true;
        public bool IsPair
        {
            get { return _IsPair; }
            set { SetProperty(ref _IsPair, value); }
        }
        /// <summary>
        /// Formatted with App.AppSettings.DecimalDigit, which can differ from the
        /// CommonDecimalDigit used for the file and list output.
        /// </summary>
        private string _CurrentAValue = "";
        public string CurrentAValue
        {
            get { return _CurrentAValue; }
            set { SetProperty(ref _CurrentAValue, value); }
        }
        /// <summary>
        /// Holds "OK", "-NG", "+NG", a single-space blank for idle values, or an empty string after
        /// errors.
        /// </summary>
        private string _CurrentAJudge = "OK";
        public string CurrentAJudge
        {
            get { return _CurrentAJudge; }
            set { SetProperty(ref _CurrentAJudge, value); }
        }
        /// <summary>
        /// AMax and AMin are the extremes of the at most 100 values in MeasurementHistory, not of
        /// the whole file.
        /// </summary>
        private double _AMax;
        public double AMax
        {
            get { return _AMax; }
            set { SetProperty(ref _AMax, value); }
        }
        private double _AMin;
        public double AMin
        {
            get { return _AMin; }
            set { SetProperty(ref _AMin, value); }
        }


        /// <summary>
        /// Sends a single-measurement command once to each LSM in the dictionary. An LSM used
        /// through both its [A] and [B] items gets only one command, because the dictionary keys
        /// are labels without the suffix.
        /// </summary>
        public void MeasureOnce()
        {
            foreach (KeyValuePair<string, LSMclass> kvp in ReferredLabelsToLSMDictionary)
            {
                kvp.Value.TheCommander.PMEAS_R();
            }
        } // classCalculationModel.MeasureOnce

        /// <summary>
        /// Same one-command-per-LSM rule as MeasureOnce, using the continuous-measurement command.
        /// </summary>
        public void MeasureContinuously()
        {
            foreach (KeyValuePair<string, LSMclass> kvp in ReferredLabelsToLSMDictionary)
            {
                kvp.Value.TheCommander.PMEAS_CR();
            }

        } // classCalculationModel.MeasureContinuously

        /// <summary>
        /// Works in two passes: stop goes to every LSM first, then after a 650 ms pause PMEAS_CL
        /// goes to each. Control returns to the caller at the await, before the second pass runs.
        /// </summary>
        public async void StopMeasurement()
        {
            foreach (KeyValuePair<string, LSMclass> kvp in ReferredLabelsToLSMDictionary)
            {
                kvp.Value.TheCommander.PMEAS_STOP().ToString();
            }
            await Task.Delay(650);
            foreach (KeyValuePair<string, LSMclass> kvp in ReferredLabelsToLSMDictionary)
            {
                kvp.Value.TheCommander.PMEAS_CL().ToString();
            }
        } // classCalculationModel.StopMeasurement

        // Item-Group(計算実行) 測定制御
        public void ClearMeasurementHistory()
        {
            // Numbering restarts at 1 and all recorded output is dropped. The combined statistics
            // are left untouched; ClearStatisticsData clears those.
            MeasurementNo = 1;
            HistoryExists = false;										// 履歴なし

            MeasurementHistory.Clear();									// 測定履歴、テキスト出力用
            OperateFlexChart = !OperateFlexChart;						// 表示モデルをクリアして、グラフ表示を出力する。
            ListLines.Clear();											// 測定履歴、ListViewDisplay用
            // Closing and reopening with append=false truncates Output.tmp. The stream length is
            // then zero again, so the next recorded value writes a fresh header.
            TemporaryStreamWriter.Close(); // TMP格納バッファをクリア
            TemporaryStreamWriter = new StreamWriter(TemporaryOutputFilePathName, false);

            //----------------------LSM側測定データクリア ----------------------------------- //
            foreach (KeyValuePair<string, LSMclass> kvp in ReferredLabelsToLSMDictionary)
            {
                // Each referenced LSM's own history is cleared too. Only LSMs currently in the
                // dictionary are reached.
                kvp.Value.TheLSMModel.LSMMeasurementModel.ClearMeasurementHistory();
            }
        } // classCalculationModel.ClearMeasurementHistory

        /// <summary>
        /// Called with false when a calibration or preset measurement starts, and with true when it
        /// completes in Calculate or its wait times out.
        /// </summary>
        private void SetLSMsStatisticsSwitch(bool IsEnabled)
        {
            foreach (KeyValuePair<string, LSMclass> kvp in ReferredLabelsToLSMDictionary)
            {
                kvp.Value.TheLSMModel.SetCurrentParameterSetStatisticsSwtich(IsEnabled);
            }
        }

        /// <summary>
        /// Clears the combined statistics here and each referenced LSM's statistics. Measurement
        /// history and numbering are unaffected.
        /// </summary>
        public void ClearStatisticsData()
        {
            StatisticsProcessor.Clear();

            // 各LSMの新規算出
            foreach (KeyValuePair<string, LSMclass> kvp in ReferredLabelsToLSMDictionary)
            {
                kvp.Value.TheLSMModel.LSMMeasurementModel.ClearStatisticsData();
            }
        } // classCalculationModel.ClearStatisticsData

        public void GetStatisticsData()
        {
            // Appends six summary rows (N, AVG, S.D, R, MAX, MIN) to both the temporary file and
            // ListLines. With no samples it writes nothing and does not start the timer.
            if (StatisticsProcessor.Count == 0)
            {
                return;
            }
            // Each file row is two quoted fields joined by the configured list separator. For
            // example, with "," and 3 digits the average row reads "AVG","1.234".
            string sep = CommonSettingViewModel.Instance.ListSeparator.Value;

            StringBuilder bdrBuffer = new System.Text.StringBuilder();

            // "F{digits}" gives fixed-point text in the current culture; for example, 2 digits
            // render 1.5 as 1.50.
            int dd = CommonSettingViewModel.Instance.CommonDecimalDigit.Value;
            string fmt = $"F{dd}";
            CultureInfo ci = CultureInfo.CurrentCulture;

            // テキストファイルに統計データ出力
            bdrBuffer.Clear();
            bdrBuffer.Append("\"N\"" + sep + "\"" + StatisticsProcessor.Count.ToString() + "\"");
            // These rows follow the last measurement row in the same file. They are not flushed
            // here, so they reach disk on the next flush or close, such as the next recorded value
            // or SaveHistoryCSV.
            TemporaryStreamWriter.WriteLine(bdrBuffer.ToString());
            bdrBuffer.Clear();
            bdrBuffer.Append("\"AVG\"" + sep + "\"" + StatisticsProcessor.Average.ToString(fmt, ci) + "\"");
            TemporaryStreamWriter.WriteLine(bdrBuffer.ToString());
            bdrBuffer.Clear();
            bdrBuffer.Append("\"S.D\"" + sep + "\"" + StatisticsProcessor.StdDev.ToString(fmt, ci) + "\"");
            TemporaryStreamWriter.WriteLine(bdrBuffer.ToString());
            bdrBuffer.Clear();
            bdrBuffer.Append("\"R\"" + sep + "\"" + StatisticsProcessor.Range.ToString(fmt, ci)+ "\"");
            TemporaryStreamWriter.WriteLine(bdrBuffer.ToString());
            bdrBuffer.Clear();
            bdrBuffer.Append("\"MAX\"" + sep + "\"" + StatisticsProcessor.Maximum.ToString(fmt, ci) + "\"");
            TemporaryStreamWriter.WriteLine(bdrBuffer.ToString());
            bdrBuffer.Clear();
            bdrBuffer.Append("\"MIN\"" + sep + "\"" + StatisticsProcessor.Minimum.ToString(fmt, ci) + "\"");
            TemporaryStreamWriter.WriteLine(bdrBuffer.ToString());

            // ListViewDisplayに統計データ出力
            NumberFormatInfo Yoshiki1
                                        = new System.Globalization.NumberFormatInfo();
            // The same digit setting as above. The NumberFormatInfo only carries the digit count
            // into the format string and is not itself passed to ToString.
            Yoshiki1.NumberDecimalDigits =
                            CommonSettingViewModel.Instance.CommonDecimalDigit.Value;
            string format1 = string.Format("F{0}", Yoshiki1.NumberDecimalDigits);

            // Statistics rows use black brushes throughout, unlike measurement rows, whose value
            // brush follows the judge.
            ListLines.Add(new classLSMMeasurementModel.classListLine("N", StatisticsProcessor.Count.ToString(),
                                                    Brushes.Black, "", Brushes.Black));
            ListLines.Add(new classLSMMeasurementModel.classListLine("AVG", StatisticsProcessor.Average.ToString(format1,
                                                System.Globalization.CultureInfo.CurrentCulture),
                                                Brushes.Black, "", Brushes.Black));
            ListLines.Add(new classLSMMeasurementModel.classListLine("S.D", StatisticsProcessor.StdDev.ToString(format1,
                                                System.Globalization.CultureInfo.CurrentCulture),
                                                Brushes.Black, "", Brushes.Black));
            ListLines.Add(new classLSMMeasurementModel.classListLine("R", StatisticsProcessor.Range.ToString(format1,
                                                System.Globalization.CultureInfo.CurrentCulture),
                                                Brushes.Black, "", Brushes.Black));
            ListLines.Add(new classLSMMeasurementModel.classListLine("MAX", StatisticsProcessor.Maximum.ToString(format1,
                                                System.Globalization.CultureInfo.CurrentCulture),
                                                Brushes.Black, "", Brushes.Black));
            ListLines.Add(new classLSMMeasurementModel.classListLine("MIN", StatisticsProcessor.Minimum.ToString(format1,
                                                System.Globalization.CultureInfo.CurrentCulture),
                                                Brushes.Black, "", Brushes.Black));
            // The tick handler stops the timer before flipping OperateFlexChart, so each Start
            // produces one toggle about 500 ms later at Background priority.
            Scroll_Timer.Tick += (sendor, e) => {
                Scroll_Timer.Stop();
                OperateFlexChart = !OperateFlexChart;
            };
            Scroll_Timer.Start();
        }

        /// <summary>
        /// Returns true only when the copy succeeds. Any exception from File.Copy, such as a bad
        /// path or denied access, is turned into false.
        /// </summary>
        public bool SaveHistoryCSV(string PathName)
		{
			bool result = false;
			// Closing flushes buffered rows and releases the file, so File.Copy reads the complete
			// content.
			TemporaryStreamWriter.Close();
			try
			{
				// overwrite=true replaces an existing destination file.
				File.Copy(TemporaryOutputFilePathName,PathName,true);
				result = true;
			}
			catch (Exception)
			{
				result = false;
			}
			// Reopened with append=true whether or not the copy succeeded, so later rows continue
			// after the existing ones. While the file already has content, no second header is
			// written.
			TemporaryStreamWriter = new StreamWriter(TemporaryOutputFilePathName,true);
			return result;
			
		} // classCalculationModel.SaveHistoryCSV

        // 同時測定データから演算値を求め、判定、履歴、統計に反映する
        public void Calculate(classSimultaniousData SimultaniousData)
        {
            // While the calculation is disabled nothing happens at all, not even the per-item
            // error updates below.
            if (!Enabled)
            {
                return;
            }

            // 演算対象LSMのエラー状態を更新する
            foreach (MeasurementLSMItem item in TagertMeasurementItems)
            {
                // Only selected items are updated. A selected item whose label is absent from this
                // data set is marked as in error, while unselected items keep whatever error flag
                // they had.
                if (item.IsSelected)
                {
                    if (SimultaniousData.Channels.ContainsKey(item.LSMReferredLabel))
                    {
                        item.LSMisError = SimultaniousData.Channels[item.LSMReferredLabel].IsError;
                    }
                    else
                    {
                        item.LSMisError = true;
                    }
                }
            }
            // Once the overflow branch below has set MeasurementNo to MeasurementNoMax + 2
            // (100002), every later call stops here. The E0009 entry then stays in
            // ErrorsCollection until ClearMeasurementHistory resets the number to 1.
            if (MeasurementNo >= MeasurementNoMax + 2)
            {
                return;
            }

            // Two format strings are built. historyFormat (CommonDecimalDigit) serves the file and
            // list, and currentFormat (App.AppSettings.DecimalDigit) serves the live value; for
            // example, 3 and 1 digits give "F3" and "F1".
            NumberFormatInfo historyFormatInfo = new NumberFormatInfo();
            historyFormatInfo.NumberDecimalDigits = CommonSettingViewModel.Instance.CommonDecimalDigit.Value;
            string historyFormat = string.Format("F{0}", historyFormatInfo.NumberDecimalDigits);
            NumberFormatInfo currentFormatInfo = new NumberFormatInfo();
            currentFormatInfo.NumberDecimalDigits = App.AppSettings.DecimalDigit;
            string currentFormat = string.Format("F{0}", currentFormatInfo.NumberDecimalDigits);

            // Cleared here on every pass that gets this far, so errors from the previous data set
            // never linger.
            ErrorsCollection.Clear();
            List<classChannel> channels = SimultaniousData.ChannelsDataFromNames(Arguments);
            // On this path IsMeasuring keeps its previous value. The counters are recomputed from
            // the single C0001 entry, so which counter it lands in follows that entry's severity.
            if (channels == null)
            {
                // 演算引数のデータが揃っていない
                IsError = true;
                classLSMErrorEntry errorEntry = classLSMErrorDictionaries.Instance.LSMErrorEntryFromAppErrorCode(enumErrorCode.C0001);
                ErrorsCollection.Add(new classLSMMeasurementModel.classErrorsCollectionElement(errorEntry.Code, errorEntry.Name, errorEntry.Severity));
                NumberOfErrors = ErrorsCollection.Count(e => e.Severity == enumErrorSeverity.A || e.Severity == enumErrorSeverity.B);
                NumberOfWarnings = ErrorsCollection.Count(e => e.Severity == enumErrorSeverity.C);
                NumberOfNGs = 0;
                IsIdleValue = true;
                CurrentAValue = "";
                CurrentAJudge = "";
                return;
            }

            // All() is true only when every argument channel is measuring. Contains(true) on the
            // next line is true when any channel reports an error.
            IsMeasuring = channels.Select(x => x.IsMeasuring).ToList().All(x => x);
            IsError = channels.Select(x => x.IsError).ToList().Contains(true);
            // Unlike the null-channels path, IsMeasuring has already been refreshed here. The
            // C0002 entry replaces the live value and judge.
            if (IsError)
            {
                // 演算引数のいずれかがエラー
                classLSMErrorEntry errorEntry = classLSMErrorDictionaries.Instance.LSMErrorEntryFromAppErrorCode(enumErrorCode.C0002);
                ErrorsCollection.Add(new classLSMMeasurementModel.classErrorsCollectionElement(errorEntry.Code, errorEntry.Name, errorEntry.Severity));
                IsIdleValue = true;
                CurrentAValue = "";
                CurrentAJudge = "";
                NumberOfErrors = ErrorsCollection.Count(e => e.Severity == enumErrorSeverity.A || e.Severity == enumErrorSeverity.B);
                NumberOfWarnings = ErrorsCollection.Count(e => e.Severity == enumErrorSeverity.C);
                NumberOfNGs = 0;
                return;
            }

            // Channel values become decimal before the function runs, so sums and differences are
            // computed in decimal arithmetic.
            List<decimal> channelsValue = channels.Select(x => (decimal)x.Value).ToList();
            decimal calculatedValue = CalculateFunction(channelsValue);
            // The data set counts as idle if any single channel is idle.
            bool isIdle = channels.Select(x => x.IsIdle).ToList().Contains(true);

            // Only the two NG judges are drawn red; OK, blank and empty judges stay black.
            SolidColorBrush ColorFromJudge(string Judge)
            {
                if (Judge == "+NG" || Judge == "-NG")
                {
                    return Brushes.Red;
                }
                return Brushes.Black;
            }

            // While measuring with an idle channel, a pass that finds IsIdleValue true clears the
            // live value, judge and counters and sets IsIdleValue false. Later passes in the same
            // state return without touching anything.
            if (IsMeasuring & isIdle)
            {
                if (IsIdleValue)
                {
                    IsIdleValue = false;
                    CurrentAValue = "";
                    CurrentAJudge = "";
                    NumberOfErrors = 0;
                    NumberOfWarnings = 0;
                    NumberOfNGs = 0;
                }
                return;
            }

            IsIdleValue = isIdle;
            // Pending operations are checked in the order preset, high calibration, low
            // calibration, one-point calibration, and at most one completes per pass. Each
            // receives the raw calculated value, before Convert applies the existing calibration,
            // preset and offset.
            if (!IsIdleValue)
            {
                // Cal/Preset待ちの場合は、今回の演算値で完了させる
                if (IsWaitingPreset)
                {
                    CalPreOffProcessor.CompletePreset(calculatedValue);
                    UpdateCalibrationAndPresetAndOffsetPropertiesForDisplay();
                    SaveCalPreOff();
                    IsWaitingPreset = false;
                }
                else if (IsWaitingCalibrationHigh)
                {
                    // The high step completes without refreshing the display or saving; both
                    // happen only when the low step finishes.
                    CalPreOffProcessor.P2CAL_Step1_End(calculatedValue);
                    IsWaitingCalibrationHigh = false;
                }
                else if (IsWaitingCalibrationLow)
                {
                    CalPreOffProcessor.P2CAL_Step2_End(calculatedValue);
                    UpdateCalibrationAndPresetAndOffsetPropertiesForDisplay();
                    SaveCalPreOff();
                    IsWaitingCalibrationLow = false;
                }
                else if (IsWaitingCalibrationP1)
                {
                    CalPreOffProcessor.P1CAL_End(calculatedValue);
                    UpdateCalibrationAndPresetAndOffsetPropertiesForDisplay();
                    SaveCalPreOff();
                    IsWaitingCalibrationP1 = false;
                }
            }

            // Convert applies the processor's calibration, preset and offset, and the result is
            // then rounded half away from zero. For example, with 2 digits 1.005 becomes 1.01 and
            // -1.005 becomes -1.01.
            decimal convertedValue = CalPreOffProcessor.Convert(calculatedValue);
            convertedValue = Math.Round(convertedValue, CommonSettingViewModel.Instance.CommonDecimalDigit.Value, MidpointRounding.AwayFromZero);
            string strRange;
            string strJudge;
            // Idle values get a single-space judge and range. Otherwise OkNgJudge fills both, and
            // it fills the range only for MultiLimit.
            if (IsIdleValue)
            {
                strRange = " ";
                strJudge = " ";
            }
            else
            {
                strJudge = OkNgJudge(convertedValue, out strRange);
            }

            if (!IsIdleValue)
            {
                // The remaining fields of the once-data record are passed as zeros and an empty
                // string.
                classLSMMeasurementModel.classOnceData onceData = new classLSMMeasurementModel.classOnceData(
                    MeasurementNo, (double)convertedValue, strJudge, 0u, 0d, "", 0u);
                // The value that completed a calibration or preset is displayed but not recorded.
                // There is no history point, statistics sample, file row or number increment, and
                // LSM statistics are switched back on.
                if (IsCalibrating || IsPresetting)
                {
                    IsCalibrating = false;
                    IsPresetting = false;
                    SetLSMsStatisticsSwitch(true);
                }
                else
                {
                    // Number MeasurementNoMax + 1 (100001) is never recorded. Instead measuring is
                    // flagged off, E0009 replaces the errors, and the number jumps to 100002 so
                    // the guard near the top blocks all further passes.
                    if (MeasurementNo == MeasurementNoMax + 1)
                    {
                        // 測定履歴最大値を超えた
                        IsMeasuring = false;
                        IsError = true;
                        classLSMErrorEntry errorEntry = classLSMErrorDictionaries.Instance.LSMErrorEntryFromAppErrorCode(enumErrorCode.E0009);
                        ErrorsCollection.Clear();
                        ErrorsCollection.Add(new classLSMMeasurementModel.classErrorsCollectionElement(errorEntry.Code, errorEntry.Name, errorEntry.Severity));
                        NumberOfErrors = ErrorsCollection.Count(e => e.Severity == enumErrorSeverity.A || e.Severity == enumErrorSeverity.B);
                        NumberOfWarnings = ErrorsCollection.Count(e => e.Severity == enumErrorSeverity.C);
                        NumberOfNGs = 0;
                        MeasurementNo = MeasurementNoMax + 2;
                        return;
                    }
                    HistoryExists = true;
                    // Statistics receive the converted, rounded value.
                    StatisticsProcessor.AddData((double)convertedValue);

                    // テキストファイルに測定データ出力
                    string sep = CommonSettingViewModel.Instance.ListSeparator.Value;
                    StringBuilder bdrBuffer = new StringBuilder();
                    // An empty file means this is the first row since the file was truncated, so
                    // the header goes first. It holds "---", "Calc", "Judge", then "Range" only
                    // for MultiLimit, then one column per label in Arguments order.
                    if (TemporaryStreamWriter.BaseStream.Length == 0L)
                    {
                        bdrBuffer.Append("\"---\"" + sep + "\"Calc\"" + sep + "\"Judge\"");
                        if (JudgeMethod == enumJudgeMethod.MultiLimit)
                        {
                            bdrBuffer.Append(sep + "\"Range\"");
                        }
                        foreach (string argument in Arguments)
                        {
                            bdrBuffer.Append(sep + "\"" + argument + "\"");
                        }
                        TemporaryStreamWriter.WriteLine(bdrBuffer.ToString());
                    }
                    bdrBuffer.Clear();
                    // Example row with separator ",", 2 digits and a Sum of 0.05 and 0.07:
                    // "1","0.12","OK","0.05","0.07". A MultiLimit row inserts the range, such as
                    // "R4", after the judge.
                    string strValue = Math.Round(onceData.AValue, CommonSettingViewModel.Instance.CommonDecimalDigit.Value, MidpointRounding.AwayFromZero)
                        .ToString(historyFormat, CultureInfo.CurrentCulture);
                    string strAJudge = onceData.AJudge;
                    bdrBuffer.Append(string.Format("\"{0}\"{1}\"{2}\"{3}\"{4}\"", onceData.No, sep, strValue, sep, strAJudge));
                    if (JudgeMethod == enumJudgeMethod.MultiLimit)
                    {
                        bdrBuffer.Append(sep + "\"" + strRange + "\"");
                    }
                    foreach (classChannel channel in channels)
                    {
                        // Each channel gets its own column, rounded half away from zero to the
                        // history digit count, in the order of the channels list.
                        string strChannelValue = Math.Round(channel.Value, CommonSettingViewModel.Instance.CommonDecimalDigit.Value, MidpointRounding.AwayFromZero)
                            .ToString(historyFormat, CultureInfo.CurrentCulture);
                        bdrBuffer.Append(sep + "\"" + strChannelValue + "\"");
                    }
                    TemporaryStreamWriter.WriteLine(bdrBuffer.ToString());
                    // Flushing after each row keeps Output.tmp on disk holding every row written
                    // so far.
                    TemporaryStreamWriter.Flush();

                    // グラフ表示用の測定履歴は最新100件
                    MeasurementHistory.Add(onceData);
                    // Keeps only the latest 100 points. Removing from the front keeps the list in
                    // number order, so First and Last are the oldest and newest numbers.
                    while (MeasurementHistory.Count() > 100)
                    {
                        MeasurementHistory.RemoveAt(0);
                    }
                    FirstNo = MeasurementHistory.First().No;
                    LastNo = MeasurementHistory.Last().No;
                    AMax = MeasurementHistory.Select(x => x.AValue).Max();
                    AMin = MeasurementHistory.Select(x => x.AValue).Min();

                    // ListViewDisplayに測定データ出力
                    ListLines.Add(new classLSMMeasurementModel.classListLine(
                        MeasurementNo.ToString("D4"),
                        convertedValue.ToString(historyFormat, CultureInfo.CurrentCulture),
                        ColorFromJudge(strJudge),
                        "",
                        Brushes.Black));
                    // The list row above pads the number with D4 (7 becomes "0007", 12345 stays
                    // "12345") and colors the value by judge. The number advances only after a
                    // recorded value.
                    OperateFlexChart = !OperateFlexChart;
                    MeasurementNo++;
                }
                IsIdleValue = false;
                // The live value uses currentFormat, so it can show a different digit count than
                // the list row for the same value; for example, 1.23 with one current digit shows
                // as 1.2.
                CurrentAValue = onceData.AValue.ToString(currentFormat, CultureInfo.CurrentCulture);
                CurrentAJudge = onceData.AJudge;
                NumberOfErrors = 0;
                NumberOfWarnings = 0;
                // Contains catches both -NG and +NG.
                if (CurrentAJudge.Contains("NG"))
                {
                    NumberOfNGs = 1;
                    return;
                }
                NumberOfNGs = 0;
                return;
            }
            // Reached only when a channel is idle and not all channels are measuring. The
            // converted value is still shown live with the blank judge, and nothing is recorded.
            CurrentAValue = convertedValue.ToString(currentFormat, CultureInfo.CurrentCulture);
            CurrentAJudge = strJudge;
            NumberOfErrors = 0;
            NumberOfWarnings = 0;
            NumberOfNGs = 0;
        } // classCalculationModel.Calculate

        // 演算関数で演算引数の値から演算値を求める
        public decimal CalculateFunction(List<decimal> ChannelsValue)
        {
            // The local functions read the value list in its given order. Difference and
            // FilmThickness use only the first two entries, so they need at least two values.
            decimal CalculateSum()
            {
                return ChannelsValue.Sum();
            }
            decimal CalculateAverage()
            {
                return ChannelsValue.Average();
            }
            decimal CalculateStandardDeviation()
            {
                // Sample standard deviation with n − 1 in the denominator, computed in double. For
                // 1, 2, 3: mean 2, squared deviations 1 + 0 + 1 = 2, variance 2 / 2 = 1, result 1.
                // Fewer than two values return 0.
                int denominator = ChannelsValue.Count() - 1;
                if (denominator <= 0)
                {
                    return 0.0M;
                }
                double average = (double)ChannelsValue.Average();
                double variance = ChannelsValue.Select(x => Math.Pow((double)x - average, 2.0)).Sum() / denominator;
                // A negative variance is forced to 0 before Math.Sqrt, since the square root of a
                // negative double is NaN and casting NaN to decimal throws.
                if (variance < 0.0)
                {
                    variance = 0.0;
                }
                return (decimal)Math.Sqrt(variance);
            }
            decimal CalculateDifference()
            {
                return ChannelsValue[0] - ChannelsValue[1];
            }
            // Range is the spread of all values; for example, 3.2, 2.9 and 3.5 give 0.6.
            decimal CalculateRange()
            {
                decimal maximum = ChannelsValue.Max();
                decimal minimum = ChannelsValue.Min();
                return maximum - minimum;
            }
            // Half of first minus second; for example, 10.4 and 10.0 give 0.2.
            decimal CalculateFilmThickness()
            {
                return (ChannelsValue[0] - ChannelsValue[1]) / 2M;
            }

            decimal result;
            // Any ID outside the six listed cases falls back to the average.
            switch (FunctionID)
            {
                case enumFunctionID.Sum:
                    result = CalculateSum();
                    break;
                case enumFunctionID.Average:
                    result = CalculateAverage();
                    break;
                case enumFunctionID.StandardDeviation:
                    result = CalculateStandardDeviation();
                    break;
                case enumFunctionID.Difference:
                    result = CalculateDifference();
                    break;
                case enumFunctionID.Range:
                    result = CalculateRange();
                    break;
                case enumFunctionID.FilmThickness:
                    result = CalculateFilmThickness();
                    break;
                default:
                    result = CalculateAverage();
                    break;
            }
            return result;
        } // classCalculationModel.CalculateFunction


// ZONE-3-1 演算関数、演算引数
        public enum enumFunctionID
        {
            /// <summary>
            /// Explicit values 1 to 6. Any other value cast into this enum is computed as Average
            /// by CalculateFunction.
            /// </summary>
            Sum = 1,
            Average = 2,
            StandardDeviation = 3,
            Difference = 4,
            Range = 5,
            FilmThickness = 6,
        }

        /// <summary>
        /// Calculate returns immediately while this is false.
        /// </summary>
        private bool _Enabled = false;
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                SetProperty(ref _Enabled, value);
            }
        }

        private string _CalcLabel = "";
        public string CalcLabel
        {
            get { return _CalcLabel; }
            set { SetProperty(ref _CalcLabel, value); }
        }

        /// <summary>
        /// UpdateCalcArgumentsList reads this to decide whether the argument order follows
        /// LSMItemIndex. Changing it alone does not rebuild Arguments.
        /// </summary>
        private enumFunctionID _FunctionID = enumFunctionID.Sum;
        public enumFunctionID FunctionID
        {
            get { return _FunctionID; }
            set { SetProperty(ref _FunctionID, value); }
        }
        private List<string> _Arguments;						// 演算関数を計算するための引数は、LSM名＋[A]もしくは[B]
        public List<string> Arguments							// たとえば、LSM001[A], LSM002[A]など
        {
            get { return _Arguments; }
            set
            {
                // SetProperty compares list references, so any new list instance rebuilds the
                // dictionary even with identical contents. Assigning null leaves the previous
                // dictionary in place.
                if (SetProperty(ref _Arguments, value))
                {
                    if (_Arguments != null)
                    {
                        ReferredLabelsToLSMDictionary = MakeReferredLabelsToLSMDictionary(_Arguments);
                    }
                }
            }
        }

// ZONE-3-2 判定アルゴリズム

        //判定アルゴリズム
        private enumJudgeMethod _JudgeMethod;
        /// <summary>
        /// Selects the branch in OkNgJudge; values outside the three named methods are judged like
        /// LowerUpperLimit.
        /// </summary>
        public enumJudgeMethod JudgeMethod
        {
            get { return _JudgeMethod; }
            set { SetProperty(ref _JudgeMethod, value); }
        }
        private decimal? _JudgeMethodUpperLimit;
        public decimal? JudgeMethodUpperLimit
        {
            get { return _JudgeMethodUpperLimit; }
            set { SetProperty(ref _JudgeMethodUpperLimit, value); }
        }
        private decimal? _JudgeMethodLowerLimit;
        public decimal? JudgeMethodLowerLimit
        {
            get { return _JudgeMethodLowerLimit; }
            set { SetProperty(ref _JudgeMethodLowerLimit, value); }
        }
        /// <summary>
        /// The nominal tolerances are offsets that OkNgJudge adds to NominalToleranceNominal. A
        /// lower bound below the nominal is therefore entered as a negative number.
        /// </summary>
        private decimal? _NominalToleranceUpperLimit;
        public decimal? NominalToleranceUpperLimit
        {
            get { return _NominalToleranceUpperLimit; }
            set { SetProperty(ref _NominalToleranceUpperLimit, value); }
        }
        private decimal? _NominalToleranceLowerLimit;
        public decimal? NominalToleranceLowerLimit
        {
            get { return _NominalToleranceLowerLimit; }
            set { SetProperty(ref _NominalToleranceLowerLimit, value); }
        }
        private decimal? _NominalToleranceNominal;
        public decimal? NominalToleranceNominal
        {
            get { return _NominalToleranceNominal; }
            set { SetProperty(ref _NominalToleranceNominal, value); }
        }
        /// <summary>
        /// Defaults to 7 stages. This int and MultilimitsNumberOfStageSet are kept in step by their
        /// setters.
        /// </summary>
        private int? _MultilimitsNumberOfStages = 7;
        public int? MultilimitsNumberOfStages
        {
            get { return _MultilimitsNumberOfStages; }
            set
            {
                // The two stage setters assign each other. The recursion ends because SetProperty
                // returns false once both already hold the same value. For example, assigning 5
                // sets StageSet to N5, whose setter assigns 5 back with no change and clears L6
                // and L5.
                if(SetProperty(ref _MultilimitsNumberOfStages, value))
                {
                    MultilimitsNumberOfStageSet = (enumMultilimitsNumberOfStages)value;
                }
            }
        }
        private enumMultilimitsNumberOfStages _MultilimitsNumberOfStageSet = enumMultilimitsNumberOfStages.N7;
        public enumMultilimitsNumberOfStages MultilimitsNumberOfStageSet
        {
            get { return _MultilimitsNumberOfStageSet; }
            set
            {
                if(SetProperty(ref _MultilimitsNumberOfStageSet, value))
                {
                    MultilimitsNumberOfStages = (int)value;
                    // With N stages only limits L1 to L(N-1) are used, so limits above that are
                    // nulled; N7 keeps all six.
                    switch (value)
                    {
                        case enumMultilimitsNumberOfStages.N7:
                            break;
                        case enumMultilimitsNumberOfStages.N6:
                            MultilimitsStageLimitL6 = null;
                            break;
                        case enumMultilimitsNumberOfStages.N5:
                            MultilimitsStageLimitL6 = null;
                            MultilimitsStageLimitL5 = null;
                            break;
                        case enumMultilimitsNumberOfStages.N4:
                            MultilimitsStageLimitL6 = null;
                            MultilimitsStageLimitL5 = null;
                            MultilimitsStageLimitL4 = null;
                            break;
                        case enumMultilimitsNumberOfStages.N3:
                            MultilimitsStageLimitL6 = null;
                            MultilimitsStageLimitL5 = null;
                            MultilimitsStageLimitL4 = null;
                            MultilimitsStageLimitL3 = null;
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        private classStageLimits _MultilimitsStageLimits;
        public classStageLimits MultilimitsStageLimits
        {
            get { return _MultilimitsStageLimits; }
            set { SetProperty(ref _MultilimitsStageLimits, value); }
        }
        private decimal? _MultilimitsStageLimitL1;
        public decimal? MultilimitsStageLimitL1
        {
            get { return _MultilimitsStageLimitL1; }
            set { SetProperty(ref _MultilimitsStageLimitL1, value); }
        }
        private decimal? _MultilimitsStageLimitL2;
        public decimal? MultilimitsStageLimitL2
        {
            get { return _MultilimitsStageLimitL2; }
            set { SetProperty(ref _MultilimitsStageLimitL2, value); }
        }
        private decimal? _MultilimitsStageLimitL3;
        public decimal? MultilimitsStageLimitL3
        {
            get { return _MultilimitsStageLimitL3; }
            set { SetProperty(ref _MultilimitsStageLimitL3, value); }
        }
        private decimal? _MultilimitsStageLimitL4;
        public decimal? MultilimitsStageLimitL4
        {
            get { return _MultilimitsStageLimitL4; }
            set { SetProperty(ref _MultilimitsStageLimitL4, value); }
        }
        private decimal? _MultilimitsStageLimitL5;
        public decimal? MultilimitsStageLimitL5
        {
            get { return _MultilimitsStageLimitL5; }
            set { SetProperty(ref _MultilimitsStageLimitL5, value); }
        }
        private decimal? _MultilimitsStageLimitL6;
        public decimal? MultilimitsStageLimitL6
        {
            get { return _MultilimitsStageLimitL6; }
            set { SetProperty(ref _MultilimitsStageLimitL6, value); }
        }
        /// <summary>
        /// Validity flags for the limit inputs; ClearLimitValidStatus resets all of them to true.
        /// </summary>
        private bool _JudgeMethodUpperLimitValid = true;
        public bool JudgeMethodUpperLimitValid
        {
            get { return _JudgeMethodUpperLimitValid; }
            set { SetProperty(ref _JudgeMethodUpperLimitValid, value); }
        }
        private bool _JudgeMethodLowerLimitValid = true;
        public bool JudgeMethodLowerLimitValid
        {
            get { return _JudgeMethodLowerLimitValid; }
            set { SetProperty(ref _JudgeMethodLowerLimitValid, value); }
        }
        private bool _JudgeMethodLimitRelationValid = true;
        public bool JudgeMethodLimitRelationValid
        {
            get { return _JudgeMethodLimitRelationValid; }
            set { SetProperty(ref _JudgeMethodLimitRelationValid, value); }
        }
        private bool _NominalToleranceUpperLimitValid = true;
        public bool NominalToleranceUpperLimitValid
        {
            get { return _NominalToleranceUpperLimitValid; }
            set { SetProperty(ref _NominalToleranceUpperLimitValid, value); }
        }
        private bool _NominalToleranceLowerLimitValid = true;
        public bool NominalToleranceLowerLimitValid
        {
            get { return _NominalToleranceLowerLimitValid; }
            set { SetProperty(ref _NominalToleranceLowerLimitValid, value); }
        }
        private bool _NominalToleranceNominalValid = true;
        public bool NominalToleranceNominalValid
        {
            get { return _NominalToleranceNominalValid; }
            set { SetProperty(ref _NominalToleranceNominalValid, value); }
        }
        private bool _NominalToleranceLimitRelationValid = true;
        public bool NominalToleranceLimitRelationValid
        {
            get { return _NominalToleranceLimitRelationValid; }
            set { SetProperty(ref _NominalToleranceLimitRelationValid, value); }
        }
        private bool _MultilimitsNumberOfStagesValid = true;
        public bool MultilimitsNumberOfStagesValid
        {
            get { return _MultilimitsNumberOfStagesValid; }
            set { SetProperty(ref _MultilimitsNumberOfStagesValid, value); }
        }
        private bool _MultilimitsNumberOfStageSetValid = true;
        public bool MultilimitsNumberOfStageSetValid
        {
            get { return _MultilimitsNumberOfStageSetValid; }
            set { SetProperty(ref _MultilimitsNumberOfStageSetValid, value); }
        }
        private bool _MultilimitsStageLimitL1Valid = true;
        public bool MultilimitsStageLimitL1Valid
        {
            get { return _MultilimitsStageLimitL1Valid; }
            set { SetProperty(ref _MultilimitsStageLimitL1Valid, value); }
        }
        private bool _MultilimitsStageLimitL2Valid = true;
        public bool MultilimitsStageLimitL2Valid
        {
            get { return _MultilimitsStageLimitL2Valid; }
            set { SetProperty(ref _MultilimitsStageLimitL2Valid, value); }
        }
        private bool _MultilimitsStageLimitL3Valid = true;
        public bool MultilimitsStageLimitL3Valid
        {
            get { return _MultilimitsStageLimitL3Valid; }
            set { SetProperty(ref _MultilimitsStageLimitL3Valid, value); }
        }
        private bool _MultilimitsStageLimitL4Valid = true;
        public bool MultilimitsStageLimitL4Valid
        {
            get { return _MultilimitsStageLimitL4Valid; }
            set { SetProperty(ref _MultilimitsStageLimitL4Valid, value); }
        }
        private bool _MultilimitsStageLimitL5Valid = true;
        public bool MultilimitsStageLimitL5Valid
        {
            get { return _MultilimitsStageLimitL5Valid; }
            set { SetProperty(ref _MultilimitsStageLimitL5Valid, value); }
        }
        private bool _MultilimitsStageLimitL6Valid = true;
        public bool MultilimitsStageLimitL6Valid
        {
            get { return _MultilimitsStageLimitL6Valid; }
            set { SetProperty(ref _MultilimitsStageLimitL6Valid, value); }
        }
        private bool _MultilimitsStageLimitL1andL2RelationValid = true;
        public bool MultilimitsStageLimitL1andL2RelationValid
        {
            get { return _MultilimitsStageLimitL1andL2RelationValid; }
            set { SetProperty(ref _MultilimitsStageLimitL1andL2RelationValid, value); }
        }
        private bool _MultilimitsStageLimitL2andL3RelationValid = true;
        public bool MultilimitsStageLimitL2andL3RelationValid
        {
            get { return _MultilimitsStageLimitL2andL3RelationValid; }
            set { SetProperty(ref _MultilimitsStageLimitL2andL3RelationValid, value); }
        }
        private bool _MultilimitsStageLimitL3andL4RelationValid = true;
        public bool MultilimitsStageLimitL3andL4RelationValid
        {
            get { return _MultilimitsStageLimitL3andL4RelationValid; }
            set { SetProperty(ref _MultilimitsStageLimitL3andL4RelationValid, value); }
        }
        private bool _MultilimitsStageLimitL4andL5RelationValid = true;
        public bool MultilimitsStageLimitL4andL5RelationValid
        {
            get { return _MultilimitsStageLimitL4andL5RelationValid; }
            set { SetProperty(ref _MultilimitsStageLimitL4andL5RelationValid, value); }
        }
        private bool _MultilimitsStageLimitL5andL6RelationValid = true;
        public bool MultilimitsStageLimitL5andL6RelationValid
        {
            get { return _MultilimitsStageLimitL5andL6RelationValid; }
            set { SetProperty(ref _MultilimitsStageLimitL5andL6RelationValid, value); }
        }
        /// <summary>
        /// Keys are LSM labels without [A] or [B]. It starts empty, so the measurement commands do
        /// nothing until Arguments has been set.
        /// </summary>
        private Dictionary<string, LSMclass> _ReferredLabelsToLSMDictionary = new Dictionary<string, LSMclass>();

        public Dictionary<string, LSMclass> ReferredLabelsToLSMDictionary
        {
            get { return _ReferredLabelsToLSMDictionary; }
            private set
            {
                // Only a changed dictionary that is empty triggers an extra Calculate with an
                // empty data set, re-evaluating the shown state once the calculation refers to no
                // LSM. Calculate still returns at once while disabled.
                if(SetProperty(ref _ReferredLabelsToLSMDictionary, value))
                {
                    if(value.Count == 0)
                    {
                        classSimultaniousData SimultaniousData = new classSimultaniousData();
                        Calculate(SimultaniousData);
                    }
                }
            }
        }
        
        private Dictionary<string, LSMclass> MakeReferredLabelsToLSMDictionary(List<string> arguments)
        {
            // Every LSM's IsSelectedCalcTarget is cleared first, then set for each resolved label,
            // and finally copied into IsReferredByCalculation, so LSMs dropped from the arguments
            // lose both flags.
            foreach (LSMclass LSM in LSMsManager.GetInstance().LSMsList)
            {
                LSM.TheLSMModel.IsSelectedCalcTarget = false;
            }

            Dictionary<string, LSMclass> Dictionary = new Dictionary<string, LSMclass>();

            foreach (string argument in Arguments)
            {
                string LSMLabel;
                // Strips a trailing [A] or [B]. "LSM001[A]" and "LSM001[B]" both map to "LSM001",
                // so an LSM used for both items gets one dictionary entry.
                if (argument.EndsWith("[A]") || argument.EndsWith("[B]")) 
                {
                    LSMLabel = argument.Substring(0, argument.Length - 3);
                }
                else 
                {
                    LSMLabel = argument;
                }

                if (!Dictionary.ContainsKey(LSMLabel))
                {
                    // A label with no matching LSM is left out silently, so the dictionary can
                    // hold fewer entries than there are distinct labels.
                    var LSM = LSMsManager.GetInstance().LSMsList.Where(x => x.TheLSMModel.LSMLabel == LSMLabel)
                                 .FirstOrDefault();
                    // LINQクエリで、文字列LSMIdの持つLSMclass参照を取得する。LSMIdはLSM名（＝ラベル）

                    if (LSM != null)
                    {
                        LSM.TheLSMModel.IsSelectedCalcTarget = true;
                        Dictionary.Add(LSMLabel, LSM);
                    }
                }
                // Dictionaryは演算のための引数リストに含まれるLSMのラベル、ラベルのdistinct。
                // _Argumentsはラベルの重複に[A]と[B]を考慮する。
                // LSMIdディクショナリは、LSM名（＝ラベル）からLSMModel（＝測定装置）への参照を返す。
            }
            // LSMsManager.GetInstance().LSMsList内の全てのエントリーは、
            // IsSelectedCalcTargetがTrueの場合のみ、
            // LSMMeasurementModel.IsReferredByCalculation（＝自身が測定値計算機の演算引数になっているかどうか）をTrueに設定する
            foreach (LSMclass x in LSMsManager.GetInstance().LSMsList)
            {
                if (x.TheLSMModel.IsSelectedCalcTarget)
                {
                    x.TheLSMModel.LSMMeasurementModel.IsReferredByCalculation = true;
                }
                else
                {
                    x.TheLSMModel.LSMMeasurementModel.IsReferredByCalculation = false;
                }
            }
            return Dictionary;
        }

        private string OkNgJudge(decimal argValue, out string StrRange)      // 判定に加えて、演算判定値が属している区間の名前（レンジ)を出力引数に取る。
        {
            // LL and UL are shared by the local functions: judgeLimits or judgeNominalTolerance
            // fills them before calling judgeByRange.
            decimal LL = 0.0M;  // 判定区間の始点
            decimal UL = 0.0M;  // 判定区間の終点

            string judgeByRange()
            {
                // Both ends are inclusive. With LL 1.0 and UL 2.0, the values 1.0 and 2.0 are OK,
                // 0.99 is -NG and 2.01 is +NG.
                if (argValue < LL)
                {
                    return "-NG";
                }
                else if (argValue <= UL)
                {
                    return "OK";
                }
                else
                {
                    return "+NG";
                }
            }
            string judgeLimits()
            {
                // If either limit is missing, the judge is the empty string, not the single space
                // used for idle values.
                if (!(JudgeMethodLowerLimit.HasValue & JudgeMethodUpperLimit.HasValue))
                {
                    return "" ;
                }
                else
                {
                    LL = (decimal)JudgeMethodLowerLimit;
                    UL = (decimal)JudgeMethodUpperLimit;
                    return judgeByRange();
                }
            }
            string judgeNominalTolerance()
            {
                // All three nominal-tolerance values are required; otherwise the judge is empty.
                if (!(NominalToleranceNominal.HasValue & NominalToleranceLowerLimit.HasValue & NominalToleranceUpperLimit.HasValue))
                {
                    return "";
                }
                else
                {
                    // Example: nominal 10, lower -0.5 and upper 0.3 give LL 9.5 and UL 10.3, so
                    // 10.4 is judged +NG and 9.5 is OK.
                    LL = (decimal)NominalToleranceNominal + (decimal)NominalToleranceLowerLimit;
                    UL = (decimal)NominalToleranceNominal+ (decimal)NominalToleranceUpperLimit;
                    return judgeByRange();
                }
            }
            string judgeMultilimits(out string _strRange)
            {
                string strjudge;
                // stage stays -1 when the limits are not ready, which later yields a blank judge
                // and range.
                int stage = -1;
                // 多段階に入る前に、必要な分の多段階リミットがあるか、チェックする
                bool limitsAreReady = MultilimitsNumberOfStages != null
                    && MultilimitsStageLimitL1 != null
                    && MultilimitsStageLimitL2 != null
                    && !((MultilimitsNumberOfStages >= 4) && (MultilimitsStageLimitL3 == null))
                    && !((MultilimitsNumberOfStages >= 5) && (MultilimitsStageLimitL4 == null))
                    && !((MultilimitsNumberOfStages >= 6) && (MultilimitsStageLimitL5 == null))
                    && !((MultilimitsNumberOfStages >= 7) && (MultilimitsStageLimitL6 == null));
                // L1 and L2 are always required, and N stages also need every limit up to L(N-1).
                // For example, 5 stages need L1 to L4, and L6 is required only for 7 stages.
                if (limitsAreReady)
                {
                    switch (MultilimitsNumberOfStages)
                    {
                        case (7):
                            // Limits below the middle use < and those from the middle up use <=.
                            // With limits 1 to 6: 3 gives stage 4 (OK, R4), 1 gives stage 2, 6
                            // gives stage 6, 0.5 gives stage 1 (-NG) and 7 gives stage 7 (+NG).
                            // The middle stage 4 spans L3 to L4 inclusive.
                            if (argValue < MultilimitsStageLimitL1)
                            {
                                stage = 1;
                            }
                            else if (argValue < MultilimitsStageLimitL2)
                            {
                                stage = 2;
                            }
                            else if (argValue < MultilimitsStageLimitL3)
                            {
                                stage = 3;
                            }
                            else if (argValue <= MultilimitsStageLimitL4)
                            {
                                stage = 4;
                            }
                            else if (argValue <= MultilimitsStageLimitL5)
                            {
                                stage = 5;
                            }
                            else if (argValue <= MultilimitsStageLimitL6)
                            {
                                stage = 6;
                            }
                            else
                            {
                                stage = 7;
                            }
                            break;
                        // Six stages: strict < up to L3, then <= for L4 and L5. With limits 1 to
                        // 5, the value 3 gives stage 4, 5 gives stage 5 and 5.1 gives stage 6
                        // (+NG).
                        case (6):
                            if (argValue < MultilimitsStageLimitL1)
                            {
                                stage = 1;
                            }
                            else if (argValue < MultilimitsStageLimitL2)
                            {
                                stage = 2;
                            }
                            else if (argValue < MultilimitsStageLimitL3)
                            {
                                stage = 3;
                            }
                            else if (argValue <= MultilimitsStageLimitL4)
                            {
                                stage = 4;
                            }
                            else if (argValue <= MultilimitsStageLimitL5)
                            {
                                stage = 5;
                            }
                            else
                            {
                                stage = 6;
                            }
                            break;
                        // Five stages: the middle stage 3 spans L2 to L3 inclusive.
                        case (5):
                            if (argValue < MultilimitsStageLimitL1)
                            {
                                stage = 1;
                            }
                            else if (argValue < MultilimitsStageLimitL2)
                            {
                                stage = 2;
                            }
                            else if (argValue <= MultilimitsStageLimitL3)
                            {
                                stage = 3;
                            }
                            else if (argValue <= MultilimitsStageLimitL4)
                            {
                                stage = 4;
                            }
                            else
                            {
                                stage = 5;
                            }
                            break;
                        // Four stages: stage 3 spans L2 to L3 inclusive, and stages 2 and 3 both
                        // judge OK.
                        case (4):
                            if (argValue < MultilimitsStageLimitL1)
                            {
                                stage = 1;
                            }
                            else if (argValue < MultilimitsStageLimitL2)
                            {
                                stage = 2;
                            }
                            else if (argValue <= MultilimitsStageLimitL3)
                            {
                                stage = 3;
                            }
                            else
                            {
                                stage = 4;
                            }
                            break;
                        // Three stages: only stage 2, from L1 to L2 inclusive, is OK.
                        case (3):
                            if (argValue < MultilimitsStageLimitL1)
                            {
                                stage = 1;
                            }
                            else if (argValue <= MultilimitsStageLimitL2)
                            {
                                stage = 2;
                            }
                            else
                            {
                                stage = 3;
                            }
                            break;
                        // For a stage count outside 3 to 7, the same comparisons as seven stages
                        // are used.
                        default:
                            if (argValue < MultilimitsStageLimitL1)
                            {
                                stage = 1;
                            }
                            else if (argValue < MultilimitsStageLimitL2)
                            {
                                stage = 2;
                            }
                            else if (argValue < MultilimitsStageLimitL3)
                            {
                                stage = 3;
                            }
                            else if (argValue <= MultilimitsStageLimitL4)
                            {
                                stage = 4;
                            }
                            else if (argValue <= MultilimitsStageLimitL5)
                            {
                                stage = 5;
                            }
                            else if (argValue <= MultilimitsStageLimitL6)
                            {
                                stage = 6;
                            }
                            else
                            {
                                stage = 7;
                            }
                            break;
                    }
                }
                // Stage 1 is -NG, the top stage (equal to the count) is +NG, stages in between are
                // OK, and anything else is a single-space blank. For example, with 5 stages stage
                // 3 gives OK.
                if (stage < 1)
                {
                    strjudge = " ";
                }
                else if (stage == 1)
                {
                    strjudge = "-NG";
                }
                else if (stage < MultilimitsNumberOfStages)
                {
                    strjudge = "OK";
                }
                else if (stage == MultilimitsNumberOfStages)
                {
                    strjudge = "+NG";
                }
                else
                {
                    strjudge = " ";
                }
                // Whenever a stage was found, the range is R plus the stage number, such as "R3".
                if (stage >= 1)
                {
                    _strRange = $"R{stage}";
                }
                else
                {
                    _strRange = " ";
                }
                return strjudge;
            }
            string strJudge;
            // Only MultiLimit produces a range name; the other methods leave a single space.
            switch (JudgeMethod)
            {
                case (enumJudgeMethod.LowerUpperLimit):
                    StrRange = " ";
                    strJudge = judgeLimits();
                    break;
                case (enumJudgeMethod.NominalTolerance):
                    StrRange = " ";
                    strJudge = judgeNominalTolerance();
                    break;
                case (enumJudgeMethod.MultiLimit):
                    strJudge = judgeMultilimits(out StrRange);
                    break;
                default:
                    StrRange = " ";
                    strJudge = judgeLimits();
                    break;
            }
            return strJudge;
        } // classCalculationModel.OkNgJudge

// ZONE-3-3 測定対象LSM参照helper / GUI_MearsureSetting	コントローラーリスト

        public List<MeasurementLSMItem> TagertMeasurementItems
        {
            // Master list of selectable argument items. It is null until MakeCalcTargetLSMsList
            // builds it, and null again after ClearCalcTargetLSMsList.
            get { return _TagertMeasurementItems; }
            set
            { 
                SetProperty(ref _TagertMeasurementItems, value);
            }
        }
        private List<MeasurementLSMItem> _TagertMeasurementItems;

       
        /// <summary>
        /// One selectable calculation argument: one per LSM for item A, plus a second for item B
        /// when the LSM has two items. LSMisError is the only property that raises change
        /// notification.
        /// </summary>
        public class MeasurementLSMItem : BindableBase
        {
            public bool IsSelected { get; set; }
            public string LSMLabel { get; set; }
            public string LSMReferredLabel { get; set; }
            public string ControllerSerialNo { get; set; }

            public UInt32 TwoItmesStatus { get; set; }
            // "0"はA項目、"1"はB項目

            public int ParameterSetNo { get; set; }
            // 設定, Main or Sub
            public ParameterSetModel.enumMeasurementOverview MeasurementOverview { get; set; }

            public bool NetIFisInstallled { get; set; }

            public bool IsZeroRun { get; set; }

            public int LSMItemIndex { get; set; }
            // 差と膜厚のみ、"1"は第1引数、"2"は第2引数
            private bool _LSMisError = false;

            /// <summary>
            /// Calculate updates this for selected items on every data set.
            /// </summary>
            public bool LSMisError
            {
                get { return this._LSMisError; }
                set { SetProperty(ref this._LSMisError, value); }
            }

        }

        public void MakeCalcTargetLSMsList()
        {
            // Does nothing once the list exists; ClearCalcTargetLSMsList must run first to rebuild
            // it from the current LSM configuration.
            if(TagertMeasurementItems != null)
            {
                return;
            }
            TagertMeasurementItems = new List<MeasurementLSMItem>();
            string thisLSMLabel = string.Empty;

            foreach (LSMclass LSM in LSMsManager.GetInstance().LSMsList)
            {
                MeasurementLSMItem md = new MeasurementLSMItem();
                // An LSM with an empty label gets no item at all, so it gets no B item either.
                if (LSM.TheLSMModel.LSMLabel == "") continue;
                md.LSMLabel = LSM.TheLSMModel.LSMLabel + "[" + "A" + "]";
                // Label and referred label are both the LSM label plus "[A]", the same form used
                // in Arguments and looked up as a channel key in Calculate.
                md.LSMReferredLabel = LSM.TheLSMModel.LSMLabel + "[" + "A" + "]";
                md.ControllerSerialNo = LSM.TheLSMModel.ControllerSerialNo;
                md.TwoItmesStatus = 0;
                md.ParameterSetNo = LSM.TheLSMModel.MainParameterSetNo;
                md.MeasurementOverview = LSM.TheLSMModel.MainMeasurementOverview;
                md.NetIFisInstallled = LSM.TheLSMModel.NetIFisInstallled;
                md.IsZeroRun = LSM.TheLSMModel.IsZeroRun;
                md.LSMItemIndex = 0;
                TagertMeasurementItems.Add(md);

                if (LSM.TheLSMModel.TwoItems == true)
                {
                    MeasurementLSMItem mdSub = new MeasurementLSMItem();
                    mdSub.LSMLabel = LSM.TheLSMModel.LSMLabel + "[" + "B" + "]";
                    mdSub.LSMReferredLabel = LSM.TheLSMModel.LSMLabel + "[" + "B" + "]";
                    mdSub.ControllerSerialNo = LSM.TheLSMModel.ControllerSerialNo;
                    mdSub.TwoItmesStatus = 1;
                    // The sub parameter set and overview are cast from the LSM model's types. B
                    // items share the A item's serial number and zero-run flag.
                    mdSub.ParameterSetNo = (int)LSM.TheLSMModel.SubParameterSetNo;
                    mdSub.MeasurementOverview = (ParameterSetModel.enumMeasurementOverview)LSM.TheLSMModel.SubMeasurementOverview;
                    mdSub.NetIFisInstallled = LSM.TheLSMModel.NetIFisInstallled;
                    mdSub.IsZeroRun = LSM.TheLSMModel.IsZeroRun;
                    mdSub.LSMItemIndex = 0;
                    TagertMeasurementItems.Add(mdSub);
                }
            }
        }

        public List<MeasurementLSMItem> TargetMeasurementItemsCurrent
        {
            get { return _TagertMeasurementItemsCurrent; }
            set
            {
                SetProperty(ref _TagertMeasurementItemsCurrent, value);
            }
        }
        private List<MeasurementLSMItem> _TagertMeasurementItemsCurrent;
        /// <summary>
        /// Builds a second list of new item objects from the same LSMs, so editing its selection
        /// does not change the master list until code copies it back.
        /// </summary>
        public void MakeCalcTargetCurrentLSMsList()
        {
            if (TargetMeasurementItemsCurrent != null)
            {
                return;
            }
            TargetMeasurementItemsCurrent = new List<MeasurementLSMItem>();
            string thisLSMLabel = string.Empty;

            foreach (LSMclass LSM in LSMsManager.GetInstance().LSMsList)
            {
                MeasurementLSMItem md = new MeasurementLSMItem();
                if (LSM.TheLSMModel.LSMLabel == "") continue;
                md.LSMLabel = LSM.TheLSMModel.LSMLabel + "[" + "A" + "]";
                md.LSMReferredLabel = LSM.TheLSMModel.LSMLabel + "[" + "A" + "]";
                md.ControllerSerialNo = LSM.TheLSMModel.ControllerSerialNo;
                md.TwoItmesStatus = 0;
                md.ParameterSetNo = LSM.TheLSMModel.MainParameterSetNo;
                md.MeasurementOverview = LSM.TheLSMModel.MainMeasurementOverview;
                md.NetIFisInstallled = LSM.TheLSMModel.NetIFisInstallled;
                md.IsZeroRun = LSM.TheLSMModel.IsZeroRun;
                md.LSMItemIndex = 0;
                TargetMeasurementItemsCurrent.Add(md);

                if (LSM.TheLSMModel.TwoItems == true)
                {
                    MeasurementLSMItem mdSub = new MeasurementLSMItem();
                    mdSub.LSMLabel = LSM.TheLSMModel.LSMLabel + "[" + "B" + "]";
                    mdSub.LSMReferredLabel = LSM.TheLSMModel.LSMLabel + "[" + "B" + "]";
                    mdSub.ControllerSerialNo = LSM.TheLSMModel.ControllerSerialNo;
                    mdSub.TwoItmesStatus = 1;
                    mdSub.ParameterSetNo = (int)LSM.TheLSMModel.SubParameterSetNo;
                    mdSub.MeasurementOverview = (ParameterSetModel.enumMeasurementOverview)LSM.TheLSMModel.SubMeasurementOverview;
                    mdSub.NetIFisInstallled = LSM.TheLSMModel.NetIFisInstallled;
                    mdSub.IsZeroRun = LSM.TheLSMModel.IsZeroRun;
                    mdSub.LSMItemIndex = 0;
                    TargetMeasurementItemsCurrent.Add(mdSub);
                }
            }

            var addCount = TargetMeasurementItemsCurrent.Count;
            var selectCount = TagertMeasurementItems.Count;
            // For each master item, the first current item with the same referred label receives
            // its IsSelected and LSMItemIndex. Labels present in only one list are ignored.
            for(int i = 0; i < selectCount; i ++)
            {
                for (int j = 0; j < addCount; j ++)
                {
                    if(TagertMeasurementItems[i].LSMReferredLabel == TargetMeasurementItemsCurrent[j].LSMReferredLabel)
                    {
                        TargetMeasurementItemsCurrent[j].IsSelected = TagertMeasurementItems[i].IsSelected;
                        TargetMeasurementItemsCurrent[j].LSMItemIndex = TagertMeasurementItems[i].LSMItemIndex;
                        break;
                    }
                }
            }
        }
        public void ClearCalcTargetLSMsList()
        {
            // The limits are nulled through their setters, so bindings see the change. The stage
            // count and validity flags are left as they are.
            JudgeMethodUpperLimit = null;
            JudgeMethodLowerLimit = null;
            NominalToleranceUpperLimit = null;
            NominalToleranceLowerLimit = null;
            NominalToleranceNominal = null;
            MultilimitsStageLimitL1 = null;
            MultilimitsStageLimitL2 = null;
            MultilimitsStageLimitL3 = null;
            MultilimitsStageLimitL4 = null;
            MultilimitsStageLimitL5 = null;
            MultilimitsStageLimitL6 = null;

            // Clear empties the list object itself before the property is nulled, so any other
            // holder of that same instance also sees it empty. MakeCalcTargetLSMsList will then
            // build a new one.
            TagertMeasurementItems.Clear();
            TagertMeasurementItems = null;

            NumberOfErrors = 0;
            NumberOfWarnings = 0;
            NumberOfNGs = 0;
		}

        /// <summary>
        /// Requires the working copy to exist. MakeCalcTargetCurrentLSMsList builds a fresh one
        /// afterwards, because its early return no longer applies.
        /// </summary>
        public void ClearCalcTargetCurrentLSMsList()
        {
            TargetMeasurementItemsCurrent.Clear();
            TargetMeasurementItemsCurrent = null;
        }
        /// <summary>
        /// Unlike ClearCalcTargetLSMsList, this keeps the target items but resets every validity
        /// flag to true along with the limits.
        /// </summary>
        public void ClearLimitValidStatus()
        {
            JudgeMethodUpperLimit = null;
            JudgeMethodLowerLimit = null;
            NominalToleranceUpperLimit = null;
            NominalToleranceLowerLimit = null;
            NominalToleranceNominal = null;
            MultilimitsStageLimitL1 = null;
            MultilimitsStageLimitL2 = null;
            MultilimitsStageLimitL3 = null;
            MultilimitsStageLimitL4 = null;
            MultilimitsStageLimitL5 = null;
            MultilimitsStageLimitL6 = null;
            JudgeMethodUpperLimitValid = true;
            JudgeMethodLowerLimitValid = true;
            JudgeMethodLimitRelationValid = true;
            NominalToleranceUpperLimitValid = true;
            NominalToleranceLowerLimitValid = true;
            NominalToleranceNominalValid = true;
            NominalToleranceLimitRelationValid = true;
            MultilimitsNumberOfStagesValid = true;
            MultilimitsNumberOfStageSetValid = true;
            MultilimitsStageLimitL1Valid = true;
            MultilimitsStageLimitL2Valid = true;
            MultilimitsStageLimitL3Valid = true;
            MultilimitsStageLimitL4Valid = true;
            MultilimitsStageLimitL5Valid = true;
            MultilimitsStageLimitL6Valid = true;
            MultilimitsStageLimitL1andL2RelationValid = true;
            MultilimitsStageLimitL2andL3RelationValid = true;
            MultilimitsStageLimitL3andL4RelationValid = true;
            MultilimitsStageLimitL4andL5RelationValid = true;
            MultilimitsStageLimitL5andL6RelationValid = true;
        }

        /// <summary>
        /// IsZeroRun becomes true if any selected item is zero-run. Unselected items are ignored,
        /// an empty selection gives false, and Arguments is not touched.
        /// </summary>
        public void CheckCalcArgumentsZeroRun()
        {
            bool zeroRun = false;
            int countMeasItems = TagertMeasurementItems.Count;
            for (int i = 0; i < countMeasItems; i++)
            {
                if (TagertMeasurementItems[i].IsSelected)
                {
                    zeroRun = zeroRun || TagertMeasurementItems[i].IsZeroRun;
                }
            }

            IsZeroRun = zeroRun;

        }

        public void UpdateCalcArgumentsList()								// 演算対象にしているかどうかは、演算子ごとにフィルタリングする。
        {

            // For Difference and FilmThickness, selected index-1 items are listed before index-2
            // items, putting the first operand ahead of the second. Selected items with index 0
            // are left out for these two functions.
            List<string> calcTarget = new List<string>();
            bool zeroRun = false;
            int countMeasItems = TagertMeasurementItems.Count;
            if (FunctionID == enumFunctionID.Difference
                || FunctionID == enumFunctionID.FilmThickness)
            {
                for (var n = 0; n < countMeasItems; n++)
                {
                    if (TagertMeasurementItems[n].IsSelected && TagertMeasurementItems[n].LSMItemIndex == 1)
                    {
                        calcTarget.Add(TagertMeasurementItems[n].LSMReferredLabel);
                    }
                }
                for (var n = 0; n < countMeasItems; n++)
                {
                    if (TagertMeasurementItems[n].IsSelected && TagertMeasurementItems[n].LSMItemIndex == 2)
                    {
                        calcTarget.Add(TagertMeasurementItems[n].LSMReferredLabel);
                    }
                }
            }
            else
            {
                // Every other function takes all selected items in list order.
                for (var n = 0; n < countMeasItems; n++)
                {
                    if (TagertMeasurementItems[n].IsSelected)
                    {
                        calcTarget.Add(TagertMeasurementItems[n].LSMReferredLabel);
                    }
                }
            }
            for (int n = 0; n < countMeasItems; n++)
            {
                if (TagertMeasurementItems[n].IsSelected)
                {
                    zeroRun = zeroRun || TagertMeasurementItems[n].IsZeroRun;
                }
            }

            IsZeroRun = zeroRun;
            // A new list instance, so the setter always rebuilds the LSM dictionary and the
            // referred-by-calculation flags.
            Arguments = calcTarget;											// LSMの登録名＋[A]もしくは[B]
        }
        public void UpdateCalcTargetLSMsZerorunList()
        {
            // Refreshes the parameter set, overview and zero-run flag of existing items from the
            // current LSM models, matched by referred label and controller serial. It adds or
            // removes no items and leaves selection untouched.
            int countMeasItems = TagertMeasurementItems.Count;
            string thisLSMLabel = string.Empty;

            foreach (LSMclass LSM in LSMsManager.GetInstance().LSMsList)
            {
                MeasurementLSMItem md = new MeasurementLSMItem();
                md.LSMLabel = LSM.TheLSMModel.LSMLabel + "[" + "A" + "]";
                md.LSMReferredLabel = LSM.TheLSMModel.LSMLabel + "[" + "A" + "]";
                md.ControllerSerialNo = LSM.TheLSMModel.ControllerSerialNo;
                md.TwoItmesStatus = 0;
                md.ParameterSetNo = LSM.TheLSMModel.MainParameterSetNo;
                md.MeasurementOverview = LSM.TheLSMModel.MainMeasurementOverview;
                md.NetIFisInstallled = LSM.TheLSMModel.NetIFisInstallled;
                md.IsZeroRun = LSM.TheLSMModel.IsZeroRun;
                for (int i = 0; i < countMeasItems; i++)
                {
                    if (md.LSMReferredLabel == TagertMeasurementItems[i].LSMReferredLabel &&
                        md.ControllerSerialNo == TagertMeasurementItems[i].ControllerSerialNo)
                    {
                        TagertMeasurementItems[i].ParameterSetNo = md.ParameterSetNo;
                        TagertMeasurementItems[i].MeasurementOverview = md.MeasurementOverview;
                        TagertMeasurementItems[i].IsZeroRun = md.IsZeroRun;
                    }
                }

                if (LSM.TheLSMModel.TwoItems == true)
                {
                    MeasurementLSMItem mdSub = new MeasurementLSMItem();
                    mdSub.LSMLabel = LSM.TheLSMModel.LSMLabel + "[" + "B" + "]";
                    mdSub.LSMReferredLabel = LSM.TheLSMModel.LSMLabel + "[" + "B" + "]";
                    mdSub.ControllerSerialNo = LSM.TheLSMModel.ControllerSerialNo;
                    mdSub.TwoItmesStatus = 1;
                    mdSub.ParameterSetNo = (int)LSM.TheLSMModel.SubParameterSetNo;
                    mdSub.MeasurementOverview = (ParameterSetModel.enumMeasurementOverview)LSM.TheLSMModel.SubMeasurementOverview;
                    mdSub.NetIFisInstallled = LSM.TheLSMModel.NetIFisInstallled;
                    mdSub.IsZeroRun = LSM.TheLSMModel.IsZeroRun;
                    for (int i = 0; i < countMeasItems; i++)
                    {
                        if (mdSub.LSMReferredLabel == TagertMeasurementItems[i].LSMReferredLabel &&
                            mdSub.ControllerSerialNo == TagertMeasurementItems[i].ControllerSerialNo)
                        {
                            TagertMeasurementItems[i].ParameterSetNo = mdSub.ParameterSetNo;
                            TagertMeasurementItems[i].MeasurementOverview = mdSub.MeasurementOverview;
                            TagertMeasurementItems[i].IsZeroRun = mdSub.IsZeroRun;
                        }
                    }

                }
            }
        }

        // ZONE-4   Item-Group(計算実行) Cal/Pre/Off
        private classCalPreOffProcessor CalPreOffProcessor;
        /// <summary>
        /// Each wait flag is set by a Send_ method and cleared either by Calculate, when the next
        /// non-idle value completes the operation, or by that method's timeout. The Send_ methods
        /// poll it.
        /// </summary>
        private bool IsWaitingCalibrationP1;
        private bool IsWaitingCalibrationHigh;
        private bool IsWaitingCalibrationLow;
        private bool IsWaitingPreset;

        // ZONE-4-1   Item-Group(計算実行) キャリブレーション
        private bool _CalibrationTimeout = false;
        public bool CalibrationTimeout
        {
            get { return _CalibrationTimeout; }
            set { SetProperty(ref _CalibrationTimeout, value); }
        }

        /// <summary>
        /// Passed to P1CAL_Begin and P2CAL_Step1_Begin, and reloaded from the processor's
        /// OutputHigh whenever the calibration display is refreshed.
        /// </summary>
        private decimal? _HighCal;

        public decimal? HighCal
        {
            get { return _HighCal; }
            set { SetProperty(ref _HighCal, value); }
        }

        /// <summary>
        /// Passed to P2CAL_Step2_Begin and reloaded from the processor's OutputLow on each
        /// calibration display refresh.
        /// </summary>
        private decimal? _LowCal;

        public decimal? LowCal
        {
            get { return _LowCal; }
            set { SetProperty(ref _LowCal, value); }
        }

        private bool _IsCalibrating = false;
        public bool IsCalibrating
        {
            get { return _IsCalibrating; }
            set { SetProperty(ref _IsCalibrating, value); }
        }
        private bool _IsCalibrated = false;
        public bool IsCalibrated
        {
            get { return _IsCalibrated; }
            set { SetProperty(ref _IsCalibrated, value); }
        }
        /// <summary>
        /// Clears calibration in the processor, then refreshes HighCal, LowCal and IsCalibrated
        /// along with the preset and offset display.
        /// </summary>
        public void Send_ClearCAL()
        {
            CalPreOffProcessor.ClearCalibration();
            UpdateCalibrationAndPresetAndOffsetPropertiesForDisplay();
        }
        /// <summary>
        /// One-point calibration: begins with HighCal, turns LSM statistics off, triggers one
        /// measurement and polls every 100 ms until Calculate clears the wait flag. 6600 polls give
        /// a timeout of at least 660 seconds (11 minutes). After that, ClearCalibration runs, the
        /// flags reset and LSM statistics are switched back on.
        /// </summary>
        public async Task Send_P1CAL_ClearAndHighCAL()
        {
            CalPreOffProcessor.P1CAL_Begin(_HighCal);									
            SetLSMsStatisticsSwitch(false);
            IsCalibrating = true;
            IsWaitingCalibrationP1 = true;
            MeasureOnce();
            for (int Count = 6600; Count > 0; --Count)
            {
                await Task.Delay(100);
                if (!IsWaitingCalibrationP1)
                {
                    CalibrationTimeout = false;
                    return;
                }
            }
            CalibrationTimeout = true;
            CalPreOffProcessor.ClearCalibration();
            IsWaitingCalibrationP1 = false;
            IsCalibrating = false;
            SetLSMsStatisticsSwitch(true);
        } // classCalculationModel.Send_P1CAL_ClearAndHighCAL
        /// <summary>
        /// The same wait pattern and timeout, for the high step of a two-point calibration. On
        /// timeout ClearCalibration is called, as in the other calibration commands.
        /// </summary>
        public async Task Send_P2CAL_Step1_ClearAndHighCAL()
        {
            CalPreOffProcessor.P2CAL_Step1_Begin(_HighCal);									
            SetLSMsStatisticsSwitch(false);
            IsCalibrating = true;
            IsWaitingCalibrationHigh = true;
            MeasureOnce();
            for (int Count = 6600; Count > 0; --Count)
            {
                await Task.Delay(100);
                if (!IsWaitingCalibrationHigh)
                {
                    CalibrationTimeout = false;
                    return;
                }
            }
            CalibrationTimeout = true;
            CalPreOffProcessor.ClearCalibration();
            IsWaitingCalibrationHigh = false;
            IsCalibrating = false;
            SetLSMsStatisticsSwitch(true);
        } // classCalculationModel.Send_P2CAL_Step1_ClearAndHighCAL
        /// <summary>
        /// Low step. When Calculate completes it, the display is refreshed and the state saved,
        /// closing the sequence started by Send_P2CAL_Step1_ClearAndHighCAL.
        /// </summary>
        public async Task Send_P2CAL_Step2_LowCAL()
        {
            CalPreOffProcessor.P2CAL_Step2_Begin(_LowCal);									
            SetLSMsStatisticsSwitch(false);
            IsCalibrating = true;
            IsWaitingCalibrationLow = true;
            MeasureOnce();
            for (int Count = 6600; Count > 0; --Count)
            {
                await Task.Delay(100);
                if (!IsWaitingCalibrationLow)
                {
                    CalibrationTimeout = false;
                    return;
                }
            }
            CalibrationTimeout = true;
            CalPreOffProcessor.ClearCalibration();
            IsWaitingCalibrationLow = false;
            IsCalibrating = false;
            SetLSMsStatisticsSwitch(true);
        } // classCalculationModel.Send_P2CAL_Step2_LowCAL

        /// <summary>
        /// The refresh chain runs calibration here, then preset, then offset, so this one call
        /// updates every Cal/Pre/Off display property.
        /// </summary>
        private void UpdateCalibrationAndPresetAndOffsetPropertiesForDisplay()
        {
            // Calibration
            HighCal = CalPreOffProcessor.CalibrationProcessor.OutputHigh;
            LowCal = CalPreOffProcessor.CalibrationProcessor.OutputLow;
            IsCalibrated = CalPreOffProcessor.CalibrationProcessor.IsActive;

            // Preset and Offset
            UpdatePresetAndOffsetPropertiesForDisplay();
        } // UpdateCalibrationAndPresetAndOffsetPropertiesForDisplay

        // ZONE-4-2   Item-Group(計算実行) プリセット
        private bool _PresetTimeout = false;
        public bool PresetTimeout
        {
            get { return _PresetTimeout; }
            set { SetProperty(ref _PresetTimeout, value); }
        }
        private bool _IsPresetting = false;
        public bool IsPresetting
        {
            get { return _IsPresetting; }
            set { SetProperty(ref _IsPresetting, value); }
        }
        private bool _PresetIsEnabled = false;
        public bool PresetIsEnabled
        {
            get { return _PresetIsEnabled; }
            set { SetProperty(ref _PresetIsEnabled, value); }
        }
        /// <summary>
        /// Bound input for Send_PresetOn, and overwritten with the processor's master value on each
        /// preset refresh.
        /// </summary>
        private decimal _PresetValue = 0.0M;
        public decimal PresetValue
        {
            get { return _PresetValue; }
            set { SetProperty(ref _PresetValue, value); }
        }
        private enumPresetDirection _PresetDirection = enumPresetDirection.Plus;
        public enumPresetDirection PresetDirection
        {
            get { return _PresetDirection; }
            set { SetProperty(ref _PresetDirection, value); }
        }
        private classPresetSettings _PresetSettings;
        public classPresetSettings PresetSettings
        {
            get { return _PresetSettings; }
            set { SetProperty(ref _PresetSettings, value); }
        }

        /// <summary>
        /// Takes effect immediately without a measurement; the display is refreshed and the state
        /// saved.
        /// </summary>
        public void Send_PresetOff()
        {
            CalPreOffProcessor.InactivatePreset();
            UpdatePresetAndOffsetPropertiesForDisplay();
            SaveCalPreOff();
        }
        /// <summary>
        /// Unlike the offset, a preset needs a measured value. ActivatePreset stores direction and
        /// value, then the next non-idle Calculate pass calls CompletePreset with the raw value,
        /// refreshes the display and saves. The wait uses the same 6600 × 100 ms polling.
        /// </summary>
        public async Task Send_PresetOn()
        {
            CalPreOffProcessor.ActivatePreset(PresetDirection, PresetValue);									// クラス記憶を更新する
            SetLSMsStatisticsSwitch(false);
            IsPresetting = true;
            IsWaitingPreset = true;
            MeasureOnce();
            for (int Count = 6600; Count > 0; --Count)
            {
                await Task.Delay(100);
                if (!IsWaitingPreset)
                {
                    PresetTimeout = false;
                    return;
                }
            }
            // On timeout the preset is cleared, and the wait flag, IsPresetting and the
            // statistics switch are reset.
            CalPreOffProcessor.ClearPreset();
            IsWaitingPreset = false;
            IsPresetting = false;
            SetLSMsStatisticsSwitch(true);
            PresetTimeout = true;
        } // classCalculationModel.Send_PresetOn
        /// <summary>
        /// A missing master value is shown as 0.
        /// </summary>
        private void UpdatePresetAndOffsetPropertiesForDisplay()
        {
            // Preset
            decimal? PresetClasskaraYomikomu = CalPreOffProcessor.PresetProcessor.OutputMaster;
            if (PresetClasskaraYomikomu == null)
            {
                PresetValue = 0.0M;
            }
            else
            {
                PresetValue = (decimal)PresetClasskaraYomikomu;
            }
            PresetDirection = CalPreOffProcessor.PresetProcessor.PresetDirection;
            PresetIsEnabled = CalPreOffProcessor.PresetProcessor.IsActive;

            // Offset
            UpdateOffsetPropertiesForDisplay();
        } // UpdatePresetAndOffsetPropertiesForDisplay

        // ZONE-4-3   Item-Group(計算実行) オフセット
        private bool _OffsetIsEnabled = false;
        public bool OffsetIsEnabled
        {
            get { return _OffsetIsEnabled; }
            set { SetProperty(ref _OffsetIsEnabled, value); }
        }
        private decimal _OffsetValue = 0.0M;
        public decimal OffsetValue
        {
            get { return _OffsetValue; }
            set { SetProperty(ref _OffsetValue, value); }
        }
        private classOffsetSettings _OffsetSettings;
        public classOffsetSettings OffsetSettings
        {
            get { return _OffsetSettings; }
            set { SetProperty(ref _OffsetSettings, value); }
        }

        /// <summary>
        /// Offsets switch off immediately without a measurement, and the state is saved right away.
        /// </summary>
        public void Send_OffsetOff()
        {
            CalPreOffProcessor.InactivateOffset();
            UpdateOffsetPropertiesForDisplay();
            SaveCalPreOff();
        }
        /// <summary>
        /// Activates the OffsetValue currently bound from the UI, then reloads the property from
        /// the processor and saves.
        /// </summary>
        public void Send_OffsetOn()
        {
            CalPreOffProcessor.ActivateOffset(OffsetValue);
            UpdateOffsetPropertiesForDisplay();
            SaveCalPreOff();
        }
        private void UpdateOffsetPropertiesForDisplay()
        {
            // A null offset is shown as 0.
            decimal? OffsetClassMayomikomu = CalPreOffProcessor.OffsetProcessor.OffsetValue;
            if (OffsetClassMayomikomu == null)
            {
                OffsetValue = 0.0M;
            }
            else
            {
                OffsetValue = (decimal)OffsetClassMayomikomu;
            }
            OffsetIsEnabled = CalPreOffProcessor.OffsetProcessor.IsActive;
        }

// ZONE-4-4 ゼロラン検出、保存

        public void UnSelecteCalcTargetLSMsList()
        {
            // Deselects every master item and clears Arguments. Because the Arguments setter
            // rebuilds the dictionary only for a non-null list, ReferredLabelsToLSMDictionary and
            // the LSMs' referred flags keep their previous contents.
            int countMeasItems = TagertMeasurementItems.Count;
            for (int i = 0; i < countMeasItems; i++)
            {
                TagertMeasurementItems[i].IsSelected = false;
            }
            IsZeroRun = false;
            Arguments = null;
		}

        public void UnSelecteCalcTargetCurrentLSMsList()
        {
            // Does the same for the working copy, and also resets IsZeroRun and Arguments, which
            // belong to the model rather than to the copy.
            int countCurrentMeasItems = TargetMeasurementItemsCurrent.Count;
            for (int i = 0; i < countCurrentMeasItems; i++)
            {
                TargetMeasurementItemsCurrent[i].IsSelected = false;
            }
            IsZeroRun = false;
            Arguments = null;

        }

	/// <summary>
	/// True when any selected argument item is zero-run. It is set by CheckCalcArgumentsZeroRun and
	/// UpdateCalcArgumentsList, and reset by both unselect methods.
	/// </summary>
	private	bool _IsZeroRun = false;
        public bool IsZeroRun
        {
            get { return _IsZeroRun; }
            set
            {
                SetProperty(ref _IsZeroRun, value);
            }
        }

        private bool _PresetValueValid = true;
        public bool PresetValueValid
        {
            get { return _PresetValueValid; }
            set { SetProperty(ref _PresetValueValid, value); }
        }
        private bool _OffsetValueValid = true;
        public bool OffsetValueValid
        {
            get { return _OffsetValueValid; }
            set { SetProperty(ref _OffsetValueValid, value); }
        }
        private bool _HighCalValid = true;
        public bool HighCalValid
        {
            get { return _HighCalValid; }
            set { SetProperty(ref _HighCalValid, value); }
        }
        private bool _LowCalValid = true;
        public bool LowCalValid
        {
            get { return _LowCalValid; }
            set { SetProperty(ref _LowCalValid, value); }
        }


        /// <summary>
        /// Returns the processor's save result; the callers in this class ignore it.
        /// </summary>
        public bool SaveCalPreOff()
        {
            return CalPreOffProcessor.SaveConfig(App.Instance.CalculationCalibrationPresetOffsetFile_FullPathName);
        } // classCalculationModel.SaveCalPreOff

        private bool LoadCalPreOff()
        {
            // The display properties are refreshed whether or not loading succeeded.
            bool LoadSeikou
                =  CalPreOffProcessor.LoadConfig(
                                                App.Instance.CalculationCalibrationPresetOffsetFile_FullPathName);
            UpdateCalibrationAndPresetAndOffsetPropertiesForDisplay();
            return LoadSeikou;
        } // classCalculationModel.LoadCalPreOff

    } // End of Class and Namespace
}
