/*
 * Shows the measurement history as a FlexChart with one or two series and draws dashed tolerance
 * lines over it in an annotation layer. The chart is bound to ReplicaOC, a local copy of the view
 * model's MeasurementHistory, and OperateFlexChart keeps that copy in step with the history.
 * OperateFlexChart also sets the X window, the padded Y scrollbar ranges and scrolls the history
 * list to its end. The constructor wires view-model observables: IsPair adds or removes the second
 * series, and each OperateFlexChart notification restarts a 500 ms timer whose tick runs
 * WakeUpChartScrollBar, which calls OperateFlexChart. The Rendering handler adds tolerance lines
 * once for each judge method and TwoItems combination and moves them on later renders.
 * annolineAdded, addedJudgeMethod and addedTwoItems are the state shared between that handler and
 * the clear button.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using C1.WPF.Chart;
using static ComLib.classLSMMeasurementModel;
using LSMPAK.ViewModels;
using C1.WPF.Chart.Annotation;
using C1.WPF.Chart.Interaction;
using System.Windows.Threading;
using System.Windows.Media;

namespace LSMPAK.View
{
    /// <summary>
    /// UserControlMeasHistrory.xaml への相互作用ロジック
    /// </summary>
    public partial class UserControlMeasHistrory : UserControl
    {
        #region --Member Variables--
        #region Singleton

        /// <summary>
        /// The shared view-model instance, also set as DataContext, so the casts of DataContext
        /// elsewhere in this class reach this same object.
        /// </summary>
        private LSMPAK.ViewModels.CommonSettingViewModel _commonSetting = null;

        #endregion

        //定時トリガ使用時のデータをコピーしておく用
        public ObservableCollection<classOnceData> ReplicaOC;

        /// <summary>
        /// Runs at Background priority with a 500 ms interval and is started only by
        /// WakeUpChartScrollBarWithDelay, which is called on Loaded.
        /// </summary>
        private DispatcherTimer ChartDelay_Timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(500) };

        /// <summary>
        /// Debounce timer: each OperateFlexChart notification stops and restarts it, so a burst of
        /// notifications less than 500 ms apart leads to a single WakeUpChartScrollBar call, 500 ms
        /// after the last notification.
        /// </summary>
        private DispatcherTimer Timer_RestartAtUpdatingChart = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(500) };

        /// <summary>
        /// 公差注釈レイヤー
        /// </summary>
        C1.WPF.Chart.Annotation.AnnotationLayer annotationLayer;
        /// <summary>
        /// 公差線が追加されたかどうか
        /// </summary>
        bool annolineAdded;
        /// <summary>
        /// The judge method in effect when the tolerance lines were last added; the Rendering
        /// handler compares it with the current one to decide whether to rebuild the lines.
        /// </summary>
        ComLib.enumJudgeMethod? addedJudgeMethod;
        /// <summary>
        /// The TwoItems value in effect when the lines were last added; a change means the second
        /// series' lines must be added or dropped, so the lines are rebuilt.
        /// </summary>
        bool addedTwoItems;

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserControlMeasHistrory()
        {
            // Must run first, because flexChart and HistoryListBox come from the XAML and are used
            // by every step below.
            InitializeComponent();
            // The cast of DataContext to CommonSettingViewModel further down relies on DataContext
            // being this instance.
            _commonSetting = LSMPAK.ViewModels.CommonSettingViewModel.Instance;
            this.DataContext = _commonSetting;

            // The chart binds to this local copy, not to MeasurementHistory; OperateFlexChart
            // trims and extends the copy, or replaces it and rebinds.
            ReplicaOC = new ObservableCollection<classOnceData> { };
            flexChart.ItemsSource = ReplicaOC;

            ((CommonSettingViewModel)DataContext).CurrentLSMVM.Measurement.IsPair.Subscribe(
                x =>
                {
                    // Both helpers check the series count first, so a repeated true or false value
                    // leaves the chart unchanged.
                    if (x)
                        Chart2ndSeries_Create();
                    else
                        Chart2ndSeries_Remove();
                }
            );

            ((CommonSettingViewModel)DataContext).CurrentLSMVM.Measurement.OperateFlexChart.Subscribe(
                x =>
                {
                    // Stop before Start resets the 500 ms countdown, so the timer fires only once
                    // the notifications pause.
                    Timer_RestartAtUpdatingChart.Stop();
                    Timer_RestartAtUpdatingChart.Start();
                }
            );

            // The tick stops the timer so it fires once per restart and does not keep repeating
            // every 500 ms.
            Timer_RestartAtUpdatingChart.Tick += (t_sendor, t_e) => 
            {
                Timer_RestartAtUpdatingChart.Stop();
                WakeUpChartScrollBar();
            };

            // The layer is created once and reused; the Rendering handler clears and refills its
            // Annotations rather than replacing the layer.
            annotationLayer = new C1.WPF.Chart.Annotation.AnnotationLayer();
            flexChart.Layers.Add(annotationLayer);
            // Starting false makes the first render take the add branch.
            annolineAdded = false;
            // On the first render the tolerance lines are added; on later renders they are moved.
            // Update indices follow the add order: LowerUpperLimit and NominalTolerance use 0-1 for
            // the first series and 2-3 for the second, and MultiLimit uses 0-5 and 6-11. The add
            // branch and the update branch must keep the same order and count.
            flexChart.Rendering += (s, e) => {
                // Both numbers index ParameterSets; the sub number stays 0 when SubParameterSetNo
                // is null, so ParameterSets[0] is read if the second series is used without a sub
                // set.
                int currentMainParameterSetNo = 0;
                int currentSubParameterSetNo = 0;
                currentMainParameterSetNo = _commonSetting.CurrentLSMVM.MainParameterSetNo.Value;
                if (_commonSetting.CurrentLSMVM.SubParameterSetNo.Value != null) //！＝null
                {
                    currentSubParameterSetNo = _commonSetting.CurrentLSMVM.SubParameterSetNo.Value.Value;
                }

                // Reused for the main and the sub series; each NominalTolerance branch sets both
                // values, or sets both to null, before using them.
                decimal? LowerTolerance = null;
                decimal? UpperTolerance = null;

                // A judge method or TwoItems change alters the lines and their labels, so they are added again.
                if (annolineAdded && (addedJudgeMethod != _commonSetting.CurrentLSMVM.JudgeMethod.Value
                                      || addedTwoItems != _commonSetting.CurrentLSMVM.TwoItems.Value))
                {
                    // Sending the handler into the add branch clears the layer, so no line from
                    // the old method or series count is left at a stale index.
                    annolineAdded = false;
                }

                if (!annolineAdded)
                {
                    // Clearing first makes the new lines start again at index 0, which is where
                    // UpdateTolLine expects them.
                    annotationLayer.Annotations.Clear();
                    // Recorded together with the rebuild, so the next render matches and takes the
                    // update branch.
                    addedJudgeMethod = _commonSetting.CurrentLSMVM.JudgeMethod.Value;
                    addedTwoItems = _commonSetting.CurrentLSMVM.TwoItems.Value;
                    //１系列目
                    //公差線を追加
                    Brush Mainbrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0070C0"));
                    // LowerUpperLimit draws the set's absolute limits as they are; AddTolLine
                    // turns a null limit into a placeholder line.
                    if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.LowerUpperLimit)
                    {
                        AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].JudgeMethodLowerLimit, 0, Mainbrush, (string)Application.Current.FindResource("CRDKS_Lowerlimit"));
                        AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].JudgeMethodUpperLimit, 0, Mainbrush, (string)Application.Current.FindResource("CRDKS_Upperlimit"));
                    }
                    else if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.NominalTolerance)
                    {
                        // NominalTolerance draws lines at nominal plus each offset; for example
                        // nominal 10.0 with lower -0.2 and upper 0.3 gives lines at 9.8 and 10.3.
                        // If any of the three is missing, both become null and AddTolLine draws
                        // placeholders, so the count of two lines still holds.
                        if (_commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceNominal.HasValue
                            && _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceLowerLimit.HasValue
                            && _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceUpperLimit.HasValue)
                        {
                            LowerTolerance = _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceNominal.Value +
                                                _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceLowerLimit.Value;
                            UpperTolerance = _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceNominal.Value +
                                                _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceUpperLimit.Value;
                        }
                        else
                        {
                            LowerTolerance = null;
                            UpperTolerance = null;
                        }
                        AddTolLine(LowerTolerance, 0, Mainbrush, (string)Application.Current.FindResource("CRDKS_LowerTolerance"));
                        AddTolLine(UpperTolerance, 0, Mainbrush, (string)Application.Current.FindResource("CRDKS_UpperTolerance"));
                    }
                    else if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.MultiLimit)
                    {
                        // MultiLimit always adds six lines, L1 to L6, even when some stage limits
                        // are null, so the update indices stay fixed. A judge method other than
                        // the three here adds no line for this series.
                        AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL1, 0, Mainbrush, "L1");
                        AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL2, 0, Mainbrush, "L2");
                        AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL3, 0, Mainbrush, "L3");
                        AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL4, 0, Mainbrush, "L4");
                        AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL5, 0, Mainbrush, "L5");
                        AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL6, 0, Mainbrush, "L6");
                    }

                    //２系列目
                    if (_commonSetting.CurrentLSMVM.TwoItems.Value)//2系
                    {
                        //公差線を追加
                        Brush Subbrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7030A0"));
                        // The sub lines are tied to series index 1 and use the same purple as the
                        // second series' stroke, and they are appended after the main lines, so
                        // their indices follow the main series' count.
                        if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.LowerUpperLimit)
                        {
                            AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].JudgeMethodLowerLimit, 1, Subbrush, (string)Application.Current.FindResource("CRDKS_Lowerlimit"));
                            AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].JudgeMethodUpperLimit, 1, Subbrush, (string)Application.Current.FindResource("CRDKS_Upperlimit"));
                        }
                        else if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.NominalTolerance)
                        {
                            if (_commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceNominal.HasValue
                                && _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceLowerLimit.HasValue
                                && _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceUpperLimit.HasValue)
                            {
                                LowerTolerance = _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceNominal.Value +
                                                    _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceLowerLimit.Value;
                                UpperTolerance = _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceNominal.Value +
                                                    _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceUpperLimit.Value;
                            }
                            else
                            {
                                LowerTolerance = null;
                                UpperTolerance = null;
                            }
                            AddTolLine(LowerTolerance, 1, Subbrush, (string)Application.Current.FindResource("CRDKS_LowerTolerance"));
                            AddTolLine(UpperTolerance, 1, Subbrush, (string)Application.Current.FindResource("CRDKS_UpperTolerance"));
                        }
                        else if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.MultiLimit)
                        {
                            AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL1, 1, Subbrush, "L1");
                            AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL2, 1, Subbrush, "L2");
                            AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL3, 1, Subbrush, "L3");
                            AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL4, 1, Subbrush, "L4");
                            AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL5, 1, Subbrush, "L5");
                            AddTolLine(_commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL6, 1, Subbrush, "L6");
                        }
                    }

                    // Set only after both series' lines exist, so every later render moves lines
                    // instead of adding them until a state change or a cleared history resets the
                    // flag.
                    annolineAdded = true;
                }
                else
                {

                    //公差線の値を更新する。
                    //１系列目
                    if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.LowerUpperLimit)
                    {
                        // The update branch only moves existing lines; a null value passed to
                        // UpdateTolLine leaves that line where it is.
                        UpdateTolLine(0, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].JudgeMethodLowerLimit);
                        UpdateTolLine(1, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].JudgeMethodUpperLimit);
                    }
                    else if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.NominalTolerance)
                    {
                        // Same derivation as in the add branch, so the moved lines land where
                        // freshly added ones would.
                        if (_commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceNominal.HasValue
                            && _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceLowerLimit.HasValue
                            && _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceUpperLimit.HasValue)
                        {
                            LowerTolerance = _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceNominal.Value +
                                                _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceLowerLimit.Value;
                            UpperTolerance = _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceNominal.Value +
                                                _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].NominalToleranceUpperLimit.Value;
                        }
                        else
                        {
                            LowerTolerance = null;
                            UpperTolerance = null;
                        }
                        UpdateTolLine(0, LowerTolerance);
                        UpdateTolLine(1, UpperTolerance);
                    }
                    else if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.MultiLimit)
                    {
                        // Stage limits are read again on each render, so an edited limit moves its
                        // line on the next redraw.
                        UpdateTolLine(0, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL1);
                        UpdateTolLine(1, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL2);
                        UpdateTolLine(2, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL3);
                        UpdateTolLine(3, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL4);
                        UpdateTolLine(4, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL5);
                        UpdateTolLine(5, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentMainParameterSetNo].MultilimitsStageLimitL6);
                    }

                    //２系列目
                    if (_commonSetting.CurrentLSMVM.TwoItems.Value)//2系
                    {
                        if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.LowerUpperLimit)
                        {
                            // The sub series reads its limits from the set picked by
                            // SubParameterSetNo, or from set 0 when that is null.
                            UpdateTolLine(2, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].JudgeMethodLowerLimit);
                            UpdateTolLine(3, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].JudgeMethodUpperLimit);
                        }
                        else if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.NominalTolerance)
                        {
                            if (_commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceNominal.HasValue
                                && _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceLowerLimit.HasValue
                                && _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceUpperLimit.HasValue)
                            {
                                LowerTolerance = _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceNominal.Value +
                                                    _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceLowerLimit.Value;
                                UpperTolerance = _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceNominal.Value +
                                                    _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].NominalToleranceUpperLimit.Value;
                            }
                            else
                            {
                                LowerTolerance = null;
                                UpperTolerance = null;
                            }
                            UpdateTolLine(2, LowerTolerance);
                            UpdateTolLine(3, UpperTolerance);
                        }
                        else if (_commonSetting.CurrentLSMVM.JudgeMethod.Value == ComLib.enumJudgeMethod.MultiLimit)
                        {
                            // The sub series' six stage lines sit after the main series' six.
                            UpdateTolLine(6, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL1);
                            UpdateTolLine(7, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL2);
                            UpdateTolLine(8, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL3);
                            UpdateTolLine(9, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL4);
                            UpdateTolLine(10, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL5);
                            UpdateTolLine(11, _commonSetting.CurrentLSMVM.ParameterSets.Value[currentSubParameterSetNo].MultilimitsStageLimitL6);
                        }
                    }
                }
            };
            //1系
            ((CommonSettingViewModel)DataContext).CurrentLSMVM.MainParameterSetNo.Subscribe(
                No =>
                {
                    // Names the legend entry after the parameter set number, for example No.3 for
                    // set 3.
                    flexChart.Series[0].SeriesName = string.Format("No.{0}", No);
                }
            );
            //2系
            ((CommonSettingViewModel)DataContext).CurrentLSMVM.SubParameterSetNo.Subscribe(
                No =>
                {
                    // The second series may not exist yet; when Chart2ndSeries_Create builds it,
                    // the name is taken from SubParameterSetNo at that point.
                    if (flexChart.Series.Count >= 2)
                    {
                        flexChart.Series[1].SeriesName = string.Format("No.{0}", No);
                    }
                }
            );

            // A .NET fixed-point format built from the shared decimal digit setting; a setting of
            // 3 gives "F3", which shows 12.3456 as 12.346.
            string Format = string.Format("F{0}", LSMPAK.ViewModels.CommonSettingViewModel.Instance.CommonDecimalDigit.Value);
            // The format is set on the per-series Y axis as well as on the chart's main Y axis.
            flexChart.Series[0].AxisY.Format = Format;
            if (flexChart.Series.Count >= 2)
                flexChart.Series[1].AxisY.Format = Format;
            flexChart.AxisY.Format = Format;
        }


        #region --Method--

        /// <summary>
        /// チャートの2つ目の系列を作る
        /// </summary>
        private void Chart2ndSeries_Create()
        {
            // Guards against a second copy when IsPair reports true again.
            if (flexChart.Series.Count >= 2)
            {
                return;//既に作られている場合は終了
            }
            // 2つ目の系列を作る
            Series twoSeries = new Series();
            // The second series plots each record's BValue against its No, on the same X values as
            // the first series.
            twoSeries.Binding = "BValue";    // 表示したい値のプロパティ名
            twoSeries.BindingX = "No";    // X軸に使用されるプロパティ名
            // The name follows the same "No.{n}" pattern the SubParameterSetNo subscription uses
            // when it renames this series.
            twoSeries.SeriesName = string.Format("No.{0}", ((CommonSettingViewModel)this.DataContext).CurrentLSMVM.SubParameterSetNo.Value);//データ系列の名前
            twoSeries.SymbolStyle = new ChartStyle();
            twoSeries.SymbolStyle.FontFamily = new FontFamily("GenericSansSerif");
            twoSeries.SymbolStyle.FontSize = 20;
            twoSeries.SymbolStyle.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7030A0"));
            twoSeries.Style = new ChartStyle();
            twoSeries.Style.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7030A0"));
            twoSeries.Style.StrokeThickness = 2;
            // A separate Y axis with its own scrollbar lets the B values use their own range;
            // OperateFlexChart sets that range from BMin and BMax.
            twoSeries.AxisY = new Axis();
            twoSeries.AxisY.Position = C1.Chart.Position.Left;
            twoSeries.AxisY.Scrollbar = new C1AxisScrollbar();
            twoSeries.AxisY.Scrollbar.Visibility = Visibility.Visible;
            twoSeries.AxisY.Scrollbar.Width = 20;
            twoSeries.AxisY.Scrollbar.MaxWidth = 30;
            twoSeries.AxisY.Scrollbar.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            twoSeries.AxisY.Scrollbar.VerticalContentAlignment = VerticalAlignment.Stretch;
            // The purple axis stroke matches the series stroke and the colour of its tolerance
            // lines.
            twoSeries.AxisY.Scrollbar.FlowDirection = FlowDirection.RightToLeft;
            twoSeries.AxisY.Style.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7030A0"));


            // 系列をチャートに追加
            flexChart.Series.Add(twoSeries);
        }

        /// <summary>
        /// チャートの2つ目の系列を削除
        /// </summary>
        private void Chart2ndSeries_Remove()
        {
            // Guards against removing the first series when the second is already gone.
            if (flexChart.Series.Count < 2)
            {
                return;//既に削除されている場合は終了
            }
            // Index 1 is always the second series, because Chart2ndSeries_Create adds it only when
            // exactly one series exists.
            flexChart.Series.RemoveAt(1);
        }

        /// <summary>
        /// 測定データ消去ボタン押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearMeasDataButton_Click(object sender, RoutedEventArgs e)
        {
            //確認
            string Conf_DialogHeader = (string)Application.Current.FindResource("CRDKS_Confirmation");
            // All dialog texts come from application resources, so the message follows the loaded
            // language resources.
            string Conf_DialogMessage = (string)Application.Current.FindResource("CRDKS_ClearMeasuredValueMsg1");
            string Conf_YesButton = (string)Application.Current.FindResource("CRDKS_YES");
            string Conf_NoButton = (string)Application.Current.FindResource("CRDKS_NO");
            // The dialog is modal and owned by the main window; the history is cleared only when
            // the user confirms.
            MessageDlgNoneIcon msnoIcon = new MessageDlgNoneIcon(Conf_DialogHeader, Conf_DialogMessage, Conf_YesButton, Conf_NoButton, true);
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            msnoIcon.Owner = mainWindow;
            if (msnoIcon.ShowDialog().Value)
            {
                //測定値履歴値をクリア
                _commonSetting.CurrentLSMVM.Measurement.ClearMeasurementHistory_Command.Execute();
                // Forces the next render to rebuild the tolerance lines, so their X span is taken
                // again from the new FirstNo and LastNo.
                annolineAdded = false;
            }
        }




        /// <summary>
        /// 統計量の表示ボタン押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayStatisticsDataButton_Click(object sender, RoutedEventArgs e)
        {
            // Statistics are computed by the view model's command; this handler only triggers it.
            _commonSetting.CurrentLSMVM.Measurement.GetStatisticsData_Command.Execute();
        }


        /// <summary>
        /// 統計量の消去ボタン押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearStaticsDataButton_Click(object sender, RoutedEventArgs e)
        {
            //確認
            string Conf_DialogHeader = (string)Application.Current.FindResource("CRDKS_Confirmation");
            string Conf_DialogMessage = (string)Application.Current.FindResource("CRDKS_ClearStatisticsValueMsg1");
            string Conf_YesButton = (string)Application.Current.FindResource("CRDKS_YES");
            string Conf_NoButton = (string)Application.Current.FindResource("CRDKS_NO");

            // Same confirmation flow as clearing the history, but only the statistics are cleared,
            // so the tolerance lines are left as they are.
            MessageDlgNoneIcon msnoIcon = new MessageDlgNoneIcon(Conf_DialogHeader, Conf_DialogMessage, Conf_YesButton, Conf_NoButton, true);
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            msnoIcon.Owner = mainWindow;
            if (msnoIcon.ShowDialog().Value)
            {
                //統計量クリア
                _commonSetting.CurrentLSMVM.Measurement.ClearStatisticsData_Command.Execute();
            }
        }

        /// <summary>
        /// 測定履歴のチェックボックスのチェック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbOperateFlexChart_Checked(object sender, RoutedEventArgs e)
        {
            // Checking and unchecking both run the same full refresh, so the chart is rebuilt from
            // the current history either way.
            OperateFlexChart();
        }
        /// <summary>
        /// 測定履歴のチェックボックスのチェック解除時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbOperateFlexChart_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same refresh as on check.
            OperateFlexChart();
        }

        /// <summary>
        /// Brings the chart in line with MeasurementHistory in one batch: it syncs ReplicaOC, sets
        /// the X window, tick spacing and padded Y ranges, then scrolls the history list to its
        /// newest entry. It expects the history in ascending No order with no gaps, because it uses
        /// First and Last as the smallest and largest No and counts items by No difference.
        /// </summary>
        private void OperateFlexChart()
        {
            // BeginUpdate holds off redraws until the matching EndUpdate near the end, so the
            // chart redraws once after all changes.
            flexChart.BeginUpdate();
            // 系列にデータバインドを行うと系列表示が消えるバグがあるのでx軸のレンジを書き換える
            var x = _commonSetting.CurrentLSMVM.Measurement.MeasurementHistory;
            // An empty history clears the replica instead of syncing it.
            if (x.Count > 0)
            {
                int measurementHistoryMinNo = x.First().No;
                int measurementHistoryMaxNo = x.Last().No;
                int prevMinNo;
                int prevMaxNo;

                // The current replica's first and last No define what the chart already shows.
                if (ReplicaOC.Count > 0)
                {
                    prevMinNo = ReplicaOC.First().No;
                    prevMaxNo = ReplicaOC.Last().No;
                }
                else
                {
                    // An empty replica gets the range 0 to -1, so any history whose first No is 0
                    // or more takes the full-replace branch.
                    prevMinNo = 0;
                    prevMaxNo = -1;
                }

                // No overlap with the current replica: the copy is rebuilt from the whole history
                // and rebound, and the public field then points to a new collection.
                if (prevMaxNo < measurementHistoryMinNo)
                {
                    ReplicaOC.Clear();
                    ReplicaOC = new ObservableCollection<classOnceData>(x);
                    flexChart.ItemsSource = ReplicaOC;
                }
                else
                {
                    // Overlap: drops replica items older than the history's first No. For a
                    // replica 1..100 and a history 3..102, CountLog is 2 and items 1 and 2 are
                    // removed, leaving 3..100.
                    int CountLog = measurementHistoryMinNo - prevMinNo;
                    for(int i = CountLog; i > 0; i--)
                    {
                        ReplicaOC.RemoveAt(0);
                    }

                    // Skips history items the replica already holds and appends the rest. In the
                    // same example AddLogCount is 101 - 3 = 98, so items 3..100 are skipped and
                    // 101 and 102 are added.
                    int AddLogCount = (prevMaxNo + 1) - measurementHistoryMinNo;
                    foreach(var a in x)
                    {
                        if (AddLogCount <= 0)
                        {
                            ReplicaOC.Add(a);
                        }
                        AddLogCount--;
                    }
                }

            }
            else
            {
                // Empty history: the chart data is emptied.
                ReplicaOC.Clear();
            }


            // The X window comes from the view model's first and last numbers, not from the
            // replica.
            int minNo = _commonSetting.CurrentLSMVM.Measurement.FirstNo.Value;
            int maxNo = _commonSetting.CurrentLSMVM.Measurement.LastNo.Value;

            // Caps the window at 100 points: with a last No of 250 and a first No of 1, minNo
            // becomes 151.
            if (minNo < maxNo - 99)
            {
                minNo = maxNo - 99;
            }

            // A single point at No 1 would give a zero-width axis, so the window is widened to
            // 0..1.
            if (minNo == 1 && maxNo == 1)
                minNo = 0;

            // When the last No is 1, for example the first point after a clear, the Y formats are
            // set again from the current decimal digit setting.
            if (maxNo == 1)
            {
                string Format = string.Format("F{0}", LSMPAK.ViewModels.CommonSettingViewModel.Instance.CommonDecimalDigit.Value);
                flexChart.Series[0].AxisY.Format = Format;
                if (flexChart.Series.Count >= 2)
                    flexChart.Series[1].AxisY.Format = Format;
                flexChart.AxisY.Format = Format;
            }


            // Tick spacing by window width: a span of 60 gives ticks every 10, a span of 20 every
            // 5, and a span of 10 or less every 1.
            if (maxNo - minNo > 50)
            {
                flexChart.AxisX.MajorUnit = 10;
            }
            else if (maxNo - minNo > 10)
            {
                flexChart.AxisX.MajorUnit = 5;
            }
            else
            {
                flexChart.AxisX.MajorUnit = 1;
            }
            // The X scrollbar is given the window just computed.
            ScrollbarValuesSetter.SetScrollbarValues(flexChart.AxisX.Scrollbar, minNo, minNo, maxNo, maxNo);

            // スクロールバーのレンジの更新
            var a_Min = _commonSetting.CurrentLSMVM.Measurement.AMin.Value;
            // The A and B extremes feed the scrollbars of the first and second series' Y axes.
            var a_Max = _commonSetting.CurrentLSMVM.Measurement.AMax.Value;
            var b_Min = _commonSetting.CurrentLSMVM.Measurement.BMin.Value;
            var b_Max = _commonSetting.CurrentLSMVM.Measurement.BMax.Value;
            double scrollBarAMin;
            double scrollBarAMax;
            double scrollBarBMin;
            double scrollBarBMax;

            // チャート表示範囲を拡大する
            if (a_Max - a_Min >= 0.1)
            {
                // Pads each end by one twentieth of the span: A from 10 to 12 gives 9.9 to 12.1. A
                // span under 0.1 uses a fixed 0.005 instead, so 10.00 to 10.05 gives 9.995 to
                // 10.055, and a single value still gets a nonzero range.
                scrollBarAMin = a_Min - (a_Max - a_Min) * 1 / 20;
                scrollBarAMax = a_Max + (a_Max - a_Min) * 1 / 20;
            }
            else
            {
                scrollBarAMin = a_Min - 0.005;
                scrollBarAMax = a_Max + 0.005;
            }
            if (b_Max - b_Min >= 0.1)
            {
                // Same padding rule for the second series' B values.
                scrollBarBMin = b_Min - (b_Max - b_Min) * 1 / 20;
                scrollBarBMax = b_Max + (b_Max - b_Min) * 1 / 20;
            }
            else
            {
                scrollBarBMin = b_Min - 0.005;
                scrollBarBMax = b_Max + 0.005;
            }

            // The three branches differ only in the order the four properties are written, for an
            // old thumb above, below or inside the new range; each ends with the thumb covering
            // the full padded range, so any Y zoom is reset on each refresh.
            if (flexChart.Series[0].AxisY.Scrollbar.LowerValue.CompareTo(scrollBarAMax) >= 0)//下限値がスクロールバーの最大値を超えている時
            {
                flexChart.Series[0].AxisY.Scrollbar.Minimum = scrollBarAMin;
                flexChart.Series[0].AxisY.Scrollbar.LowerValue = scrollBarAMin;
                flexChart.Series[0].AxisY.Scrollbar.UpperValue = scrollBarAMax;
                flexChart.Series[0].AxisY.Scrollbar.Maximum = scrollBarAMax;
            }
            else if (flexChart.Series[0].AxisY.Scrollbar.UpperValue.CompareTo(scrollBarAMin) < 0)//上限値がスクロールバーの最小値を下回っている時
            {
                flexChart.Series[0].AxisY.Scrollbar.Maximum = scrollBarAMax;
                flexChart.Series[0].AxisY.Scrollbar.UpperValue = scrollBarAMax;
                flexChart.Series[0].AxisY.Scrollbar.LowerValue = scrollBarAMin;
                flexChart.Series[0].AxisY.Scrollbar.Minimum = scrollBarAMin;
            }
            else
            {
                flexChart.Series[0].AxisY.Scrollbar.Minimum = scrollBarAMin;
                flexChart.Series[0].AxisY.Scrollbar.LowerValue = scrollBarAMin;
                flexChart.Series[0].AxisY.Scrollbar.UpperValue = scrollBarAMax;
                flexChart.Series[0].AxisY.Scrollbar.Maximum = scrollBarAMax;
            }
            // B ranges apply only when the second series exists.
            if (flexChart.Series.Count >= 2)
            {
                if (flexChart.Series[1].AxisY.Scrollbar.LowerValue.CompareTo(scrollBarBMax) >= 0)//下限値がスクロールバーの最大値を超えている時
                {
                    flexChart.Series[1].AxisY.Scrollbar.Minimum = scrollBarBMin;
                    flexChart.Series[1].AxisY.Scrollbar.LowerValue = scrollBarBMin;
                    flexChart.Series[1].AxisY.Scrollbar.UpperValue = scrollBarBMax;
                    flexChart.Series[1].AxisY.Scrollbar.Maximum = scrollBarBMax;
                }
                else if (flexChart.Series[1].AxisY.Scrollbar.UpperValue.CompareTo(scrollBarBMin) < 0)//上限値がスクロールバーの最小値を下回っている時
                {
                    flexChart.Series[1].AxisY.Scrollbar.Maximum = scrollBarBMax;
                    flexChart.Series[1].AxisY.Scrollbar.UpperValue = scrollBarBMax;
                    flexChart.Series[1].AxisY.Scrollbar.LowerValue = scrollBarBMin;
                    flexChart.Series[1].AxisY.Scrollbar.Minimum = scrollBarBMin;
                }
                else
                {
                    flexChart.Series[1].AxisY.Scrollbar.Minimum = scrollBarBMin;
                    flexChart.Series[1].AxisY.Scrollbar.LowerValue = scrollBarBMin;
                    flexChart.Series[1].AxisY.Scrollbar.UpperValue = scrollBarBMax;
                    flexChart.Series[1].AxisY.Scrollbar.Maximum = scrollBarBMax;
                }
            }

            // Closes the BeginUpdate batch, so the chart redraws once with all of the changes
            // above.
            flexChart.EndUpdate();

            //リストボックスをスクロールさせて最新の測定値が表示されている箇所を表示する
            var peer = UIElementAutomationPeer.CreatePeerForElement(HistoryListBox);
            var scrollProvider = peer.GetPattern(PatternInterface.Scroll) as System.Windows.Automation.Provider.IScrollProvider;
            // When the peer offers no scroll pattern, the list is left where it is.
            if (scrollProvider != null)
            {
                try
                {
                    // Any exception from scrolling is caught and ignored, so a list that cannot
                    // scroll does not stop the refresh.
                    scrollProvider.SetScrollPercent(scrollProvider.HorizontalScrollPercent, 100);
                }
                catch (Exception)
                {

                }
            }


        }


        /// <summary>
        /// Runs the full refresh, then nudges each scrollbar's UpperValue down and back up by
        /// 0.001, so each gets a value change while ending where it started, apart from
        /// floating-point rounding.
        /// </summary>
        public void WakeUpChartScrollBar()
        {
            OperateFlexChart();
            // The X scrollbar is nudged as well as the Y scrollbars.
            flexChart.AxisX.Scrollbar.UpperValue = flexChart.AxisX.Scrollbar.UpperValue - 0.001;
            flexChart.AxisX.Scrollbar.UpperValue = flexChart.AxisX.Scrollbar.UpperValue + 0.001;
            flexChart.Series[0].AxisY.Scrollbar.UpperValue = flexChart.Series[0].AxisY.Scrollbar.UpperValue - 0.001;//値変更で発火（なぜか必要）
            flexChart.Series[0].AxisY.Scrollbar.UpperValue = flexChart.Series[0].AxisY.Scrollbar.UpperValue + 0.001;
            if (flexChart.Series.Count >= 2)
            {
                flexChart.Series[1].AxisY.Scrollbar.UpperValue = flexChart.Series[1].AxisY.Scrollbar.UpperValue - 0.001;//値変更で発火（なぜか必要）
                flexChart.Series[1].AxisY.Scrollbar.UpperValue = flexChart.Series[1].AxisY.Scrollbar.UpperValue + 0.001;

            }
        }


        /// <summary>
        /// Delays the refresh by the 500 ms timer, and the tick stops the timer, so the refresh
        /// runs once after the control has had time to lay out.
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


        /// <summary>
        /// The first refresh is delayed instead of run at once.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //チャートのスクロールバーの表示調整
            WakeUpChartScrollBarWithDelay();
        }

        /// <summary>
        /// 公差線を追加する
        /// </summary>
        /// <param name="value"></param>
        /// <param name="seriesIndex"></param>
        /// <param name="brush"></param>
        /// <param name="tolType"></param>
        private void AddTolLine(decimal? value, int seriesIndex, Brush brush, string tolType)
        {
            // A null value gives a zero-length placeholder at (0,0) instead of skipping the line,
            // so the line count and the indices UpdateTolLine uses stay the same.
            int minXValue = 0;
            int maxXValue = 1;
            if (value == null)
            {
                minXValue = 0;
                maxXValue = 0;
                value = 0;
            }
            else
            {
                // A real line spans the measured No range, so it covers the plotted points on the
                // X axis.
                minXValue = ((CommonSettingViewModel)DataContext).CurrentLSMVM.Measurement.FirstNo.Value;
                maxXValue = ((CommonSettingViewModel)DataContext).CurrentLSMVM.Measurement.LastNo.Value;
            }

            // Same one-point rule as OperateFlexChart: a lone point at No 1 gets a line from 0 to
            // 1.
            if (minXValue == 1 && maxXValue == 1)
                minXValue = 0;


            var AnnotationCollection = annotationLayer.Annotations;
            C1.WPF.Chart.Annotation.Line line = new C1.WPF.Chart.Annotation.Line();
            // Content is a single space, so no label text is drawn; the label and value appear
            // only in the tooltip.
            line.Content = " ";
            // Start and End are in data coordinates, and SeriesIndex ties the line to series 0 or
            // 1.
            line.Attachment = C1.Chart.Annotation.AnnotationAttachment.DataCoordinate;
            line.SeriesIndex = seriesIndex;
            // The tooltip shows the label over the value formatted by the shared digit setting; a
            // placeholder shows 0.
            line.TooltipText = tolType + "\n" + _commonSetting.ConvertDecimalToDigitString(value);
            line.Start = new Point(minXValue, (double)value);
            line.End = new Point(maxXValue, (double)value);
            // Dashed 5 units on, 1 off, in the series colour, which sets it apart from the solid
            // data line.
            line.Style = new ChartStyle()
            {
                Stroke = brush,
                StrokeThickness = 1,
                StrokeDashArray = new DoubleCollection { 5, 1 }
            };
            AnnotationCollection.Add(line);
        }

        /// <summary>
        /// 公差線を更新する
        /// </summary>
        /// <param name="tolNo"></param>
        /// <param name="value"></param>
        private void UpdateTolLine(int tolNo, decimal? value)
        {
            // A null value leaves the line as it is, so a placeholder stays at (0,0) until the
            // next rebuild.
            if (value != null)
            {
                int minXValue = ((CommonSettingViewModel)DataContext).CurrentLSMVM.Measurement.FirstNo.Value;
                int maxXValue = ((CommonSettingViewModel)DataContext).CurrentLSMVM.Measurement.LastNo.Value;
                if (minXValue == 1 && maxXValue == 1)
                    minXValue = 0;

                // tolNo must match an index made by AddTolLine in the add order; only the
                // endpoints move, the label and brush stay as added.
                C1.WPF.Chart.Annotation.Line line = annotationLayer.Annotations[tolNo] as C1.WPF.Chart.Annotation.Line;
                line.Start = new Point(minXValue, (double)value);
                line.End = new Point(maxXValue, (double)value);
            }
        }

        #endregion

    }
}
