/*
 * Encrypt draws a fresh salt, derives the key in CreateAes, generates an IV and writes salt, IV
 * and cipher text in that order. Decrypt reads these back at the same offsets, so both sides must
 * agree on SaltSize and on the key derivation.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Qualeria.Utilities
{
    /// <summary>
    /// Password based AES encryption. The output holds a random salt and IV followed by the cipher
    /// text; text is encrypted as UTF-8 and given back as Base64.
    /// </summary>
    public static class Crypto
    {
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        public static string Encrypt( string text, string password )
        {
            return Convert.ToBase64String( Encrypt( Encoding.UTF8.GetBytes( text ), password ) );
        }

        public static string Decrypt( string text, string password )
        {
            return Encoding.UTF8.GetString( Decrypt( Convert.FromBase64String( text ), password ) );
        }

        public static byte[] Encrypt( byte[] data, string password )
        {
            var salt = RandomNumberGenerator.GetBytes( SaltSize );
            using ( var aes = CreateAes( password, salt ) )
            {
                aes.GenerateIV();
                using ( var output = new MemoryStream() )
                {
                    output.Write( salt, 0, salt.Length );
                    output.Write( aes.IV, 0, aes.IV.Length );
                    var cipher = aes.EncryptCbc( data, aes.IV );
                    output.Write( cipher, 0, cipher.Length );
                    return output.ToArray();
                }
            }
        }

        public static byte[] Decrypt( byte[] data, string password )
        {
            // The first 16 bytes are the salt; input shorter than salt plus IV makes AsSpan throw.
            var salt = data.AsSpan( 0, SaltSize ).ToArray();
            using ( var aes = CreateAes( password, salt ) )
            {
                // The IV is one block long, 128 bits or 16 bytes, so the cipher text starts at
                // byte 32.
                var iv = data.AsSpan( SaltSize, aes.BlockSize / 8 ).ToArray();
                return aes.DecryptCbc( data.AsSpan( SaltSize + iv.Length ), iv );
            }
        }

        private static Aes CreateAes( string password, byte[] salt )
        {
            var aes = Aes.Create();
            // PBKDF2 with SHA-256 and 10000 iterations gives a 32-byte key, which means AES-256.
            aes.Key = Rfc2898DeriveBytes.Pbkdf2( password, salt, Iterations, HashAlgorithmName.SHA256, 32 );
            return aes;
        }
    }
}
