/*
 * Three value converters for XAML bindings: one tests for non-empty text, one negates a boolean in
 * both directions, and one turns any value into its string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valnovik.Mobile
{
    /// <summary>
    /// True for a string with text, so a label with nothing to show can be hidden.
    /// </summary>
    public class EmptyStringBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string, such as a number, counts as empty and gives false.
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything but a true bool, null included, gives true, so an unset binding shows as
            // true.
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The same negation runs back, which lets a two-way binding write through this
            // converter.
            return !(value is bool b && b);
        }
    }

    public class ToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null stays null rather than becoming empty text.
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
