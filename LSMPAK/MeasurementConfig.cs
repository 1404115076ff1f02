using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ComLib;
using static ComLib.ParameterSetModel;
using LSMPAK.Model;

namespace LSMPAK
{
    #region 測定値用システム設定
    /// <summary>
    /// 測定値用システム設定
    /// </summary>
	[XmlRoot("measurement-config")]
	public class MeasurementConfig
	{
        /// <summary>
        /// LSMPAK
        /// </summary>
        [XmlElement("system-name")]
        public string SystemName
        {
            // The XmlRoot and XmlElement names form the measurement file format, and renaming one
            // makes saved values of that property read back as defaults.
            get;set;
        }
        /// <summary>
        /// システムバージョン
        /// </summary>
        [XmlElement("version")]
        public string Version
        {
            get;
            set;
        }
        /// <summary>
        /// チャンネル数
        /// </summary>
        [XmlElement("lsmdevicecount")]
		public string LSMDeviceCount
        {
            // The channel count is text and is not tied to ParametersetInfos.Count, so nothing
            // here keeps them in step.
            get;
            set;
        }
        /// <summary>
        /// 透過動作
        /// </summary>
        [XmlElement("transparentwork")]
        public bool TransparentWork
        {
            get;
            set;
        }
        /// <summary>
        /// 規格方式
        /// </summary>
        [XmlElement("specificationmethod")]
        public enumSpecificationMethod SpecificationMethod
        {
            get;
            set;
        }
        /// <summary>
        /// スーパーファイン
        /// </summary>
        [XmlElement("ultrafine")]
        public bool UltraFine
        {
            get;
            set;
        }
        /// <summary>
        /// 2アイテム
        /// </summary>
        [XmlElement("twoitems")]
        public bool TwoItems
        {
            get;
            set;
        }
        /// <summary>
        /// 検出方法
        /// </summary>
        [XmlElement("detectionmethod")]
        public enumDetectionMethod DetectionMethod
        {
            get;
            set;
        }
        /// <summary>
        /// スキャン回数
        /// </summary>
        [XmlElement("numberofscans")]
        public enumNumberOfScans NumberOfScans
        {
            get;
            set;
        }
        /// <summary>
        /// 平均化処理方式（< 平均化処理有効時有効 >）
        /// </summary>
        [XmlElement("averagingmethod")]
        public enumAveragingMethod AveragingMethod
        {
            // Global averaging method; each ParametersetInfo also carries its own AverageMethod.
            get;
            set;
        }

        /// <summary>
        /// 異常値除去処理（< スキャン回数>1 >）
        /// </summary>
        [XmlElement("abnormalvalueelimination")]
        public enumAbnormalValueElimination AbnormalValueElimination
        {
            get;
            set;
        }
        /// <summary>
        /// 判定方式 
        /// </summary>
        [XmlElement("judgemethod")]
        public enumJudgeMethod JudgeMethod
        {
            // Which limit fields in ParametersetInfo are used depends on this value; the fields
            // for other methods are still saved.
            get;
            set;
        }

        /// <summary>
        /// 動作時電圧設定（< 無動作電圧未実装 >）
        /// </summary>
        [XmlElement("voltagewhennowork")]
        public int VoltageWhenNoWork
        {
            get;
            set;
        }

        /// <summary>
        /// 動作信号（信号時動作）
        /// </summary>
        [XmlElement("actiononrunsignal")]
        public ComLib.Commander.enumRunType ActionOnRunSignal
        {
            // Enum types come from ComLib.Commander, so stored values follow those enum names.
            get;
            set;
        }
        /// <summary>
        /// 外部出力の発生選択　・ ON： STB　 ・ OFF：ACK
        /// </summary>
        [XmlElement("stborack")]
        public ComLib.Commander.enumSTBorACK STBorACK { get; set; }

        /// <summary>
        /// THLレベル考慮（判定値毎）選択
        /// </summary>
        [XmlElement("thlsettingenabled")]
        public ComLib.LSMModel.enumEnabledSelection THLSettingEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// THLレベル値
        /// </summary>
        [XmlElement("thlvalue")]
        public decimal? THLValue
        {
            // Nullable, so a missing THL value loads as null rather than zero. It is paired with
            // THLSettingEnabled.
            get;
            set;
        }

