/*
 * Exposes the LSM measurement model to a WPF view as bindable reactive properties and commands,
 * and adds derived values for the display. The constructor takes the model from the LSM object,
 * registers itself as the model's view model, and links most properties two-way to model
 * properties of the same name. It shares the model's error, history and list collections without
 * copying them. It also derives badge visibility strings and style names from the idle flag and
 * each side's judgement. The commands pass measuring, clearing, statistics and CSV saving to the
 * model, and some of them first ask the user through dialogs.
 */
using ComLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.ComponentModel;
using System.Reactive.Linq;
using Prism.Mvvm;
using System.Resources;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using LSMPAK.View;

namespace LSMPAK
{
    /// <summary>
    /// View model for one measurement screen, built once per LSM object; every value it shows comes
    /// from classLSMMeasurementModel, either mirrored or computed through the static style helpers
    /// at the end of the class.
    /// </summary>
    public class classLSMMeasurementVM : BindableBase, INotifyPropertyChanged
    {
        /// <summary>
        /// LSMclass
        /// </summary>
        private LSMclass TheLSMclass;
        /// <summary>
        /// LSMModel
        /// </summary>
        private LSMModel TheLSMModel;
        /// <summary>
        /// LSMMeasurementModel
        /// </summary>
        private classLSMMeasurementModel TheLSMMeasurementModel;
        /// <summary>
        /// 親VM
        /// </summary>
        public ViewModel TheParentVM;

        /// <summary>
        /// Linked two-way to the model's OperateFlexChart in the constructor, so a change made from
        /// either side reaches the other.
        /// </summary>
        public ReactiveProperty<bool> OperateFlexChart
        {
            get;
            set;
        }


        /// <summary>
        /// ErrorHistoryをクリア可能か否かを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> HasErrorForClearButtonToBeCleared { get; set; }

        /// <summary>
        ///直前の測定において何れかの（バーコードリーダー未接続等の）Errorが検出されたか否かを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsError { get; set; }

        /// <summary>
        /// ErrorのCollection
        /// </summary>
        public ObservableCollection<classLSMMeasurementModel.classErrorsCollectionElement> ErrorsCollection { get; set; }

        /// <summary>
        /// Error総数を表すReactiveProperty
        /// </summary>
        public ReactiveProperty<int> NumberOfErrors { get; set; }

        /// <summary>
        /// Judgement=Warning総数を表すReactiveProperty
        /// </summary>
        public ReactiveProperty<int> NumberOfWarnings { get; set; }

        /// <summary>
        /// Judgement=NG総数を表すReactiveProperty
        /// </summary>
        public ReactiveProperty<int> NumberOfNGs { get; set; }

        /// <summary>
        /// 測定中か否かを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsMeasuring { get; set; }

        /// <summary>
        /// 最後の測定が無測定値か否かを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsIdleValue { get; set; }

        /// <summary>
        /// 最後の測定が無測定値あるいはError有か否かを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsIdleOrError { get; set; }

        /// <summary>
        /// ワークはペアか否かを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsPair { get; set; }

        //A側
        /// <summary>
        /// 最後の測定値のA側を表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> CurrentAValue { get; set; }

        /// <summary>
        /// 最後の測定値のA側のStyleを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> CurrentAValueStyle { get; set; }

        /// <summary>
        /// 最後の測定値のA側のJudgementを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> CurrentAJudge { get; set; }

        /// <summary>
        /// 最後の測定値のA側のJudgementのOKバッジのVisibilityを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> AOK_MarkVisibility { get; set; }

        /// <summary>
        /// 最後の測定値のA側のJudgementのPlusNGバッジのVisibilityを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> APlusNG_MarkVisibility { get; set; }

        /// <summary>
        /// 最後の測定値のA側のJudgementのMinusNGバッジNGのVisibilityを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> AMinusNG_MarkVisibility { get; set; }

        /// <summary>
        /// 最後の測定値のA側のJudgementのバッジ無しのVisibilityを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> AIdle_MarkVisibility { get; set; }

        /// <summary>
        /// 最後の測定値のA側の数値のStyleを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> ANumberStyle { get; set; }

        //B側
        /// <summary>
        /// 最後の測定値のB側を表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> CurrentBValue { get; set; }

        /// <summary>
        /// 最後の測定値のB側のJudgementを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> CurrentBJudge { get; set; }

        /// <summary>
        /// 最後の測定値のB側のStyleを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> CurrentBValueStyle { get; set; }

