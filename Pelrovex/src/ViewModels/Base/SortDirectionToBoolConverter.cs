/*
 * Two-way WPF converter between a list sort direction and a bool: Ascending maps to true and any
 * other direction to false, and on the way back true maps to Ascending and false to Descending.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace Pelrovex.ViewModels.Base;

/// <summary>
/// Конвертер значений для сортировки списка
/// </summary>
public class SortDirectionToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (ListSortDirection)value == ListSortDirection.Ascending;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (bool)value ? ListSortDirection.Ascending : ListSortDirection.Descending;
    }
}
