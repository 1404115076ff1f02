/*
 * Maps an enum property to and from a radio button's checked state, using a converter parameter of
 * two enum member names separated by a bar.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LSMPAK.View
{
    /// <summary>
    /// Convertは値がパラメータの1番目と異なる場合にTrueを返す
    /// ConvertBackはTrueの場合はパラメータの2番目の列挙値を返す
    /// Falseの場合はパラメータの1番目の列挙値を返す
    /// 使い方：
    /// 
    /// <RadioButton
    /// IsChecked="{Binding Path=InOut,
    ///    Converter={StaticResource ExceptForConverter},
    ///    ConverterParameter=Inner|Outer}"/>
    /// 
    /// <RadioButton
    /// IsChecked="{Binding Path=InOut,
    ///    Converter={StaticResource ExceptForConverter},
    ///    ConverterParameter=Outer|Inner}"/>
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(Boolean))]
    public class ExceptForConverter : IValueConverter
    {
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            string[] param = (parameter as string).Split('|');
            if (value == null || param[1] == null) return false;
            // With parameter Inner|Outer, a value of Outer gives true and Inner gives false, so
            // the button is checked for any value but the first name.
            return !(value.ToString() == param[0].ToString());

        }

        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string[] param = (parameter as string).Split('|');
            // Binding.DoNothing leaves the source property as it is.
            if (value == null || param[1] == null) return Binding.DoNothing;

            object ret;

            // Checked stores the second name and unchecked the first; with Inner|Outer, true
            // parses to Outer, and Enum.Parse throws if a name is not a member of targetType.
            if ((bool)value)
                ret = Enum.Parse(targetType, param[1].ToString());
            else
                ret = Enum.Parse(targetType, param[0].ToString());

            return ret;
        }

        #endregion
    }
}
