/*
 * Checks three parts of NumberUtilities: fitting a source size into a target box while keeping its
 * shape, the diagonal length, and SetDefaultIfOutOfBounds. SetDefaultIfOutOfBounds converts a
 * string to a numeric TypeCode and falls back to the type's maximum or minimum when the string is
 * missing or unparsable. The maximums come from the SQL types where the table names one, and from
 * the CLR types otherwise; every minimum is the CLR minimum.
 */
using System;
using System.Data.SqlTypes;
using Qualeria.Utilities;
using Xunit;

namespace Qualeria.Tests.Utilities
{
    public class NumberUtilitiesTests
    {
        [Theory]
        // target height, target width, source height, source width -> fitted height, fitted width
        [InlineData( 1080, 1920, 640, 480, 1080, 810 )]   // the source is taller: the height limits
        [InlineData( 100, 100, 50, 200, 25, 100 )]        // the source is wider: the width limits
        [InlineData( 300, 400, 30, 40, 300, 400 )]        // same shape: the whole box
        public void GetCorrectHeightAndWidth_FitTheSourceIntoTheBoxKeepingItsShape( double th, double tw, double sh, double sw, double height, double width )
        {
            // The smaller scale factor wins. In the first row, 1080/640 = 1.6875 against 1920/480
            // = 4, so the result is height 1080 and width 480 * 1.6875 = 810. In the second row,
            // 0.5 beats 2, giving 25 by 100.
            Assert.Equal( height, NumberUtilities.GetCorrectHeight( th, tw, sh, sw ), 6 );
            Assert.Equal( width, NumberUtilities.GetCorrectWidth( th, tw, sh, sw ), 6 );
            // The fitted height-to-width ratio equals the source's to six decimals.
            Assert.Equal( sh / sw, height / width, 6 );
        }

        [Fact]
        public void GetCorrectHeight_NonPositiveSize_IsNaN_AndDiagonalIsPythagoras()
        {
            // A zero target height gives NaN rather than 0 or an exception, and the diagonal of 3
            // by 4 is 5.
            Assert.True( double.IsNaN( NumberUtilities.GetCorrectHeight( 0, 10, 5, 5 ) ) );
            Assert.Equal( 5, NumberUtilities.GetDiagonalLength( 3, 4 ) );
        }

        /// <summary>
        /// Each row holds a type code, the expected fallback maximum and the expected fallback
        /// minimum. Decimal's maximum is SqlMoney's, which is below decimal.MaxValue. Byte, sbyte
        /// and the unsigned types use their CLR maximums.
        /// </summary>
        public static TheoryData<TypeCode, object, object> Bounds => new TheoryData<TypeCode, object, object>
        {
            { TypeCode.Single, SqlSingle.MaxValue.Value, float.MinValue },
            { TypeCode.Double, SqlDouble.MaxValue.Value, double.MinValue },
            { TypeCode.Decimal, SqlMoney.MaxValue.Value, decimal.MinValue },
            { TypeCode.SByte, sbyte.MaxValue, sbyte.MinValue },
            { TypeCode.Int16, SqlInt16.MaxValue.Value, short.MinValue },
            { TypeCode.Int32, SqlInt32.MaxValue.Value, int.MinValue },
            { TypeCode.Int64, SqlInt64.MaxValue.Value, long.MinValue },
            { TypeCode.Byte, byte.MaxValue, byte.MinValue },
            { TypeCode.UInt16, ushort.MaxValue, ushort.MinValue },
            { TypeCode.UInt32, uint.MaxValue, uint.MinValue },
            { TypeCode.UInt64, ulong.MaxValue, ulong.MinValue },
        };

        [Theory]
        [MemberData( nameof( Bounds ) )]
        public void SetDefaultIfOutOfBounds_GivesTheTypesLimitForMissingOrBadValues_AndConvertsGoodOnes( TypeCode code, object max, object min )
        {
            // The bool picks the limit: true for the maximum, false for the minimum. Null, an
            // unparsable string and the empty string all fall back to that limit.
            Assert.Equal( max, NumberUtilities.SetDefaultIfOutOfBounds( code, true, null ) );
            Assert.Equal( min, NumberUtilities.SetDefaultIfOutOfBounds( code, false, null ) );
            Assert.Equal( max, NumberUtilities.SetDefaultIfOutOfBounds( code, true, "not a number" ) );
            Assert.Equal( min, NumberUtilities.SetDefaultIfOutOfBounds( code, false, "" ) );
            // A parsable string is converted to the requested type, so "7" equals
            // Convert.ChangeType(7, code).
            Assert.Equal( Convert.ChangeType( 7, code ), NumberUtilities.SetDefaultIfOutOfBounds( code, true, "7" ) );
            // In the five-argument overload, a true third argument gives the type's zero instead
            // of a limit, even for a null value.
            Assert.Equal( Convert.ChangeType( 0, code ), NumberUtilities.SetDefaultIfOutOfBounds( code, true, true, null, true ) );
        }

        [Fact]
        public void SetDefaultIfOutOfBounds_WithoutSqlLimits_GivesTheClrMaximum_AndRefusesOtherTypes()
        {
            // With the third and fifth arguments false, Decimal falls back to decimal.MaxValue
            // instead of SqlMoney's maximum.
            Assert.Equal( decimal.MaxValue, NumberUtilities.SetDefaultIfOutOfBounds( TypeCode.Decimal, true, false, null, false ) );
            // A non-numeric type code such as String throws ArgumentException.
            Assert.Throws<ArgumentException>( () => NumberUtilities.SetDefaultIfOutOfBounds( TypeCode.String, true, "x" ) );
        }
    }
}
