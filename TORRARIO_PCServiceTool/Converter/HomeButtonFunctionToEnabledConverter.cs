/*
 * WPF binding converter that reports true only when the bound home button function equals the
 * EnabledValue set on the converter; ConvertBack always returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using TORRARIO_PCServiceTool.DataTypes;

namespace TORRARIO_PCServiceTool.Converter
{
    [ValueConversion(typeof(HomeButtonFunctionEnum), typeof(bool))]
    public sealed class HomeButtonFunctionToEnabledConverter : IValueConverter
    {
        public HomeButtonFunctionEnum EnabledValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-enum value yields false instead of throwing.
            if (!(value is HomeButtonFunctionEnum))
                return false;

            return value.Equals(EnabledValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
