using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace OBBEBEX.Commons.Mathematics
{
    /// <summary>
    /// Provides extension methods for the System.String type.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The structure returned from the GetHashCode when the input is string type.
        /// </summary>
        public struct HashValue
        {
            /// <summary>
            /// Hash converted to 4-byte integer.
            /// </summary>
            public int Int;

            /// <summary>
            /// Hash converted to an 8-byte integer.
            /// </summary>
            public long Long;

            /// <summary>
            /// Hash converted to a string.
            /// </summary>
            public string String;
        }

        /// <summary>
        /// Extension method that overrides the default GetHashCode() method.
        /// Gets a HashValue struct as a return. This struct implements the
        /// 32-bit probably unique int value, the 64-bit probably unique long value, and a string
        /// value as hash value. This string has a more flexible format than the BitConverter
        /// string implementation. The intent is that this GetHashCode() be a collision-free
        /// means of comparing two or more path values.
        /// </summary>
        /// <param name="inputString">The string to be converted to a hash value.</param>
        /// <param name="useSHA256">If this parameter is 'true' then the hash is calculated using
        /// SHA256 otherwise SHA512 is used.</param>
        /// <returns>An instance of HashValue.</returns>
        public static HashValue GetHashCode(this string inputString, bool useSHA256)
        {
            var hashValue = new HashValue();

            byte[] hash;

            if (useSHA256)
            {
                // The appended 0xFE character becomes two UTF-8 bytes after the string's own
                // bytes, so every hash here differs from a plain SHA-256 of the same text.
                hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(inputString + (char)0xFE));
            }
            else
            {
                hash = SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(inputString + (char)0xFE));
            }

            // Int and Long both read from the first bytes of the digest in machine byte order, so
            // Int is the low half of Long on little-endian hardware.
            hashValue.Int = BitConverter.ToInt32(hash, 0);

            hashValue.Long = BitConverter.ToInt64(hash, 0);

            // Removing the dashes and lowercasing gives "rs_" plus 64 hex digits for SHA-256 or
            // 128 for SHA-512.
            hashValue.String = "rs_" + string.Concat(BitConverter.ToString(hash).Split('-')).ToLower(CultureInfo.InvariantCulture);
            return hashValue;
        }
    }
}
