using System;
using System.Data.SqlTypes;

namespace Qualeria.Utilities 
{
    /// <summary>
    /// Provides utility methods for working with numbers.
    /// </summary>
    public class NumberUtilities
    {
        /// <summary>
        /// Returns the width a source of sourceHeight by sourceWidth should be drawn at to fit
        /// inside the target box without distortion; GetCorrectHeightOrWidth decides which side
        /// limits.
        /// </summary>
        public static double GetCorrectWidth(double targetHeight, double targetWidth, double sourceHeight, double sourceWidth) 
        {
            return GetCorrectHeightOrWidth(targetHeight, targetWidth, sourceHeight, sourceWidth, false);
        }

        /// <summary>
        /// Determines the height or width a source must be given a target height and width to maintain its aspect ratio.
        /// </summary>
        /// <param name="targetHeight">The desired height.</param>
        /// <param name="targetWidth">The desired width.</param>
        /// <param name="sourceHeight">The initial height of the source.</param>
        /// <param name="sourceWidth">The initial width of the source.</param>
        /// <example>
        /// <code>double height = NumberUtilities.GetCorrectHeight(1080, 1920, 640, 480);</code>
        /// </example>
        public static double GetCorrectHeight(double targetHeight, double targetWidth, double sourceHeight, double sourceWidth) 
        {
            // Passes getHeight as true, so only the fitted height comes back; call GetCorrectWidth
            // with the same arguments for the matching width.
            return GetCorrectHeightOrWidth(targetHeight, targetWidth, sourceHeight, sourceWidth, true);
        }

        /// <summary>
        /// Scales the source to the largest size that fits within the target while keeping its
        /// height-to-width ratio. It returns the height when getHeight is true and the width
        /// otherwise, so the two calls with opposite flags give the two sides of the same fitted
        /// rectangle.
        /// </summary>
        public static double GetCorrectHeightOrWidth(double targetHeight, double targetWidth, double sourceHeight, double sourceWidth, bool getHeight) 
        {
            // Zero or negative dimensions give NaN instead of a division by zero or a negative
            // size. NaN arguments pass this check because every comparison with NaN is false, so
            // they are caught by the final return instead.
            if (targetHeight <= 0 || targetWidth <= 0 || sourceHeight <= 0 || sourceWidth <= 0) 
            {
                return double.NaN;
            }

            /* Calculating aspect ratios. We calculate based on height + width, subtract, and use that to determine if limiting factor is height or width. */
            double targetRatio = targetHeight / targetWidth;
           double sourceRatio = sourceHeight / sourceWidth;
           // A positive difference means the target is relatively taller than the source, so width
           // is the limiting side. A negative one means height limits.
           double targetDiff  = targetRatio - sourceRatio;

            // Equality holds only when the two ratios match bit for bit. A near match falls into
            // one of the branches below, which then return a side within rounding of the target's
            // own.
            if (targetDiff == 0.0) 
            {
                if (getHeight) 
                {
                    return targetHeight;
                }
                return targetWidth;
            }
            if (targetDiff > 0.0) 
            {
                if (getHeight) 
                {
                    // Example: a target 1000 high by 500 wide (ratio 2) and a source 300 by 400
                    // (ratio 0.75) give a difference of 1.25, so the width stays 500 and the
                    // height becomes 500 * 0.75 = 375.
                    return (targetWidth * sourceRatio);
                }
                return targetWidth;
            }
            if (targetDiff < 0.0) 
            {
                if (getHeight) 
                {
                    return targetHeight;
                }
                // Example from the summary above: a target 1080 by 1920 (ratio 0.5625) and a
                // source 640 by 480 (ratio about 1.333) give a negative difference, so the height
                // stays 1080 and the width becomes 1080 / 1.333 = 810.
                return (targetHeight / sourceRatio);
            }

            // Reached only when targetDiff is NaN, for example when an argument is NaN or both
            // target sides are infinite.
            return double.NaN;
        }

