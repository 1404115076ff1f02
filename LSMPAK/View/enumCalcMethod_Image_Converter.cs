/*
 * Maps a calculation function value to the pack URI string of its icon in the LSMPAK assembly's
 * Resources folder, for one-way display bindings. A null or unlisted value gives an empty string,
 * and ConvertBack throws.
 */
using System;

using System.Globalization;

using System.Windows.Data;

using static LSMPAK.Model.classCalculationModel;

namespace LSMPAK.View
{
    [ValueConversion(typeof(enumFunctionID), typeof(string))]

    public class enumCalcMethod_Image_Converter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // The cast unboxes value, so an object of an unrelated type throws
            // InvalidCastException instead of reaching default.
            switch ((enumFunctionID)value)
            {
                case enumFunctionID.Sum: return "/LSMPAK;component/Resources/icon_calc_sum.png";
                case enumFunctionID.Average: return "/LSMPAK;component/Resources/icon_calc_mean.png";
                case enumFunctionID.StandardDeviation: return "/LSMPAK;component/Resources/icon_calc_standard_devision.png";
                case enumFunctionID.Difference: return "/LSMPAK;component/Resources/icon_calc_difference.png";
                case enumFunctionID.Range: return "/LSMPAK;component/Resources/icon_calc_range.png";                       //icon_calc_range.png
                case enumFunctionID.FilmThickness: return "/LSMPAK;component/Resources/icon_calc_film_thickness.png";       //icon_calc_film_thickness.png
                default: return "";
            }
        }

        /// <summary>
        /// Throws NotSupportedException, so a binding that writes back to the source fails here.
        /// </summary>
        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
