/*
 * Provides a text box that accepts numbers of a chosen TypeCode and checks them against limits in
 * a chosen culture. Setting NumberType clamps MinValue and MaxValue and rebuilds a matching
 * ValidationRule. On Loaded that rule is attached to the Text binding, and a ConverterParameter on
 * that binding is taken as the display format. Each time focus leaves an enabled, editable box,
 * the text is reparsed and rewritten as a grouped number, a currency amount or a whole number. The
 * three internal rule classes hold their own copies of nullability, error content, culture and
 * limits, copied from the box when the rule is rebuilt.
 */
using Qualeria.Utilities;
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPF
{
    /// <summary>
    /// Text box for numeric entry whose validation and display depend on NumberType, the limits and
    /// OverrideCultureInfo.
    /// </summary>
    public class NumberTextBox : TextBox
    {
        /// <summary>
        /// Records that NumberType was set explicitly, so Loaded only falls back to Int32 when it
        /// never was.
        /// </summary>
        private bool _typeSet = false;
        /// <summary>
        /// Display format taken from the binding's ConverterParameter, or built once for decimals
        /// and then kept.
        /// </summary>
        string _formatString;
        /// <summary>
        /// Rule instance reused across updates so that the copy already added to the binding keeps
        /// receiving new settings.
        /// </summary>
        ValidationRule _validationRule;
        private TypeCode _typeCode;
        private object _maxValue;
        private object _minValue;

        public NumberTextBox()
        {
            IsNullable = true;
            // Default message shown by every rule, looked up through the localization factory.
            ErrorContent = Localization.LocalizationResourceFactory.Get("TheFigureIsNotValid");
            OverrideCultureInfo = CultureInfo.CurrentCulture;
            VerticalAlignment = VerticalAlignment.Center;
            Loaded += NumberTextBox_Loaded;
            Unloaded += NumberTextBox_Unloaded;
        }

        /// <summary>
        /// Detaches the focus handlers added in Loaded, so a box that is loaded again does not run
        /// them twice.
        /// </summary>
        private void NumberTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            GotFocus -= NumberTextBox_GotFocus;
            LostFocus -= NumberTextBox_LostFocus;
        }

        /// <summary>
        /// Changing the type clamps the limits first and then rebuilds the rule, because the rule
        /// copies MinValue and MaxValue when it is built.
        /// </summary>
        public TypeCode NumberType
        {
            get
            {
                return _typeCode;
            }
            set
            {
                // Assigning the same type again does nothing and does not mark the type as set.
                if (value != _typeCode)
                {
                    _typeCode = value;
                    _typeSet = true;

                    SetDefaultMinMaxIfOutOfBounds(_typeCode);
                    ValidationRule oldRule = _validationRule;
                    _validationRule = UpdateValidationRule(_typeCode, _validationRule);

                    if (IsLoaded && !ReferenceEquals(oldRule, _validationRule))
                    {
                        Binding binding = BindingOperations.GetBinding(this, TextProperty);
                        if (!(binding is null) && !(binding.ValidationRules is null))
                        {
                            if (!(oldRule is null))
                                binding.ValidationRules.Remove(oldRule);
                            if (!(_validationRule is null) && !binding.ValidationRules.Contains(_validationRule))
                                binding.ValidationRules.Add(_validationRule);
                        }
                    }
                }
            }
        }

        public object MaxValue
        {
            get => _maxValue;
            set
            {
                // Passes the value through NumberUtilities.SetDefaultIfOutOfBounds with true here
                // and false in MinValue, so each limit is judged against the current NumberType.
                _maxValue = NumberUtilities.SetDefaultIfOutOfBounds(NumberType, true, value);
                UpdateValidationRule(NumberType, _validationRule);
            }
        }

        public object MinValue
        {
            get => _minValue;
            set
            {
                _minValue = NumberUtilities.SetDefaultIfOutOfBounds(NumberType, false, value);
                UpdateValidationRule(NumberType, _validationRule);
            }
        }

        public bool ValidatesOnTargetUpdated { get; set; }

        public bool IsNullable { get; set; }

        public object ErrorContent { get; set; }

        public byte NumberOfDecimals { get; set; }

        public CultureInfo OverrideCultureInfo { get; set; }

        /// <summary>
        /// Attaches the focus handlers, makes sure a type and a culture exist, wires the rule into
        /// the Text binding and formats the starting text.
        /// </summary>
        private void NumberTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            GotFocus += new RoutedEventHandler(NumberTextBox_GotFocus);
            LostFocus += new RoutedEventHandler(NumberTextBox_LostFocus);

            // The TypeCode field starts as Empty, so assigning Int32 here always counts as a
            // change and goes through the setter, which builds the rule.
            if (!_typeSet)
            {
                NumberType = TypeCode.Int32;
            }

            if (OverrideCultureInfo is null)
            {
                OverrideCultureInfo = CultureInfo.CurrentCulture;
            }

            _validationRule = UpdateValidationRule(NumberType, _validationRule);

            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromName(NotifyObject.GetPropertyName(() => Text), typeof(TextBox), typeof(TextBox));

            if (descriptor != null)
            {
                if (descriptor.DependencyProperty != null)
                {
                    Binding binding = BindingOperations.GetBinding(this, TextProperty);

                    if (binding != null)
                    {
                        // A ConverterParameter such as "N2" becomes the format that LostFocus uses
                        // for decimal and whole-number types.
                        if (binding.ConverterParameter != null)
                            _formatString = binding.ConverterParameter.ToString();
                        // The Contains check keeps the same rule from being added again when the
                        // control is loaded more than once.
                        if (!(_validationRule is null))
                            if (!(binding.ValidationRules is null))
                                if (!binding.ValidationRules.Contains(_validationRule))
                                    binding.ValidationRules.Add(_validationRule);
                    }
                }
            }

            // Formats whatever the binding put into Text, so a bound 1234 shows as "1,234" under
            // en-US before the user touches it.
            NumberTextBox_LostFocus(this, e);
        }

        /// <summary>
        /// Selecting everything on focus lets typing replace the formatted value instead of editing
        /// inside it.
        /// </summary>
        private void NumberTextBox_GotFocus(object sender, RoutedEventArgs e)
            => SelectAll();

        /// <summary>
        /// Reparses Text in OverrideCultureInfo and writes it back in display form; text that does
        /// not parse stays as typed so the validation error remains visible.
        /// </summary>
        private void NumberTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            string numberOfDecimals = NumberOfDecimals.ToString("G");
            // Disabled or read-only boxes keep their text unchanged.
            if (!(IsEnabled && !IsReadOnly)) return;

            switch (NumberType)
            {
                case TypeCode.Double:
                    // With NumberOfDecimals 2 and en-US, "1234.5" becomes "1,234.50" through the
                    // format "N2".
                    if (double.TryParse(Text, NumberStyles.Number, OverrideCultureInfo.NumberFormat, out var doubleResult))
                    {
                        Text = doubleResult.ToString(string.Format("N{0}", numberOfDecimals), OverrideCultureInfo);
                    }

                    break;

                case TypeCode.Decimal:
                    // NumberStyles.Currency also accepts a currency symbol, so text already
                    // formatted as currency reads back in.
                    if (decimal.TryParse(Text, NumberStyles.Currency, OverrideCultureInfo.NumberFormat, out var decimalResult))
                    {
                        // The format is built on the first successful parse and then kept, so a
                        // later change to NumberOfDecimals no longer affects it; "C" alone uses
                        // the culture's own number of currency digits.
                        if (string.IsNullOrEmpty(_formatString))
                            _formatString = (NumberOfDecimals == 0 ? "C" : string.Format("C{0}", numberOfDecimals));

                        Text = decimalResult.ToString(_formatString, OverrideCultureInfo);
                    }

                    break;

                default:
                    // Unsigned parsing is tried first so values above long.MaxValue still format;
                    // a negative such as "-5" fails here and is handled by the long parse below.
                    if (ulong.TryParse(Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, OverrideCultureInfo.NumberFormat, out var resultUInt64))
                    {
                        if (!(_formatString is null))
                            Text = resultUInt64.ToString(_formatString, OverrideCultureInfo);
                        else
                            Text = resultUInt64.ToString("N0", OverrideCultureInfo);
                    }
                    else
                    {
                        if (long.TryParse(Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, OverrideCultureInfo.NumberFormat, out var resultInt64))
                        {
                            if (!(_formatString is null))
                                Text = resultInt64.ToString(_formatString, OverrideCultureInfo);
                            else
                                Text = resultInt64.ToString("N0", OverrideCultureInfo);
                        }
                    }

                    break;
            }
        }

        private void SetupConverter(Binding binding)
        {
            IValueConverter converter = null;

            switch (NumberType)
            {
                case TypeCode.Int32:
                    converter = new IntToStringConverter();
                    break;
                case TypeCode.Double:
                    converter = new DoubleToStringConverter();
                    break;
                case TypeCode.Decimal:
                    converter = new DecimalToStringConverter();
                    break;
            }

            binding.Converter = converter;
        }

        private Binding CloneBinding(Binding binding)
        {
            if (binding is null)
                return null;

            return new Binding(binding.Path.Path) { Source = binding.Source };
        }

        private void SetDefaultMinMaxIfOutOfBounds(TypeCode numericType)
        {
            MaxValue = NumberUtilities.SetDefaultIfOutOfBounds(NumberType, true, MaxValue);
            MinValue = NumberUtilities.SetDefaultIfOutOfBounds(NumberType, false, MinValue);
        }

        private ValidationRule InitializeValidationRule(TypeCode numericType) => UpdateValidationRule(numericType, null);

        /// <summary>
        /// Reuses the given rule if it is already of the class for the type, otherwise creates one,
        /// then copies the box's current settings into it; returns null for non-numeric types.
        /// </summary>
        private ValidationRule UpdateValidationRule(TypeCode numericType, ValidationRule validationRule)
        {
            ValidationRule vr = null;

            switch (numericType)
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                    // A rule of a different class, left over from a previous type, is replaced by
                    // a new one.
                    if (!(validationRule is NumberTextboxIntValidationRule vrInt) || vrInt is null)
                        vrInt = new NumberTextboxIntValidationRule();

                    vrInt.Nullable = IsNullable;
                    vrInt.ErrorContent = ErrorContent;
                    vrInt.OverrideCultureInfo = OverrideCultureInfo;
                    // Convert.ToInt64 turns a null limit into 0.
                    vrInt.Min = Convert.ToInt64(MinValue);
                    vrInt.Max = Convert.ToInt64(MaxValue);
                    vr = vrInt;
                    break;

                case TypeCode.Single:
                case TypeCode.Double:
                    if (!(validationRule is NumberTextboxDoubleValidationRule vrDouble) || vrDouble is null)
                        vrDouble = new NumberTextboxDoubleValidationRule();

                    vrDouble.Nullable = IsNullable;
                    vrDouble.ErrorContent = ErrorContent;
                    vrDouble.OverrideCultureInfo = OverrideCultureInfo;
                    vrDouble.Min = Convert.ToDouble(MinValue);
                    vrDouble.Max = Convert.ToDouble(MaxValue);
                    vr = vrDouble;
                    break;

                case TypeCode.Decimal:
                    if (!(validationRule is NumberTextboxDecimalValidationRule vrDecimal) || vrDecimal is null)
                        vrDecimal = new NumberTextboxDecimalValidationRule();

                    vrDecimal.Nullable = IsNullable;
                    vrDecimal.ErrorContent = ErrorContent;
                    vrDecimal.OverrideCultureInfo = OverrideCultureInfo;
                    vrDecimal.Min = Convert.ToDecimal(MinValue);
                    vrDecimal.Max = Convert.ToDecimal(MaxValue);
                    vr = vrDecimal;
                    break;

                default:
                    break;
            }

            if (!(vr is null))
                vr.ValidatesOnTargetUpdated = ValidatesOnTargetUpdated;

            return vr;
        }

    }

    /// <summary>
    /// Accepts whole numbers within inclusive limits in the override culture, or in the binding's
    /// culture when no override is set.
    /// </summary>
    internal class NumberTextboxIntValidationRule : ValidationRule
    {
        public NumberTextboxIntValidationRule()
        {
            Nullable = true;
            Min = 0L;
            Max = long.MaxValue;
        }

        public object ErrorContent { get; set; }
        public CultureInfo OverrideCultureInfo { get; set; }
        public long Min { get; set; }
        public long Max { get; set; }
        public bool Nullable { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult vr = new ValidationResult(true, null);

            // When nullable, null or whitespace-only text counts as valid, so the bound value may
            // be cleared.
            if (Nullable)
            {
                if (value is null || (value is string && (value as string).Trim() == ""))
                    return vr;
            }

            if (!(Nullable) && value is null)
                return new ValidationResult(false, ErrorContent);

            CultureInfo ci = OverrideCultureInfo ?? cultureInfo;

            long i = -1;

            // Values that are not strings become null through the as cast, fail to parse and are
            // reported invalid.
            if (!long.TryParse(value as string, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, ci, out i))
                vr = new ValidationResult(false, ErrorContent);
            else if (i < Min || i > Max)
                vr = new ValidationResult(false, ErrorContent);

            return vr;
        }
    }

    /// <summary>
    /// Accepts floating-point text, including exponents, within inclusive limits.
    /// </summary>
    internal class NumberTextboxDoubleValidationRule : ValidationRule
    {
        public NumberTextboxDoubleValidationRule()
        {
            Nullable = true;
            Min = 0.0;
            Max = double.MaxValue;
        }

        public object ErrorContent { get; set; }
        public CultureInfo OverrideCultureInfo { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public bool Nullable { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult vr = new ValidationResult(true, null);

            if (Nullable)
            {
                if (value is null || (value is string && (value as string).Trim() == ""))
                    return vr;
            }

            double d = 0.0;
            CultureInfo ci = OverrideCultureInfo ?? cultureInfo;

            if (value is double)
                d = (double)value;
            else if (!double.TryParse(value as string, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, ci, out d))
                vr = new ValidationResult(false, ErrorContent);
            else if (!(d >= Min) || !(d <= Max))
                vr = new ValidationResult(false, ErrorContent);

            return vr;
        }
    }

    /// <summary>
    /// Accepts currency-formatted decimals; the default upper limit is SqlMoney.MaxValue and the
    /// default lower limit is zero.
    /// </summary>
    internal class NumberTextboxDecimalValidationRule : ValidationRule
    {
        public NumberTextboxDecimalValidationRule()
        {
            Nullable = true;
            SqlMoney sqlMoney = SqlMoney.MaxValue;
            Max = sqlMoney.ToDecimal();
            Min = decimal.Zero;
        }

        public object ErrorContent { get; set; }

        public CultureInfo OverrideCultureInfo { get; set; }

        public bool Nullable { get; set; }

        public decimal Min { get; set; }

        public decimal Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (Nullable)
            {
                if (value is null || (value != null && value.ToString().Trim() == ""))
                    return ValidationResult.ValidResult;
            }

            // With no override this uses CurrentCulture rather than the culture the binding passes
            // in.
            CultureInfo ci = OverrideCultureInfo ?? CultureInfo.CurrentCulture;
            decimal d = default(decimal);

            if (value is decimal)
                d = (decimal)value;
            else if (!decimal.TryParse(value.ToString(), NumberStyles.Currency, ci, out d))
                return new ValidationResult(false, ErrorContent);
            else if (!(d >= Min) || !(d <= Max))
                return new ValidationResult(false, ErrorContent);

            return ValidationResult.ValidResult;
        }
    }
}
