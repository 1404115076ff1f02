/*
 * Connects one calculation-formula model to the WPF view. The constructor wraps most model
 * properties in two-way synchronized ReactiveProperty objects. It shares the model's collections
 * and its StatisticsDataCount property by reference. It also wires ReactiveCommand instances whose
 * handlers forward straight to model methods. Judgment display is derived rather than stored:
 * CurrentAJudge and IsIdleValue feed the static helpers at the end of the class, which turn them
 * into Visibility strings and style key names for the bound labels. Calibration steps and
 * preset-on are exposed as awaitable methods, the remaining actions as commands, and confirming,
 * saving and error reporting go through modal dialogs whose texts come from application resources.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using Reactive.Bindings.Extensions;
using ComLib;
using static ComLib.Commander;
using LSMPAK.Model;

namespace LSMPAK.ViewModels
{
    /// <summary>
    /// View model for one calculation formula; it holds no calculation logic of its own, so every
    /// property write and every command ends up on TheCalculationModel.
    /// ToReactivePropertyAsSynchronized observes the model through INotifyPropertyChanged, so a
    /// model-side value reaches the view only when the model raises PropertyChanged for that
    /// property.
    /// </summary>
    public class classCalculationVM : BindableBase, INotifyPropertyChanged
    {
        // Properties

        #region UseAsComArg
        /// <summary>
        /// model
        /// </summary>
        private classCalculationModel TheCalculationModel;

        /// <summary>
        /// 計算式が有効かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> Enabled { get; set; }

        /// <summary>
        /// 計算式ラベルを取得、設定します。
        /// </summary>
        public ReactiveProperty<string> CalcLabel { get; set; }

        /// <summary>
        /// 計算式の関数IDを取得、設定します。
        /// </summary>
        public ReactiveProperty<classCalculationModel.enumFunctionID> FunctionID { get; set; }

        /// <summary>
        /// 計算式に使用する引数を示します。
        /// </summary>
        public ReactiveProperty<List<string>> Arguments { get; set; }

        /// <summary>
        /// 判定方法を取得、設定します。
        /// </summary>
        public ReactiveProperty<enumJudgeMethod> JudgeMethod { get; set; }

        /// <summary>
        /// 判定下限を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> JudgeMethodLowerLimit { get; set; }

        /// <summary>
        /// 判定上限を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> JudgeMethodUpperLimit { get; set; }

        /// <summary>
        /// 名目公差の名目を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> NominalToleranceNominal { get; set; }

        /// <summary>
        /// 名目公差の下限を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> NominalToleranceLowerLimit { get; set; }

        /// <summary>
        /// 名目公差の上限を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> NominalToleranceUpperLimit { get; set; }

        /// <summary>
        /// 多段リミット数を取得、設定します。
        /// </summary>
        public ReactiveProperty<int?> MultilimitsNumberOfStages { get; set; }

        /// <summary>
        /// 多段リミット数の設定を取得、設定します。
        /// </summary>
        public ReactiveProperty<enumMultilimitsNumberOfStages> MultilimitsNumberOfStageSet { get; set; }

        /// <summary>
        /// 第1段目リミット値を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> MultilimitsStageLimitL1 { get; set; }

        /// <summary>
        /// 第2段目リミット値を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> MultilimitsStageLimitL2 { get; set; }

        /// <summary>
        /// 第3段目リミット値を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> MultilimitsStageLimitL3 { get; set; }

        /// <summary>
        /// 第4段目リミット値を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> MultilimitsStageLimitL4 { get; set; }

        /// <summary>
        /// 第5段目リミット値を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> MultilimitsStageLimitL5 { get; set; }

        /// <summary>
        /// 第6 段目リミット値を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> MultilimitsStageLimitL6 { get; set; }

        #endregion UseAsComArg

        /// <summary>
        /// 判定上限が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> JudgeMethodUpperLimitValid { get; set; }

        /// <summary>
        /// 判定下限が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> JudgeMethodLowerLimitValid { get; set; }

        /// <summary>
        /// 判定下限、判定上限の関係が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> JudgeMethodLimitRelationValid { get; set; }

        /// <summary>
        /// 名目公差の上限が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> NominalToleranceUpperLimitValid { get; set; }

        /// <summary>
        /// 名目公差の下限が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> NominalToleranceLowerLimitValid { get; set; }

        /// <summary>
        /// 名目公差の名目が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> NominalToleranceNominalValid { get; set; }

        /// <summary>
        /// 名目公差の上限、名目公差の中央、名目公差の下限の関係が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> NominalToleranceLimitRelationValid { get; set; }

        /// <summary>
        /// 多段リミット数が正常どうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsNumberOfStagesValid { get; set; }

        /// <summary>
        /// 第1段目リミット値が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL1Valid { get; set; }

        /// <summary>
        /// 第2段目リミット値が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL2Valid { get; set; }

        /// <summary>
        /// 第3段目リミット値が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL3Valid { get; set; }

        /// <summary>
        /// 第4段目リミット値が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL4Valid { get; set; }

        /// <summary>
        /// 第5段目リミット値が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL5Valid { get; set; }

        /// <summary>
        /// 第6段目リミット値が正常かどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL6Valid { get; set; }

        /// <summary>
        /// 第1段目リミット値 - 第2段目リミット値が正常どうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL1andL2RelationValid { get; set; }

        /// <summary>
        /// 第2段目リミット値 - 第3段目リミット値が正常どうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL2andL3RelationValid { get; set; }

        /// <summary>
        /// 第3段目リミット値 - 第4段目リミット値が正常どうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL3andL4RelationValid { get; set; }

        /// <summary>
        /// 第4段目リミット値 - 第5段目リミット値が正常どうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL4andL5RelationValid { get; set; }

        /// <summary>
        /// 第5段目リミット値 - 第6段目リミット値が正常どうかを示します。
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL5andL6RelationValid { get; set; }

        /// <summary>
        /// 多段リミット数の表示文字列
        /// </summary>
        public Dictionary<enumMultilimitsNumberOfStages, string> MultilimitsNumberOfStagesItemDictionary { get; } = new Dictionary<enumMultilimitsNumberOfStages, string>();

        /// <summary>
        /// LimitValidStatusをクリアする。
        /// </summary>
        public ReactiveCommand ClearLimitValid_Command { get; private set; }

        /// <summary>
        /// Two-way synchronized with the model's OperateFlexChart in the constructor; this class
        /// only relays the flag and never reads it itself.
        /// </summary>
        public ReactiveProperty<bool> OperateFlexChart { get; set; }


        #region UseAsComArg
        /// <summary>
        /// エラーコレクションを取得します。
        /// </summary>
        public ObservableCollection<classLSMMeasurementModel.classErrorsCollectionElement> ErrorsCollection { get; set; }


        /// <summary>
        /// エラーの数を取得、設定します。error<br />
        /// 1回あたりのエラー数を取得、設定します。error
        /// </summary>
        public ReactiveProperty<int> NumberOfErrors { get; set; }

        /// <summary>
        /// 警告の数を取得、設定します。warning<br />
        /// 1回あたりの警告数を取得、設定します。warning
        /// </summary>
        public ReactiveProperty<int> NumberOfWarnings { get; set; }

        /// <summary>
        /// NGの数を取得、設定します。
        /// </summary>
        public ReactiveProperty<int> NumberOfNGs { get; set; }

        /// <summary>
        /// エラーがあるかどうかを示す値を取得、設定します。
        /// </summary>
        public ReactiveProperty<bool> IsError { get; set; }

        /// <summary>
        /// 計測サイクル中かどうかを示す値を取得、設定します。
        /// </summary>
        public ReactiveProperty<bool> IsMeasuring { get; set; }

        /// <summary>
        /// IsMeaduringかつ、実際に計測が行われておらず、ステータスがIdleであるかどうかを示します。
        /// </summary>
        public ReactiveProperty<bool> IsIdleValue { get; set; }

        /// <summary>
        /// ペアかどうかを示す値を取得、設定します。
        /// </summary>
        public ReactiveProperty<bool> IsPair { get; set; }

        /// <summary>
        /// ゼロ八を実行したかどうかを示す値を取得、設定します。
        /// </summary>
        public ReactiveProperty<bool> IsZeroRun { get; set; }
        #endregion UseAsComArg

        #region UseAsComArg

        /// <summary>
        /// 現在のA計測値を取得します。
        /// </summary>
        public ReactiveProperty<string> CurrentAValue { get; set; }

        /// <summary>
        /// 現在のA計測値の表示スタイルを取得します。
        /// </summary>
        public ReactiveProperty<string> CurrentAValueStyle { get; set; }

        /// <summary>
        /// 現在のA計測判定を取得します。
        /// </summary>
        public ReactiveProperty<string> CurrentAJudge { get; set; }

        /// <summary>
        /// A測定判定のOKマークの表示状態を取得します。
        /// </summary>
        public ReactiveProperty<string> AOK_MarkVisibility { get; set; }

        /// <summary>
        /// A測定判定の+NGマークの表示状態を取得します。
        /// </summary>
        public ReactiveProperty<string> APlusNG_MarkVisibility { get; set; }

        /// <summary>
        /// A測定判定の-NGマークの表示状態を取得します。
        /// </summary>
        public ReactiveProperty<string> AMinusNG_MarkVisibility { get; set; }

        /// <summary>
        /// A測定判定のIdleマーク表示を取得します。
        /// </summary>
        public ReactiveProperty<string> AIdle_MarkVisibility { get; set; }

        /// <summary>
        /// ANumberの表示スタイルを取得します。
        /// </summary>
        public ReactiveProperty<string> ANumberStyle { get; set; }

        /// <summary>
        /// A群パラメータセット番号のテキストのスタイルを取得します。
        /// </summary>
        public ReactiveProperty<string> CurrentAParameterSetNoLabelStyle { get; set; }

        /// <summary>
        /// B群パラメータセット番号のテキストのスタイルを取得します。
        /// </summary>
        public ReactiveProperty<string> CurrentBParameterSetNoLabelStyle { get; set; }

        /// <summary>
        /// - title + A01 のテキストのスタイルを取得します。
        /// </summary>
        public ReactiveProperty<string> ItemaTitleTextStyle { get; set; }

        #endregion UseAsComArg

        /// <summary>
        /// 計測履歴項目のコレクションを取得します。
        /// </summary>
        public ObservableCollection<classLSMMeasurementModel.classOnceData> MeasurementHistory { get; set; }

        /// <summary>
        /// 折れ線としてリアルタイムにデータを描画するコレクションを取得します。
        /// </summary>
        public ObservableCollection<classLSMMeasurementModel.classListLine> ListLines { get; set; }

        /// <summary>
        /// 履歴に記録されている測定データの範囲（開始番号）を取得、設定します。
        /// </summary>
        public ReactiveProperty<int> FirstNo { get; set; }

        /// <summary>
        /// 履歴に記録されている測定データの範囲（終了番号）を取得、設定します。
        /// </summary>
        public ReactiveProperty<int> LastNo { get; set; }

        /// <summary>
        /// 今回の蓄積データでの最小値を取得、設定します。
        /// </summary>
        public ReactiveProperty<double> AMin { get; set; }

        /// <summary>
        /// 今回の蓄積データでの最大値を取得、設定します。
        /// </summary>
        public ReactiveProperty<double> AMax { get; set; }


        /// <summary>
        /// コマンド: 1回測定実行
        /// </summary>
        public ReactiveCommand MeasureOnce_Command { get; private set; }

        /// <summary>
        /// コマンド: 連続測定実行
        /// </summary>
        public ReactiveCommand MeasureContinuously_Command { get; private set; }

        /// <summary>
        /// コマンド: 測定停止
        /// </summary>
        public ReactiveCommand StopMeasurement_Command { get; private set; }

        /// <summary>
        /// コマンド:測定履歴削除
        /// </summary>
        public ReactiveCommand ClearMeasurementHistory_Command { get; private set; }

        /// <summary>
        /// 統計データの計測数を取得、設定します。
        /// </summary>
        public ReactiveProperty<int> StatisticsDataCount { get; set; }

        /// <summary>
        /// 統計データの取得を行うコマンドです。
        /// </summary>
        public ReactiveCommand GetStatisticsData_Command { get; private set; }

        /// <summary>
        /// 統計データのクリアを実行する命令です。
        /// </summary>
        public ReactiveCommand ClearStatisticsData_Command { get; private set; }

        /// <summary>
        /// 測定履歴が存在するかどうかを取得、設定します。
        /// </summary>
        public ReactiveProperty<bool> HistoryExists { get; set; }

        /// <summary>
        /// 測定履歴の保存を行うコマンドです。
        /// </summary>
        public ReactiveCommand SaveHistory_Command { get; private set; }

        #region 計算対象項目指定関連

        /// <summary>
        /// 計算対象項目リストを、取得、設定します。
        /// </summary>
        public ReactiveProperty<List<classCalculationModel.MeasurementLSMItem>> TagertMeasurementItems { get; set; }

        /// <summary>
        /// 計算対象項目リストを作成します。
        /// </summary>
        public ReactiveCommand MakeTagertMeasurementItems_Command { get; private set; }

        /// <summary>
        /// 計算式入力の設定のうち、計算対象項目リストをクリアします。
        /// </summary>
        public ReactiveCommand ClearTagertMeasurementItems_Command { get; private set; }

        /// <summary>
        /// ゼロ八を調べる。
        /// </summary>
        public ReactiveCommand CheckCalcArgumentsZeroRun_Command { get; private set; }

        /// <summary>
        /// 引数に指定したLSM本体の計測情報にもとづき、ゼロ八されているかどうかを調べ計算対象LSMゼロ八情報リストを更新する。
        /// </summary>
        public ReactiveCommand UpdateCalcTargetLSMsZerorunList_Command { get; private set; }

        /// <summary>
        /// ゼロ八を調べ計算引数リストを更新する。
        /// </summary>
        public ReactiveCommand UpdateCalcArguments_Command { get; private set; }

        /// <summary>
        /// Bound in the constructor to the model's UnSelecteCalcTargetLSMsList. That is the same
        /// method the FunctionID subscription calls on every function ID change, so this command
        /// and a function change unselect the plain target list in the same way.
        /// </summary>
        public ReactiveCommand UnSelectTagertMeasurementItems_Command { get; private set; }


        /// <summary>
        /// ゼロ八、リセット相当の値Current　Valueから該当する計測項目があるか検索、計算対象項目リストを取得、設定します。
        /// </summary>
        public ReactiveProperty<List<classCalculationModel.MeasurementLSMItem>> TargetMeasurementItemsCurrent { get; set; }
        /// <summary>
        /// ゼロ八、リセット相当の値Current　Valueから該当する計測項目があるか検索、
        /// 計算対象項目リストを作成します。
        /// </summary>
        public ReactiveCommand MakeTagertMeasurementItemsCurrent_Command { get; private set; }

        /// <summary>
        /// 計算式入力の設定のうち、計算対象項目リストをクリアします。
        /// </summary>
        public ReactiveCommand ClearTagertMeasurementItemsCurrent_Command { get; private set; }

        /// <summary>
        /// Counterpart of UnSelectTagertMeasurementItems_Command for the list built from current
        /// values; it calls UnSelecteCalcTargetCurrentLSMsList, and unlike the plain list it is not
        /// triggered by FunctionID changes.
        /// </summary>
        public ReactiveCommand UnSelectTagertMeasurementItemsCurrent_Command { get; private set; }

        #endregion

        #region UseAsComArg


        /// <summary>
        /// 長さ単位を取得、設定します。
        /// </summary>
        public ReactiveProperty<enumLengthUnit> LengthUnit { get; set; }


        /// <summary>
        /// CALが失敗したかどうかを示す値を取得、設定します。
        /// </summary>
        public ReactiveProperty<bool> CalibrationTimeout { get; set; }

        /// <summary>
        /// CAL済みかどうかを示す値を取得、設定します。
        /// </summary>
        public ReactiveProperty<bool> IsCalibrated { get; set; }

        /// <summary>
        /// ハイキャル値を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> HighCal { get; set; }

        /// <summary>
        /// ローキャル値を取得、設定します。
        /// </summary>
        public ReactiveProperty<decimal?> LowCal { get; set; }


        /// <summary>
        /// CALをクリアする
        /// </summary>
        public ReactiveCommand ClearCAL_Command { get; private set; }

        /// <summary>
        /// P1ゼロ点指示およびフルスケールスパン値送信中の処理を実行する。
        /// </summary>
        /// <returns></returns>
        public async Task P1CAL_ClearAndHighCAL_Command_Execute()
        {
            // Awaiting the model send lets any exception it throws surface in the returned Task.
            // No state is kept here around the send, so a caller must await this method to know
            // the send has finished.
            await TheCalculationModel.Send_P1CAL_ClearAndHighCAL();
        }

        /// <summary>
        /// P2CALのステップ1（クリアおよびハイキャル）の送信中の処理を実行する。
        /// </summary>
        /// <returns></returns>
        public async Task P2CAL_Step1_ClearAndHighCAL_Command_Execute()
        {
            // Step 1 of the two-step P2 calibration. Nothing in this class records which step has
            // run, so calling step 1 before step 2 is left to the caller.
            await TheCalculationModel.Send_P2CAL_Step1_ClearAndHighCAL();
        }

        /// <summary>
        /// P2CALのステップ2（ローキャル）の送信中の処理を実行する。
        /// </summary>
        /// <returns></returns>
        public async Task P2CAL_Step2_LowCAL_Command_Execute()
        {
            // Step 2 of the P2 calibration, awaited like step 1. HighCal, LowCal and their Valid
            // flags are synchronized from the model, so any values the model stores during either
            // step reach the view through those bindings.
            await TheCalculationModel.Send_P2CAL_Step2_LowCAL();
        }

        /// <summary>
        /// ハイキャルが正常かどうかを示す値
        /// </summary>
        public ReactiveProperty<bool> HighCalValid { get; set; }

        /// <summary>
        /// ローキャルが正常かどうかを示す値
        /// </summary>
        public ReactiveProperty<bool> LowCalValid { get; set; }


        #endregion UseAsComArg

        #region UseAsComArg


        /// <summary>
        /// プリセットモードがタイムアウトしたかどうかを示す値を取得、設定します。
        /// </summary>
        public ReactiveProperty<bool> PresetTimeout { get; set; }

        /// <summary>
        /// 現状取得の方向出力を取得、設定します。
        /// </summary>
        public ReactiveProperty<enumPresetDirection> PresetDirection { get; set; }


        /// <summary>
        /// プリセットモードが有効かどうかを示す値
        /// </summary>
        public ReactiveProperty<bool> PresetIsEnabled { get; set; }


        /// <summary>
        /// 仕上がり寸法
        /// </summary>
        public ReactiveProperty<decimal> PresetValue { get; set; }

        /// <summary>
        /// クラスインスタンス
        /// </summary>
        public ReactiveProperty<classPresetSettings> PresetSettings { get; set; }

        /// <summary>
        /// プリセットモードをOFFにするためのコマンドを取得します。
        /// </summary>
        public ReactiveCommand PresetOff_Command { get; private set; }

        /// <summary>
        /// プリセットモードをONにするためのコマンドを実行する。
        /// </summary>
        /// <returns></returns>
        public async Task PresetOn_Command_Execute()
        {
            // Preset on is an awaitable method, whereas preset off is PresetOff_Command, whose
            // handler calls Send_PresetOff without awaiting; PresetIsEnabled and PresetTimeout are
            // read from the model rather than set here.
            await TheCalculationModel.Send_PresetOn();
        }

        /// <summary>
        /// オフセットが有効かどうかを示す値
        /// </summary>
        public ReactiveProperty<bool> OffsetIsEnabled { get; set; }


        /// <summary>
        /// オフセット用値
        /// </summary>
        public ReactiveProperty<decimal> OffsetValue { get; set; }

        /// <summary>
        /// クラスインスタンス
        /// </summary>
        public ReactiveProperty<classOffsetSettings> OffsetSettings { get; set; }

        /// <summary>
        /// オフセットをOFFにするためのコマンド
        /// </summary>
        public ReactiveCommand OffsetOff_Command { get; private set; }

        /// <summary>
        /// オフセットをONにするためのコマンド
        /// </summary>
        public ReactiveCommand OffsetOn_Command { get; private set; }

        /// <summary>
        /// プリセット出力データが正常かどうかを示す値
        /// </summary>
        public ReactiveProperty<bool> PresetValueValid { get; set; }

        /// <summary>
        /// オフセットデータが正常かどうかを示す値
        /// </summary>
        public ReactiveProperty<bool> OffsetValueValid { get; set; }
        #endregion UseAsComArg



        /// <summary>
        /// コンストラクタ
        /// </summary>
        public classCalculationVM(classCalculationModel CalculationModel)
        {
            // The model is stored first because every binding below reads from it. A
            // ReactiveProperty replays its current value to a new subscriber, so the FunctionID
            // subscription further down already calls UnSelecteCalcTargetLSMsList once during
            // construction, not only on later changes.
            this.TheCalculationModel = CalculationModel;
            // Gives the model a back-reference to this view model before any binding exists;
            // building a second view model on the same model instance would replace this
            // reference.
            TheCalculationModel.TheViewModel = this;

            #region UseAsComArg


            // モデルから引き継ぐプロパティ


            // 有効かどうか
            this.Enabled = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.Enabled);

            // 計算式ラベル
            this.CalcLabel = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.CalcLabel);


            // 関数ID
            this.FunctionID = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.FunctionID);


            // 関数IDが更新されたら、計算対象項目の選択を解除する
            FunctionID.Subscribe(_ => TheCalculationModel.UnSelecteCalcTargetLSMsList());


            // 引数
            this.Arguments = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.Arguments);

            // 判定方法
            this.JudgeMethod = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethod);

            // 判定下限
            this.JudgeMethodLowerLimit = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethodLowerLimit);

            // 判定上限
            this.JudgeMethodUpperLimit = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethodUpperLimit);

            // 名目公差の名目
            this.NominalToleranceNominal = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceNominal);

            // 名目公差の下限
            this.NominalToleranceLowerLimit = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceLowerLimit);

            // 名目公差の上限
            this.NominalToleranceUpperLimit = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceUpperLimit);

            // 多段リミットの数
            this.MultilimitsNumberOfStages = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsNumberOfStages);

            // 多段リミットの数の設定
            this.MultilimitsNumberOfStageSet = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsNumberOfStageSet);

            // 多段リミット第1段目リミット値
            this.MultilimitsStageLimitL1 = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL1);

            // 多段リミット第2段目リミット値
            this.MultilimitsStageLimitL2 = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL2);

            // 多段リミット第3段目リミット値
            this.MultilimitsStageLimitL3 = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL3);

            // 多段リミット第4段目リミット値
            this.MultilimitsStageLimitL4 = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL4);

            // 多段リミット第5段目リミット値
            this.MultilimitsStageLimitL5 = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL5);

            // 多段リミット第6段目リミット値
            this.MultilimitsStageLimitL6 = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL6);


            // The validation flags are only mirrored: the model computes them and the sync pushes
            // them to the view. Because the sync is two-way, a write from the view side would also
            // change the model's flag.
            this.JudgeMethodUpperLimitValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethodUpperLimitValid);
            this.JudgeMethodLowerLimitValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethodLowerLimitValid);
            this.JudgeMethodLimitRelationValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethodLimitRelationValid);
            this.NominalToleranceUpperLimitValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceUpperLimitValid);
            this.NominalToleranceLowerLimitValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceLowerLimitValid);
            this.NominalToleranceNominalValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceNominalValid);
            this.NominalToleranceLimitRelationValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceLimitRelationValid);
            // The stage-count flag is kept separate from the six per-stage flags that follow,
            // which mirror MultilimitsStageLimitL1 through L6 one by one.
            this.MultilimitsNumberOfStagesValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsNumberOfStagesValid);
            this.MultilimitsStageLimitL1Valid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL1Valid);
            this.MultilimitsStageLimitL2Valid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL2Valid);
            this.MultilimitsStageLimitL3Valid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL3Valid);
            this.MultilimitsStageLimitL4Valid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL4Valid);
            this.MultilimitsStageLimitL5Valid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL5Valid);
            this.MultilimitsStageLimitL6Valid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL6Valid);
            // Five relation flags cover neighbouring stages L1–L2 through L5–L6, so six stage
            // values give five pairwise checks, each mirrored from the model.
            this.MultilimitsStageLimitL1andL2RelationValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL1andL2RelationValid);
            this.MultilimitsStageLimitL2andL3RelationValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL2andL3RelationValid);
            this.MultilimitsStageLimitL3andL4RelationValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL3andL4RelationValid);
            this.MultilimitsStageLimitL4andL5RelationValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL4andL5RelationValid);
            this.MultilimitsStageLimitL5andL6RelationValid = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL5andL6RelationValid);

            // Display texts for the stage-count selector, keyed by enumMultilimitsNumberOfStages.
            // Add throws on a duplicate key; that cannot happen here, because the dictionary is
            // created empty per instance and is filled only in this constructor.
            this.MultilimitsNumberOfStagesItemDictionary.Add(enumMultilimitsNumberOfStages.N3, "3");
            this.MultilimitsNumberOfStagesItemDictionary.Add(enumMultilimitsNumberOfStages.N4, "4");
            this.MultilimitsNumberOfStagesItemDictionary.Add(enumMultilimitsNumberOfStages.N5, "5");
            this.MultilimitsNumberOfStagesItemDictionary.Add(enumMultilimitsNumberOfStages.N6, "6");
            // N7 gets the text "7*" where N3 to N6 get plain digits. Only these five keys are
            // present, so a lookup for any other enum value finds nothing.
            this.MultilimitsNumberOfStagesItemDictionary.Add(enumMultilimitsNumberOfStages.N7, "7*");

            // リミット値の検証状態をクリアするコマンド
            ClearLimitValid_Command = new ReactiveCommand();
            // A ReactiveCommand created without a source observable can always execute. After
            // ClearLimitValidStatus runs, any flags the model resets reach the view through the
            // synchronized Valid properties above.
            ClearLimitValid_Command.Subscribe(() =>
            {
                this.TheCalculationModel.ClearLimitValidStatus();
            });


            #endregion UseAsComArg


            // モデルから引き継ぐプロパティ


            #region UseAsComArg


            // エラーコレクション
            this.ErrorsCollection = this.TheCalculationModel.ErrorsCollection;


            // エラーの数
            this.NumberOfErrors = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.NumberOfErrors);

            // 警告の数
            this.NumberOfWarnings = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.NumberOfWarnings);

            // NGの数
            this.NumberOfNGs = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.NumberOfNGs);

            // エラーがあるかどうか
            this.IsError = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.IsError);

            // 計測サイクル中かどうか
            this.IsMeasuring = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.IsMeasuring);

            // IsMeasuringかつ実際に計測が行われていないかどうか
            this.IsIdleValue = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.IsIdleValue);


            // ペアかどうか
            this.IsPair = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.IsPair);

            // ゼロ八を実行したかどうかを示す
            this.IsZeroRun = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.IsZeroRun);

            // A現在値
            this.CurrentAValue = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.CurrentAValue);

            // A現在値の判定
            this.CurrentAJudge = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.CurrentAJudge);


            // A現在値のOK_MarkVisibility
            this.AOK_MarkVisibility = CurrentAJudge.Select(x => OK_MarkVisibilityString(x, "OK"))
                .ToReactiveProperty();

            // A現在値の+NG_MarkVisibility
            this.APlusNG_MarkVisibility = CurrentAJudge.Select(x => OK_MarkVisibilityString(x, "+NG"))
                .ToReactiveProperty();

            // A現在値の-NG_MarkVisibility
            this.AMinusNG_MarkVisibility = CurrentAJudge.Select(x => OK_MarkVisibilityString(x, "-NG"))
                .ToReactiveProperty();

            // A現在値の_MarkVisibility
            this.AIdle_MarkVisibility = IsIdleValue.Select(x => x ? "Visible" : "Hidden")
                .ToReactiveProperty();

            // A現在値の判定のTextStyle
            this.CurrentAValueStyle = IsIdleValue.CombineLatest(CurrentAJudge, (IIV, CJ) => CurrentAValueString(IIV, CJ))
                .ToReactiveProperty();


            // Uses the same two inputs as CurrentAValueStyle but maps them to the
            // ItemaResultDoubleLabel style family. CombineLatest recomputes whenever either input
            // changes, once both have produced a value; both are ReactiveProperty objects that
            // replay on subscribe, so a style is available right away.
            this.CurrentAParameterSetNoLabelStyle = IsIdleValue.CombineLatest(CurrentAJudge, (IIV, CJ) => ParameterSetNoLabelString(IIV, CJ))
                .ToReactiveProperty();

            // A third style derived from the same pair, this time the ItemaTitleText family. The
            // title, the value and the set-number labels therefore switch between idle, OK and NG
            // styles together.
            this.ItemaTitleTextStyle = IsIdleValue.CombineLatest(CurrentAJudge, (IIV, CJ) => ItemaTitleTextString(IIV, CJ))
    .ToReactiveProperty();



            #endregion UseAsComArg

            // モデルから引き継ぐプロパティ


            #region UseAsComArg



            //計測履歴項目のコレクション
            this.MeasurementHistory = TheCalculationModel.MeasurementHistory;

            // 折れ線データのリスト
            this.ListLines = TheCalculationModel.ListLines;



            // 履歴データの開始番号
            this.FirstNo = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.FirstNo);

            // 履歴データの終了番号
            this.LastNo = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.LastNo);

            // 今回の蓄積データでの最小値
            this.AMin = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.AMin);

            // 今回の蓄積データでの最大値
            this.AMax = this.TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.AMax);

            // FlexChartを操作するかどうか
            this.OperateFlexChart = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.OperateFlexChart);

            // 測定実行
            this.MeasureOnce_Command = new ReactiveCommand();
            // No CanExecute source is attached, so this command stays executable whether or not
            // IsMeasuring is true; it only forwards to the model's MeasureOnce.
            this.MeasureOnce_Command.Subscribe(() =>
            {
                this.TheCalculationModel.MeasureOnce();
            });


            // 連続測定実行
            this.MeasureContinuously_Command = new ReactiveCommand();
            // Starts continuous measurement through the model. Like the single-shot command it is
            // executable regardless of IsMeasuring, and StopMeasurement_Command is the counterpart
            // that calls StopMeasurement.
            this.MeasureContinuously_Command.Subscribe(() =>
            {
                this.TheCalculationModel.MeasureContinuously();
            });

            // 測定停止
            this.StopMeasurement_Command = new ReactiveCommand();
            // Always executable, like the start commands; it forwards directly to the model's
            // StopMeasurement.
            this.StopMeasurement_Command.Subscribe(() =>
            {
                this.TheCalculationModel.StopMeasurement();
            });

            // 測定履歴削除
            this.ClearMeasurementHistory_Command = new ReactiveCommand();
            // Clears only the measurement history and asks nothing. The statistics-clear command
            // below asks first and then clears history and statistics together.
            this.ClearMeasurementHistory_Command.Subscribe(() =>
            {
                this.TheCalculationModel.ClearMeasurementHistory();
            });


            // 統計データの計測数
            this.StatisticsDataCount = TheCalculationModel.StatisticsDataCount;

            // 統計データの取得
            this.GetStatisticsData_Command = this.StatisticsDataCount.Select(x => x > 0).ToReactiveCommand();
            // StatisticsDataCount is the model's own property object, shared by reference rather
            // than synchronized, and CanExecute is true only while the count is above zero. For
            // example, a count of 0 disables both statistics commands and 3 enables them.
            this.GetStatisticsData_Command.Subscribe(() =>
            {
                this.TheCalculationModel.GetStatisticsData();
            });


            // 統計データのクリア（確認のメッセージボックスを表示する）
            this.ClearStatisticsData_Command = this.StatisticsDataCount.Select(x => x > 0).ToReactiveCommand();
            // Same CanExecute rule as the statistics fetch. The handler shows a modal Yes/No
            // dialog and changes nothing unless the user confirms.
            this.ClearStatisticsData_Command.Subscribe(() =>
            {

                #region メッセージボックス表示
                // FindResource throws when a key is missing from the application resources, and
                // the cast needs each resource to be a string, so these keys must exist for the
                // dialog to open.
                string Temp0 = (string)Application.Current.FindResource("CRDKS_Confirmation");
                // The message is two resource strings joined with a newline, so it is shown on two
                // lines.
                string Temp1 = (string)Application.Current.FindResource("CRDKS_ClearMeasuredValueMsg1") + "\n" + (string)Application.Current.FindResource("CRDKS_ClearMeasuredValueMsg2");
                // The button captions also come from resources and are passed after the title and
                // the message.
                string Temp2 = (string)Application.Current.FindResource("CRDKS_YES");
                string Temp3 = (string)Application.Current.FindResource("CRDKS_NO");

                View.MessageDlgNoneIcon dlg = new View.MessageDlgNoneIcon(Temp0, Temp1, Temp2, Temp3, true);

                // If the main window is not a MainWindow, the as-cast gives null and the dialog
                // gets no owner.
                MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                dlg.Owner = mainWindow;

                // Clearing happens only when the dialog reports true; any other result leaves both
                // history and statistics untouched.
                if ((bool)dlg.ShowDialog())
                {
                    // History is cleared before statistics, using the same ClearMeasurementHistory
                    // call that ClearMeasurementHistory_Command makes without confirmation.
                    this.TheCalculationModel.ClearMeasurementHistory();
                    this.TheCalculationModel.ClearStatisticsData();
                }
                #endregion

            });

            // 履歴が存在するかどうか
            this.HistoryExists = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.HistoryExists);


            // 履歴の保存は、統計データの取得の有無に依存せず使用できる。
            // 履歴が存在する場合のみ実行可能。
            // IObservable<bool>が引数
            this.SaveHistory_Command = this.HistoryExists.ToReactiveCommand();
            // CanExecute follows HistoryExists, so saving is possible only while the model reports
            // a history, independent of the statistics count. The handler is the private method
            // below, passed as a method group.
            this.SaveHistory_Command.Subscribe(SaveHistory_Command_Handler);





            // 計算対象項目リスト
            this.TagertMeasurementItems = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.TagertMeasurementItems);


            // 計算対象項目リストの作成
            this.MakeTagertMeasurementItems_Command = new ReactiveCommand();
            // Always executable. Whatever list the model assigns to its TagertMeasurementItems
            // reaches the view through the synchronized property above.
            this.MakeTagertMeasurementItems_Command.Subscribe(() =>
            {
                this.TheCalculationModel.MakeCalcTargetLSMsList();
            });

            // 計算対象項目リストのクリア
            this.ClearTagertMeasurementItems_Command = new ReactiveCommand();
            // Clears the plain target list only; the Current variant further down has its own
            // clear command, so the two lists are cleared independently.
            this.ClearTagertMeasurementItems_Command.Subscribe(() =>
            {
                this.TheCalculationModel.ClearCalcTargetLSMsList();
            });




            // ゼロ八を調べる。
            this.CheckCalcArgumentsZeroRun_Command = new ReactiveCommand();
            // Forwards to the model's CheckCalcArgumentsZeroRun. The two commands that follow call
            // separate model methods that update the LSM ZeroRun list and the argument list, so
            // each of the three steps can be run on its own.
            this.CheckCalcArgumentsZeroRun_Command.Subscribe(() =>
            {
                this.TheCalculationModel.CheckCalcArgumentsZeroRun();
            });

            // ゼロ八を調べ計算対象LSMゼロ八情報リストを更新する。
            this.UpdateCalcTargetLSMsZerorunList_Command = new ReactiveCommand();
            // Forwards to UpdateCalcTargetLSMsZerorunList; this command passes no argument, so any
            // LSM measurement data the method uses comes from the model's own state.
            this.UpdateCalcTargetLSMsZerorunList_Command.Subscribe(() =>
            {
                this.TheCalculationModel.UpdateCalcTargetLSMsZerorunList();
            });


            // ゼロ八を調べ計算引数リストを更新する。
            this.UpdateCalcArguments_Command = new ReactiveCommand();
            // Forwards to the model's UpdateCalcArgumentsList. Arguments is synchronized with the
            // model, so an updated argument list reaches the view if the model assigns it to
            // Arguments.
            this.UpdateCalcArguments_Command.Subscribe(() =>
            {
                this.TheCalculationModel.UpdateCalcArgumentsList();
            });

            // 計算対象項目の選択解除
            this.UnSelectTagertMeasurementItems_Command = new ReactiveCommand();
            // Same model call as the FunctionID subscription, so a manual unselect and a function
            // change have the same effect on the plain list.
            this.UnSelectTagertMeasurementItems_Command.Subscribe(() =>
            {
                this.TheCalculationModel.UnSelecteCalcTargetLSMsList();
            });



            // ゼロ八、リセット相当の値Current　Valueから該当する計測項目があるか検索、計算対象項目リスト
            this.TargetMeasurementItemsCurrent = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.TargetMeasurementItemsCurrent);


            // ゼロ八、リセット相当の値Current　Valueから該当する計測項目があるか検索、
            // 計算対象項目リストの作成
            this.MakeTagertMeasurementItemsCurrent_Command = new ReactiveCommand();
            // Builds the list from current values through the model. The model's
            // TargetMeasurementItemsCurrent is the synchronized counterpart, kept apart from
            // TagertMeasurementItems.
            this.MakeTagertMeasurementItemsCurrent_Command.Subscribe(() =>
            {
                this.TheCalculationModel.MakeCalcTargetCurrentLSMsList();
            });


            // 計算対象項目リストのクリア
            this.ClearTagertMeasurementItemsCurrent_Command = new ReactiveCommand();
            // Clears only the Current-based list and leaves TagertMeasurementItems alone.
            this.ClearTagertMeasurementItemsCurrent_Command.Subscribe(() =>
            {
                this.TheCalculationModel.ClearCalcTargetCurrentLSMsList();
            });


            // 計算対象項目の選択解除
            this.UnSelectTagertMeasurementItemsCurrent_Command = new ReactiveCommand();
            // Unselects items in the Current-based list through
            // UnSelecteCalcTargetCurrentLSMsList.
            this.UnSelectTagertMeasurementItemsCurrent_Command.Subscribe(() =>
            {
                this.TheCalculationModel.UnSelecteCalcTargetCurrentLSMsList();
            });

            #endregion UseAsComArg





            #region UseAsComArg
            // 長さ単位
            this.LengthUnit = new ReactiveProperty<enumLengthUnit>(CommonSettingViewModel.Instance.CommonUnit.Value);

            // LengthUnit is a one-way copy of the shared setting. It starts with the current
            // CommonUnit value and is overwritten on each change, while nothing here writes
            // LengthUnit back to CommonSettingViewModel.
            CommonSettingViewModel.Instance.CommonUnit
                .Subscribe(cu => this.LengthUnit.Value = cu);



            // CALが失敗したかどうか
            this.CalibrationTimeout = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.CalibrationTimeout);


            // CAL済みかどうか
            this.IsCalibrated = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.IsCalibrated);

            // ハイキャル
            this.HighCal = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.HighCal);

            // ローキャル
            this.LowCal = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.LowCal);


            // CALのクリア
            this.ClearCAL_Command = new ReactiveCommand();
            // Clearing calibration is a synchronous command, unlike the P1 and P2 calibration
            // methods above, which return Tasks for the caller to await.
            this.ClearCAL_Command.Subscribe(() =>
            {
                this.TheCalculationModel.Send_ClearCAL();
            });



            // ハイキャルの検証結果
            this.HighCalValid = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.HighCalValid);

            // ローキャルの検証結果
            this.LowCalValid = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.LowCalValid);

            #endregion UseAsComArg




            #region UseAsComArg


            // プリセットモードがタイムアウト
            this.PresetTimeout = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.PresetTimeout);

            // 現状取得の方向出力
            this.PresetDirection = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.PresetDirection);


            // プリセットモードが有効かどうか
            this.PresetIsEnabled = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.PresetIsEnabled);

            // 仕上がり寸法
            this.PresetValue = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.PresetValue);

            // クラスインスタンス
            this.PresetSettings = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.PresetSettings);


            // プリセットモードをOFF
            this.PresetOff_Command = new ReactiveCommand();
            // Preset off goes through a command, while preset on is the awaitable
            // PresetOn_Command_Execute; PresetValue and PresetSettings are edited through their
            // synchronized properties, not passed to this command.
            this.PresetOff_Command.Subscribe(() =>
            {
                this.TheCalculationModel.Send_PresetOff();
            });


            // オフセットが有効かどうか
            this.OffsetIsEnabled = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.OffsetIsEnabled);


            // オフセット用値
            this.OffsetValue = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.OffsetValue);

            // クラスインスタンス
            this.OffsetSettings = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.OffsetSettings);


            // オフセットをOFF
            this.OffsetOff_Command = new ReactiveCommand();
            // Offset off and on are both plain commands that forward to the model. OffsetIsEnabled
            // is synchronized from the model and is not set here.
            this.OffsetOff_Command.Subscribe(() =>
            {
                this.TheCalculationModel.Send_OffsetOff();
            });

            // オフセットをON
            this.OffsetOn_Command = new ReactiveCommand();
            // OffsetValue and OffsetSettings are not passed as arguments. Any values the model
            // sends with the on request are those already written through the synchronized
            // properties.
            this.OffsetOn_Command.Subscribe(() =>
            {
                this.TheCalculationModel.Send_OffsetOn();
            });

            // プリセット出力データの検証結果
            this.PresetValueValid = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.PresetValueValid);

            // オフセットデータの検証結果
            this.OffsetValueValid = TheCalculationModel.ToReactivePropertyAsSynchronized(x => x.OffsetValueValid);

            #endregion UseAsComArg

        }



        /// <summary>
        /// 測定履歴をCSVファイルに保存する。
        /// 保存に失敗した場合はエラーメッセージを表示する。
        /// </summary>
        private void SaveHistory_Command_Handler()
        {

            // Create a File Save Dialog
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            // SaveFileDialog needs the filter in its description|pattern form, otherwise setting
            // Filter throws ArgumentException, so the CRDKS_CSVFileFilter resource must follow
            // that format.
            sfd.Filter = (string)Application.Current.FindResource("CRDKS_CSVFileFilter");

            // Show the Dialog
            bool? sdr = sfd.ShowDialog();

            // ShowDialog returns a nullable bool; a cancelled or closed dialog skips saving, and
            // only an explicit true goes on to save to the chosen FileName.
            if (sdr.HasValue && sdr.Value == true)
            {
                // ファイルの保存
                var hswd = TheCalculationModel.SaveHistoryCSV(sfd.FileName);

                // ファイルの保存に失敗した場合
                if (hswd == false)
                {
                    #region メッセージボックス表示
                    // Error texts come from resources in the same way as the confirmation dialog
                    // in the constructor, with the two message parts joined by a newline.
                    string Temp0 = (string)Application.Current.FindResource("CRDKS_Error");
                    string Temp1 = (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg1") + "\n" + (string)Application.Current.FindResource("CRDKS_ErrorSaveFileMsg2");
                    string Temp2 = (string)Application.Current.FindResource("CRDKS_OK");
                    bool IconEnabled = false;     // エラーマーク、警告マーク、情報マークを表示・非表示する時は true
                    // Arguments follow the same order as the MessageDlgNoneIcon call in the
                    // constructor, with an empty fourth text and IconEnabled passed as false.
                    View.MessageDlgError dlg = new View.MessageDlgError(Temp0, Temp1, Temp2, "", IconEnabled);

                    MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                    // Same owner rule as the confirmation dialog: the owner is null if the main
                    // window is not a MainWindow.
                    dlg.Owner = mainWindow;

                    // The result is ignored, since the dialog only reports the failure; the save
                    // is not retried, and the user must run the command again.
                    dlg.ShowDialog();

                    #endregion
                }
            }
        }


        /// <summary>
        /// マークの表示を"Visible" 、"Hidden"で返す。
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <returns></returns>
        static internal string OK_MarkVisibilityString(string X, string Y)
        {
            // Exact, case-sensitive comparison, so the three OK and NG marks never show together.
            // A judge of "+NG" makes only APlusNG visible, "-NG" only AMinusNG, and a judge such
            // as "ok" or null makes none visible.
            if (X == Y)
            {
                return "Visible";
            }
            // Y is always a literal from the constructor, so a null or empty X always returns
            // Hidden.
            return "Hidden";
        }



        /// <summary>
        /// A現在値の判定のTextStyleの表示を返す。
        /// </summary>
        /// <param name="IsIdleValue"></param>
        /// <param name="Judge"></param>
        /// <returns></returns>
        static internal string CurrentAValueString(bool IsIdleValue, string Judge)
        {
            // Idle is tested first, so while IsIdleValue is true the judge string is never read.
            // With IsIdleValue false, Judge must not be null, because Contains is called on it.
            if (IsIdleValue) return "ItemaResultLabelNone";
            // OK is tested before NG, so a judge containing both gets the OK style. Contains is a
            // substring test: "OK" matches here, while "+NG" and "-NG" fall through to the NG
            // check.
            if (Judge.Contains("OK")) return "ItemaResultLabelOk";
            // Example: IsIdleValue false and "-NG" skip the first two tests and return
            // ItemaResultLabelNg.
            if (Judge.Contains("NG")) return "ItemaResultLabelNg";
            // Any other text, such as an empty judge, gets the neutral ItemaResultLabel style.
            return "ItemaResultLabel";
        }





        // A群パラメータセット番号のテキストのスタイル
        /// <summary>
        /// ParameterSetNoLabelの表示を返す。
        /// </summary>
        /// <param name="IsIdleValue"></param>
        /// <param name="Judge"></param>
        /// <returns></returns>
        static internal string ParameterSetNoLabelString(bool IsIdleValue, string Judge)
        {
            // Same decision order as CurrentAValueString, idle then OK then NG, but returning the
            // ItemaResultDoubleLabel keys. If the order changes in one helper, the three derived
            // styles stop agreeing.
            if (IsIdleValue) return "ItemaResultDoubleLabelNone";
            // Substring test as above: a judge of "OK" returns ItemaResultDoubleLabelOk.
            if (Judge.Contains("OK")) return "ItemaResultDoubleLabelOk";
            if (Judge.Contains("NG")) return "ItemaResultDoubleLabelNg";
            // Example: IsIdleValue false with an empty judge returns ItemaResultDoubleLabel.
            return "ItemaResultDoubleLabel";
        }



        /// <summary>
        /// TextStyleItemaTitleの表示を返す。
        /// </summary>
        /// <param name="IsIdleValue"></param>
        /// <param name="Judge"></param>
        /// <returns></returns>
        static internal string ItemaTitleTextString(bool IsIdleValue, string Judge)
        {
            // Title variant of the same rule. For IsIdleValue true and a judge of "OK", the idle
            // test wins and ItemaTitleTextNone is returned.
            if (IsIdleValue) return "ItemaTitleTextNone";
            if (Judge.Contains("OK")) return "ItemaTitleTextOk";
            if (Judge.Contains("NG")) return "ItemaTitleTextNg";
            // Reached only when the judge contains neither "OK" nor "NG", and the view is not
            // idle.
            return "ItemaTitleText";
        }



    }



}
