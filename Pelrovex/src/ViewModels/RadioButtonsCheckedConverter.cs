/*
 * Lets radio buttons share one bound value: a button is checked when that value equals its
 * parameter, and checking it writes the parameter back.
 */
using System;
using System.Windows.Data;

namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Конвертер позволяющий переключать селекторы зависимые по значению
    /// </summary>
    public class RadioButtonsCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null && value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unchecking yields Binding.DoNothing, so only the newly checked button updates the
            // source.
            return value != null && value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
