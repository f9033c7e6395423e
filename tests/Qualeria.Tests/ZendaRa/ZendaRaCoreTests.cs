/*
 * Checks ZendaRaCore's text encoding, its CRC-32 hash, customer id generation and checking,
 * license key parsing, and the file license client when no license file exists. The encoding
 * upper-cases its input and leaves out I, O, 0 and 1. A customer id is made of dash-separated
 * groups, and the first group is the encoded customer number. A license key is five groups, each
 * made of one character of an encoded check value followed by an encoded field, with the rest of
 * the check value as a sixth group.
 */
using System;
using ZendaRa;
using ZendaRa.Tools;
using Xunit;

namespace Qualeria.Tests.ZendaRa
{
    public class ZendaRaCoreTests
    {
        [Fact]
        public void EncodedString_DecodesBackToTheUpperCasedText_WithoutLookAlikeLetters()
        {
            var encoded = ZendaRaCore.GetEncodedString( "Calc2024x" );

            // No I, O, 0 or 1 appears in the encoded text, yet decoding restores the digits and
            // gives the text upper-cased.
            Assert.DoesNotContain( encoded, c => "IO01".IndexOf( c ) >= 0 );
            Assert.Equal( "CALC2024X", ZendaRaCore.GetDecodedText( encoded ) );
        }

        /// <summary>
        /// GetHash returns the CRC in the same encoded form as GetEncodedString. The lower-case hex
        /// input does not matter because the encoding upper-cases it.
        /// </summary>
        [Fact]
        public void GetHash_IsTheStandardCrc32OfTheText()
        {
            // The CRC-32 check value of "123456789" is CBF43926.
            Assert.Equal( ZendaRaCore.GetEncodedString( "cbf43926" ), ZendaRaCore.GetHash( "123456789" ) );
        }

        [Fact]
        public void CustomerId_FromGenerateCustomerId_PassesCheckCustomerId_AndATamperedOneDoesNot()
        {
            var core = new ZendaRaCore();
            var id = core.GenerateCustomerId( "12345", "987654321" );

            var info = core.CheckCustomerId( id );
            Assert.True( info.CustomerIdOk );
            Assert.Equal( "12345", info.CustomerNumber );
            Assert.Equal( "987654321", info.OrgNumber );

            var parts = id.Split( '-' );
            // Swapping the first group for another encoded customer number keeps the id well
            // formed but fails the check, so the groups are verified against each other. A string
            // without dashes fails too.
            var tampered = ZendaRaCore.GetEncodedString( "54322" ) + "-" + parts[1] + "-" + parts[2];
            Assert.False( core.CheckCustomerId( tampered ).CustomerIdOk );
            Assert.False( core.CheckCustomerId( "short" ).CustomerIdOk );
        }

        [Theory]
        [InlineData( null )]
        [InlineData( "A-B-C-D-E-F" )]
        [InlineData( "AAAAA-BBBBB-CCCCC-DDDDD" )]
        public void CheckLicense_RefusesAMalformedKey( string key )
        {
            var core = new ZendaRaCore();
            var customerId = core.GenerateCustomerId( "12345", "987654321" );

            // A null key, a key of six one-letter groups and a key of only four groups all give
            // LicenseOk false rather than an exception.
            Assert.False( core.CheckLicense( customerId, key ).LicenseOk );
        }

        [Fact]
        public void CheckLicense_RefusesAKeyWhoseCheckValueDoesNotMatch()
        {
            var core = new ZendaRaCore();
            var customerId = core.GenerateCustomerId( "12345", "987654321" );
            // Well-formed fields for this customer and machine, valid until 2100, but the check
            // value spread over the first letters and the last group is not the CRC of the fields.
            var check = ZendaRaCore.GetEncodedString( "XXXXXXXX" );
            // The field groups hold, in order, the customer number, this machine's key, the text
            // CALC, the user count 5 and the date.
            var key = check[0] + ZendaRaCore.GetEncodedString( "12345" ) + "-" + check[1] + core.GetZenvoriaMachineKey() + "-"
                      + check[2] + ZendaRaCore.GetEncodedString( "CALC" ) + "-" + check[3] + ZendaRaCore.GetEncodedString( "5" ) + "-"
                      + check[4] + ZendaRaCore.GetEncodedString( "21000101" ) + "-" + check.Substring( 5 );

            var info = core.CheckLicense( customerId, key );

            // The fields are parsed and returned even though the check fails, so only LicenseOk
            // says whether the key is accepted.
            Assert.Equal( "12345", info.CustomerNumber );
            Assert.Equal( core.GetZenvoriaMachineKey(), info.MachineId );
            Assert.Equal( 5, info.NumberOfUsers );
            Assert.False( info.LicenseOk );
        }

        [Fact]
        public void FileLicenseClient_WithoutALicenseFile_RefusesWithMissingLicenseException()
        {
            var client = new ZenvoriaFileLicenseClient();

            // With no license file for the product, GetLicenseStatus throws
            // MissingLicenseException carrying the product name instead of returning a status.
            var e = Assert.Throws<MissingLicenseException>( () => client.GetLicenseStatus( "QTESTNOFILE", DateTime.Today ) );
            Assert.Equal( "QTESTNOFILE", e.ProductName );
        }
    }
}
