/*
 * Converts a measurement overview value to its localized label by looking up a string key among
 * the application resources, for one-way bindings. A null or unlisted value gives an empty string,
 * and ConvertBack throws NotSupportedException.
 */
using System;

using System.Globalization;

using System.Windows;
using System.Windows.Data;

using static ComLib.ParameterSetModel;

namespace LSMPAK.View
{
    [ValueConversion(typeof(enumMeasurementOverview), typeof(string))]
    public class enumMeasurementOverview_Text_Converter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            switch ((enumMeasurementOverview)value)
            {
                // FindResource throws when the key is missing, and the cast throws when the
                // resource is not a string, so every key here must exist as a string resource
                // reachable from the application's resources.
                case enumMeasurementOverview.OuterDiameter: return (string)Application.Current.FindResource("CRDKS_OuterDiameter");
                case enumMeasurementOverview.RunoutSEG1: return (string)Application.Current.FindResource("CRDKS_RunoutSEG1");
                case enumMeasurementOverview.RunoutSEG3: return (string)Application.Current.FindResource("CRDKS_RunoutSEG3");
                case enumMeasurementOverview.AverageOuterDiameter: return (string)Application.Current.FindResource("CRDKS_AVGOuterDiameter");
                case enumMeasurementOverview.Roundness: return (string)Application.Current.FindResource("CRDKS_Roundness");
                case enumMeasurementOverview.Cylindricity: return (string)Application.Current.FindResource("CRDKS_Cylindricity");
                case enumMeasurementOverview.GapSEG1: return (string)Application.Current.FindResource("CRDKS_GapSEG1");
                case enumMeasurementOverview.GapSEG3: return (string)Application.Current.FindResource("CRDKS_GapSEG3");
                case enumMeasurementOverview.Other: return (string)Application.Current.FindResource("CRDKS_Other");
                // Edge is labelled through the CRDKS_Manual key, not an Edge-named key, so
                // changing the Edge text means editing that resource.
                case enumMeasurementOverview.Edge: return (string)Application.Current.FindResource("CRDKS_Manual");
                default: return "";
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
