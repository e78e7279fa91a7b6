/*
 * Maps a bound boolean to one of two settable objects for WPF binding, and maps them back; two
 * shared instances pair true and false with Visible and Collapsed, either way round.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PriraRa.Views.Converters
{
    internal class ConditionalBooleanConverter : IValueConverter
    {
        public object TrueValue { get; set; }
        public object FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-boolean value, such as an unset source, yields FalseValue rather than
            // failing.
            if (!(value is bool))
                return FalseValue;

            return (bool)value == false ? FalseValue : TrueValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // TrueValue is checked first, so if both values are equal the result is true; a value
            // matching neither gives null.
            if (object.Equals(value, TrueValue))
                return true;
            if (object.Equals(value, FalseValue))
                return false;

            return null;
        }

        public static readonly ConditionalBooleanConverter TrueToVisibleFalseToCollapsedConverter =
            new ConditionalBooleanConverter { TrueValue = Visibility.Visible, FalseValue = Visibility.Collapsed };

        public static readonly ConditionalBooleanConverter TrueToCollapsedFalseToVisibleConverter =
            new ConditionalBooleanConverter { TrueValue = Visibility.Collapsed, FalseValue = Visibility.Visible };
    }
}