        /// <summary>
        /// 最後の測定値のB側のJudgementのOKバッジのVisibilityを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> BOK_MarkVisibility { get; set; }

        /// <summary>
        /// 最後の測定値のB側のJudgementのPlusNGバッジのVisibilityを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> BPlusNG_MarkVisibility { get; set; }

        /// <summary>
        /// 最後の測定値のB側のJudgementのMinusNGバッジNGのVisibilityを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> BMinusNG_MarkVisibility { get; set; }

        /// <summary>
        /// 最後の測定値のB側のJudgementのバッジ無しのVisibilityを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> BIdle_MarkVisibility { get; set; }


        /// <summary>
        /// 現在の測定値のセットの一つ目の数値のStyleを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> CurrentAParameterSetNoLabelStyle { get; set; }

        /// <summary>
        /// 現在の測定値のセットの二つ目の数値のStyleを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> CurrentBParameterSetNoLabelStyle { get; set; }

        /// <summary>
        /// 「3.下限上限 ID」のStyleを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<string> ItemaTitleTextStyle { get; set; }

        /// <summary>
        /// 測定履歴
        /// </summary>
        public ObservableCollection<classLSMMeasurementModel.classOnceData> MeasurementHistory { get; set; }
        /// <summary>
        /// Same collection instance as the model's ListLines, so changes the model makes to it
        /// reach the bound view directly.
        /// </summary>
        public ObservableCollection<classLSMMeasurementModel.classListLine> ListLines { get; set; }

        /// <summary>
        /// Linked two-way to the model's FirstNo; LastNo below is linked the same way to the
        /// model's LastNo.
        /// </summary>
        public ReactiveProperty<int> FirstNo { get; set; }

        public ReactiveProperty<int> LastNo { get; set; }

        /// <summary>
        /// 測定値Aの最高値
        /// </summary>
        public ReactiveProperty<double> AMax { get; set; }

        /// <summary>
        /// 測定値Aの最低値
        /// </summary>
        public ReactiveProperty<double> AMin { get; set; }

        /// <summary>
        /// 測定値Bの最高値
        /// </summary>
        public ReactiveProperty<double> BMax { get; set; }

        /// <summary>
        /// 測定値Bの最低値
        /// </summary>
        public ReactiveProperty<double> BMin { get; set; }

        /// <summary>
        /// MeasureOnce_Commandハンドラ
        /// </summary>
        public ReactiveCommand MeasureOnce_Command { get; private set; }

        /// <summary>
        /// MeasureContinuously_Commandハンドラ
        /// </summary>
        public ReactiveCommand MeasureContinuously_Command { get; private set; }


        /// <summary>
        /// StopMeasurement_Commandハンドラ
        /// </summary>
        public ReactiveCommand StopMeasurement_Command { get; private set; }

        /// <summary>
        /// 測定履歴をクリアするコマンドのハンドラ
        /// </summary>
        public ReactiveCommand ClearMeasurementHistory_Command { get; private set; }

        /// <summary>
        /// 統計情報が存在するか否かを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> StatisticsDataExists { get; set; }

        /// <summary>
        /// 統計情報が存在し且つ測定中でないか否かを表すReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> StatisticsDataExistsAndNotMeasuring { get; set; }

        /// <summary>
        /// 統計情報を取得するコマンド
        /// </summary>
        public ReactiveCommand GetStatisticsData_Command { get; private set; }

        /// <summary>
        /// 測定履歴をクリアするコマンド
        /// </summary>
        public ReactiveCommand ClearStatisticsData_Command { get; private set; }

        /// <summary>
        /// クリアボタンをEnableにするか否か
        /// </summary>
        public ReactiveProperty<bool> ClearStatisticsData_Command_Enabled { get; private set; }

        /// <summary>
        /// 測定履歴の有無を表す
        /// </summary>
        public ReactiveProperty<bool> HistoryExists { get; set; }

        /// <summary>
        /// 履歴を保存するコマンド
        /// </summary>
        public ReactiveCommand SaveHistory_Command { get; private set; }