        /// <summary>
        /// ゴミ検出
        /// </summary>
        [XmlElement("dustdetection")]
        public ComLib.LSMModel.enumEnabledSelection DustDetection
        {
            get;
            set;
        }

        /// <summary>
        /// STB位置設定
        /// </summary>
        [XmlElement("stblength")]
        public ComLib.Commander.enumSTBLength STBLength { get; set; }

        /// <summary>
        /// 取り込みフィルター設定
        /// </summary>
        [XmlElement("inputfilter")]
        public ComLib.Commander.enumInFilter InputFilter { get; set; }

        /// <summary>
        /// 校正範囲設定
        /// </summary>
        [XmlElement("calibrationrange")]
        public ComLib.Commander.enumCalibrationRange CalibrationRange { get; set; }
        /// <summary>
        /// プリセット範囲設定
        /// </summary>
        [XmlElement("presetrange")]
        public ComLib.Commander.enumPresetRange PresetRange { get; set; }

        /// <summary>
        /// パラメータセットの情報
        /// </summary>
        [XmlArray("parametersetinfos"), XmlArrayItem("parameterset")]
        public List<ParametersetInfo> ParametersetInfos
        {
            // Stays null when the parametersetinfos element is missing; otherwise there is one
            // entry per parameter set.
            get;
            set;
        }
    }
    #endregion

    /// <summary>
    /// アプリケーション設定値クラス
    /// </summary>
    public class classAppSettings
    {
        /// <summary>
        /// 通信デバイス
        /// </summary>
        public string CommunicationMethod;
        /// <summary>
        /// 検索するアドレスの領域 それぞれの先頭アドレスののみを入れるように
        /// </summary>
        public string IPAddressSearchRange_Min;
        /// <summary>
        /// Kept as text like the minimum, so both need parsing as IP addresses before the search
        /// range can be used.
        /// </summary>
        public string IPAddressSearchRange_Max;
        /// <summary>
        /// The count is text and is not derived from the minimum and maximum, so nothing here keeps
        /// the three consistent.
        /// </summary>
        public string IPAddressSearchCount;
        /// <summary>
        /// 接続方式 Trigger:外部トリガー方式 Polling:ピーリング方式
        /// </summary>
        public ComLib.enumConnectionMethod ConnectionMethod;
        /// <summary>
        /// 共通単位
        /// </summary>
         public ComLib.Commander.enumLengthUnit CommonUnit;
        /// <summary>
        /// 共通単位インチ有効
        /// </summary>
        public bool InchUnitEnable;
        /// <summary>
        /// 小数点以下の表示桁数
        /// </summary>
        public int DecimalDigit;
        /// <summary>
        /// 実行時キーワード
        /// </summary>
        public string RuntimeSecurity;
        /// <summary>
        /// セキュリティー有効
        /// </summary>
        public uint SecurityEnable;
        /// <summary>
        /// ロック有効
        /// </summary>
        public uint LockEnable;
        /// <summary>
        /// システムフォルダーに保存しているファイル名
        /// </summary>
        public string Settingfilename;

        /// <summary>
        /// 計算値機能使用有無
        /// </summary>
        public bool UseCaluculation;
        /// <summary>
        /// システムフォルダーに保存している計算値機能使用用ファイル名
        /// </summary>
        public string CalcSettingfilename;

        /// <summary>
        /// 言語設定
        /// </summary>
        public string LanguageCulture;
    }
    /// <summary>
    /// LSM情報データ構造
    /// </summary>
    public class ParametersetInfo
    {
        /// <summary>
        /// 測定概要
        /// </summary>
        [XmlElement("measurementoverview")]
        public enumMeasurementOverview MeasurementOverview
        {
            // Decides which of the following fields apply, as noted in their summaries.
            get;
            set;
        }
        /// <summary>
        /// 開始エッジ数
        /// </summary>
        [XmlElement("startedge")]
        public int StartEdge
        {
            // Edge numbers are plain ints with no range check here.
            get;
            set;
        }
        /// <summary>
        /// 終了エッジ数
        /// </summary>
        [XmlElement("endedge")]
        public int EndEdge
        {
            // Segments, below, uses XmlElement on a list, so each number is written as its own
            // repeated segments element with no wrapper, and the list is null when none are
            // present.
            get;
            set;
        }
        /// <summary>
        /// セグメントリスト（< 測定概要 = 溝幅 or 溝位置 or 隙間寸法 >）
        /// </summary>
        [XmlElement("segments")]
        public List<int> Segments { get; set; }


