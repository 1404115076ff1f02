using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace LSMPAK.View
{
    /// <summary>
    /// 列挙値と選択肢の一致判定
    /// True (or Visible for a Visibility target) when the bound value's text is one of the names
    /// in ConverterParameter, separated by '|' ("N6|N7"); an int matches its digits ("12").
    /// Back from a radio button, a checked button writes its single member and an unchecked one
    /// writes nothing, so a group of buttons sets the value once per click.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumMatchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool match = value != null && ((string)parameter).Split('|').Contains(value.ToString());
            if (targetType == typeof(Visibility))
            {
                return match ? Visibility.Visible : Visibility.Collapsed;
            }
            return match;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                return Enum.Parse(targetType, (string)parameter);
            }
            return Binding.DoNothing;
        }
    }
}
