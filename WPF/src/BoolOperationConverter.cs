/*
 * Reduces several bound values to one boolean using a selectable operator, which defaults to And.
 * A single non-boolean entry, such as a binding's unset value while it is still resolving, makes
 * the result false.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace WPF
{
    /// <summary>
    /// Combines multiple boolean values with the configured <see cref="Operator"/>.
    /// Returns <c>false</c> unless all values are booleans.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class BoolOperationConverter : OneWayMultiValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BoolOperationConverter"/> class.
        /// </summary>
        public BoolOperationConverter()
        {
            // set defaults
            Operator = Operator.And;
        }

        public Operator Operator { get; set; }

        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            if(values != null)
            {
                // An empty array passes this check. It then gives true under And, because All
                // holds on no elements, and false under Or and Xor.
                if(values.All(a => a is bool))
                {
                    bool[] collection = values.Cast<bool>().ToArray();

                    switch (Operator)
                    {
                        case Operator.And:
                            result = collection.All(a => a == true);
                            break;
                        case Operator.Or:
                            result = collection.Any(a => a == true);
                            break;
                        case Operator.Xor:
                            // Xor compares only the first two values and ignores the rest; with a
                            // single value it stays false. For example, (true, false, true) gives
                            // true.
                            if(collection.Length > 1)
                                result = (collection[0] ^ collection[1]);
                            break;
                        default:
                            // This is reached only for an Operator value outside the three named
                            // members, such as an integer cast to the enum.
                            throw new ArgumentOutOfRangeException();
                    }
                }               
            }
            return result;
        }
    }

    /// <summary>
    /// Indicates which operation to perform.
    /// </summary>
    public enum Operator
    {
        And,
        Or,
        Xor,
    }
}