        /// <summary>
        /// サンプルポイント数
        /// </summary>
        [XmlElement("numberofsamples")]
        public int NumberOfSamples
        {
            // Not nullable, so a missing element loads as 0.
            get;
            set;
        }
        /// <summary>
        /// サンプル値演算
        /// </summary>
        [XmlElement("samplecalc")]
        public ComLib.Commander.enumSampleCalc SampleCalc
        {
            get;
            set;
        }
        /// <summary>
        /// 真円度・円筒度算出角度（＜測定概要>OD、ID>の時有効）
        /// </summary>
        [XmlElement("roundnessorcylindricity")]
        public ComLib.Commander.enumRoundnessOrCylindricity RoundnessOrCylindricity
         { get; set; }
        /// <summary>
        /// 平均化処理回数（< 平均化処理有効時有効 >）
        /// </summary>
        [XmlElement("averagenumberoftimes")]
        public int AverageNumberOfTimes
        {
            // Applies only while averaging is enabled. Its value still loads and saves when
            // averaging is off.
            get;
            set;
        }
        /// <summary>
        /// 平均化処理方式（< 平均化処理有効時有効 >）
        /// </summary>
        [XmlElement("averagemethod")]
        public enumAveragingMethod AverageMethod
        {
            get;
            set;
        }

