using System;
using System.Globalization;
using System.Windows.Data;

namespace PELVAVAN.HelpClasses
{
    /// <summary>
    /// Binds a radio button to an enum property: it is checked when the value's name equals the
    /// ConverterParameter, and checking it sets that value.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null != value && value.ToString().Equals(parameter as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
