using System.Linq;

namespace Qualeria.Utilities
{
    public static class StringUtils
    {
        /// <summary>
        /// Removes leading zeros from a number text ("007" gives "7"); a text of zeros only gives "0".
        /// </summary>
        public static string TrimZeros( this string value )
        {
            if ( string.IsNullOrEmpty( value ) )
            {
                return value;
            }

            var trimmed = value.TrimStart( '0' );
            return trimmed.Length == 0 ? "0" : trimmed;
        }

        /// <summary>
        /// Removes all leading zeros ("007" gives "7", "0" gives "").
        /// </summary>
        public static string StripLeadingZeros( this string value )
        {
            return value?.TrimStart( '0' );
        }

        /// <summary>
        /// True when the text is not empty and holds digits only.
        /// </summary>
        public static bool IsNumeric( string value )
        {
            return !string.IsNullOrEmpty( value ) && value.All( char.IsDigit );
        }
    }
}
