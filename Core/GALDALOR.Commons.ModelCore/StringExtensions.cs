namespace GALDALOR.Commons.ModelCore
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// A class for string extension methods.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The structure used to store hash value of a given string.
        /// </summary>
        public struct HashValue
        {
            /// <summary>
            /// The hash value stored as a 32-bit signed integer.
            /// </summary>
            public int Int;

            /// <summary>
            /// The hash vales stored as a 64-bit signed integer.
            /// </summary>
            public long Long;

            /// <summary>
            /// The hash value stored as a human-readable string.
            /// </summary>
            public string String;
        }

        /// <summary>
        /// Each key is a character that is replaced by its escaped text in Escape; characters not
        /// listed are copied unchanged.
        /// </summary>
        private static readonly Dictionary<char, string> CharToStringMap;

        /// <summary>
        /// Initializes static members of the <see cref="StringExtensions"/> class.
        /// Prepopulates the <see cref="CharToStringMap"/> field.
        /// </summary>
        static StringExtensions()
        {
            CharToStringMap = new Dictionary<char, string>();
            CharToStringMap.Add('\t', @"\t");
            CharToStringMap.Add('\b', @"\b");
            CharToStringMap.Add('\r', @"\r");
            CharToStringMap.Add('\n', @"\n");
            CharToStringMap.Add('\\', @"\\");
            CharToStringMap.Add('\f', @"\f");
            CharToStringMap.Add('\"', @"\""");
            // The null character becomes a hex escape, so it can never end a string early for a
            // reader that stops at it.
            CharToStringMap.Add('\0', @"\x00");
        }

        /// <summary>
        /// This method escapes special characters in the input string, and returns the modified string that can be directly used for javascript.
        /// </summary>
        /// <param name="value">Input string.</param>
        /// <returns>The escaped string.</returns>
        public static string Escape(this string value)
        {
            // Null and empty input both give an empty string, never null.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // The four spare characters leave room for a few escapes before the builder has to
            // grow; each escape adds at least one character.
            var result = new StringBuilder(value.Length + 4);

            foreach (var c in value)
            {
                if (CharToStringMap.ContainsKey(c))
                {
                    result.Append(CharToStringMap[c]);
                }
                else
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// This method generates the hash from input string.
        /// </summary>
        /// <param name="inputString">Input string.</param>
        /// <param name="useSHA256">Indicates whether or not to use SHA256. If false, uses default GetHashCode() method to create a 32-bit signed integer.</param>
        /// <returns>The generated hash.</returns>
        public static HashValue GetHashCode(this string inputString, bool useSHA256)
        {
            if (!useSHA256)
            {
                // This hash comes from string.GetHashCode, which in .NET is randomized per
                // process, so it must not be stored or compared across runs.
                var hashCode = inputString.GetHashCode();
                return new HashValue { Int = hashCode, Long = hashCode, String = hashCode.ToString() };
            }
            else
            {
                var sha256 = System.Security.Cryptography.SHA256.Create();
                // ASCII encoding turns every non-ASCII character into '?', so strings that differ
                // only in those characters give the same hash.
                var hashValue = sha256.ComputeHash(Encoding.ASCII.GetBytes(inputString));

                // Int and Long are read from the first 4 and 8 bytes in machine byte order; String
                // is the full 32 bytes as dash-separated hex pairs.
                return new HashValue
                {
                    Int = System.BitConverter.ToInt32(hashValue.Take(4).ToArray(), 0),
                    Long = System.BitConverter.ToInt64(hashValue.Take(8).ToArray(), 0),
                    String = System.BitConverter.ToString(hashValue)
                };
            }
        }
    }
}
