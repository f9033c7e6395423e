/*
 * A text box that takes only numeric characters and whose NumberType decides the min/max ranges,
 * the validation rule it builds and how text is reformatted. On Loaded it hooks the focus handlers
 * and defaults the type to Int32 if none was set. It also reads a format string from the Text
 * binding's ConverterParameter, adds its rule to that binding, and formats the current text once.
 * Gaining focus selects all the text. Leaving the field parses the text with OverrideCultureInfo
 * and rewrites it as a grouped number, currency or integer. Unloaded removes the focus handlers so
 * a later Loaded does not hook them twice.
 */
using Qualeria.Utilities;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace WPF
{
	public class DoubleTextBox : TextBox
	{
		/// <summary>
		/// Set only by the NumberType setter. Assigning TypeCode.Empty, the field's default, leaves
		/// it false because the setter ignores unchanged values.
		/// </summary>
		private bool _typeSet;
		/// <summary>
		/// Comes from the binding's ConverterParameter. For Decimal it is also filled on the first
		/// successful parse and kept from then on.
		/// </summary>
		private string _formatString;

		/// <summary>
		/// Built for the current type. When a later type belongs to the same rule family, this
		/// object is reused and updated in place.
		/// </summary>
		private ValidationRule _validationRule;

		public DoubleTextBox ()
		{
			IsNullable = true;
			ErrorContent = Localization.LocalizationResourceFactory.Get( "TheFigureIsNotValid" );
			OverrideCultureInfo = CultureInfo.CurrentCulture;
			VerticalAlignment = System.Windows.VerticalAlignment.Center;

			Loaded += NumberTextBox_Loaded;
			Unloaded += NumberTextBox_Unloaded;
		}

		private void NumberTextBox_Unloaded( object sender, RoutedEventArgs e )
		{
			this.GotFocus -= NumberTextBox_GotFocus;
			this.LostFocus -= NumberTextBox_LostFocus;
		}

		public TypeCode NumberType
		{
			get { return _typeCode; }
			set
			{
				if ( value != _typeCode )
				{
					_typeCode = value;
					_typeSet = true;

					SetDefaultMinMaxIfOutOfBounds(_typeCode);
					_validationRule = UpdateValidationRule(_typeCode, _validationRule);
				}
			}
		}

		private TypeCode _typeCode;

		public object MaxValue
		{
			get { return _maxValue; }
			set
			{
				_maxValue = NumberUtilities.SetDefaultIfOutOfBounds( NumberType, true, value );
				// The result is not stored. The existing rule object is updated in place only when
				// its kind matches NumberType.
				UpdateValidationRule( NumberType, _validationRule );
			}
		}
		private object _maxValue;

		public object MinValue
		{
			get { return _minValue; }
			set
			{
				_minValue = NumberUtilities.SetDefaultIfOutOfBounds( NumberType, false, value );
				UpdateValidationRule( NumberType, _validationRule );
			}
		}
		private object _minValue;

		public bool ValidatesOnTargetUpdated { get; set; }
		public bool IsNullable { get; set; }
		public object ErrorContent { get; set; }

		public byte NumberOfDecimals { get; set; }
		public CultureInfo OverrideCultureInfo { get; set; }

		#region event handlers

		private void NumberTextBox_Loaded( object sender, RoutedEventArgs e )
		{
			this.GotFocus += NumberTextBox_GotFocus;
			this.LostFocus += NumberTextBox_LostFocus;

			if ( !_typeSet )
			{
				NumberType = TypeCode.Int32;
			}

			if ( OverrideCultureInfo == null )
			{
				OverrideCultureInfo = CultureInfo.CurrentCulture;
			}

			// The descriptor only serves as a guard that Text is a dependency property before the
			// binding is read.
			var dpd = DependencyPropertyDescriptor.FromName( NotifyObject.GetPropertyName<string>( () => Text ), typeof( TextBox ), typeof( TextBox ) );
			if ( dpd != null && dpd.DependencyProperty != null )
			{
				var binding = BindingOperations.GetBinding( this, TextProperty );
				if ( binding != null )
				{
					if ( binding.ConverterParameter != null )
					{
						_formatString = binding.ConverterParameter.ToString();
					}

					// The Contains check keeps the rule from being added again when the control is
					// unloaded and loaded a second time.
					if ( _validationRule != null && binding.ValidationRules != null && !binding.ValidationRules.Contains( _validationRule ) )
					{
						binding.ValidationRules.Add( _validationRule );
					}
				}
			}
			
			// Formats the initial bound text once, so it appears in display form before the user
			// ever focuses the box.
			NumberTextBox_LostFocus(this, e);
		}
		
		private void NumberTextBox_GotFocus( object sender, RoutedEventArgs e )
		{
			this.SelectAll();
		}

		private void NumberTextBox_LostFocus( object sender, RoutedEventArgs e )
		{
			// This is the decimal count as digits. For example, NumberOfDecimals 2 gives "2", so a
			// Double uses "N2", and 1234.5 in en-US shows "1,234.50".
			var numFormat = NumberOfDecimals.ToString( "G" );
			// Disabled or read-only boxes keep their text exactly as it is.
			if ( !IsEnabled || IsReadOnly )
			{
				return;
			}

			switch ( NumberType )
			{
				case TypeCode.Double:
					double d;
					// NumberStyles.Number accepts group separators and a decimal point. Text that
					// fails to parse stays as typed.
					if ( double.TryParse( Text, NumberStyles.Number, OverrideCultureInfo.NumberFormat, out d ) )
					{
						Text = d.ToString( string.Format( "N{0}", numFormat ), OverrideCultureInfo );
						return;
					}
					break;
				case TypeCode.Decimal:
					decimal m;
					// Currency style also accepts the currency symbol. With en-US and 2 decimals,
					// "$1234.5" becomes "C2" and shows "$1,234.50". Because the chosen format is
					// kept, later changes to NumberOfDecimals do not affect it.
					if ( decimal.TryParse( Text, NumberStyles.Currency, OverrideCultureInfo.NumberFormat, out m ) )
					{
						if ( string.IsNullOrEmpty(_formatString) )
						{
							_formatString = NumberOfDecimals == 0 ? "C" : string.Format("C{0}", numFormat);
						}

						Text = m.ToString(_formatString, OverrideCultureInfo);
						return;
					}
					break;
				default:
					long i;
					ulong u;
					
					// ulong is tried first so values above long.MaxValue survive. Negative text
					// fails here and falls through to long: "-1500" shows as "-1,500". No decimal
					// point is allowed, so "12.5" stays unchanged.
					if ( ulong.TryParse( Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, OverrideCultureInfo.NumberFormat, out u ) )
					{
						if ( _formatString != null )
						{
							Text = u.ToString( _formatString, OverrideCultureInfo );
						}
						else
						{
							Text = u.ToString( "N0", OverrideCultureInfo );
						}

						return;
					}
					else if ( long.TryParse( Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, OverrideCultureInfo.NumberFormat, out i ) )
					{
						if ( _formatString != null )
						{
							Text = i.ToString( _formatString, OverrideCultureInfo );
						}
						else
						{
							Text = i.ToString( "N0", OverrideCultureInfo );
						}
					}

					break;
			}
		}
		#endregion

		/// <summary>
		/// Types other than Int32, Double and Decimal get a null converter, which replaces any
		/// converter already on the binding.
		/// </summary>
		private void SetupConverter( Binding binding )
		{
			IValueConverter converter = null;

			switch ( NumberType )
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

		/// <summary>
		/// Only the path and the source are copied. Mode, converter and validation rules are not
		/// carried over.
		/// </summary>
		private Binding CloneBinding( Binding binding )
		{
			if ( binding == null )
			{
				return null;
			}

			var newBinding = new Binding( binding.Path.Path );
			newBinding.Source = binding.Source;

			return newBinding;
		}

		private void SetDefaultMinMaxIfOutOfBounds( TypeCode numericType )
		{
			// These go through the property setters, which also refresh the rule each time.
			MaxValue = NumberUtilities.SetDefaultIfOutOfBounds( NumberType, true, MaxValue );
			MinValue = NumberUtilities.SetDefaultIfOutOfBounds( NumberType, false, MinValue );
		}

		private ValidationRule InitializeValidationRule( TypeCode numericType )
		{
			return UpdateValidationRule( numericType, null );
		}

		/// <summary>
		/// Reuses the given rule if it is the right kind, otherwise creates a new one. It then
		/// copies nullability, error text, culture and bounds into it. Any TypeCode not listed,
		/// such as UInt64, gets null.
		/// </summary>
		private ValidationRule UpdateValidationRule( TypeCode numericType, ValidationRule validationRule )
		{
			ValidationRule rule = null;

			switch ( numericType )
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
					var intRule = validationRule as NumberTextboxIntValidationRule;
					if ( intRule == null )
					{
						intRule = new NumberTextboxIntValidationRule();
					}
					intRule.Nullable = IsNullable;
					intRule.ErrorContent = ErrorContent;
					intRule.OverrideCultureInfo = OverrideCultureInfo;

					intRule.Min = Convert.ToInt64( MinValue );
					intRule.Max = Convert.ToInt64( MaxValue );

					rule = intRule;
					break;
				case TypeCode.Single:
				case TypeCode.Double:
					var doubleRule = validationRule as NumberTextboxDoubleValidationRule;
					if ( doubleRule == null )
					{
						doubleRule = new NumberTextboxDoubleValidationRule();
					}
					doubleRule.Nullable = IsNullable;
					doubleRule.ErrorContent = ErrorContent;
					doubleRule.OverrideCultureInfo = OverrideCultureInfo;

					doubleRule.Min = Convert.ToDouble( MinValue );
					doubleRule.Max = Convert.ToDouble( MaxValue );


					rule = doubleRule;
					break;

				case TypeCode.Decimal:
					var decimalRule = validationRule as NumberTextboxDecimalValidationRule;
					if ( decimalRule == null )
					{
						decimalRule = new NumberTextboxDecimalValidationRule();
					}
					decimalRule.Nullable = IsNullable;
					decimalRule.ErrorContent = ErrorContent;
					decimalRule.OverrideCultureInfo = OverrideCultureInfo;

					decimalRule.Min = Convert.ToDecimal( MinValue );
					decimalRule.Max = Convert.ToDecimal( MaxValue );

					rule = decimalRule;
					break;
			}

			if ( rule != null )
			{
				// Applied after the switch so that every rule kind gets this flag.
				rule.ValidatesOnTargetUpdated = ValidatesOnTargetUpdated;
			}

			return rule;
		}

		protected override void OnTextInput( TextCompositionEventArgs e )
		{
			// Input marked handled is skipped by the text editor, so a composition with no allowed
			// character never reaches the text.
			e.Handled = !DoubleCharChecker( e.Text );
			base.OnTextInput( e );
		}

		/// <summary>
		/// Returns true as soon as any character is '-', '.', ',' or a Char.IsNumber character, so
		/// "a1" is accepted as a whole. An empty string returns false.
		/// </summary>
		private bool DoubleCharChecker( string str )
		{
			string text = str;
			for ( int i = 0 ; i < text.Length ; i++ )  
			{
				Char chvalue = text[i];

				if ( chvalue.Equals( '-' ) )
					return true;
				if ( chvalue.Equals( '.' ) )
					return true;
				if ( chvalue.Equals( ',' ) )
					return true;
				if ( Char.IsNumber( chvalue) )
					return true;
			}
			return false;
		}
	}
}
