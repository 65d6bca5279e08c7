/*
 * Two-way WPF binding converter that negates bool values in both directions and passes any
 * non-bool value, including null, through unchanged, so true is shown as false and false is
 * written back as true.
 */
using System.Windows.Data;
using System;
using System.Windows;
using System.Globalization;
using System.Drawing.Imaging;

namespace LabelsMaker.Models.Converters
{
    /// <summary>
    /// Конвертер, инвертирующий логическое значение
    /// </summary>
    public class BoolInverterConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
        {
            if (value is bool b) return !b;
            return value;
        }
        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
        {
            if (value is bool b) return !b;
            return value!;
        }
    } 
}
