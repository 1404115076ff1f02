/*
 * Three XML-serializable settings groups (calibration, preset and offset) each carry their own
 * IsActive flag, and CalPreOffConfig nests them under one root. The decimal? fields can hold no
 * value at all, while the coefficients, the constants and Sign always hold one.
 */
using System.Xml.Serialization;
using static ComLib.Commander;

namespace LSMPAK
{
    [XmlRoot("CalibrationConfig")]
    public class CalibrationConfig
    {
        [XmlElement("InputHigh")]
        public decimal? InputHigh { get; set; }
        [XmlElement("OutputHigh")]
        public decimal? OutputHigh { get; set; }
        [XmlElement("InputLow")]
        public decimal? InputLow { get; set; }
        [XmlElement("OutputLow")]
        public decimal? OutputLow { get; set; }
        /// <summary>
        /// A fresh instance starts with CoefficientA = 1, CoefficientB = 0 and NumberOfPoints = 0,
        /// and keeps those values when the XML omits these elements.
        /// </summary>
        [XmlElement("CoefficientA")]
        public decimal CoefficientA { get; set; } = 1;
        [XmlElement("CoefficientB")]
        public decimal CoefficientB { get; set; } = 0;
        [XmlElement("NumberOfPoints")]
        public int NumberOfPoints { get; set; } = 0;
        [XmlElement("IsActive")]
        public bool IsActive { get; set; }
    }
}

namespace LSMPAK
{
    [XmlRoot("PresetConfig")]
    public class PresetConfig
    {
        [XmlElement("InputMaster")]
        public decimal? InputMaster { get; set; }
        [XmlElement("OutputMaster")]
        public decimal? OutputMaster { get; set; }
        [XmlElement("Constant")]
        public decimal Constant { get; set; }
        [XmlElement("IsActive")]
        public bool IsActive { get; set; }
        [XmlElement("PresetDirection")]
        public enumPresetDirection PresetDirection { get; set; } = enumPresetDirection.Plus;
        [XmlElement("Sign")]
        public decimal Sign { get; set; } = 1;
    }
}

namespace LSMPAK
{
    [XmlRoot("OffsetConfig")]
    public class OffsetConfig
    {
        [XmlElement("OffsetValue")]
        public decimal? OffsetValue { get; set; }
        [XmlElement("Constant")]
        public decimal Constant { get; set; }
        [XmlElement("IsActive")]
        public bool IsActive { get; set; }
    }
}

namespace LSMPAK
{
    [XmlRoot("CalPreOffConfig")]
	public class CalPreOffConfig
	{
        /// <summary>
        /// The initializers give every section an instance before deserialization runs, so a file
        /// that lacks Calibration, Preset or Offset still yields a non-null default section.
        /// </summary>
        [XmlElement("Calibration")]
	    public CalibrationConfig Calibration { get; set; } = new CalibrationConfig();
        [XmlElement("Preset")]
	    public PresetConfig Preset { get; set; } = new PresetConfig();
        [XmlElement("Offset")]
	    public OffsetConfig Offset { get; set; } = new OffsetConfig();
	}
}
