using System;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// A package source whose string form marks disabled sources with a leading "-".
    /// </summary>
    public class PackageSource
    {
        /// <summary>
        ///     Gets or sets the URL of the package source.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        ///     Gets or sets whether the source is enabled,
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        ///     An instance menthod returning a is a combined string reresentation of this package source.
        /// </summary>
        /// <returns>The combined string for this package source.</returns>
        /// <remarks>The <see cref="PackageSource"/> may be disaabled.</remarks>
        public override string ToString()
        {
            return (IsEnabled ? string.Empty : "-") + Source;
        }

        /// <summary>
        ///     Parses a combined string representation of a package source.
        /// </summary>
        /// <param name="input">The combined string in the format "[-]url</param>.
        /// <returns>An instance of PackageSource.</returns>
        public static PackageSource Parse(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                // Null or empty input gives a disabled source with an empty URL.
                return new PackageSource
                {
                    IsEnabled = false,
                    Source = string.Empty,
                };
            }

            bool isEnabled = !input.StartsWith("-");
            string url = isEnabled ? input : input.Substring(1);

            return new PackageSource
            {
                IsEnabled = isEnabled,
                Source = url
            };
        }
    }
}
