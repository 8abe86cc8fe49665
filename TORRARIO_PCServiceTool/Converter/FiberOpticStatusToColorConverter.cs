/*
 * Turns a fiber optic status value into a display color for WPF data binding, one way only; the
 * colors come from the shared PFColors palette.
 */
using TORRARIO_PCServiceTool.Views.Resources;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace TORRARIO_PCServiceTool.Converter
{
    public class FiberOpticStatusToColorConverter : IValueConverter
    {
        /// <summary>
        /// True is green and false orange; anything else, including null, gives gray.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color retVal = PFColors.PF_GRAY3;
            if (value is bool)
            {
                if ((bool)value)
                    retVal = PFColors.PF_GREEN;
                else
                    retVal = PFColors.PF_ORANGE;
            }

            // The result is a boxed Color value, not a Brush.
            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that tries to write back through this converter throws here, so bindings
            // using it must be one-way.
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
