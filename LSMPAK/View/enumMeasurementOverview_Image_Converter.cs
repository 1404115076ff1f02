/*
 * Maps a measurement overview value to the pack URI string of its parameter icon in the LSMPAK
 * assembly's Resources folder, for one-way image bindings. A null or unlisted value gives an empty
 * string, and ConvertBack throws NotSupportedException.
 */
using System;

using System.Globalization;


using System.Windows.Data;

using static ComLib.ParameterSetModel;

namespace LSMPAK.View
{
    [ValueConversion(typeof(enumMeasurementOverview), typeof(string))]

    public class enumMeasurementOverview_Image_Converter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // The cast unboxes value, so an object of an unrelated type throws
            // InvalidCastException rather than reaching default.
            switch ((enumMeasurementOverview)value)
            {
                // Each path is a relative WPF pack URI of the form /Assembly;component/path, so
                // the icon must be built into the LSMPAK assembly as a resource under that exact
                // name.
                case enumMeasurementOverview.OuterDiameter: return "/LSMPAK;component/Resources/icon_param_od.png";
                case enumMeasurementOverview.RunoutSEG1: return "/LSMPAK;component/Resources/icon_param_runout_seg1.png";                //icon_param_runout_seg1
                case enumMeasurementOverview.RunoutSEG3: return "/LSMPAK;component/Resources/icon_param_runout_seg3.png";                //icon_param_runout_seg3
                case enumMeasurementOverview.AverageOuterDiameter: return "/LSMPAK;component/Resources/icon_param_average_od.png";            //icon_param_average_od
                case enumMeasurementOverview.Roundness: return "/LSMPAK;component/Resources/icon_param_roundness.png";
                case enumMeasurementOverview.Cylindricity: return "/LSMPAK;component/Resources/icon_param_cylindicity.png";

                case enumMeasurementOverview.GapSEG1: return "/LSMPAK;component/Resources/icon_param_gap_seg1.png";
                case enumMeasurementOverview.GapSEG3: return "/LSMPAK;component/Resources/icon_param_gap_seg3.png"; 
                case enumMeasurementOverview.Other: return "/LSMPAK;component/Resources/icon_param_other.png";
                // Edge uses the manual-parameter icon, in line with the text converter, which
                // labels Edge with the Manual resource.
                case enumMeasurementOverview.Edge: return "/LSMPAK;component/Resources/icon_param_b_manual.png";
                default: return "";
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