        /// <summary>
        /// 異常値処理回数（< スキャン回数=1 >）
        /// Abnormal value elimination
        /// </summary>
        [XmlElement("abnormalvalueeliminationcount")]
        public int? AbnormalValueEliminationCount
        {
            // Nullable, so a missing count loads as null rather than zero.
            get;
            set;
        }
        /// <summary>
        /// 異常値除去基準値（上） （< スキャン回数=1 >）
        /// </summary>
        [XmlElement("abnormalvalueeliminationupperlimit")]
        public decimal? AbnormalValueEliminationUpperLimit
        {
            // Like the count, the elimination limits are nullable, and a missing element loads as
            // null.
            get;
            set;
        }
        /// <summary>
        /// 異常値除去基準値（下） （< スキャン回数=1 >）
        /// </summary>
        [XmlElement("abnormalvalueeliminationlowerlimit")]
        public decimal? AbnormalValueEliminationLowerLimit
        {
            get;
            set;
        }
        /// <summary>
        /// 下限値／上限値方式（< 判定方式選択時 判定方式 = 下限値／上限値方式）
        /// </summary>
        [XmlElement("judgemethodupperlimit")]
        public decimal? JudgeMethodUpperLimit
        {
            // These element names match those in CalculationConfig, but here they hold decimal?
            // values instead of strings.
            get;
            set;
        }
        /// <summary>
        /// 下限値／上限値方式（< 判定方式選択時 判定方式 = 下限値／上限値方式）
        /// </summary>
        [XmlElement("judgemethodlowerlimit")]
        public decimal? JudgeMethodLowerLimit
        {
            get;
            set;
        }
        /// <summary>
        /// 公値／偏差（< 判定方式選択時 判定方式 = 公値／偏差）
        /// </summary>
        [XmlElement("nominaltoleranceupperlimit")]
        public decimal? NominalToleranceUpperLimit
        {
            get;
            set;
        }
        /// <summary>
        /// 公値／偏差（< 判定方式選択時 判定方式 = 公値／偏差）
        /// </summary>
        [XmlElement("nominaltolerancelowerlimit")]
        public decimal? NominalToleranceLowerLimit
        {
            get;
            set;
        }
        /// <summary>
        /// 公値／偏差（< 判定方式選択時 判定方式 = 公値／偏差）
        /// </summary>
        [XmlElement("nominaltolerancenominal")]
        public decimal? NominalToleranceNominal
        {
            // The nominal value and its tolerance limits are used only with the nominal/tolerance
            // method.
            get;
            set;
        }
        /// <summary>
        /// 多段判定段数設定（< 判定方式選択時 判定方式 = 多段判定）
        /// </summary>
        [XmlElement("multilimitsnumberofstageset")]
        public ComLib.enumMultilimitsNumberOfStages MultilimitsNumberOfStageSet
        {
            // The stage count decides how many of L1 to L6 are used. Six limits can bound up to
            // seven ranges, which matches the seven range codes that JudgeTextFromCode accepts.
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L1（< 判定方式選択時 判定方式 = 多段判定）
        /// </summary>
        [XmlElement("multilimitsstagelimitl1")]
        public decimal? MultilimitsStageLimitL1
        {
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L2（< 判定方式選択時 判定方式 = 多段判定）
        /// </summary>
        [XmlElement("multilimitsstagelimitl2")]
        public decimal? MultilimitsStageLimitL2
        {
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L3（< 判定方式選択時 判定方式 = 多段判定）
        /// </summary>
        [XmlElement("multilimitsstagelimitl3")]
        public decimal? MultilimitsStageLimitL3
        {
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L4（< 判定方式選択時 判定方式 = 多段判定）
        /// </summary>
        [XmlElement("multilimitsstagelimitl4")]
        public decimal? MultilimitsStageLimitL4
        {
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L5（< 判定方式選択時 判定方式 = 多段判定）
        /// </summary>
        [XmlElement("multilimitsstagelimitl5")]
        public decimal? MultilimitsStageLimitL5
        {
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L6（< 判定方式選択時 判定方式 = 多段判定）
        /// </summary>
        [XmlElement("multilimitsstagelimitl6")]
        public decimal? MultilimitsStageLimitL6
        {
            get;
            set;
        }
        /// <summary>
        /// アナログ出力基準値
        /// </summary>
        [XmlElement("analogoutputreference")]
        public decimal? AnalogOutputReference
        {
            // A missing reference loads as null, while AnalogOutputScale is an enum and falls back
            // to its default value.
            get;
            set;
        }
        /// <summary>
        /// アナログ出力レンジ値
        /// </summary>
        [XmlElement("analogoutputscale")]
        public ComLib.Commander.enumAnalogScale AnalogOutputScale
        {
            get;
            set;
        }

        /// <summary>
        /// 自動取込測定回数（< 自動読込機能有効時有効 >）
        /// </summary>
        [XmlElement("autodetectionnumberofmeasurement")]
        public int? AutoDetectionNumberOfMeasurement
        {
            // The auto-detection values are nullable and meaningful only while automatic capture
            // is on.
            get;
            set;
        }
        /// <summary>
        /// 自動取込禁止時間（< 自動読込機能有効時有効 >）
        /// </summary>
        [XmlElement("autodetectioninvalidtime")]
        public int? AutoDetectionInvalidTime
        {
            get;
            set;
        }
        /// <summary>
        /// 自動取込基準値（< 自動読込機能有効時有効 >） /上
        /// </summary>
        [XmlElement("autodetectionupperlimit")]
        public decimal? AutoDetectionUpperLimit
        {
            get;
            set;
        }
        /// <summary>
        /// 自動取込基準値（< 自動読込機能有効時有効 >） /下
        /// </summary>
        [XmlElement("autodetectionlowerlimit")]
        public decimal? AutoDetectionLowerLimit
        {
            get;
            set;
        }
        /// <summary>
        /// 統計データ選択（個別設定で選択可能）
        /// </summary>
        [XmlElement("statistical")]
        public ComLib.LSMModel.enumEnabledSelection Statistical
        {
            // Chosen per parameter set, independently of the global settings.
            get;
            set;
        }
        /// <summary>
        /// 機種ラベル記号
        /// </summary>
        [XmlElement("parametersetlabel")]
        public string ParameterSetLabel
        {
            // Stored as text with no format check here.
            get;
            set;
        }
    }
}
