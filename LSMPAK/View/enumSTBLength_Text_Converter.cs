/*
 * Converts an enumSTBLength value to a fixed display label for one-way bindings; null or an
 * unlisted value gives an empty string, and ConvertBack throws NotSupportedException.
 */
using System;

using System.Globalization;

using System.Windows.Data;

using static ComLib.Commander;

namespace LSMPAK.View
{
    [ValueConversion(typeof(enumSTBLength), typeof(string))]
    public class enumSTBLength_Text_Converter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // The labels are literal text, not resources, and every timed value is shown with one
            // decimal place, so _2ms shows as 2.0ms; _AUTO shows MR instead of a time.
            switch ((enumSTBLength)value)
            {
                case enumSTBLength._AUTO: return "MR";
                case enumSTBLength._0c1ms: return "0.1ms";
                case enumSTBLength._0c3ms: return "0.3ms";
                case enumSTBLength._2ms: return "2.0ms";
                case enumSTBLength._5ms: return "5.0ms";
                case enumSTBLength._10ms: return "10.0ms";
                case enumSTBLength._20ms: return "20.0ms";
                case enumSTBLength._50ms: return "50.0ms";
                case enumSTBLength._100ms: return "100.0ms";

                default: return "";
            }

        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
