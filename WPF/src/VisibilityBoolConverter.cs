/*
 * Converts in either direction through one routine that branches on the runtime type. A Visibility
 * becomes a bool, a bool becomes a Visibility, and anything else passes through unchanged. Convert
 * and ConvertBack therefore behave identically, and Invert is applied through one helper on both
 * paths.
 */
using Localization;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPF
{
    /// <summary>
    /// Converts a Visibility to and from a boolean value. Checks for both Visibility.Hidden and Visibility.Collapsed, returning "false"
    /// unless the visibility is <c>Visibile</c>. Can return <c>Visibility.Hidden</c> or <c>Visibility.Collapsed</c>.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility)), ValueConversion(typeof(Visibility), typeof(bool))]
    public class VisibilityBoolConverter : BasicValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VisibilityBoolConverter"/> class.
        /// </summary>
        public VisibilityBoolConverter()
        {
            // set defaults
            Invert = false;
            // Collapsed is the default, so false removes the element from layout; setting Hidden
            // instead keeps its space reserved.
            ReturnOnFalse = Visibility.Collapsed;
        }

        /// <summary>
        /// Convert value to one of <c>Visibility.Collapsed</c> or <c>Visiblity.Visible</c> (by default).
        /// </summary>
        /// <remarks>
        /// If the value is a boolean it is converted as follows: 
        /// if <see cref="Invert"/> is <c>true</c>, <c>false</c> converts to <c>Visibility.Visibile</c> otherwise, <c>Visiblity.Collapsed</c>
        /// is returned. If <c>true</c>, <c>false</c> converts to <c>Visibility.Collapsed</c> otherwise, <c>Visiblity.Visible</c>
        /// is returned.
        /// </remarks>
        public Visibility ReturnOnFalse { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertObject(value);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertObject(value);
        }

        /// <summary>
        /// The input's type decides the direction, not which method called. For example,
        /// ConvertBack given a bool returns a Visibility.
        /// </summary>
        private object ConvertObject(object value)
        {
            if(value is Visibility)
            {
                return ConvertVisibilityToBool((Visibility)value);
            }
            if(value is bool)
            {
                return ConvertBoolToVisibility((bool)value);
            }
            return value;
        }

        /// <summary>
        /// With Invert off, true gives Visible and false gives ReturnOnFalse. With Invert on, false
        /// gives Visible and true gives ReturnOnFalse. The nullable return is never null here.
        /// </summary>
        private Visibility? ConvertBoolToVisibility(bool value)
        {
            if (TryNegate(value))
                return Visibility.Visible;
            return ReturnOnFalse;
        }

        private bool ConvertVisibilityToBool(Visibility visibility)
        {
            switch (visibility) // Byte values are 0 <- Visible, 1 <- Hidden, 2 <- Collapsed
            {
                // Truth table so that we don't have to think about it...
                // Visibility.Visible not inverted -> true
                // Visibility.Visible and inverted -> false
                // Visibility.Collapsed or .Hidden not inverted -> false
                // Visibility.Collapsed or .Hidden and inverted -> true
                case Visibility.Hidden:
                case Visibility.Collapsed:
                    return TryNegate(false);
                // Visible is the only defined value reaching this branch; it counts as true before
                // inversion.
                default:
                    return TryNegate(true);
            }
        }

        /// <summary>
        /// Both directions share this helper, so a round trip restores the original value. For
        /// example, with Invert on, false becomes Visible, and Visible converts back to false.
        /// </summary>
        private bool TryNegate(bool value)
        {
            if (Invert)
                return !value;
            return value;
        }
    }
}
