/*
 * Binding converters between the view models' values and what controls show. The on/off pair and
 * its reverse delegate to BLE.Converters, so their wording follows that class. Two ConvertBack
 * methods throw, so those converters only fit bindings that never write back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valbedor
{
    public class InvertBoolConverter : IValueConverter
    {
        /// <summary>
        /// Anything that is not a true bool, including null, converts to true; ConvertBack uses the
        /// same function.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>
    /// An address of 0.0.0.0, or none, means the interface has no connection.
    /// </summary>
    public class IPToStringConverter : IValueConverter
    {
        /// <summary>
        /// Non-string values become null through the as cast, so they also give "Not Connected".
        /// Otherwise the address passes through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            string.IsNullOrEmpty(value as string) || (string)value == "0.0.0.0" ? "Not Connected" : value;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class NullToBoolConverter : IValueConverter
    {
        /// <summary>
        /// True when the value's text is non-empty. Null and "" give false, while the number 0
        /// gives true because its text is "0".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value?.ToString());
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class NullToStringConverter : IValueConverter
    {
        /// <summary>
        /// This matches ValueToStringConverter except that null becomes an empty string instead of
        /// null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString() ?? "";
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public class ValueToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString();
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    /// <summary>
    /// The product's "on"/"off" as a switch's bool, through Valbedor.BLE.Converters.
    /// </summary>
    public class OnOffToBoolConverter : IValueConverter
    {
        /// <summary>
        /// A null value is passed as an empty string; what that maps to is decided by
        /// BLE.Converters.OnOffToBool.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => BLE.Converters.OnOffToBool(value?.ToString() ?? "");
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => BLE.Converters.BoolToOnOFF(value is bool b && b);
    }

    /// <summary>
    /// The reverse of OnOffToBoolConverter: a bool becomes the product's on/off text, and the text
    /// becomes a bool.
    /// </summary>
    public class BoolToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => BLE.Converters.BoolToOnOFF(value is bool b && b);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => BLE.Converters.OnOffToBool(value?.ToString() ?? "");
    }
}
