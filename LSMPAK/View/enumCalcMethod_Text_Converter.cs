/*
 * Turns a calculation function value into display text for one-way bindings.
 * enumCalcMethod_Text_Converter looks up a localized name among the application resources, while
 * enumCalcFormula_Text_Converter returns a fixed formula string. Both return an empty string for
 * null or an unlisted value and throw from ConvertBack.
 */
using System;

using System.Globalization;

using System.Windows;
using System.Windows.Data;

using static LSMPAK.Model.classCalculationModel;

namespace LSMPAK.View
{
    [ValueConversion(typeof(enumFunctionID), typeof(string))]
    public class enumCalcMethod_Text_Converter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // FindResource throws ResourceReferenceKeyNotFoundException when a key is absent, and
            // the string cast throws if the resource under that key is not a string, so every
            // listed key must exist as a string resource.
            switch ((enumFunctionID)value)
            {
                case enumFunctionID.Sum: return (string)Application.Current.FindResource("CRDKS_SUM");
                case enumFunctionID.Average: return (string)Application.Current.FindResource("CRDKS_AVG");
                case enumFunctionID.StandardDeviation: return (string)Application.Current.FindResource("CRDKS_STDDEV");
                case enumFunctionID.Difference: return (string)Application.Current.FindResource("CRDKS_DIFF");
                case enumFunctionID.Range: return (string)Application.Current.FindResource("CRDKS_RANGE");
                case enumFunctionID.FilmThickness: return (string)Application.Current.FindResource("CRDKS_FILMTHICKNESS");
                default: return "";
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(enumFunctionID), typeof(string))]
    public class enumCalcFormula_Text_Converter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // The formula strings are literal text rather than resources, so they stay the same in
            // every UI language.
            switch ((enumFunctionID)value)
            {
                case enumFunctionID.Sum: return "X1 + X2 +  ．．．";
                case enumFunctionID.Average: return "Avg(X1, X2,  ．．． )";
                case enumFunctionID.StandardDeviation: return "SD(X1, X2,  ．．． )";
                // Difference and FilmThickness take two operands X and Y, while the other
                // functions take a list X1, X2 and so on.
                case enumFunctionID.Difference: return "X - Y";
                case enumFunctionID.Range: return "Rng(X1, X2,  ．．． )";
                case enumFunctionID.FilmThickness: return "(X - Y) / 2";
                default: return "";
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