        /// <summary>
        /// Constructor : 
        /// </summary>
        /// <param name="ParentVM"></param>
        /// <param name="LSMobj"></param>
        /// <param name="View"></param>
        public classLSMMeasurementVM(ViewModel ParentVM, LSMclass LSMobj, FrameworkElement View)
        {
            //直近のメンバー
            TheLSMclass = LSMobj;
            TheLSMModel = LSMobj.TheLSMModel;
            TheLSMMeasurementModel = TheLSMModel.LSMMeasurementModel;
            TheParentVM = ParentVM;
            // Gives the model a back reference to this view model, so the model can reach it after
            // construction.
            TheLSMMeasurementModel.TheViewModel = this;
            // Reuses the model's collection instead of copying it, so errors the model adds or
            // removes show up in the bound list.
            ErrorsCollection = TheLSMMeasurementModel.ErrorsCollection;
            // ToReactivePropertyAsSynchronized listens for the model's PropertyChanged for that
            // property and writes values set from the view back to the model. Every property built
            // this way stays in step with the model in both directions.
            NumberOfErrors = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.NumberOfErrors);
            NumberOfWarnings = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.NumberOfWarnings);
            NumberOfNGs = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.NumberOfNGs);
            HasErrorForClearButtonToBeCleared = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.HasErrorForClearButtonToBeCleared);
            IsError = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.IsError);
            IsMeasuring = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.IsMeasuring);
            IsIdleValue = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.IsIdleValue);

            // One-way derived flag that is true when either source is true. For example, IsError
            // false and IsIdleValue true gives true. CombineLatest yields its first value only
            // after both properties have a value, and reactive properties supply their current
            // value on subscription, so the flag is computed right away.
            IsIdleOrError = (from x in Observable.CombineLatest(IsError, IsIdleValue)
                             select x[0] || x[1]).ToReactiveProperty();

            IsPair = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.IsPair);

            //測定履歴部
            //CurrentValue
            CurrentAValue = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.CurrentAValue);
            CurrentAJudge = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.CurrentAJudge);
            // Each of the three A-side badges compares the judgement with its own string, so at
            // most one of them is "Visible" at a time; any other judgement hides all three.
            AOK_MarkVisibility = CurrentAJudge.Select(x => GetMarkVisibility(x, "OK")).ToReactiveProperty();
            APlusNG_MarkVisibility = CurrentAJudge.Select(x => GetMarkVisibility(x, "+NG")).ToReactiveProperty();
            AMinusNG_MarkVisibility = CurrentAJudge.Select(x => GetMarkVisibility(x, "-NG")).ToReactiveProperty();
            // The idle badge follows IsIdleValue only and ignores the judgement, so it is shown or
            // hidden independently of the OK and NG badges.
            AIdle_MarkVisibility = IsIdleValue.Select(x=>x?"Visible":"Hidden").ToReactiveProperty();

            // Recomputed whenever either the idle flag or the A judgement changes; the result is a
            // style name, chosen by GetResultLabelStyle.
            CurrentAValueStyle = IsIdleValue.CombineLatest(CurrentAJudge, (IIV, CJ) => GetResultLabelStyle(IIV, CJ)).ToReactiveProperty();

            CurrentBValue = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x=>x.CurrentBValue);
            CurrentBJudge = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x=>x.CurrentBJudge);
            BOK_MarkVisibility = CurrentBJudge.Select(x => GetMarkVisibility(x, "OK")).ToReactiveProperty();
            BPlusNG_MarkVisibility = CurrentBJudge.Select(x => GetMarkVisibility(x, "+NG")).ToReactiveProperty();
            BMinusNG_MarkVisibility = CurrentBJudge.Select(x => GetMarkVisibility(x, "-NG")).ToReactiveProperty();
            // Uses the same IsIdleValue as the A side, so both idle badges always switch together.
            BIdle_MarkVisibility = IsIdleValue.Select(x =>x ? "Visible" : "Hidden").ToReactiveProperty();

            CurrentBValueStyle = IsIdleValue.CombineLatest(CurrentBJudge, (IIV, CJ) => GetResultLabelStyle(IIV, CJ)).ToReactiveProperty();


            // The parameter-set number labels use the double-label style family, each side driven
            // by its own judgement.
            CurrentAParameterSetNoLabelStyle = IsIdleValue.CombineLatest(CurrentAJudge, (IIV, CJ) => GetResultDoubleLabelStyle(IIV, CJ)).ToReactiveProperty();

            CurrentBParameterSetNoLabelStyle = IsIdleValue.CombineLatest(CurrentBJudge, (IIV, CJ) => GetResultDoubleLabelStyle(IIV, CJ)).ToReactiveProperty();

            // The title style follows only the A-side judgement; the B side has no effect on it.
            ItemaTitleTextStyle = IsIdleValue.CombineLatest(CurrentAJudge, (IIV, CJ) => GetTitleTextStyle(IIV, CJ)).ToReactiveProperty();

            //HistoryData            
            MeasurementHistory = TheLSMMeasurementModel.MeasurementHistory;            
            ListLines = TheLSMMeasurementModel.ListLines;

            FirstNo = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.FirstNo);
            LastNo = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.LastNo);
            AMin = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.AMin);
            AMax = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.AMax);
            BMin = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.BMin);
            BMax = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.BMax);
            OperateFlexChart = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.OperateFlexChart);

            // Created without a can-execute source, so this command and the two below are always
            // enabled and only delegate to the model.
            MeasureOnce_Command = new ReactiveCommand();
            MeasureOnce_Command.Subscribe(() => {
                TheLSMMeasurementModel.MeasureOnce();
            });

            MeasureContinuously_Command = new ReactiveCommand();
            MeasureContinuously_Command.Subscribe(()=> {
                TheLSMMeasurementModel.MeasureContinuously();
            });

            StopMeasurement_Command = new ReactiveCommand();
            StopMeasurement_Command.Subscribe(() =>
            {
                TheLSMMeasurementModel.StopMeasurement();
            });



            // Clears the history with no confirmation, unlike ClearStatisticsData_Command, which
            // asks first.
            ClearMeasurementHistory_Command = new ReactiveCommand();
            ClearMeasurementHistory_Command.Subscribe(() =>
            {
                TheLSMMeasurementModel.ClearMeasurementHistory();
            });

            //統計
            StatisticsDataExists = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.StatisticsDataExists);
            // True only when statistics exist and no measurement is running; for example, exists
            // true with measuring true gives false.
            StatisticsDataExistsAndNotMeasuring = (from x in Observable.CombineLatest(StatisticsDataExists, IsMeasuring)
                                                   select x[0] && !x[1]).ToReactiveProperty();

            // ToReactiveCommand makes CanExecute follow the boolean, so the bound button turns off
            // during measurement or when there are no statistics.
            GetStatisticsData_Command = StatisticsDataExistsAndNotMeasuring.ToReactiveCommand();
            GetStatisticsData_Command.Subscribe(() =>
            {
                TheLSMMeasurementModel.GetStatisticsData();
            });

            // Logical OR over two flags: the clear button is enabled when statistics exist or when
            // errors are waiting to be cleared. For example, statistics false and errors true
            // gives true.
            ClearStatisticsData_Command_Enabled = (from x
                                                   in new List<ReactiveProperty<bool>>
                                                   {StatisticsDataExists,HasErrorForClearButtonToBeCleared}
                                                   .CombineLatest()
                                                   select x.Any(y => y == true)).ToReactiveProperty();

            ClearStatisticsData_Command = ClearStatisticsData_Command_Enabled.ToReactiveCommand();
            ClearStatisticsData_Command.Subscribe(() =>
            {
                // The title, message and button captions come from application resources by key;
                // FindResource throws if a key is missing, and each value is cast to string.
                string a = (string)Application.Current.FindResource("CRDKS_Confirmation");
                string b = (string)Application.Current.FindResource("CRDKS_ClearMeasuredValueMsg1");
                string c = (string)Application.Current.FindResource("CRDKS_YES");
                string d = (string)Application.Current.FindResource("CRDKS_NO");
                MessageDlgNoneIcon mdl = new MessageDlgNoneIcon(title: a, message: b, leftBtnMsg: c, rightBtnMsg: d, Icon: true);
                MainWindow parentWindow = (Application.Current.MainWindow as MainWindow);
                mdl.Owner = parentWindow;
                // Only a true dialog result goes on to clearing; a false result returns without
                // changing anything.
                if (mdl.ShowDialog().Value == false) return;

                // History is cleared before statistics, so both disappear in a single confirmed
                // action.
                TheLSMMeasurementModel.ClearMeasurementHistory();
                TheLSMMeasurementModel.ClearStatisticsData();
            });

            // SaveHistory_Command is enabled only while the model reports that history exists.
            HistoryExists = TheLSMMeasurementModel.ToReactivePropertyAsSynchronized(x => x.HistoryExists);
            SaveHistory_Command = HistoryExists.ToReactiveCommand();
            SaveHistory_Command.Subscribe(SaveHistory_Command_Handler);
            


        }

        /// <summary>

        /// 履歴を保存するコマンドのハンドラ
        /// </summary>
        private void SaveHistory_Command_Handler()
        {
            // Asks for a target path, has the model write the CSV, and reports failure through an
            // error dialog; cancelling the file dialog does nothing.
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            // The resource text is used as the file-type filter of the save dialog, not as its
            // caption.
            string title = (string)Application.Current.FindResource("CRDKS_CSVFileFilter");

            sfd.Filter = title;
            // ShowDialog returns a nullable bool; comparing with true treats both cancel and null
            // as no selection.
            if (sfd.ShowDialog() == true)
            {
                // SaveHistoryCSV reports success as a bool; only false leads to the error dialog
                // below.
                if (!TheLSMMeasurementModel.SaveHistoryCSV(sfd.FileName))
                {
                    title = (string)Application.Current.FindResource("CRDKS_Error");
                    // Two message resources are joined with a newline, so the message shows on two
                    // lines.
                    string message = (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg1") + "\n" +
                              (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg2");
                    string OKButton = (string)Application.Current.FindResource("CRDKS_OK");
                    bool IsOKButtonEnabled = false;
                    // The second button gets empty text and is disabled through IsNGButtonEnabled,
                    // so only the OK button is active.
                    MessageDlgError mdl = new MessageDlgError(title, message, OKButton, NGButton: "", IsNGButtonEnabled: IsOKButtonEnabled);
                    // Setting the owner keeps the dialog over the main window; the as cast yields
                    // null if the main window is of another type.
                    MainWindow parentWindow = (Application.Current.MainWindow as MainWindow);
                    mdl.Owner = parentWindow;
                    mdl.ShowDialog();
                }
            }
        }

        /// <summary>
        /// ポーリングを開始する
        /// </summary>
        public void StartPolling()
        {
            // Polling is run entirely by the model; this method and StopPolling only let callers
            // that hold the view model reach it.
            TheLSMMeasurementModel.StartPolling();
        }

        /// <summary>
        /// ポーリングを停止する
        /// </summary>
        public void StopPolling()
        {
            TheLSMMeasurementModel.StopPolling();
        }

        /// <summary>
        /// Judgementが指定値と一致する場合のみバッジを表示する
        /// </summary>
        internal static string GetMarkVisibility(string X, string Y)
        {
            // String == compares ordinally and is case-sensitive, so "ok" or " OK" does not match
            // "OK".
            if (X == Y)
            {
                return "Visible";
            }
            return "Hidden";
        }

        /// <summary>
        /// 測定値ラベルのStyle名を取得する
        /// </summary>
        internal static string GetResultLabelStyle(bool IsIdleValue, string Judge)
        {
            // The idle flag is checked first and overrides any judgement. "OK" is tested before
            // "NG", so a judgement containing both gets the Ok style. For example, "+NG" and "-NG"
            // both contain "NG" and get ItemaResultLabelNg, and anything else gets the plain
            // style. When IsIdleValue is false, Judge must not be null because Contains is called
            // on it.
            if (IsIdleValue)
            {
                return "ItemaResultLabelNone";
            }
            if (Judge.Contains("OK"))
            {
                return "ItemaResultLabelOk";
            }
            if (Judge.Contains("NG"))
            {
                return "ItemaResultLabelNg";
            }
            return "ItemaResultLabel";
        }

        /// <summary>
        /// 測定値のセットの数値ラベルのStyle名を取得する
        /// </summary>
        internal static string GetResultDoubleLabelStyle(bool IsIdleValue, string Judge)
        {
            // Same order and matching as GetResultLabelStyle, but returns names from the
            // double-label style family; Judge must not be null unless the value is idle.
            if (IsIdleValue)
            {
                return "ItemaResultDoubleLabelNone";
            }
            if (Judge.Contains("OK"))
            {
                return "ItemaResultDoubleLabelOk";
            }
            if (Judge.Contains("NG"))
            {
                return "ItemaResultDoubleLabelNg";
            }
            return "ItemaResultDoubleLabel";
        }

        /// <summary>
        /// タイトルテキストのStyle名を取得する
        /// </summary>
        internal static string GetTitleTextStyle(bool IsIdleValue, string Judge)
        {
            // Same decision order as the two methods above, returning title text style names; the
            // caller passes the A-side judgement only.
            if (IsIdleValue)
            {
                return "ItemaTitleTextNone";
            }
            if (Judge.Contains("OK"))
            {
                return "ItemaTitleTextOk";
            }
            if (Judge.Contains("NG"))
            {
                return "ItemaTitleTextNg";
            }
            return "ItemaTitleText";
        }
    }
}