        /// <summary>
        /// Calculates the diagonal length of a rectangle.
        /// </summary>
        /// <param name="width">The width of the rectangle,</param>
        /// <param name="height">The height of the rectangle.</param>
        /// <returns>The diagonal length of the rectangle.</returns>
        public static double GetDiagonalLength(double width, double height)
        {
            // A 3 by 4 rectangle gives Sqrt(9 + 16) = 5. Signs drop out in the squares, so
            // negative sides give the same length as their absolute values.
            return Math.Sqrt((width * width) + (height * height));
        }

        /// <summary>
        /// Checks the range of a number and replaces it with the minimum or maximum value if out of range
        /// </summary>
        /// <example>
        /// <code>byte value = Convert.ToByte(NumberUtilities.SetDefaultIfOutOfBounds(TypeCode.Byte, true, value));</code>
        /// </example>
        public static object SetDefaultIfOutOfBounds(TypeCode numericType, bool upperBounds, object value) 
		{
            // Shorthand that treats null as missing rather than as zero and uses the SQL Server
            // maxima for the upper bound.
            return(SetDefaultIfOutOfBounds(numericType, upperBounds, false, value, true));
		}
        /// <summary>
        /// Converts value to the CLR type named by numericType and returns it boxed. When value is
        /// null and treatNullAs0 is false, or when the conversion throws, it returns that type's
        /// maximum if upperBounds is true and its minimum otherwise. The substitute depends only on
        /// upperBounds, not on which side the value overflowed: with TypeCode.Byte and upperBounds
        /// true, both 300 and -5 come back as byte 255. The boxed result always has exactly the
        /// type named, so callers may unbox it directly.
        /// </summary>
        public static object SetDefaultIfOutOfBounds(TypeCode numericType, bool upperBounds, bool treatNullAs0, object value, bool useSqlMaxValues) 
        {
            switch(numericType) 
            {
                case TypeCode.Single: 
                    {
                        float? val = null;
                        // Convert.ToSingle(null) returns 0, so treatNullAs0 turns a null into 0.
                        // Otherwise a null skips conversion and keeps val null, so the bound is
                        // substituted.
                        if (treatNullAs0 || value != null) 
                        {
                            try 
                            {
                                // Format, overflow and invalid-cast errors are swallowed and leave
                                // val null; this includes DBNull.Value and non-numeric strings.
                                // Strings are parsed with the current culture.
                                val = Convert.ToSingle(value);
                            }
                            catch (Exception){}
                        }
                        if (upperBounds) 
                        {
                            return ((val == null) ? (useSqlMaxValues ? SqlSingle.MaxValue.Value : float.MaxValue) : val.Value);
                        }
                        // The lower bound ignores useSqlMaxValues and always uses the CLR minimum.
                        // The same holds in every case below.
                        return ((val == null) ? (float.MinValue) : val.Value);
                    }
                case TypeCode.Double: 
                    {
                        double? val = null;
                        if (treatNullAs0 || value != null) 
                        {
                            try 
                            {
                                val = Convert.ToDouble(value);
                            }
                            catch (Exception) 
                            {}
                        }
                        if (upperBounds) 
                        {
                            return ((val == null)? (useSqlMaxValues ? SqlDouble.MaxValue.Value : double.MaxValue) : val.Value);
                        }
                        return ((val == null) ? (double.MinValue) : val.Value);
                    }
                case TypeCode.Decimal: 
                    {
                        decimal? val = null;
                        if (treatNullAs0 || value != null) 
                        {
                            try 
                            {
                                val = Convert.ToDecimal(value);
                            }
                            catch (Exception) {}
                        }
                        if (upperBounds) 
                        {
                            // SqlMoney's maximum, 922,337,203,685,477.5807, is far below
                            // decimal.MaxValue, so with useSqlMaxValues the substituted decimal
                            // fits a SQL Server money column.
                            return ((val == null) ? (useSqlMaxValues ? SqlMoney.MaxValue.Value : Decimal.MaxValue) : val.Value);
                        }
                        return ((val == null) ? (Decimal.MinValue) : val.Value);
                    }
                // SByte and the unsigned types below have no SQL maximum here, so useSqlMaxValues
                // has no effect on them.
                case TypeCode.SByte: 
                    {
                        sbyte? val = null;
                        if (treatNullAs0 || value != null) 
                        {
                            try 
                            {
                                val = Convert.ToSByte(value);
                            }
                            catch (Exception) {}
                        }
                        if (upperBounds) 
                        {
                            return ((val == null) ? SByte.MaxValue : val.Value);
                        }
                        return ((val == null) ? SByte.MinValue : val.Value);
                    }
                case TypeCode.Int16: 
                    {
                        Int16? val = null;
                        if (treatNullAs0 || value != null) 
                        {
                            try 
                            {
                                val = Convert.ToInt16(value);
                            }
                            catch (Exception) {}
                        }
                        if (upperBounds) 
                        {
                            return ((val == null) ? (useSqlMaxValues ? SqlInt16.MaxValue.Value : Int16.MaxValue) : val.Value);
                        }
                        return ((val == null) ? Int16.MinValue : val.Value);
                    }
                case TypeCode.Int32: 
                    {
                        Int32? val = null;
                        if (treatNullAs0 || value != null) 
                        {
                            try 
                            {
                                val = Convert.ToInt32(value);
                            }
                            catch (Exception) {}
                        }
                        if (upperBounds) 
                        {
                            // Example: value "abc" with upperBounds and useSqlMaxValues both true
                            // fails to parse and returns SqlInt32.MaxValue.Value, which is
                            // 2,147,483,647.
                            return ((val == null) ? (useSqlMaxValues ? SqlInt32.MaxValue.Value : Int32.MaxValue) : val.Value);
                        }
                        return ((val == null) ? Int32.MinValue : val.Value);
                    }
                case TypeCode.Int64: 
                    {
                        Int64? val = null;
                        if (treatNullAs0 || value != null)
                        {
                            try 
                            {
                                val = Convert.ToInt64(value);
                            }
                            catch (Exception) {}
                        }
                        if (upperBounds) 
                        {
                            return ((val == null) ? (useSqlMaxValues ? SqlInt64.MaxValue.Value : long.MaxValue) : val.Value);
                        }
                        return ((val == null) ? long.MinValue : val.Value);
                    }
                case TypeCode.Byte: 
                    {
                        byte? val = null;
                        if (treatNullAs0 || value != null) 
                        {
                            try 
                            {
                                // Example: Convert.ToByte(12.5) rounds half to even and gives 12,
                                // which is in range and is returned unchanged.
                                val = Convert.ToByte(value);
                            }
                            catch (Exception) {}
                        }
                        if (upperBounds) 
                        {
                            return ((val == null) ? byte.MaxValue : val.Value);
                        }
                        return ((val == null) ? byte.MinValue : val.Value);
                    }
                case TypeCode.UInt16: 
                    {
                        ushort? val = null;
                        if (treatNullAs0 || value != null) 
                        {
                            try 
                            {
                                val = Convert.ToUInt16(value);
                            }
                            catch (Exception) {}
                        }
                        if (upperBounds) 
                        {
                            return ((val == null) ? ushort.MaxValue : val.Value);
                        }
                        return ((val == null) ? ushort.MinValue : val.Value);
                    }
                case TypeCode.UInt32: 
                    {
                        UInt32? val = null;
                        if (treatNullAs0 || value != null) 
                        {
                            try 
                            {
                                val = Convert.ToUInt32(value);
                            }
                            catch (Exception) {}
                        }
                        if (upperBounds) 
                        {
                            return ((val == null) ? UInt32.MaxValue : val.Value);
                        }
                        return ((val == null) ? UInt32.MinValue : val.Value);
                    }
                case TypeCode.UInt64: 
                    {
                        UInt64? val = null;
                        if (treatNullAs0 || value != null) 
                        {
                            try 
                            {
                                // A negative input such as -1 overflows Convert.ToUInt64 and is
                                // replaced by ulong.MaxValue or 0, depending on upperBounds.
                                val = Convert.ToUInt64(value);
                            }
                            catch (Exception) {}
                        }
                        if (upperBounds) 
                        {
                            return ((val == null) ? ulong.MaxValue : val.Value);
                        }
                        return ((val == null) ? ulong.MinValue : val.Value);
                    }
                default: 
                    // Boolean, Char, String, DateTime, DBNull, Object and Empty type codes are
                    // rejected, whatever value holds.
                    throw new ArgumentException("numericType not supported");
            }
        }
    }
}
