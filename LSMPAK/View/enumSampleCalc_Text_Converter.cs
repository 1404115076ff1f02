/*
 * Converts an enumSampleCalc value (Max, Min, Range or Average) to a localized label taken from
 * the application resources, for one-way bindings; null or any other value gives an empty string.
 */
using System;

using System.Globalization;

using System.Windows;
using System.Windows.Data;

using static ComLib.Commander;

namespace LSMPAK.View
{
    [ValueConversion(typeof(enumSampleCalc), typeof(string))]
    public class enumSampleCalc_Text_Converter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // FindResource throws when a key is missing and the cast throws on a non-string
            // resource, so all four keys must be defined as strings.
            switch ((enumSampleCalc)value)
            {
                case enumSampleCalc.Max: return (string)Application.Current.FindResource("CRDKS_SampleCalcMaximum");
                case enumSampleCalc.Min: return (string)Application.Current.FindResource("CRDKS_SampleCalcMinimum");
                case enumSampleCalc.Range: return (string)Application.Current.FindResource("CRDKS_SampleCalcRange");
                case enumSampleCalc.Average: return (string)Application.Current.FindResource("CRDKS_SampleCalcAverage");
                default: return "";
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
