/*
 * Shows the measurement history from the shared settings view model as a chart and a list, with
 * dashed limit lines drawn for the active judge method. The constructor binds to the singleton
 * view model, points the chart at a local copy of the history (ReplicaOC) and debounces the view
 * model's chart-update notifications through a 500 ms timer. When a notification settles,
 * OperateFlexChart syncs the copy with the history, sets the X window and Y range, and scrolls the
 * list to the bottom. On each chart redraw, a Rendering handler builds the limit annotations once
 * and then only moves them. Clearing the history or changing the judge method makes the next
 * redraw rebuild those annotations.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using ComLib;
using Microsoft.Win32;
using System.Windows.Threading;
using C1.WPF.Chart;
using C1.WPF.Chart.Annotation;
using static ComLib.classLSMMeasurementModel;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace LSMPAK.View
{
    /// <summary>
    /// Interaction logic for UserControlMeasHistroryCalc.xaml
    /// </summary>
    public partial class UserControlMeasHistroryCalc : UserControl
    {
        // CommonSettingViewModelのインスタンスを保持（Main側で設定済み）
        private ViewModels.CommonSettingViewModel _commonSetting;
        // 余裕線用アノテーションレイヤー
        private AnnotationLayer annotationLayer = null;
        /// <summary>
        /// True once a redraw has built the limit annotations. It is reset by a judge method change
        /// or by clearing the history, and the next Rendering then rebuilds the lines.
        /// </summary>
        private bool annolineAdded = false;
        /// <summary>
        /// Judge method the current annotations were built for. It stays null until the first
        /// redraw and is compared on every Rendering to detect a change.
        /// </summary>
        private ComLib.enumJudgeMethod? addedJudgeMethod = null;

        // 測定値履歴（直近１００個以内）Ａレーン、Ｂレーン
        public ObservableCollection<classOnceData> ReplicaOC;

        /// <summary>
        /// One-shot timer started by WakeUpChartScrollBarWithDelay, so the first chart refresh runs
        /// 500 ms after the control has loaded.
        /// </summary>
        private DispatcherTimer ChartDelay_Timer = new DispatcherTimer(DispatcherPriority.Background)
        {
            Interval = TimeSpan.FromMilliseconds(500)
        };

        /// <summary>
        /// Debounce timer. Each update notification restarts it, so the chart is rebuilt once, 500
        /// ms after the last notification.
        /// </summary>
        private DispatcherTimer Timer_RestartAtUpdatingChart = new DispatcherTimer(DispatcherPriority.Background)
        {
            Interval = TimeSpan.FromMilliseconds(500)
        };

        public UserControlMeasHistroryCalc()
        {
            InitializeComponent();

            // The singleton is also the DataContext, so the XAML bindings and this code read the
            // same settings and history.
            _commonSetting = ViewModels.CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;

            ReplicaOC = new ObservableCollection<classOnceData>();
            // The chart reads ReplicaOC, not MeasurementHistory, and OperateFlexChart keeps that
            // copy in step with the history.
            flexChart.ItemsSource = ReplicaOC;

            // CommonSetting Changed OperateFlexChart
            ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.OperateFlexChart.Subscribe(x =>
            {
                // Stop then Start resets the interval. With three notifications 100 ms apart, Tick
                // fires only once, 500 ms after the third.
                Timer_RestartAtUpdatingChart.Stop();
                Timer_RestartAtUpdatingChart.Start();
            });
            Timer_RestartAtUpdatingChart.Tick += ((t_sendor, t_e) =>
            {
                // Stop first so each burst of notifications triggers a single rebuild.
                Timer_RestartAtUpdatingChart.Stop();
                WakeUpChartScrollBar();
            });

            // ｙ軸に余裕線用アノテーションレイヤーを追加
            annotationLayer = new AnnotationLayer();
            // The layer is added once; only the annotations inside it are cleared and re-added.
            flexChart.Layers.Add(annotationLayer);
            annolineAdded = false;
            // Rendering fires on every redraw. The first one adds the limit lines and later ones
            // only move them by index, so UpdateTolLine relies on the order AddTolLine used: 0
            // lower and 1 upper for LowerUpperLimit and NominalTolerance, 0 to 5 for L1 to L6.
            flexChart.Rendering += (s, e) =>
            {
                // The judge method changed since the lines were built, so the old set would have
                // the wrong count and meaning. Force a rebuild.
                if (annolineAdded && addedJudgeMethod != _commonSetting.Calculation.JudgeMethod.Value)
                {
                    annolineAdded = false;
                }
                if (!annolineAdded)
                {
                    // Clearing first makes the new lines start at index 0, which UpdateTolLine
                    // depends on.
                    annotationLayer.Annotations.Clear();
                    addedJudgeMethod = _commonSetting.Calculation.JudgeMethod.Value;
                    // 余裕線用アノテーション追加
                    var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0070C0"));

                    // The series index is always 0, so every line uses the first series' axes.
                    if(_commonSetting.Calculation.JudgeMethod.Value == ComLib.enumJudgeMethod.LowerUpperLimit) // 上下限値
                    {
                        AddTolLine(_commonSetting.Calculation.JudgeMethodLowerLimit.Value, 0, brush, (string)Application.Current.FindResource("CRDKS_Lowerlimit"));
                        AddTolLine(_commonSetting.Calculation.JudgeMethodUpperLimit.Value, 0, brush, (string)Application.Current.FindResource("CRDKS_Upperlimit"));
                    }
                    else if (_commonSetting.Calculation.JudgeMethod.Value == ComLib.enumJudgeMethod.NominalTolerance) // 公差上下限値
                    {
                        decimal? nominalLowerLimit;
                        decimal? nominalUpperLimit;
                        // If any of the three settings is null, both lines get null, and
                        // AddTolLine turns each into a zero-length placeholder at (0, 0).
                        if ((_commonSetting.Calculation.NominalToleranceNominal.Value == null) ||
                            (_commonSetting.Calculation.NominalToleranceLowerLimit.Value == null) ||
                            (_commonSetting.Calculation.NominalToleranceUpperLimit.Value == null))
                        {
                            nominalLowerLimit = null;
                            nominalUpperLimit = null;
                        }
                        else
                        {
                            // The offsets are added as stored. Nominal 10.0 with offsets -0.2 and
                            // 0.3 gives lines at 9.8 and 10.3.
                            nominalLowerLimit = _commonSetting.Calculation.NominalToleranceNominal.Value + _commonSetting.Calculation.NominalToleranceLowerLimit.Value;
                            nominalUpperLimit = _commonSetting.Calculation.NominalToleranceNominal.Value + _commonSetting.Calculation.NominalToleranceUpperLimit.Value;
                        }
                        AddTolLine(nominalLowerLimit, 0, brush, (string)Application.Current.FindResource("CRDKS_LowerTolerance"));
                        AddTolLine(nominalUpperLimit, 0, brush, (string)Application.Current.FindResource("CRDKS_UpperTolerance"));
                    }
                    else if (_commonSetting.Calculation.JudgeMethod.Value == ComLib.enumJudgeMethod.MultiLimit) // 複数制限
                    {
                        // Six lines in fixed order. A null stage still takes its slot, so indexes
                        // 0 to 5 always match L1 to L6.
                        AddTolLine(_commonSetting.Calculation.MultilimitsStageLimitL1.Value , 0, brush, "L1");
                        AddTolLine(_commonSetting.Calculation.MultilimitsStageLimitL2.Value , 0, brush, "L2");
                        AddTolLine(_commonSetting.Calculation.MultilimitsStageLimitL3.Value , 0, brush, "L3");
                        AddTolLine(_commonSetting.Calculation.MultilimitsStageLimitL4.Value , 0, brush, "L4");
                        AddTolLine(_commonSetting.Calculation.MultilimitsStageLimitL5.Value , 0, brush, "L5");
                        AddTolLine(_commonSetting.Calculation.MultilimitsStageLimitL6.Value , 0, brush, "L6");
                    }
                    // Set whatever the judge method is, so from here on only the update branch
                    // runs until clearing the history or a judge method change resets the flag.
                    annolineAdded = true;
                }
                else
                {
                    // Update branch: it only moves existing lines. UpdateTolLine skips null
                    // values, so such a line keeps its last position.
                    if (_commonSetting.Calculation.JudgeMethod.Value == ComLib.enumJudgeMethod.LowerUpperLimit) // 上下限値
                    {
                        UpdateTolLine(0, _commonSetting.Calculation.JudgeMethodLowerLimit.Value);
                        UpdateTolLine(1, _commonSetting.Calculation.JudgeMethodUpperLimit.Value);
                    }
                    else if (_commonSetting.Calculation.JudgeMethod.Value == ComLib.enumJudgeMethod.NominalTolerance) // 公差上下限値
                    {
                        decimal? nominalLowerLimit;
                        decimal? nominalUpperLimit;
                        if ((_commonSetting.Calculation.NominalToleranceNominal.Value == null) ||
                            (_commonSetting.Calculation.NominalToleranceLowerLimit.Value == null) ||
                            (_commonSetting.Calculation.NominalToleranceUpperLimit.Value == null))
                        {
                            nominalLowerLimit = null;
                            nominalUpperLimit = null;
                        }
                        else
                        {
                            nominalLowerLimit = _commonSetting.Calculation.NominalToleranceNominal.Value + _commonSetting.Calculation.NominalToleranceLowerLimit.Value;
                            nominalUpperLimit = _commonSetting.Calculation.NominalToleranceNominal.Value + _commonSetting.Calculation.NominalToleranceUpperLimit.Value;
                        }
                        UpdateTolLine(0, nominalLowerLimit);
                        UpdateTolLine(1, nominalUpperLimit);
                    }
                    else if (_commonSetting.Calculation.JudgeMethod.Value == ComLib.enumJudgeMethod.MultiLimit) // 複数制限
                    {
                        UpdateTolLine(0, _commonSetting.Calculation.MultilimitsStageLimitL1.Value);
                        UpdateTolLine(1, _commonSetting.Calculation.MultilimitsStageLimitL2.Value);
                        UpdateTolLine(2, _commonSetting.Calculation.MultilimitsStageLimitL3.Value);
                        UpdateTolLine(3, _commonSetting.Calculation.MultilimitsStageLimitL4.Value);
                        UpdateTolLine(4, _commonSetting.Calculation.MultilimitsStageLimitL5.Value);
                        UpdateTolLine(5, _commonSetting.Calculation.MultilimitsStageLimitL6.Value);
                    }
               }
            };

            // y軸の目盛り表示設定
            String numMarkFormat = String.Format("F{0}", LSMPAK.ViewModels.CommonSettingViewModel.Instance.CommonDecimalDigit.Value);
            // The format is "F" plus the configured digit count. With 3 digits, 1.5 shows as
            // "1.500".
            flexChart.Series[0].AxisY.Format = numMarkFormat;
            flexChart.AxisY.Format = numMarkFormat;

        }

        /// <summary>
        /// Asks for confirmation, then clears the history through the view model command. On yes it
        /// also resets annolineAdded so the limit lines are rebuilt for the new range.
        /// </summary>
        private void ClearMeasDataButton_Click(object sender, RoutedEventArgs e)
        {
            // ダイアログボックス
            string textCaption = (string)Application.Current.FindResource("CRDKS_Confirmation");
            string textMessage = (string)Application.Current.FindResource("CRDKS_ClearMeasuredValueMsg1");
            string textButton0 = (string)Application.Current.FindResource("CRDKS_YES");
            string textButton1 = (string)Application.Current.FindResource("CRDKS_NO");

            MessageDlgNoneIcon dlg = new MessageDlgNoneIcon(textCaption, textMessage, textButton0, textButton1, true);

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            dlg.Owner = mainWindow;
            // ダイアログを表示する
            bool? result = dlg.ShowDialog();
            // Only an explicit true from the dialog proceeds.
            if ((bool)result)
            {
                _commonSetting.Calculation.ClearMeasurementHistory_Command.Execute();
                // Forces the next Rendering to rebuild the limit lines instead of moving the old
                // ones.
                annolineAdded = false;
            }
        }

        /// <summary>
        /// Delegates entirely to the view model command; this control shows no result itself.
        /// </summary>
        private void DisplayStatisticsDataButton_Click(object sender, RoutedEventArgs e)
        {
            _commonSetting.Calculation.GetStatisticsData_Command.Execute();
        }

        /// <summary>
        /// Same confirmation pattern as clearing the history, but the limit annotations are left as
        /// they are.
        /// </summary>
        private void ClearStaticsDataButton_Click(object sender, RoutedEventArgs e)
        {
            // ダイアログボックス
            string textCaption = (string)Application.Current.FindResource("CRDKS_Confirmation");
            string textMessage = (string)Application.Current.FindResource("CRDKS_ClearStatisticsValueMsg1");
            string textButton0 = (string)Application.Current.FindResource("CRDKS_YES");
            string textButton1 = (string)Application.Current.FindResource("CRDKS_NO");

            MessageDlgNoneIcon dlg = new MessageDlgNoneIcon(textCaption, textMessage, textButton0, textButton1, true);

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            dlg.Owner = mainWindow;
            // ダイアログを表示する
            bool? result = dlg.ShowDialog();
            if ((bool)result)
            {
                _commonSetting.Calculation.ClearStatisticsData_Command.Execute();
            }
        }

        /// <summary>
        /// The file filter text comes from the application resource CRDKS_CalcSettingFileFilter.
        /// </summary>
        private void SaveMeasDataButton_Click(object sender, RoutedEventArgs e)
        {
            // ファイル保存処理
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = (string)Application.Current.FindResource("CRDKS_CalcSettingFileFilter")
            };

            if(saveFileDialog.ShowDialog() == true)
            {
            }
        }

        /// <summary>
        /// Checking and unchecking both rebuild the chart at once, without the debounce timer.
        /// </summary>
        private void cbOperateFlexChart_Checked(object sender, RoutedEventArgs e)
        {
            OperateFlexChart();
        }

        private void cbOperateFlexChart_Unchecked(object sender, RoutedEventArgs e)
        {
            OperateFlexChart();
        }

        /// <summary>
        /// Syncs ReplicaOC with MeasurementHistory by the No of each item, then sets the X window,
        /// tick spacing and padded Y range. It finally scrolls the history list to its last row.
        /// The sync assumes the history is ordered by No with consecutive numbers.
        /// </summary>
        private void OperateFlexChart()
        {
            // フレックスチャートの表示を操作する
            flexChart.BeginUpdate();

            // 表示項目の更新：測定値のみ
            // ReplicaOC.CollectionChanged() で置き換えることも考えられるが、差分更新がややこしいので今回はこのままで
            if (((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.MeasurementHistory.Count <= 0)
            {
                // An empty history leaves the chart with no points.
                ReplicaOC.Clear();
            }
            else
            {
                // No of the oldest and newest entries actually held in the history.
                var realFirstNo = ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.MeasurementHistory.First().No;
                var realLastNo = ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.MeasurementHistory.Last().No;
                int dispCount;

                int dispFirstNo;
                int dispLastNo;
                if (ReplicaOC.Count > 0)
                {
                    dispFirstNo = ReplicaOC.First().No;
                    dispLastNo = ReplicaOC.Last().No;
                }
                else
                {
                    // Sentinel for an empty copy: -1 is below any realFirstNo of 0 or more, so the
                    // full-copy branch runs.
                    dispFirstNo = 0;
                    dispLastNo = -1;
                }
                // もし、セットしている者の方が古かったら、一度クリアしてしまう
                if (dispLastNo < realFirstNo)
                {
                    // The copy holds nothing still in the history. A new collection replaces it,
                    // and ItemsSource must be reassigned because the chart still holds the old
                    // object.
                    ReplicaOC.Clear();
                    ReplicaOC = new ObservableCollection<classOnceData>(((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.MeasurementHistory);
                    flexChart.ItemsSource = ReplicaOC;
                }
                // 実態より古いのを新しい方に変形する
                else
                {
                    // 現状は、先頭から削っていく
                    for (dispCount = realFirstNo - dispFirstNo; dispCount > 0; dispCount--)
                    {
                        // Drops the oldest items. With a copy of 1..100 and a history of 3..102,
                        // the loop removes 2 items, leaving 3..100.
                        ReplicaOC.RemoveAt(0);
                    }
                    // 最後尾に追加していく
                    dispCount = dispLastNo + 1 - realFirstNo;
                    // dispCount counts the items already in the copy, to skip them. In the
                    // example, 100 + 1 - 3 = 98 items are skipped, then No 101 and 102 are
                    // appended.
                    foreach (var item in ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.MeasurementHistory)
                    {
                        if (dispCount <= 0)
                        {
                            ReplicaOC.Add(item);
                        }
                        dispCount--;
                    }
                }
            }
            // The X window comes from the view model's FirstNo and LastNo.
            int firstNo = ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.FirstNo.Value;
            int lastNo = ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.LastNo.Value;
            if (firstNo < (lastNo - 99))     // 99個スライドウィンドウ
            {
                // Keeps at most 100 positions: with firstNo 1 and lastNo 250, firstNo becomes 151,
                // so the window is 151..250.
                firstNo = lastNo - 99;
            }
            // A single measurement would give a zero-width axis; starting at 0 gives it the span
            // 0..1.
            if (firstNo == 1 && lastNo == 1)     // １個目だけなら、０からにしておく
            {
                firstNo = 0;
            }

            // div0事象対策：測定回数が１以下の場合　測定履歴を手動クリアしたときに、Xが右軸に移動する事象が発生するため暫定対応として、
            if (lastNo == 1)
            {
                                // Y軸の初期表示設定
                String numMarkFormat = String.Format("F{0}", LSMPAK.ViewModels.CommonSettingViewModel.Instance.CommonDecimalDigit.Value);
                // Reapplies the Y label format from the current digit setting.
                flexChart.Series[0].AxisY.Format = numMarkFormat;
                flexChart.AxisY.Format = numMarkFormat;
            }



            // SubtractもAddリダクションも動作しないので、最終的に動作するのを使う

            if ((lastNo - firstNo) > 50)
            {
                // Tick spacing by span: over 50 gives steps of 10, 11..50 gives 5, and up to 10
                // gives 1. For 151..250 the span is 99, so steps are 10.
                flexChart.AxisX.MajorUnit = 10;
            }
            else if ((lastNo - firstNo) > 10)
            {
                flexChart.AxisX.MajorUnit = 5;
            }
            else
            {
                flexChart.AxisX.MajorUnit = 1;
            }

            // Passes firstNo and lastNo as the window bounds computed above.
            ScrollbarValuesSetter.SetScrollbarValues(flexChart.AxisX.Scrollbar, firstNo, firstNo, lastNo, lastNo);

            // 測定値が狭かった時のYVisibleRange改変：下限の下から上限の上の間で表示を調整する
            var lowerLimit = ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.AMin.Value;
            var upperLimit = ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.AMax.Value;
            double adjlowerLimit;
            double adjupperLimit;
            // A span of at least 0.1 gets 5% padding on each side: min 10 and max 12 give
            // 9.9..12.1. A narrower span gets a fixed 0.005: 1.000..1.050 gives 0.995..1.055.
            if ((upperLimit - lowerLimit) >= 0.1)
            {
                adjlowerLimit = 1.05 * lowerLimit - 0.05 * upperLimit;
                adjupperLimit = -0.05 * lowerLimit + 1.05 * upperLimit;
            }
            else
            {
                adjlowerLimit = lowerLimit - 0.005;
                adjupperLimit = upperLimit + 0.005;
            }

            // 一括更新したいけど泣ないので、左端を右端の右側に設定したら、右端を作ってから、左端に左→右移動させる
            if (flexChart.Series[0].AxisY.Scrollbar.LowerValue.CompareTo(adjupperLimit) >= 0)    // 最小値が最大値を超えてしまう
            {
                // The new range lies wholly below the old window. With old [5,6] and new [1,2],
                // LowerValue drops to 2, UpperValue to 2, then LowerValue to 1, so LowerValue
                // never exceeds UpperValue.
                flexChart.Series[0].AxisY.Scrollbar.Minimum = adjlowerLimit;
                flexChart.Series[0].AxisY.Scrollbar.LowerValue = adjupperLimit;
                flexChart.Series[0].AxisY.Scrollbar.UpperValue = adjupperLimit;
                flexChart.Series[0].AxisY.Scrollbar.LowerValue = adjlowerLimit;
                flexChart.Series[0].AxisY.Scrollbar.Maximum = adjupperLimit;
            }
            else if (flexChart.Series[0].AxisY.Scrollbar.UpperValue.CompareTo(adjlowerLimit) < 0)   // 最大値が最小値を下回ってしまう
            {
                // The mirror case, with the new range wholly above the old one. With old [1,2] and
                // new [5,6], UpperValue goes to 5, LowerValue to 5, then UpperValue to 6, and
                // Minimum is raised last.
                flexChart.Series[0].AxisY.Scrollbar.Maximum = adjupperLimit;
                flexChart.Series[0].AxisY.Scrollbar.UpperValue = adjlowerLimit;
                flexChart.Series[0].AxisY.Scrollbar.LowerValue = adjlowerLimit;
                flexChart.Series[0].AxisY.Scrollbar.UpperValue = adjupperLimit;
                flexChart.Series[0].AxisY.Scrollbar.Minimum = adjlowerLimit;

            }
            else
            {
                // The ranges overlap, so the bounds and values can be set in plain order.
                flexChart.Series[0].AxisY.Scrollbar.Minimum = adjlowerLimit;
                flexChart.Series[0].AxisY.Scrollbar.LowerValue = adjlowerLimit;
                flexChart.Series[0].AxisY.Scrollbar.UpperValue = adjupperLimit;
                flexChart.Series[0].AxisY.Scrollbar.Maximum = adjupperLimit;
            }

            flexChart.EndUpdate();

            #region 測定値一覧の表示問題
            // 現状の測定値一覧がスクロールしないから、一番下にデータがある状態をスクロールで作ってあげる
            // xmlのデータバインドは名前を付ける必要性から実装できない
            var provider = UIElementAutomationPeer.CreatePeerForElement(this.HistoryListBox).GetPattern(PatternInterface.Scroll) as IScrollProvider;
            // The peer has no scroll pattern when the list can't scroll, and then nothing is done.
            if (provider != null)
            {
                try
                {
                    // Keeps the horizontal position and moves the vertical position to 100%, the
                    // last row. Any exception is swallowed so the list scroll can't break the
                    // chart update.
                    provider.SetScrollPercent(provider.HorizontalScrollPercent, 100);
                }
                catch (Exception)
                {
                }
            }
            #endregion
        }

        #region ウェイクアップスクロールバー
        /// <summary>
        /// Rebuilds the chart, then nudges each scrollbar's UpperValue down and back by 0.001. The
        /// net value is unchanged, but each assignment is a change the scrollbar sees. A second
        /// series is nudged only if it exists.
        /// </summary>
        public void WakeUpChartScrollBar()
        {
            OperateFlexChart();

            flexChart.AxisX.Scrollbar.UpperValue -= 0.001;
            flexChart.AxisX.Scrollbar.UpperValue += 0.001;

            flexChart.Series[0].AxisY.Scrollbar.UpperValue -= 0.001;
            flexChart.Series[0].AxisY.Scrollbar.UpperValue += 0.001;
            if (flexChart.Series.Count >= 2)
            {
                flexChart.Series[1].AxisY.Scrollbar.UpperValue -= 0.001;
                flexChart.Series[1].AxisY.Scrollbar.UpperValue += 0.001;
            }
        }

        /// <summary>
        /// Tick stops the timer before the refresh, so each Start gives one refresh 500 ms later.
        /// </summary>
        public void WakeUpChartScrollBarWithDelay()
        {
            ChartDelay_Timer.Tick += (sendor, e) =>
            {
                ChartDelay_Timer.Stop();
                WakeUpChartScrollBar();
            };
            ChartDelay_Timer.Start();
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// The first chart refresh is delayed so it runs after loading has finished.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            WakeUpChartScrollBarWithDelay();
        }
        #endregion

        #region フレックスチャートの線表示
        /// <summary>
        /// 設定値をフレックスチャートに表示する
        /// </summary>
        /// <param name="value">表示する値</param>
        /// <param name="tolType">設定値の識別タグ</param>
        private void  AddTolLine(decimal? value, int seriesIndex, Brush brush, string tolType)
        {
            // These defaults are overwritten in both branches below.
            int firstNo = 0;
            int lastNo = 1;

            if (value == null)
            {
                // A null value still adds a zero-length line at (0, 0), so the line keeps its
                // index for UpdateTolLine.
                firstNo = 0;
                lastNo = 0;
                value = 0;
            }
            else
            {
                // 複数基準線を表示できるようにここでの色、Strokeの更新を削除
                firstNo = ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.FirstNo.Value;
                lastNo = ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.LastNo.Value;
            }

            // Same widening as in OperateFlexChart, so a lone point gets a line across 0..1.
            if (firstNo == 1 && lastNo == 1)
            {
                firstNo = 0;
            }
            var anns = annotationLayer.Annotations;

            Line line = new C1.WPF.Chart.Annotation.Line();
            line.Content = " ";
            // Data coordinates make X a measurement No and Y a measured value, so the line spans
            // the visible history at the limit's height.
            line.Attachment = C1.Chart.Annotation.AnnotationAttachment.DataCoordinate;
            line.SeriesIndex = seriesIndex;
            // Tooltip shows the label and, below it, the value formatted with the common digit
            // setting.
            line.TooltipText = tolType+ "\n" + _commonSetting.ConvertDecimalToDigitString(value);
            line.Start = new Point(firstNo, (double)value);
            line.End = new Point(lastNo, (double)value);
            // Dashed line: 5 units drawn, 1 unit gap.
            line.Style = new ChartStyle() { Stroke = brush, StrokeThickness = 1, StrokeDashArray = new DoubleCollection() { 5, 1 } };
            anns.Add(line);
        }
        #endregion

        #region フレックスチャートの線を更新
        /// <summary>
        /// 余裕線を更新する。Renderingイベントから呼ばれる
        /// </summary>
        /// <param name="tolNo">余裕線の番号（下限0・上限1）</param>
        /// <param name="value"></param>
        private void UpdateTolLine(int tolNo, decimal? value)
        {
            // A null value leaves the line where it was, so a placeholder from AddTolLine stays at
            // (0, 0).
            if (value != null)
            {
                int firstNo = ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.FirstNo.Value;
                int lastNo = ((ViewModels.CommonSettingViewModel)this.DataContext).Calculation.LastNo.Value;
                if (firstNo == 1 && lastNo == 1)
                {
                    firstNo = 0;
                }
                // The index must match the order AddTolLine added the lines for the current judge
                // method.
                var line = annotationLayer.Annotations[tolNo] as C1.WPF.Chart.Annotation.Line;
                line.Start = new Point(firstNo, (double)value);
                line.End = new Point(lastNo, (double)value);
            }
        }
        #endregion
    }
}
