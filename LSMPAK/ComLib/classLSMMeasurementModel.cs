/*
 * Drives one length-measuring instrument through TheCommander and turns its responses into
 * bindable display state, a measurement history, a temporary CSV file and a queue for other
 * calculations. The constructor prepares a per-instrument folder and truncated Output.tmp file and
 * attaches the polling handler. StartPolling then runs a self-rearming 7 ms timer whose handler
 * calls UpdateMeasurementData. Each update reads the instrument's ring buffer with GRING_B,
 * records every result, then either shows the latest value or, when no result arrived, shows
 * errors, idle values or a blank display, paced by a latch timer. GetMeasurement and
 * GetMeasurementOrIdle drain the queue that the updates fill while IsReferredByCalculation is
 * true.
 */
using LSMPAK;
using LSMPAK.Model;
using LSMPAK.ViewModels;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;


namespace ComLib
{
    /// <summary>
    /// Presentation logic for the classLSMmeasurement window and its components. 
    /// </summary>
    public class classLSMMeasurementModel : BindableBase
    {

        #region public member variables definition
        /// <summary>
        /// Supplies the main and sub parameter set numbers, the judge method, the per-set stage
        /// counts and, through ParentLSMobj.ID, the name of this instrument's data folder.
        /// </summary>
        public LSMModel ParentLSMModel; //親LSMModelのインスタンスへの参照
        /// <summary>
        /// Every instrument command in this class goes through this object; its methods return
        /// their responses directly and are called from UI-thread code such as the timer handlers.
        /// </summary>
        public Commander TheCommander; //LSMが接続されたシリアルポート経由でレスポンス取得を行うためのCLSMInstrumentのインスタンスへの参照
        public classLSMMeasurementVM TheViewModel; //保存済みのViewModelへの参照。

        /// <summary>
        /// Set to true when the first measurement is recorded and to false by
        /// ClearMeasurementHistory.
        /// </summary>
        public bool HistoryExists { get { return _HistoryExists; } set { SetProperty(ref _HistoryExists, value); } }
        /// <summary>
        /// After each poll that produced results, this is trimmed to the newest 100 records, and
        /// FirstNo, LastNo and the A/B minimum and maximum are recomputed from what remains.
        /// </summary>
        public ObservableCollection<classOnceData> MeasurementHistory; //現在測長器が行った測定の履歴。XML保持の対象。AValue、BValue、各軸の判定文字列
        /// <summary>
        /// Set from the No of the first record left after trimming, so it moves forward once more
        /// than 100 records exist.
        /// </summary>
        public int FirstNo { get { return _FirstNo; } set { SetProperty(ref _FirstNo, value); } } //グラフ表示データハンドリング用。最初のデータの測定No。
        public int LastNo { get { return _LastNo; } set { SetProperty(ref _LastNo, value); } }　//グラフ表示データハンドリング用。最後のデータの測定No。

        /// <summary>
        /// ViewModelが持つClassLSMMeasurementModelインスタンスへの参照に使われる。FlexChartの表示を更新するためのキックに使用。
        /// </summary>
        public bool OperateFlexChart
        {
            // The stored value carries no meaning; callers always assign the negation of the
            // current value, so SetProperty sees a change every time and raises PropertyChanged as
            // a redraw signal.
            get { return _OperateFlexChart; }
            set { SetProperty(ref _OperateFlexChart, value); }
        }

