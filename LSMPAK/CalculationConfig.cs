using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using static ComLib.ParameterSetModel;
using LSMPAK.Model;
using ComLib;
namespace LSMPAK
{
    #region 計算値用設定データ構造
    /// <summary>
    /// 計算値用設定データ構造
    /// </summary>
	[XmlRoot("calculation-config")]
	public class CalculationConfig
	{
        /// <summary>
        /// 計算値用システム名
        /// </summary>
        [XmlElement("system-name")]
        public string SystemName
        {
            // The XmlRoot and XmlElement names are the file format, and renaming any of them stops
            // existing calculation files from loading into that property.
            get;
            set;
        }
        /// <summary>
        /// バージョン
        /// </summary>
        [XmlElement("version")]
        public string Version
        {
            get;
            set;
        }
        /// <summary>
        /// 計算値ラベル記号
        /// </summary>
        [XmlElement("calclabel")]
        public string CalcLabel
        {
            get;
            set;
        }
        /// <summary>
        /// 計算方法
        /// </summary>
        [XmlElement("calcmethod")]
        public classCalculationModel.enumFunctionID CalcMethod
        {
            // Which of the judgement fields below apply depends on JudgementMethod; the others are
            // still stored.
            get;
            set;
        }
        /// <summary>
        /// 計算値で使用するデバイスの数
        /// </summary>
        [XmlElement("calcitemcount")]
        public string CalcItemCount
        {
            // Stored as text and set separately from CalcItemInfos, so nothing here keeps it equal
            // to the list count.
            get;
            set;
        }
        /// <summary> 
        /// 計算値設定に関する情報
        /// </summary>
        [XmlArray("calciteminfos"),XmlArrayItem("calciteminfo")]
        public List<CaluculationItemInfo> CalcItemInfos
        {
            // Stays null when the file has no calciteminfos element, so callers must not assume a
            // list.
            get;
            set;
        }
        /// <summary>
        /// 判定方式 
        /// </summary>
        [XmlElement("judgementmethod")]
        public enumJudgeMethod JudgementMethod
        {
            get;
            set;
        }
        /// <summary>
        /// 下限値（< 判定方式 = 下限値／上限値方式 >）
        /// </summary>
        [XmlElement("judgemethodlowerlimit")]
        public string JudgeMethodLowerLimit
        {
            // The limits here are strings, unlike the decimal? limits in ParametersetInfo, so they
            // must be parsed before use.
            get;
            set;
        }
        /// <summary>
        /// 上限値（< 判定方式 = 下限値／上限値方式 >）
        /// </summary>
        [XmlElement("judgemethodupperlimit")]
        public string JudgeMethodUpperLimit
        {
            get;
            set;
        }
        /// <summary>
        /// 基準値（< 判定方式 = 公値／偏差 >）
        /// </summary>
        [XmlElement("nominaltolerancenominal")]
        public string NominalToleranceNominal
        {
            get;
            set;
        }
        /// <summary>
        /// 公値下限値（< 判定方式 = 公値／偏差 >）
        /// </summary>
        [XmlElement("nominaltolerancelowerlimit")]
        public string NominalToleranceLowerLimit
        {
            get;
            set;
        }
        /// <summary>
        /// 公値上限値（< 判定方式 = 公値／偏差 >）
        /// </summary>
        [XmlElement("nominaltoleranceupperlimit")]
        public string NominalToleranceUpperLimit
        {
            get;
            set;
        }

        /// <summary>
        /// 多段判定段数設定
        /// </summary>
        [XmlElement("multilimitstagelimits")]
        public string MultiLimitStageLimits
        {
            // The stage count is also text, and it decides how many of L1 to L6 are meaningful.
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L1（< 判定方式 = 多段判定 >）
        /// </summary>
        [XmlElement("multilimitl1")]
        public string MultiLimitL1
        {
            get;
            set;
        }
        /// <summary>                             
        /// 多段判定リミット値 L2（< 判定方式 = 多段判定 >）
        /// </summary>
        [XmlElement("multilimitl2")]
        public string MultiLimitL2
        {
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L3（< 判定方式 = 多段判定 >）
        /// </summary>
        [XmlElement("multilimitl3")]
        public string MultiLimitL3
        {
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L4（< 判定方式 = 多段判定 >）
        /// </summary>
        [XmlElement("multilimitl4")]
        public string MultiLimitL4
        {
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L5（< 判定方式 = 多段判定 >）
        /// </summary>
        [XmlElement("multilimitl5")]
        public string MultiLimitL5
        {
            get;
            set;
        }
        /// <summary>
        /// 多段判定リミット値 L6（< 判定方式 = 多段判定 >）
        /// </summary>
        [XmlElement("multilimitl6")]
        public string MultiLimitL6
        {
            get;
            set;
        }
	}

    #endregion


    /// <summary>
    /// 計算値関連項目情報
    /// </summary>
    public class CaluculationItemInfo
    {
        /// <summary>
        /// ラベル記号
        /// </summary>
        [XmlElement("lsmlabel")]
        public string LSMLabel
        {
            get;
            set;
        }
        /// <summary>
        /// 参照ラベル記号
        /// </summary>
        [XmlElement("lsmreferredlabel")]
        public string LSMReferredLabel
        {
            get;
            set;
        }
        /// <summary>
        /// 2アイテム測定の設定状態
        /// 値：255 – 未実施
        /// 値：0～2 – 一致
        /// 値：ビット0～3 – 不一致時は該当ビットが1になる。
        /// ビット0 – Setting
        /// ビット1 – Specification for inner diameter measurements
        /// ビット2 – Specification for outer diameter measurements ビット3 – Gauge configuration
        /// </summary>
        [XmlElement("twoitmesstatus")]
        public uint TwoItmesStatus
        {
            // Status codes follow the summary above: 255 means not run, and mismatches set bits 0
            // to 3. The element name is kept exactly as spelled, because changing it changes the
            // file format.
            get;
            set;
        }
        /// <summary>
        /// パラメータセット番号
        /// </summary>
        [XmlElement("parametersetno")]
        public int ParameterSetNo
        {
            get;
            set;
        }
        /// <summary>
        /// ネットIFユニット実装状態
        /// </summary>
        [XmlElement("netifisinstallled")]
        public bool NetIFisInstallled
        {
            // Defaults to false when the element is missing from the file.
            get;
            set;
        } = false;
        /// <summary>
        /// コントローラーシリアル番号
        /// </summary>
        [XmlElement("controllerserialno")]
        public string ControllerSerialNo
        {
            // Starts as "", so it is not null unless a load sets it so.
            get;
            set;
        } = "";
        /// <summary>
        /// シリアル番号
        /// </summary>
        [XmlElement("lsmitemindex")]
        public int LSMItemIndex
        {
            get;
            set;
        }
        [XmlElement("measurementoverview")]
        public enumMeasurementOverview MeasurementOverview
        {
            // Files without this element load as OuterDiameter.
            get;
            set;
        } = enumMeasurementOverview.OuterDiameter;
    }
}
