/*
 * LSMDeviceConfig is the XML root for the saved device list. It stores a system name, a version, a
 * device count and a list of entries, each holding model name, model code, serial number and port
 * number. Every value is kept as a string, and the classes carry data only, with no checks.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LSMPAK
{
    #region 接続デバイス用システム設定
    /// <summary>
    /// LSMデバイス設定用設定ファイル
    /// </summary>
	[XmlRoot("lsmdevice-config")]
	public class LSMDeviceConfig
	{
        ///<summary>
        ///LSMPAK
        ///</summary>
        [XmlElement("system-name")]
		public string SystemName
        {
            get;
            set;
        }
        ///<summary>
        ///システムバージョン
        ///</summary>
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
            // The count is a string stored apart from LSMDeviceInfos, and nothing here derives one
            // from the other.
            get;
            set;
        }
        /// <summary>
        /// LSMPAKで保存するLSMデバイスの情報
        /// </summary>
        [XmlArray("lsmdeviceinfos"),XmlArrayItem("lsmdeviceinfo")]
        public List<LSMDeviceInfo> LSMDeviceInfos
        {
            get;
            set;
        }
    }
    #endregion

    /// <summary>
    /// LSMデバイスの情報
    /// </summary>
    public class LSMDeviceInfo
    {
        /// <summary>
        /// 機種名
        /// </summary>
        [XmlElement("modelname")]
        public string ModelName
        {
            get;
            set;
        }
        /// <summary>
        /// 機種記号
        /// </summary>
        [XmlElement("modelcode")]
        public string ModelCode
        {
            get;
            set;
        }
        /// <summary>
        /// シリアル番号
        /// </summary>
        [XmlElement("serialno")]
        public string SerialNo
        {
            // The empty-string default means an entry built in code, or read from XML without this
            // element, has a non-null serial number.
            get;
            set;
        } = "";
        /// <summary>
        /// ポート番号
        /// </summary>
        [XmlElement("portno")]
        public string PortNo
        {
            // The port number uses the same empty-string default, so readers can compare it
            // without a null check.
            get;
            set;
        } = "";
    }
}