        /// <summary>
        /// Gets one line per recorded measurement and six statistic lines per GetStatisticsData
        /// call; it is emptied only by ClearMeasurementHistory.
        /// </summary>
        public ObservableCollection<classListLine> ListLines;//表示させる測定値の履歴リスト反映先
        #endregion
        #region private member variables definition
        /// <summary>
        /// The tick handler stops this timer before doing its work and restarts it afterwards, so
        /// ticks never overlap and the 7 ms gap counts from the end of one update.
        /// </summary>
        DispatcherTimer Polling_Timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(7) };
        /// <summary>
        /// Used only as a one-shot delay of 500 ms in GetStatisticsData; its handler removes itself
        /// on the first tick.
        /// </summary>
        DispatcherTimer Scroll_Timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(  500) };

        /// <summary>
        /// Number that the next result will receive; it starts at 1, is incremented once per
        /// processed result and is reset by ClearMeasurementHistory.
        /// </summary>
        int MeasurementNo = 1;
        /// <summary>
        /// When MeasurementNo reaches this value plus one (100001), UpdateMeasurementData stops the
        /// measurement instead of recording the result.
        /// </summary>
        int MeasurementNoMax = 100000; //100000回測定でとりあえずストップ
        private bool _HistoryExists;

        //FlexChart表示時のX軸表示範囲設定のため
        private int _FirstNo; //履歴の第1番
        /// <summary>
        /// With _FirstNo at 0 and this at 1, the chart's X range already spans one unit before any
        /// data is recorded.
        /// </summary>
        private int _LastNo = 1; //履歴の最終番　最初から要素が１つ分背伸びした状態にしておかないと、グラフ軸がガビガビになる。

        private bool _OperateFlexChart;

        /// <summary>
        /// Combines instrument error bits copied from GRING_B's error history with application
        /// bits; each poll without results keeps only the Appbits group and reloads the rest, and
        /// ClearMeasurementHistory keeps only the LSMbits group.
        /// </summary>
        enumErrorFlags ErrorFlags;

        /// <summary>
        /// Filled only while IsReferredByCalculation is true, one element per processed result, and
        /// drained one element per GetMeasurement or GetMeasurementOrIdle call.
        /// </summary>
        Queue<classFifoElement> FIFO = new Queue<classFifoElement>();

        #region Latch時間取得用のメンバ変数

        /// <summary>
        /// Restarted whenever the display changes state; a poll without results may change the
        /// display again only after LatchTime_ms has elapsed on it, unless an error is present.
        /// </summary>
        Stopwatch LatchTimer = Stopwatch.StartNew();

        /// <summary>
        /// ラッチ情報制御の判別を高速化するため
        /// </summary>
        const int LatchTime_ms_MeasurementValue = 1000;
        /// <summary>
        /// The latch length follows what was last shown: 1000 ms after a measured value, 500 ms
        /// after error information, 300 ms after an idle value and 100 ms after the display was
        /// blanked while measuring.
        /// </summary>
        const int LatchTime_ms_ErrorInformation = 500;
        const int LatchTime_ms_IdleValue = 300;
        const int LatchTime_ms_WaitingValue = 100; //測定がミリ秒オーダーなのでそれ以下はあり得ない

        /// <summary>
        /// Starts at 0, so the first poll without results passes the latch check at once.
        /// </summary>
        int LatchTime_ms;
        #endregion 
        #region 測定データファイル出力のためのメンバ変数
        private string EachLSMFolderPath; //個々の測長器が使用するフォルダ名。
        /// <summary>
        /// Output.tmp inside the instrument folder; it collects measurement rows and statistics
        /// rows, and SaveHistoryCSV copies it to the chosen path.
        /// </summary>
        private string TemporaryOutputFilePathName;
        /// <summary>
        /// Opened with overwrite by the constructor and ClearMeasurementHistory, so the next
        /// recorded row finds an empty file and writes the header first; SaveHistoryCSV reopens it
        /// in append mode instead.
        /// </summary>
        private StreamWriter TemporaryStreamWriter;
        #endregion
        #region 前回測定から表示を更新して良いかのフラグ
        /// <summary>
        /// Set to true for each recorded measurement and cleared only when PSTAT_C reports success.
        /// </summary>
        private bool _StatisticsDataExists; //有効な統計データが表示されるときはTrue。測定やエラーの表示が更新されるときにクリアすれば、「測定してない（0が表示されるだけ）」を区別できるはず。
        /// <summary>
        /// Follows whether ERROR_RING_OVER is among the current errors; any recorded measurement or
        /// idle display sets it back to false.
        /// </summary>
        private bool _HasErrorForClearButtonToBeCleared;
        #endregion
        #region エラー情報
        /// <summary>
        /// エラー情報表示ありならTrue。無ければFalse。
        /// </summary>
        public ObservableCollection<classErrorsCollectionElement> ErrorsCollection;
        /// <summary>
        /// Set to true whenever an error list is built and to false when a measured value or an
        /// idle value is displayed.
        /// </summary>
        private bool _IsError; //エラーに伴うテキスト表示切り替えや背景色変更のトリガになる。そう作らないとテキストボックスの表示が切り替わったあとで背面のかんしょりなどが更新されてしまい、イメージに反する描画になる。

        ///<summary>
        ///有効なエラーの個数を表示する
        ///</summary>
        public int NumberOfErrors { get { return _NumberOfErrors; } set { SetProperty(ref _NumberOfErrors, value); } }
        /// <summary>
        /// Counts only entries of severity A or B; severity C entries go to NumberOfWarnings
        /// instead.
        /// </summary>
        private int _NumberOfErrors;

        ///<summary>
        /// 有効な警告の個数を表示する
        /// </summary>
        public int NumberOfWarnings { get { return _NumberOfWarnings; } set { SetProperty(ref _NumberOfWarnings, value); } }
        private int _NumberOfWarnings;

        ///<summary>
        ///NGの個数を表示する
        /// </summary>
        public int NumberOfNGs { get { return _NumberOfNGs; } set { SetProperty(ref _NumberOfNGs, value); } }
        /// <summary>
        /// Holds 0 while errors are shown; after a measurement it counts the A judge and, for a
        /// pair, the B judge when their text contains "NG".
        /// </summary>
        private int _NumberOfNGs;

        #endregion
        #region 測定中ライト
        public bool IsMeasuring
        {
            // Refreshed from the MEASURE flag of each GRING_B status and of the GSTS_B status
            // reads.
            get { return _IsMeasuring; }
            set { SetProperty(ref _IsMeasuring, value); }
        }
        private bool _IsMeasuring; //測定中であるか
        #endregion
        #region 実測値および判定表示部のデータ、LSM更新状態取得に関わるデータ
        //上部　測長結果表示部
        private bool _IsIdleValue = true; //静止値を表示中の視か
        public bool IsIdleValue
        {
            // True while the idle values read with GSTS_B are shown; set to false once a measured
            // value is displayed or the display is blanked while measuring.
            get { return _IsIdleValue; }
            set { SetProperty(ref _IsIdleValue, value); }
        }

        //下部　測長結果表示部

        public bool IsPair
        {
            // Recomputed on every GRING_B read as "two parameter sets returned"; it decides
            // whether B columns are written to the file and list, whether B counts toward NGs and
            // how the idle B value is shown.
            get { return _IsPair; }
            set { SetProperty(ref _IsPair, value); }
        }
        private bool _IsPair = true; //片側であるか。

        public string CurrentAValue
        {
            get { return _CurrentAValue; }
            set { SetProperty(ref _CurrentAValue, value); }
        }
        /// <summary>
        /// These initial texts stay on screen only until the first update overwrites them.
        /// </summary>
        private string _CurrentAValue = "1.23456";
        public string CurrentBValue
        {
            get { return _CurrentBValue; }
            set { SetProperty(ref _CurrentBValue, value); }
        }
        private string _CurrentBValue = "1.23456";
        public string CurrentAJudge
        {
            get { return _CurrentAJudge; }
            set { SetProperty(ref _CurrentAJudge, value); }
        }
        private string _CurrentAJudge = "OK";
        public string CurrentBJudge
        {
            get { return _CurrentBJudge; }
            set { SetProperty(ref _CurrentBJudge, value); }
        }
        private string _CurrentBJudge = "OK";
        public double AMax
        {
            get { return _AMax; }
            set { SetProperty(ref _AMax, value); }
        }
        /// <summary>
        /// AMax, AMin, BMax and BMin are taken over the trimmed history only; when only one
        /// parameter set is used, every BValue is 0, so BMax and BMin are both 0.
        /// </summary>
        private double _AMax;
        public double AMin
        {
            get { return _AMin; }
            set { SetProperty(ref _AMin, value); }
        }
        private double _AMin;
        public double BMax
        {
            get { return _BMax; }
            set { SetProperty(ref _BMax, value); }
        }
        private double _BMax;
        public double BMin
        {
            get { return _BMin; }
            set { SetProperty(ref _BMin, value); }
        }
        private double _BMin;
        #endregion
        #endregion

        /// <summary>
        /// SetProperty returns true only on an actual change, so setting this to false clears the
        /// FIFO once; setting it to false again or to true leaves the FIFO as it is.
        /// </summary>
        public bool IsReferredByCalculation { get { return _IsReferredByCalculation; } set { if (SetProperty(ref _IsReferredByCalculation, value) && !value) ClearFifoForCalculation(); } }
        private bool _IsReferredByCalculation = false;
        #region ＳｕｂＣｌａｓｓ

        /// <summary>
        /// 一回の測定結果を保持するクラスの定義
        /// </summary>
        public class classOnceData
        {
            /// <summary>
            /// Each setter raises this only when the new value differs; the constructor's
            /// assignments run before any handler can be attached. Because NaN never equals NaN,
            /// assigning NaN to AValue or BValue always raises it.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Stores one processed result; B fields hold 0, "" and 0 when only one parameter set
            /// was returned.
            /// </summary>
            public classOnceData(int No, double AValue, string AJudge, UInt32 ADataStatus, double BValue, string BJudge, UInt32 BDataStatus)
            {
                this.No = No;
                this.AValue = AValue;
                this.AJudge = AJudge;
                this.ADataStatus = ADataStatus;
                this.BValue = BValue;
                this.BJudge = BJudge;
                this.BDataStatus = BDataStatus;
            }
            public double AValue
            {
                get { return _AValue; }
                set
                {
                    if (value != _AValue)
                    {
                        _AValue = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            public double BValue
            {
                get { return _BValue; }
                set
                {
                    if (value != _BValue)
                    {
                        _BValue = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            public string AJudge
            {
                get { return _AJudge; }
                set
                {
                    if (value != _AJudge)
                    {
                        _AJudge = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            public string BJudge
            {
                get { return _BJudge; }
                set
                {
                    if (value != _BJudge)
                    {
                        _BJudge = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            public UInt32 ADataStatus
            {
                get { return _ADataStatus; }
                set
                {
                    if (value != _ADataStatus)
                    {
                        _ADataStatus = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            public UInt32 BDataStatus
            {
                get { return _BDataStatus; }
                set
                {
                    if (value != _BDataStatus)
                    {
                        _BDataStatus = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            /// <summary>
            /// Taken from MeasurementNo at creation, so it matches the number written to the file
            /// and list for the same result.
            /// </summary>
            public int No
            {
                get { return _No; }
                set
                {
                    if (value != _No)
                    {
                        _No = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            private double _AValue;
            private double _BValue;
            private string _AJudge;
            private string _BJudge;
            private UInt32 _ADataStatus;
            private UInt32 _BDataStatus;
            private int _No;
        }
        /// <summary>
        /// 測定ログを保持するクラスの定義
        /// </summary>
        public class classListLine
        {
            /// <summary>
            /// Same change-only notification pattern as classOnceData; the colour setters compare
            /// brushes by reference, so assigning the same shared Brushes instance raises nothing.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Measurement lines use the zero-padded number as header and red or black from the
            /// judge; statistics lines use "N", "AVG", "S.D", "R", "MAX" or "MIN" as header and
            /// always black.
            /// </summary>
            public classListLine(String LineHeader, String LeftText, System.Windows.Media.SolidColorBrush LeftColor, String RightText, System.Windows.Media.SolidColorBrush RightColor)
            {
                this.LineHeader = LineHeader;
                this.LeftText = LeftText;
                this.LeftColor = LeftColor;
                this.RightText = RightText;
                this.RightColor = RightColor;
            }
            /// <summary>
            /// ヘッダ（測定No）を記録するためのテキスト発行元
            /// </summary>
            public String LineHeader
            {
                get { return _LineHeader; }
                set
                {
                    if (value != _LineHeader)
                    {
                        _LineHeader = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            /// <summary>
            /// 測定Aデータを記録するときのテキスト発行元
            /// </summary>
            public String LeftText
            {
                get { return _LeftText; }
                set
                {
                    if (value != _LeftText)
                    {
                        _LeftText = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            /// <summary>
            /// 測定Aデータの表示色
            /// </summary>
            public System.Windows.Media.SolidColorBrush LeftColor
            {
                get { return _LeftColor; }
                set
                {
                    if (value != _LeftColor)
                    {
                        _LeftColor = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            /// <summary>
            /// 測定Bデータを記録するときのテキスト発行元
            /// </summary>
            public String RightText {
                get { return _RightText; }
                set
                {
                    if (value != _RightText)
                    {
                        _RightText = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            /// <summary>
            /// 測定Bデータの表示色
            /// </summary>
            public System.Windows.Media.SolidColorBrush RightColor
            {
                get { return _RightColor; }
                set
                {
                    if (value != _RightColor)
                    {
                        _RightColor = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            private String _LineHeader;
            private String _LeftText;
            private System.Windows.Media.SolidColorBrush _LeftColor;
            private String _RightText;
            private System.Windows.Media.SolidColorBrush _RightColor;
        }

        public class classErrorsCollectionElement
        {
            /// <summary>
            /// One row of the error list, copied from a classLSMErrorEntry; rows are rebuilt from
            /// scratch, never edited, each time the error list is refreshed.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Code, name and severity come straight from classLSMErrorDictionaries; the severity
            /// drives the error and warning counts.
            /// </summary>
            public classErrorsCollectionElement(enumErrorCode Code, string Name, enumErrorSeverity Severity)
            {
                this.Code = Code;
                this.Name = Name;
                this.Severity = Severity;
            }
            public enumErrorCode Code
            {
                get { return _Code; }
                set
                {
                    if (value != _Code)
                    {
                        _Code = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            public string Name
            {
                get { return _Name; }
                set
                {
                    if (value != _Name)
                    {
                        _Name = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            public enumErrorSeverity Severity
            {
                get { return _Severity; }
                set
                {
                    if (value != _Severity)
                    {
                        _Severity = value;
                        NotifyPropertyChanged();
                    }
                }
            }
            private enumErrorCode _Code;
            private string _Name;
            private enumErrorSeverity _Severity;
        }

        #endregion
        #region コンストラクタ・デストラクタ

        /// <summary>
        ///class初期化メソッド
        /// </summary>
        /// <param name="argParent"></param>
        /// <param name="argCommander"></param>
        public classLSMMeasurementModel(LSMModel argParent, Commander argCommander)
        {
            // The collections must exist before polling starts, because UpdateMeasurementData and
            // the clear methods use them without null checks.
            ParentLSMModel = argParent;
            TheCommander = argCommander;
            MeasurementHistory = new ObservableCollection<classOnceData>(); //このクラスがインスタンス化されると、MeasurementHistory は空のObservableCollectionとして初期化される
            ListLines = new ObservableCollection<classListLine>();
            ErrorsCollection = new ObservableCollection<classErrorsCollectionElement>();

            #region 測長データPCファイル保存のための初期化処理
            // The folder is the program data folder plus the instrument ID, so each instrument
            // keeps its own Output.tmp.
            EachLSMFolderPath = App.Instance.ProgramDataFolderPathName + @"\" + ParentLSMModel.ParentLSMobj.ID;
            if (!Directory.Exists(EachLSMFolderPath))
            {
                Directory.CreateDirectory(EachLSMFolderPath);
            }

            TemporaryOutputFilePathName = EachLSMFolderPath + @"\Output.tmp";
            // The second argument false overwrites any existing file, so each new model instance
            // starts with an empty temporary file.
            TemporaryStreamWriter = new System.IO.StreamWriter(TemporaryOutputFilePathName, false);

            #endregion
            // Only attaches the tick handler; no polling happens until StartPolling sets IsPolling
            // and starts the timer.
            SetPollingHandler();
        }
        ~classLSMMeasurementModel()
        {
            // Stops the timer and clears IsPolling so a pending tick returns without touching the
            // instrument.
            StopPolling();
        }

        #endregion
        #region メソッド定義

        #region 測定

        /// <summary>
        /// LSMへ一回測定を行わせる
        /// </summary>
        public void MeasureOnce()
        {
            // Only sends the command; the resulting values reach this model through the next
            // GRING_B reads in UpdateMeasurementData.
            TheCommander.PMEAS_R().ToString(); //PMEAS?
        }
        /// <summary>
        /// LSMへ連続測定を行わせる
        /// </summary> 
        public void MeasureContinuously()
        {
            TheCommander.PMEAS_CR().ToString(); //PMEAS_C
        }
        /// <summary>
        /// LSMの測定を停止させる。完全な測定停止のためには0.6秒待つことが必要。
        /// </summary>
        public async void StopMeasurement()
        {
            // Being async void, this returns to the caller at the await; PMEAS_CL is sent about
            // 650 ms later on the caller's dispatcher context, while polling continues in between.
            TheCommander.PMEAS_STOP().ToString(); //PMEAS_C後のPMEAS or PMEAS after PMEAS_C
            await Task.Delay(650); //すぐにPMEAS_CLを送るとうまくLSMが停止しないので0.65秒待つ
            TheCommander.PMEAS_CL().ToString();

        }
        #endregion
        /// <summary>
        /// LSM測定履歴のクリアを行わせる
        /// </summary>
        public void ClearMeasurementHistory()
        {
            // Resets numbering first so the next recorded result is No 1 again, then empties the
            // history and the log lines and toggles the chart so it redraws empty.
            MeasurementNo = 1;
            HistoryExists = false;
            MeasurementHistory.Clear();
            OperateFlexChart = !OperateFlexChart;
            ListLines.Clear(); //ログ表示部のクリア
            TheCommander.PRING_C(); //バッファクリアは時間がかかる。
            // Re-reading the ring buffer status right after PRING_C refreshes IsMeasuring from the
            // instrument's current state.
            var Response = TheCommander.GRING_B(); //測定状態取得（取得後、測定状態のクリアを行う
            IsMeasuring = Response.ParameterSets[0].StatusHistory.HasFlag(enumLSMStatus.MEASURE); //測定中表示の更新
            // Closing and reopening with overwrite truncates Output.tmp, so the next recorded row
            // rewrites the header line.
            TemporaryStreamWriter.Close();
            TemporaryStreamWriter = new System.IO.StreamWriter(TemporaryOutputFilePathName, false);

            // Keeps only the LSMbits group of the error flags and drops all application bits.
            ErrorFlags &= enumErrorFlags.LSMbits; 

        }
        /// <summary>
        /// LSM統計データのクリアを行わせる
        /// </summary>
        public void ClearStatisticsData() //Ans.
        {
            // StatisticsDataExists is cleared only when PSTAT_C returns 0; any other return value
            // leaves it unchanged.
            if (TheCommander.PSTAT_C(true) == 0)
            {
                //もし全部クリア = Initialize Map かつ、クリアが成功したら、
                StatisticsDataExists = false;
            }

        }
        /// <summary>
        /// 測定履歴をCSVで保存させる
        /// </summary>
        /// <param name="PathName"></param>
        /// <returns></returns>
        public bool SaveHistoryCSV(string PathName) //Ans.
        {
            // Closing first flushes all rows and releases the file so File.Copy can read it; any
            // exception from the copy, such as a bad path, makes the result false instead of
            // propagating.
            bool Result = false;
            TemporaryStreamWriter.Close();
            try
            {
                File.Copy(TemporaryOutputFilePathName, PathName, true);
                Result = true;
            }
            catch (Exception)
            {
                Result = false;
            }
            // The writer is reopened whether or not the copy worked; append mode keeps the rows
            // already written, and because the file is no longer empty, no second header is
            // written.
            TemporaryStreamWriter = new System.IO.StreamWriter(TemporaryOutputFilePathName, true);
            return Result;

        }
        /// <summary>
        /// LSMから統計データを読み出し、Chartに反映させる
        /// </summary>
        public void GetStatisticsData()
        {
            //今、表示してる parameter set No の保存
            int OldMain = ParentLSMModel.MainParameterSetNo;
            // OldSub being non-null is what marks pair operation here; the sub set's statistics
            // are read only in that case.
            int? OldSub = ParentLSMModel.SubParameterSetNo;

            //Main parameter set に対する統計データの読み出し
            Commander.classStatisticsData StatDataMain = null;
            Commander.classStatisticsData StatDatasSub = null;

            // A null result ends the method before anything is written or displayed.
            StatDataMain = TheCommander.GSTAT_A();

            //アプリケーションを終了する場合はすぐさま抜ける
            if (StatDataMain == null)
            {
                return;
            }

            if (OldSub != null)
            {
                // The instrument reports statistics for the currently selected parameter set, so
                // the sub set is selected for one GSTAT_A and the main set is selected again
                // afterwards.
                TheCommander.SCOND_P((int)ParentLSMModel.SubParameterSetNo);
                StatDatasSub = TheCommander.GSTAT_A();

                //アプリケーションを終了する場合はすぐさま抜ける
                if (StatDatasSub == null)
                {
                    return;
                }

                TheCommander.SCOND_P(OldMain); //もとのParameter set指定を復活させる
            }


            #region  統計データファイルを生成する。セパレータの指定込み
            // The same list separator setting is used for the measurement rows, so statistics rows
            // split into columns the same way.
            string LSeparator = CommonSettingViewModel.Instance.ListSeparator.Value;

            StringBuilder TheStringBuilder = new StringBuilder();
            string DummyString = null;
            if (OldSub != null)
            {
                // The filler aligns the sub values under the sub value column of the measurement
                // header. With separator "," it is ," " and "N" becomes "N","12"," ","15"; under
                // MultiLimit it is doubled to cover the extra Range column.
                DummyString = LSeparator + "\" \"";
                if (ParentLSMModel.JudgeMethod == enumJudgeMethod.MultiLimit)
                {
                    DummyString = DummyString + DummyString;
                }
            }
            #region 各行の作成
            TheStringBuilder.Clear();
            // Each statistics row is one quoted label, the quoted main value and, for a pair, the
            // filler plus the quoted sub value; the rows are appended after any measurement rows
            // already in Output.tmp.
            TheStringBuilder.Append("\"N\"" + LSeparator + "\"" + StatDataMain.NumberOfData.ToString() + "\"");
            if (OldSub != null)
            {
                TheStringBuilder.Append(DummyString);
                TheStringBuilder.Append(LSeparator + "\"" + StatDatasSub.NumberOfData.ToString() + "\"");
            }
            // No Flush follows these writes, so the rows may stay buffered until the next flushed
            // measurement row or until the writer is closed.
            TemporaryStreamWriter.WriteLine(TheStringBuilder.ToString());

            TheStringBuilder.Clear();
            TheStringBuilder.Append("\"AVG\"" + LSeparator + "\"" + StatDataMain.Average.ToString() + "\"");
            if (OldSub != null)
            {
                TheStringBuilder.Append(DummyString);
                TheStringBuilder.Append(LSeparator + "\"" + StatDatasSub.Average.ToString() + "\"");
            }
            TemporaryStreamWriter.WriteLine(TheStringBuilder.ToString());

            TheStringBuilder.Clear();
            TheStringBuilder.Append("\"S.D\"" + LSeparator + "\"" + StatDataMain.StdDev.ToString() + "\"");
            if (OldSub != null)
            {
                TheStringBuilder.Append(DummyString);
                TheStringBuilder.Append(LSeparator + "\"" + StatDatasSub.StdDev.ToString() + "\"");
            }
            TemporaryStreamWriter.WriteLine(TheStringBuilder.ToString());

            TheStringBuilder.Clear();
            TheStringBuilder.Append("\"R\"" + LSeparator + "\"" + StatDataMain.Range.ToString() + "\"");
            if (OldSub != null)
            {
                TheStringBuilder.Append(DummyString);
                TheStringBuilder.Append(LSeparator + "\"" + StatDatasSub.Range.ToString() + "\"");
            }
            TemporaryStreamWriter.WriteLine(TheStringBuilder.ToString());

            TheStringBuilder.Clear();
            TheStringBuilder.Append("\"MAX\"" + LSeparator + "\"" + StatDataMain.Maximum.ToString( ) + "\"");
            if (OldSub != null)
            {
                TheStringBuilder.Append(DummyString);
                TheStringBuilder.Append(LSeparator + "\"" + StatDatasSub.Maximum.ToString() + "\"");
            }
            TemporaryStreamWriter.WriteLine(TheStringBuilder.ToString());

            TheStringBuilder.Clear();
            TheStringBuilder.Append("\"MIN\"" + LSeparator + "\"" + StatDataMain.Minimum.ToString() + "\"");
            if (OldSub != null)
            {
                TheStringBuilder.Append(DummyString);
                TheStringBuilder.Append(LSeparator + "\"" + StatDatasSub.Minimum.ToString() + "\"");
            }
            TemporaryStreamWriter.WriteLine(TheStringBuilder.ToString());
            #endregion
            #endregion
            #region 各ビューへの各データの表示

            //ListBox
            if (OldSub != null)
            {
                // Six black lines are appended to the same list as the measurements; for a single
                // set the right column is left empty.
                ListLines.Add(new classListLine("N", StatDataMain.NumberOfData.ToString(), System.Windows.Media.Brushes.Black, StatDatasSub.NumberOfData.ToString(), System.Windows.Media.Brushes.Black));
                ListLines.Add(new classListLine("AVG", StatDataMain.Average.ToString(), System.Windows.Media.Brushes.Black, StatDatasSub.Average.ToString(), System.Windows.Media.Brushes.Black));
                ListLines.Add(new classListLine("S.D", StatDataMain.StdDev.ToString(), System.Windows.Media.Brushes.Black, StatDatasSub.StdDev.ToString(), System.Windows.Media.Brushes.Black));
                ListLines.Add(new classListLine("R", StatDataMain.Range.ToString(), System.Windows.Media.Brushes.Black, StatDatasSub.Range.ToString(), System.Windows.Media.Brushes.Black));
                ListLines.Add(new classListLine("MAX", StatDataMain.Maximum.ToString(), System.Windows.Media.Brushes.Black, StatDatasSub.Maximum.ToString(), System.Windows.Media.Brushes.Black));
                ListLines.Add(new classListLine("MIN", StatDataMain.Minimum.ToString(), System.Windows.Media.Brushes.Black, StatDatasSub.Minimum.ToString(), System.Windows.Media.Brushes.Black));
            }
            else
            {
                ListLines.Add(new classListLine("N", StatDataMain.NumberOfData.ToString(), System.Windows.Media.Brushes.Black, "", System.Windows.Media.Brushes.Black));
                ListLines.Add(new classListLine("AVG", StatDataMain.Average.ToString(), System.Windows.Media.Brushes.Black, "", System.Windows.Media.Brushes.Black));
                ListLines.Add(new classListLine("S.D", StatDataMain.StdDev.ToString(), System.Windows.Media.Brushes.Black, "", System.Windows.Media.Brushes.Black));
                ListLines.Add(new classListLine("R", StatDataMain.Range.ToString(), System.Windows.Media.Brushes.Black, "", System.Windows.Media.Brushes.Black));
                ListLines.Add(new classListLine("MAX", StatDataMain.Maximum.ToString(), System.Windows.Media.Brushes.Black, "", System.Windows.Media.Brushes.Black));
                ListLines.Add(new classListLine("MIN", StatDataMain.Minimum.ToString(), System.Windows.Media.Brushes.Black, "", System.Windows.Media.Brushes.Black));
            }

            //FlexChart
            EventHandler ScrollHandler = null;
            // The variable is declared before the lambda so the lambda can unsubscribe itself; on
            // the first tick it stops the timer and detaches, so the chart is toggled exactly
            // once, 500 ms after this method.
            ScrollHandler = (sendor, e) =>
            {
                Scroll_Timer.Stop();
                Scroll_Timer.Tick -= ScrollHandler;
                //FlexChatのX座標表示最大を規定してる。これを更新してあげないとシークバー位置が変わらない。
                OperateFlexChart = !OperateFlexChart;

                return;
            };
            Scroll_Timer.Tick += ScrollHandler;
            Scroll_Timer.Start();
#endregion
    }
        /// <summary>
        /// 統計データが存在している場合最新のデータを返す
        /// </summary>
        public bool StatisticsDataExists
        {
            get { return _StatisticsDataExists; }
            set { SetProperty(ref _StatisticsDataExists, value); }
        }
    /// <summary>
    /// エラークリアボタンを押す要因が存在するかを返す
    /// </summary>
    public bool HasErrorForClearButtonToBeCleared { get { return _HasErrorForClearButtonToBeCleared; } set { SetProperty(ref _HasErrorForClearButtonToBeCleared, value); } }
    /// <summary>
    /// エラーや警告などが存在するかを返す
    /// </summary>
    public bool IsError
    {
        get { return _IsError; }
        set { SetProperty(ref _IsError, value); }
    }
        public void SetErrorInfoFromFWErrorFlags(enumErrorFlags FWErrorFlags)
        {
            #region FWErrorFlagsをLSM項目の範囲に絞る
            // Keeps only the listed instrument bits and the Appbits group; any other bit in the
            // argument is ignored.
            var FWFilteredFlags = FWErrorFlags & (
                    enumErrorFlags.WARNING_ABNORMAL_DATA_OUT
                    | enumErrorFlags.WARNING_ABNORMAL_DATA_OUT_ALL
                    | enumErrorFlags.E_0x00000004
                    | enumErrorFlags.E_0x00000008
                    | enumErrorFlags.WARNING_OVER_DATA
                    | enumErrorFlags.ERROR_CALIBATION
                    | enumErrorFlags.WARNING_ABNORMAL_DATA_CNT
                    | enumErrorFlags.ERROR_NOTHING_WORK
                    | enumErrorFlags.ERROR_RING_OVER
                    | enumErrorFlags.E_0x00000400
                    | enumErrorFlags.ERROR_NO_SAMPLING
                    | enumErrorFlags.ERROR_NO_EDGE
                    | enumErrorFlags.ERROR_EDGE
                    | enumErrorFlags.E_0x00004000
                    | enumErrorFlags.E_0x00008000
                    | enumErrorFlags.ERROR_EEPROM
                    | enumErrorFlags.ERROR_EEPROM_MEAS
                    | enumErrorFlags.ERROR_FPGA
                    | enumErrorFlags.ERROR_LIGHT_INTENSITY
                    | enumErrorFlags.ERROR_LD_ERROR
                    | enumErrorFlags.ERROR_WATCH_DOG
                    | enumErrorFlags.E_0x00400000
                    | enumErrorFlags.ERROR_DIRTY
                    | enumErrorFlags.ERROR_PWR
                    | enumErrorFlags.E_0x02000000
                    | enumErrorFlags.E_0x04000000
                    | enumErrorFlags.E_0x08000000
                    | enumErrorFlags.E_0x10000000
                    | enumErrorFlags.E_0x20000000
                    | enumErrorFlags.E_0x40000000
                    | enumErrorFlags.E_0x80000000
                    | enumErrorFlags.Appbits
                    );
            #endregion
            if (FWFilteredFlags.Equals(enumErrorFlags.NoError))
            {
                // When nothing relevant is set, the current error display is left as it was rather
                // than cleared.
                return; //なにもしない
            }
            {
                // Unlike UpdateMeasurementData, this does not change the ErrorFlags field or
                // restart the latch timer, so the next poll without results recomputes the error
                // display from ErrorFlags.
                IsError = true;

                #region 現在有効なエラー、ワーニング、NGを返却して、ListViewへの表示反映
                List<classLSMErrorEntry> ErrorList;
                // ErrorsCollection is rebuilt completely from the dictionary's list, so errors
                // missing from the filtered flags disappear from the view.
                ErrorList = classLSMErrorDictionaries.Instance.ErrorsListFromFWFlags(FWFilteredFlags);

                ErrorsCollection.Clear();
                foreach (classLSMErrorEntry ErrorCodeStruct in ErrorList)
                {
                    ErrorsCollection.Add(new classErrorsCollectionElement(ErrorCodeStruct.Code, ErrorCodeStruct.Name, ErrorCodeStruct.Severity));
                }
                #endregion
                #region ErrorText の表示

                // Severities A and B count as errors and C as warnings; NG count is forced to 0
                // because no judgement is shown alongside errors.
                NumberOfErrors = ErrorsCollection.Where(e => e.Severity == enumErrorSeverity.A | e.Severity == enumErrorSeverity.B).Count(); //Severity がAかBのものをカウント
                NumberOfWarnings = ErrorsCollection.Where(e => e.Severity == enumErrorSeverity.C).Count(); //Severity がCのものをカウント
                NumberOfNGs = 0;

                #endregion
                #region 測定値の上書きを制限して良いかを制御するフラグ
                // True only when ERROR_RING_OVER is among the filtered flags.
                HasErrorForClearButtonToBeCleared = FWFilteredFlags.HasFlag(enumErrorFlags.ERROR_RING_OVER); //リングバッファオーバーフローが主要因。測定指令が止まり、いずれにしてもバッファクリアしないと止まったままになるので。
                                                                                                         //測定値表示を凍結させることでとめておくのが妥当かと。
                #endregion
            }

        }
        /// <summary>
        /// Runs once per polling tick. It reads the ring buffer, processes every pending result
        /// into the FIFO, history, file and log, and refreshes the current-value display; when
        /// nothing arrived, it shows errors, idle values or a blank display depending on ErrorFlags
        /// and the latch timer.
        /// </summary>
        private void UpdateMeasurementData()
        {
            // Only the exact texts "+NG" and "-NG" give red; every other judge text, including an
            // empty one, gives black.
            SolidColorBrush ColorFromJudge(string Judge)
            {
                if ((Judge == "+NG" ) || (Judge == "-NG"))
                {
                    return Brushes.Red;
                }
                else
                {
                    return Brushes.Black;
                }
            }
            #region 表示する実数値群の表示桁数取得

            #region LSMからの測定結果取得反映先
            //ファイル・ログ出力用は CommonDecimalDigit、現在値表示用は App.AppSettings.DecimalDigit を元に小数点以下桁数を決める。
            System.Globalization.NumberFormatInfo NumberFormatInfoC = new System.Globalization.NumberFormatInfo();
            // Two precisions are kept apart: CommonDecimalDigit for the file and the log list,
            // App.AppSettings.DecimalDigit for the large current-value display. With 3 digits the
            // format is "F3" and 1.23456 prints as 1.235.
            NumberFormatInfoC.NumberDecimalDigits = CommonSettingViewModel.Instance.CommonDecimalDigit.Value;

            string AValueFormatStringC = String.Format("F{0}", NumberFormatInfoC.NumberDecimalDigits);
            
            System.Globalization.NumberFormatInfo NumberFormatInfoSd = new System.Globalization.NumberFormatInfo();
            NumberFormatInfoSd.NumberDecimalDigits = App.AppSettings.DecimalDigit;
            string AValueFormatStringSd = String.Format("F{0}", NumberFormatInfoSd.NumberDecimalDigits);

            #endregion
            #endregion

            // This read also serves as the first batch of results; the loop below re-reads only
            // when the buffer still holds more.
            class_GRING_B_Response GRING_B_Response = TheCommander.GRING_B();
            IsMeasuring = GRING_B_Response.ParameterSets[0].StatusHistory.HasFlag(enumLSMStatus.MEASURE); //測定中かどうかの情報反映・表示
            IsPair = GRING_B_Response.NumberOfParameterSets == 2;

            //現在のParameter Setが表示できるようにJudgeテキストを作る
            enumJudgeMethod CurrentJudegeThId = ParentLSMModel.JudgeMethod;
            // Without MultiLimit both stays at 3; under MultiLimit each side uses its own
            // parameter set's stage count, and the B side reads SubParameterSetNo only for a pair.
            int ATh = 3;
            int BTh = 3;
            if (CurrentJudegeThId == enumJudgeMethod.MultiLimit)
            {
                ATh = ParentLSMModel.ParameterSets[ParentLSMModel.MainParameterSetNo].MultilimitsNumberOfStages.Value;
                if (IsPair)
                {
                    BTh = ParentLSMModel.ParameterSets[(int)ParentLSMModel.SubParameterSetNo].MultilimitsNumberOfStages.Value;
                }

            }


            #region 今回のタイムスタンプを生成
            // Taken once per call, so every FIFO element from this poll, including results from
            // follow-up reads, carries the same time stamp.
            long DateTimeAsLong = GlobalStopWatch.Instance.ElapsedMilliseconds;
            #endregion
            #region 測定の制御
            // Stays null when no result was processed, which later decides whether the
            // current-value display is refreshed.
            classOnceData ALatestOneMeasurement = null;

            int NResults = GRING_B_Response.ParameterSets[0].NumberOfResults;

            if (NResults >= 1)
            //バッファサイズは足りている
            {

                // After each batch the loop ends when BufferEmptySize is above 4076; otherwise it
                // reads the buffer again and processes the next batch, so a batch of zero results
                // simply leads to another check.
                while(true)
                {

                    #region MeasurementHistoryへの履歴追加
                    // Index i pairs the i-th A result with the i-th B result of the same response.
                    for (int i = 0; i<NResults; i++)
                    {
                        //一回分の測定を構造体解析して、MeasurementHistory に反映
                        class_GRING_B_Response_Result ResultA = GRING_B_Response.ParameterSets[0].Results[i];
                        Double AValue = ResultA.MeasuredValue;
                        String AJudge = LSM_Code.JudgeTextFromCode(ResultA.Judge, CurrentJudegeThId, ATh, out String ARange);
                        UInt32 ADataStatus = ResultA.DataStatus;
                        Double BValue;
                        String BJudge;
                        String BRange;
                        UInt32 BDataStatus;
                        // B values are taken only from a response with two parameter sets;
                        // otherwise B is 0 with empty judge and range.
                        if (GRING_B_Response.NumberOfParameterSets == 2) //2は片側指定。1は片軸指定。
                        {
                            class_GRING_B_Response_Result ResultB = GRING_B_Response.ParameterSets[1].Results[i];
                            BValue = ResultB.MeasuredValue;
                            BJudge = LSM_Code.JudgeTextFromCode(ResultB.Judge, CurrentJudegeThId, BTh, out BRange);
                            BDataStatus = ResultB.DataStatus;
                        }
                        else
                        {
                            BValue = 0.0;
                            BJudge = "";
                            BRange = "";
                            BDataStatus = 0;
                        }
                        // The record is built before the calibration check, so it reaches the FIFO
                        // and becomes the latest displayed value even while calibrating or
                        // presetting.
                        ALatestOneMeasurement = new classOnceData(MeasurementNo, AValue, AJudge, ADataStatus, BValue, BJudge, BDataStatus);

                        #region 演算用FIFOへの追加と測定数上限の確認

                        if (IsReferredByCalculation)
                        {
                            FIFO.Enqueue(new classFifoElement() { AValue = ALatestOneMeasurement.AValue, BValue = ALatestOneMeasurement.BValue, TimeStamp_ms = DateTimeAsLong });
                        }
                        // With the limit of 100000, the result numbered 100001 stops and clears
                        // the instrument, sets ERROR_MeasurementNumberOver and leaves the for loop
                        // without being recorded; MeasurementNo is not incremented, so any later
                        // result takes this path again.
                        if (MeasurementNo == MeasurementNoMax + 1)
                        {
                            //測定数が100000超えたらストップ
                            TheCommander.PMEAS_CL();
                            TheCommander.PRING_C();
                            ErrorFlags |= enumErrorFlags.ERROR_MeasurementNumberOver;  //計算用バッファにはまだLSMから読んだデータが残ってるはず。そこから読みっ機嫌なく突然測定はストップする。
                            break;
                        }

                        #endregion
                        #region プリセット（スレッショールドを踏まえた位置出し）・キャリブレーション中は記録を残さない。
                        // Decrementing here cancels the increment at the end of the loop, so
                        // results skipped during calibration or presetting consume no number and
                        // leave no trace in the history, file or log.
                        if (classCalculationModel.GetInstance().IsCalibrating || classCalculationModel.GetInstance().IsPresetting)
                        {
                            //プリセットもしくはキャリブレーション中は
                            MeasurementNo--;
                        }
                        else
                        {
                            #region 表示上更新がある
                            //FlexChartの表示を更新するために統計データやエラーの有効性を真に
                            HistoryExists = true;
                            StatisticsDataExists = true;
                            // The record is added before trimming, so the history briefly exceeds
                            // 100 entries during a batch.
                            MeasurementHistory.Add(ALatestOneMeasurement);

                            #region 測定データのPCメモリ・ファイルへの保存
                            #region ファイルへのヘッダ行の保存。連続運行中にリスト区切りを変えて運転しても同じ列数になるのでファイル単位でだいじょうぶ

                            string SeparatorC = CommonSettingViewModel.Instance.ListSeparator.Value;

                            StringBuilder TheStringBuilderC = new StringBuilder();
                            // A zero-length file means no header yet, as after construction or
                            // ClearMeasurementHistory. With separator "," and sets 1 and 2 without
                            // MultiLimit the header is "---","No.1","Judge","No.2","Judge".
                            if (TemporaryStreamWriter.BaseStream.Length == 0)
                            {
                                TheStringBuilderC.Append("\"---\"" + SeparatorC + "\"No." + ParentLSMModel.MainParameterSetNo.ToString() + "\"" + SeparatorC +
                                    "\"Judge\"");
                                if (CurrentJudegeThId == enumJudgeMethod.MultiLimit)
                                {
                                    TheStringBuilderC.Append(SeparatorC + "\"Range\"");
                                }
                                if (IsPair)
                                {
                                    TheStringBuilderC.Append(SeparatorC + "\"No." + ParentLSMModel.SubParameterSetNo.ToString() + "\"" + SeparatorC +
                                    "\"Judge\""
                                        );
                                    if (CurrentJudegeThId == enumJudgeMethod.MultiLimit)
                                    {
                                        TheStringBuilderC.Append(SeparatorC + "\"Range\"");
                                    }
                                }
                                TemporaryStreamWriter.WriteLine(TheStringBuilderC.ToString());
                            }
                            #endregion
                            #region  測定結果行を書き込むファイルに書き込む

                            TheStringBuilderC.Clear();
                            // The value is rounded away from zero first and then formatted with
                            // the same digit count; with 3 digits, 1.23456 becomes 1.235 and the
                            // row for No 7 reads "7","1.235","OK".
                            Double RoundedValue = (Math.Round(ALatestOneMeasurement.AValue, CommonSettingViewModel.Instance.CommonDecimalDigit.Value, MidpointRounding.AwayFromZero));
                            string RoundedValueText = RoundedValue.ToString(AValueFormatStringC, System.Globalization.CultureInfo.CurrentCulture);
                            string AJudgeAsIs = ALatestOneMeasurement.AJudge;
                            TheStringBuilderC.Append(String.Format("\"{0}\"{1}\"{2}\"{3}\"{4}\"", ALatestOneMeasurement.No, SeparatorC, RoundedValueText, SeparatorC, AJudgeAsIs));
                            if (CurrentJudegeThId == enumJudgeMethod.MultiLimit)
                            {
                                TheStringBuilderC.Append(SeparatorC + "\"" + ARange + "\"");
                            }
                            if (IsPair)
                            {
                                RoundedValue = (Math.Round(ALatestOneMeasurement.BValue, CommonSettingViewModel.Instance.CommonDecimalDigit.Value, MidpointRounding.AwayFromZero));
                                string RoundedValueTextB = RoundedValue.ToString(AValueFormatStringC, System.Globalization.CultureInfo.CurrentCulture);

                                string BJudgeAsIs = ALatestOneMeasurement.BJudge;
                                TheStringBuilderC.Append(SeparatorC + "\"" + RoundedValueTextB + "\"" + SeparatorC + "\"" + BJudgeAsIs + "\"");
                               
                                if (CurrentJudegeThId == enumJudgeMethod.MultiLimit)
                                {
                                    TheStringBuilderC.Append(SeparatorC + "\"" + BRange + "\"");
                                }

                            }
                            TemporaryStreamWriter.WriteLine(TheStringBuilderC.ToString());
                            // Each row is flushed at once, so Output.tmp holds every recorded row
                            // when SaveHistoryCSV copies it.
                            TemporaryStreamWriter.Flush(); //バッファあり書き込みのため、測定の時間に影響が出ていた。追加した行

                            #endregion
                            #endregion
                            #region ListBox Loginへの本件出力ファイルと同じデータを反映
                            // The log pads the number to four digits, so 7 shows as 0007 and 12345
                            // stays 12345, while the file writes the plain number.
                            String No = MeasurementNo.ToString("D4");
                            String AValueText = AValue.ToString(AValueFormatStringC, System.Globalization.CultureInfo.CurrentCulture);
                            System.Windows.Media.SolidColorBrush AColor = ColorFromJudge(AJudge);
                            String BValueText;
                            System.Windows.Media.SolidColorBrush BColor;
                            if (IsPair)
                            {
                                BValueText = BValue.ToString(AValueFormatStringC, System.Globalization.CultureInfo.CurrentCulture);
                                BColor = ColorFromJudge(BJudge);
                            }
                            else //片軸の時はB軸のデータがない。
                            {
                                BValueText = "";
                                BColor = Brushes.Black;
                            }

                            // One log line per recorded result, carrying the same numbers and
                            // judge colours as the file row.
                            classListLine LatestOneMeasurementOnListLine = new classListLine(No, AValueText, AColor, BValueText, BColor);
                            ListLines.Add(LatestOneMeasurementOnListLine);
                            #endregion
                            #endregion
                        }
                        #endregion

                        MeasurementNo++;
                    }
                    #endregion
                    //測定値ファイルの書き込み、ListBoxへの追記が終わったら、LSMに格納してある未送信の測定値があるかを確認。
                    //あったらその続きのデータからFIFOへ追加する処理を続ける。
                    if (GRING_B_Response.ParameterSets[0].BufferEmptySize > 4076)
                    {
                        break;
                    }
                    GRING_B_Response = TheCommander.GRING_B();
                    IsMeasuring = GRING_B_Response.ParameterSets[0].StatusHistory.HasFlag(enumLSMStatus.MEASURE); //測定中かどうかの情報反映・表示
                    IsPair = GRING_B_Response.NumberOfParameterSets == 2;
                    NResults = GRING_B_Response.ParameterSets[0].NumberOfResults;
                }

                #region 最新の測定結果の表示反映
                if (ALatestOneMeasurement != null)
                {
                    //グラフ表示用の履歴は直近100件まで
                    while (MeasurementHistory.Count() > 100)
                    {
                        MeasurementHistory.RemoveAt(0);
                    }
                    // The history can be empty here when every result of this poll arrived during
                    // calibration or presetting.
                    if (MeasurementHistory.Count != 0)
                    {
                        FirstNo = MeasurementHistory.First().No;
                        LastNo = MeasurementHistory.Last().No;
                        AMax = MeasurementHistory.Select(x => x.AValue).Max();
                        AMin = MeasurementHistory.Select(x => x.AValue).Min();
                        BMax = MeasurementHistory.Select(x => x.BValue).Max();
                        BMin = MeasurementHistory.Select(x => x.BValue).Min();
                    }
                    OperateFlexChart = !OperateFlexChart;

                    // A fresh measured value replaces any error display, so errors stay visible
                    // only until the next result arrives.
                    ErrorsCollection.Clear();
                    IsError = false;
                    HasErrorForClearButtonToBeCleared = false;

                    IsIdleValue = false;
                    CurrentAValue = ALatestOneMeasurement.AValue.ToString(AValueFormatStringSd, System.Globalization.CultureInfo.CurrentCulture);
                    CurrentAJudge = ALatestOneMeasurement.AJudge;
                    // The B value is shown even for a single set, where it is 0 formatted with the
                    // display digits.
                    CurrentBValue = ALatestOneMeasurement.BValue.ToString(AValueFormatStringSd, System.Globalization.CultureInfo.CurrentCulture);
                    CurrentBJudge = ALatestOneMeasurement.BJudge;

                    NumberOfErrors = 0;
                    NumberOfWarnings = 0;
                    int NGCount = 0;
                    // Contains catches both "+NG" and "-NG"; the B judge counts only for a pair,
                    // so the result is 0, 1 or 2.
                    if (CurrentAJudge.Contains("NG"))
                    {
                        NGCount++;
                    }
                    if (IsPair && CurrentBJudge.Contains("NG"))
                    {
                        NGCount++;
                    }
                    NumberOfNGs = NGCount;

                    // After a measured value the display holds for at least 1000 ms against idle
                    // or blank updates; only an error can replace it sooner.
                    LatchTime_ms = LatchTime_ms_MeasurementValue;
                    LatchTimer.Restart();
                }
                #endregion

            }
            else
            {
                enumLSMError StatusOfErrorOrWarning = GRING_B_Response.ParameterSets[0].ErrorStatusHistory;
                // Only the listed bits of the instrument's error history are kept before they are
                // merged into ErrorFlags.
                StatusOfErrorOrWarning &= enumLSMError.WARNING_ABNORMAL_DATA_OUT
                    | enumLSMError.WARNING_ABNORMAL_DATA_OUT_ALL
                    | enumLSMError.E_0x00000004 //該当Model無し
                    | enumLSMError.E_0x00000008 //該当Model無し
                    | enumLSMError.WARNING_OVER_DATA
                    | enumLSMError.ERROR_CALIBATION
                    | enumLSMError.WARNING_ABNORMAL_DATA_CNT
                    | enumLSMError.ERROR_NOTHING_WORK
                    | enumLSMError.ERROR_RING_OVER
                    | enumLSMError.E_0x00000400//該当Model無し
                    | enumLSMError.ERROR_NO_SAMPLING
                    | enumLSMError.ERROR_NO_EDGE
                    | enumLSMError.ERROR_EDGE
                    | enumLSMError.E_0x00004000//該当Model無し
                    | enumLSMError.E_0x00008000//該当Model無し
                    | enumLSMError.ERROR_EEPROM
                    | enumLSMError.ERROR_EEPROM_MEAS
                    | enumLSMError.ERROR_FPGA
                    | enumLSMError.ERROR_LIGHT_INTENSITY
                    | enumLSMError.ERROR_LD_ERROR
                    | enumLSMError.ERROR_WATCH_DOG
                    | enumLSMError.E_0x00400000
                    | enumLSMError.ERROR_DIRTY
                    | enumLSMError.ERROR_PWR
                    | enumLSMError.E_0x02000000//該当Model無し
                    | enumLSMError.E_0x04000000//該当Model無し
                    | enumLSMError.E_0x08000000//該当Model無し
                    | enumLSMError.E_0x10000000//該当Model無し
                    | enumLSMError.E_0x20000000//該当Model無し
                    | enumLSMError.E_0x30000000//該当Model無し
                    | enumLSMError.E_0x40000000//該当Model無し
                    ;
                // Clearing all but Appbits first means instrument errors vanish as soon as the
                // instrument stops reporting them, while application bits persist until cleared
                // elsewhere.
                ErrorFlags &= enumErrorFlags.Appbits; //AppBitをホールドしてあとはクリア
                // The cast copies the bit pattern unchanged, so each kept instrument bit sets the
                // ErrorFlags bit at the same position.
                ErrorFlags |= (enumErrorFlags)StatusOfErrorOrWarning; //FirmWareErrorFlagsのうちで該当するビットを真値にする
                // Any remaining bit, instrument or application, rebuilds the error display on
                // every poll without results, regardless of the latch timer.
                if (ErrorFlags != 0)
                {
                    //有効なエラーかワーニングかNGが発生した時の表示反映
                    IsError = true;

                    #region 現在有効なエラー、ワーニング、NGを返却して、ListViewへの表示反映
                   List< classLSMErrorEntry > ErrorList;
                    // The dictionary gets the merged ErrorFlags, so application errors appear in
                    // the list next to instrument errors.
                    ErrorList = classLSMErrorDictionaries.Instance.ErrorsListFromFWFlags(ErrorFlags);

                    ErrorsCollection.Clear();
                    foreach (classLSMErrorEntry ErrorCodeStruct in ErrorList)
                    {
                        ErrorsCollection.Add(new classErrorsCollectionElement(ErrorCodeStruct.Code, ErrorCodeStruct.Name, ErrorCodeStruct.Severity));
                    }
                    #endregion
                    #region ErrorText の表示

                    NumberOfErrors = ErrorsCollection.Where(e => e.Severity == enumErrorSeverity.A | e.Severity == enumErrorSeverity.B).Count(); //Severity がAかBのものをカウント
                    NumberOfWarnings = ErrorsCollection.Where(e => e.Severity == enumErrorSeverity.C).Count(); //Severity がCのものをカウント
                    NumberOfNGs = 0;

                    #endregion
                    #region 測定値の上書きを制限して良いかを制御するフラグ
                    // True only when ERROR_RING_OVER is set in the merged flags.
                    HasErrorForClearButtonToBeCleared = ErrorFlags.HasFlag(enumErrorFlags.ERROR_RING_OVER); //リングバッファオーバーフローが主要因。測定指令が止まり、いずれにしてもバッファクリアしないと止まったままになるので。
                                                                                                       //測定値表示を凍結させることでとめておくのが妥当かと。
                    #endregion

                    LatchTime_ms = LatchTime_ms_ErrorInformation;
                    // Restarting here makes any later idle or blank display wait 500 ms after the
                    // last poll that showed errors.
                    LatchTimer.Restart();
                }

                else if (LatchTimer.ElapsedMilliseconds >= LatchTime_ms)
                {
                    //測定無し関連の処理
                    enumLSMStatus StatusOfLSM = GRING_B_Response.ParameterSets[0].StatusHistory; //ステータスヒストリー
                    // No MEASURE flag in the history means the instrument is idle, so its idle
                    // values are read with GSTS_B and shown without judgement.
                    if (!StatusOfLSM.HasFlag(enumLSMStatus.MEASURE))
                    {
                        //アイドル中である証左がある => 静止値の見せかた・挙動
                        ErrorsCollection.Clear();

                        IsError = false;
                        HasErrorForClearButtonToBeCleared = false;

                        IsIdleValue = true; //静止値の見せかた・挙動 ForIdleValue を真に     
                        Commander.class_GSTS_B_Response GSTSB = TheCommander.GSTS_B();
                        IsMeasuring = GSTSB.ParameterSets[0].StatusHistory.HasFlag(enumLSMStatus.MEASURE);


                        CurrentAValue = GSTSB.ParameterSets[0].IdleValue.ToString(AValueFormatStringSd, System.Globalization.CultureInfo.CurrentCulture);
                        CurrentAJudge = "";
                        // For a single set B shows zero formatted with the display digits, so both
                        // value fields keep the same width.
                        if (IsPair)
                        {
                            CurrentBValue = GSTSB.ParameterSets[1].IdleValue.ToString(AValueFormatStringSd, System.Globalization.CultureInfo.CurrentCulture);
                            CurrentBJudge = "";
                        }
                        else
                        {
                            Double dummyB = 0.000;
                            CurrentBValue = dummyB.ToString(AValueFormatStringSd, System.Globalization.CultureInfo.CurrentCulture);
                            CurrentBJudge = "";
                        }

                        NumberOfErrors = 0;
                        NumberOfWarnings = 0;
                        NumberOfNGs = 0;

                        // A 300 ms latch makes idle values refresh at most about every 300 ms
                        // instead of on every 7 ms tick.
                        LatchTime_ms = LatchTime_ms_IdleValue;
                        LatchTimer.Restart();
                    }
                    else if (IsIdleValue)
                    {
                        IsIdleValue = false;
                        CurrentAValue = "";
                        CurrentAJudge = "";
                        CurrentBValue = "";
                        CurrentBJudge = "";
                        NumberOfErrors = 0;
                        NumberOfWarnings = 0;
                        NumberOfNGs = 0;

                        LatchTime_ms = LatchTime_ms_WaitingValue;
                        LatchTimer.Restart();

                    }
                }
            }
            #endregion

            //各画面更新トリガの処理
            LSMsManager.GetInstance().ProcessSimultaniousData();
        }

        /// <summary>
        /// 機差計算が行われない時にFIFOの中身を掃除する
        /// </summary>

        public void ClearFifoForCalculation()
        {
            // Also called when IsReferredByCalculation turns false, so stale results are not
            // handed out when a calculation starts again.
            FIFO.Clear();
        }
        /// <summary>
        /// 演算用のデータとして、保有しているパラメータを一つ返すメソッド。
        /// </summary>
        /// <returns></returns>
        public classPairData GetMeasurementOrIdle()
        {
            // Order of precedence: polling stopped gives zero error data; otherwise a queued
            // result; otherwise zero error data while IsError; otherwise fresh idle values. Each
            // call removes at most one FIFO element.
            classPairData PairData = null;
            if (!IsPolling)
            {
                //LSM監視用ポーリングが停止している間はLSMが応答しないので、エラー扱いの結果を返す
                PairData = new classPairData()
                {
                    TimeStamp_ms = GlobalStopWatch.Instance.ElapsedMilliseconds,
                    AValue = 0,
                    BValue = 0,
                    IsPair = IsPair,
                    IsIdle = true,
                    IsError = true
                    , IsMeasuring = IsMeasuring
                };
                return PairData;
            }

            if (FIFO.Count > 0)
            {
                // Queued elements carry the time stamp of the poll that produced them, not the
                // time of this call.
                classFifoElement FifoOutput = FIFO.Dequeue();
                PairData = new classPairData()
                {
                    TimeStamp_ms = FifoOutput.TimeStamp_ms,
                    AValue = FifoOutput.AValue,
                    BValue = FifoOutput.BValue,
                    IsPair = IsPair,
                    IsIdle = false
                    , IsMeasuring = IsMeasuring
                };
            }
            else if(IsError)
            {
                PairData = new classPairData()
                {
                    TimeStamp_ms = GlobalStopWatch.Instance.ElapsedMilliseconds,
                    AValue = 0,
                    BValue = 0,
                    IsPair = IsPair,
                    IsIdle = true,
                    IsError = true
                    , IsMeasuring = IsMeasuring
                };
            }
            else 
            {
                //FIFOにデータが無い時は静止値を返す
                Commander.class_GSTS_B_Response GSTSB = TheCommander.GSTS_B(); //IdleValueは更新が遅いみたいだけど、大差ないと思われるのでOK
                // This idle read also updates IsMeasuring, so calling this method changes a bound
                // property.
                IsMeasuring = GSTSB.ParameterSets[0].StatusHistory.HasFlag(enumLSMStatus.MEASURE); 
                PairData = new classPairData()
                {
                    TimeStamp_ms = GlobalStopWatch.Instance.ElapsedMilliseconds,
                    AValue = GSTSB.ParameterSets[0].IdleValue,
                    BValue = GSTSB.ParameterSets.Count()>1 ? GSTSB.ParameterSets[1].IdleValue : 0.00,
                    IsPair = IsPair,
                    IsIdle = true,
                    IsError = false
                    , IsMeasuring = IsMeasuring
                };

            }

            return PairData;

        }
        /// <summary>
        /// 演算用データを別演算で使う時の受け側メソッド。
        /// </summary>
        /// <returns></returns>
        public classPairData GetMeasurement()
        {
            // Unlike GetMeasurementOrIdle, this never queries the instrument: polling stopped
            // gives NaN with IsError, and an empty FIFO gives NaN with time stamp 0 and IsIdle
            // true.
            classPairData PairData = null;
            if (!IsPolling)
            {
                //LSM監視用ポーリングが停止している間はLSMが応答しないので、エラー扱いの結果を返す
                PairData =  new classPairData()
                {
                    TimeStamp_ms = GlobalStopWatch.Instance.ElapsedMilliseconds,
                    AValue = double.NaN,
                    BValue = double.NaN,
                    IsPair = IsPair,
                    IsIdle = true,
                    IsError = true,
                    IsMeasuring = IsMeasuring
                };
                return PairData;
            }
            if (FIFO.Count > 0)
            {
                // Each call consumes one queued result, so two consumers calling this share the
                // same queue and each sees only part of the results.
                classFifoElement FifoOutput = FIFO.Dequeue();
                PairData = new classPairData()
                {
                    TimeStamp_ms = FifoOutput.TimeStamp_ms,
                    AValue = FifoOutput.AValue,
                    BValue = FifoOutput.BValue,
                    IsPair = IsPair,
                    IsIdle = false,
                    IsMeasuring = IsMeasuring
                };
            }
            else 
            {
                PairData = new classPairData()
                {
                    TimeStamp_ms = 0,
                    AValue = double.NaN,
                    BValue = double.NaN,
                    IsPair = IsPair,
                    IsIdle = true
                    ,
                    IsMeasuring = IsMeasuring
                };
            }

            return PairData;
        }

        #region 測定値取得用のポーリングハンドリング

        /// <summary>
        /// Checked by the tick handler and by both FIFO readers; false until StartPolling and again
        /// after StopPolling.
        /// </summary>
        private bool IsPolling;

        private void SetPollingHandler()
        {
            // The timer is stopped before the update and restarted only after it returns, so a
            // long update delays the next tick instead of stacking ticks; a cleared IsPolling
            // leaves the timer stopped.
            Polling_Timer.Tick += (sendor, e) =>
            {
                Polling_Timer.Stop();
                //Pollingを止めるよう、Stopが指示されている場合。
                if (!IsPolling)
                {
                    return;
                }
                UpdateMeasurementData();
                Polling_Timer.Start();
                return;
            };
        }
        public void StartPolling()
        {
            // The flag is set before the timer starts, so the first tick passes the IsPolling
            // check.
            IsPolling = true;
            Polling_Timer.Start();
        }
        public void StopPolling()
        {
            // Stopping the timer prevents further ticks, and the cleared flag makes both FIFO
            // readers return error data until polling starts again.
            Polling_Timer.Stop();
            IsPolling = false;
        }

        #endregion
        #endregion
    }
}
