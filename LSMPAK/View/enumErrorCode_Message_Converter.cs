/*
 * Converts an error code value to text for the measurement data screen in two ways:
 * enumErrorCode_Text_Converter shows the code itself, and enumErrorCode_Message_Converter shows a
 * localized message looked up among the application resources. Both are one-way, return an empty
 * string for null or an unlisted value, and throw NotSupportedException from ConvertBack. Adding
 * an error code means adding a case to both switches, or it shows as blank.
 */
using System;

using System.Globalization;

using System.Windows;
using System.Windows.Data;

using LSMPAK.Model;

namespace LSMPAK.View
{
    /// <summary>
    /// 測定データ画面のエラー表示用
    /// </summary>
    [ValueConversion(typeof(enumErrorCode), typeof(string))]
    public class enumErrorCode_Text_Converter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // Each case returns the member's own name, but through the switch an unlisted or
            // undefined numeric value gives an empty string instead of the number that plain
            // ToString would produce.
            switch ((enumErrorCode)value)
            {
                case enumErrorCode.H0001: return "H0001";
                case enumErrorCode.H0002: return "H0002";
                case enumErrorCode.H0003: return "H0003";
                case enumErrorCode.H0004: return "H0004";
                case enumErrorCode.H0005: return "H0005";
                case enumErrorCode.H0006: return "H0006";
                case enumErrorCode.H0007: return "H0007";
                case enumErrorCode.P0001: return "P0001";
                case enumErrorCode.E0001: return "E0001";
                case enumErrorCode.E0002: return "E0002";
                case enumErrorCode.E0004: return "E0004";
                case enumErrorCode.E0005: return "E0005";
                case enumErrorCode.E0006: return "E0006";
                case enumErrorCode.E0007: return "E0007";
                case enumErrorCode.E0008: return "E0008";
                case enumErrorCode.W0001: return "W0001";
                default: return "";
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    [ValueConversion(typeof(enumErrorCode), typeof(string))]
    public class enumErrorCode_Message_Converter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // The seven hardware codes H0001 to H0007 fall through to one shared message, so the
            // text alone does not tell them apart; pair it with enumErrorCode_Text_Converter to
            // show which one occurred.
            switch ((enumErrorCode)value)
            {
                case enumErrorCode.H0001:
                case enumErrorCode.H0002:
                case enumErrorCode.H0003:
                case enumErrorCode.H0004:
                case enumErrorCode.H0005:
                case enumErrorCode.H0006:
                case enumErrorCode.H0007:
                    // FindResource throws when the key is missing and the cast throws when the
                    // resource is not a string, so each key used here must be defined as a string
                    // resource.
                    return (string)Application.Current.FindResource("CRDKS_ErrorHardwear");
                case enumErrorCode.P0001:
                    return (string)Application.Current.FindResource("CRDKS_ErrorPower");
                case enumErrorCode.E0001:
                    return (string)Application.Current.FindResource("CRDKS_ErrorCalibration");
                case enumErrorCode.E0002:
                    return (string)Application.Current.FindResource("CRDKS_ErrorOutputbufferOverflow");
                case enumErrorCode.E0004:
                    return (string)Application.Current.FindResource("CRDKS_ErrorEdge");
                case enumErrorCode.E0005:
                    return (string)Application.Current.FindResource("CRDKS_ErrorUndetectedEdge");
                case enumErrorCode.E0006:
                    return (string)Application.Current.FindResource("CRDKS_ErrorInsufficientLight");
                case enumErrorCode.E0007:
                    return (string)Application.Current.FindResource("CRDKS_ErrorDirtDetection");
                case enumErrorCode.E0008:
                    return (string)Application.Current.FindResource("CRDKS_ErrorNothingWork");
                // W0001 is the only warning in this switch; it uses a warning message key rather
                // than an error key.
                case enumErrorCode.W0001:
                    return (string)Application.Current.FindResource("CRDKS_WarningAbnormalValueDetected");
                default: return "";
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
