/*
 * Converts Boolean binding values to their negation in both directions, so a true source reads as
 * false in the view and a false one as true; values of any other type pass through untouched.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;


namespace RalraLin.Views
{
    public class BoolInverterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only act on Boolean types
            if (value is Boolean)
            {
                return !(Boolean)value;
            }
            // Non-Boolean input, including null, is returned as is.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only act on Boolean types
            if (value is Boolean)
            {
                return !(Boolean)value;
            }
            return value;
        }
    }

}
