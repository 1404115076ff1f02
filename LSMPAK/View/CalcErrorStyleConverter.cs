/*
 * Chooses a style resource for a bound element from a boolean flag: the converter parameter is a
 * key prefix, extended with Ng when the flag is true and Ok when false.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

namespace LSMPAK.View
{
    /// <summary>
    /// Trueの場合はパラメータ+Ngのスタイルを適用する
    /// Falseの場合はパラメータ+Okのスタイルを適用する
    /// </summary>
    public class CalcErrorStyleConverter : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        public object Convert(object[] values, Type targetType,
            object parameter, CultureInfo culture)
        {

            // While the flag is null or not yet set, an empty string is returned and no resource
            // is looked up.
            if (values[1] == null)
            {
                return "";
            }
            if (values[1] == DependencyProperty.UnsetValue)
            {
                return "";
            }

            FrameworkElement view = values[0] as FrameworkElement;

            string resourceKey = parameter.ToString();

            // For example, parameter Result with a true flag gives the key ResultNg, and with
            // false gives ResultOk.
            if ((bool)values[1])
            {
                resourceKey = string.Format("{0}{1}", parameter.ToString(), "Ng");
            }
            else
            {
                resourceKey = string.Format("{0}{1}", parameter.ToString(), "Ok");
            }

            // TryFindResource returns null when no resource has the key, rather than throwing.
            return view.TryFindResource(resourceKey);
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
