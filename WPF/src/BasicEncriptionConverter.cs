/*
 * Gives derived converters Encrypt and Decrypt helpers that send a string or byte array, with a
 * password, to the matching Crypto overload. Both helpers return null for null input, a blank
 * password or any other value type, rather than throwing.
 */
using Qualeria.Utilities;

namespace WPF
{
    /// <summary>
    /// Provides a basic value converter with helpers to encrypt and decrypt
    /// strings and byte arrays with a password.
    /// </summary>
    public abstract class BasicEncriptionConverter : BasicValueConverter
    {
        protected object Encrypt(object value, string password)
        {
            // A whitespace-only password counts as missing, so nothing is encrypted without a
            // non-blank password.
            if (value == null || string.IsNullOrWhiteSpace(password))
                return null;            
            if (value is string)
            {
                return Crypto.Encrypt((string)value, password);
            }
            else if (value is byte[])
            {
                return Crypto.Encrypt(value as byte[], password);
            }
            return null;
        }
        /// <summary>
        /// Decrypts when the password is the same as the password that was used to encrypt.
        /// Supports bytes and strings.
        /// </summary>
        protected object Decrypt(object value, string password)
        {
            if (value == null || string.IsNullOrWhiteSpace(password))
                return null;
            if (value is string)
            {
                return Crypto.Decrypt((string)value, password);
            }
            else if (value is byte[])
            {
                return Crypto.Decrypt(value as byte[], password);
            }
            return null;
        }
    }
}
