using System;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// A package reference written as "[-]id:version", with a leading "-" marking it disabled.
    /// </summary>
    public class PackageSpec
    {
        /// <summary>
        ///     Gets or sets the package ID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///     Gets or sets the package version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the package source is enabled or not.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        ///     Parsed a combined string represenation of a package source into a PackageReference instance.
        /// </summary>
        /// <param name="input">A combined string representation of a package refrence in the form "[-]packageId:version"</param>.
        /// <returns>An instance of PackageReference.</returns>
        public static PackageSpec Parse(string input)
        {
            // The string is split at the first colon. Input with no colon gives pos -1, and the
            // second Substring then throws. For example, "-Pkg:1.2" becomes Id "Pkg", Version
            // "1.2" and IsEnabled false.
            int pos = input.IndexOf(":", StringComparison.InvariantCulture);
            string version = input.Substring(pos + 1);
            input = input.Substring(0, pos);

            bool isEnabled = !input.StartsWith("-");
            string packageId = isEnabled ? input : input.Substring(1);

            return new PackageSpec
            {
                Id = packageId,
                Version = version,
                IsEnabled = isEnabled
            };
        }

        /// <summary>
        ///     An instance menthod returning a is a combined string reresentation of this package reference.
        /// </summary>
        /// <returns>The combined string for this package reference.</returns>
        /// <remarks>The <see cref="PackageSpec"/> may be disaabled.</remarks>
        public override string ToString()
        {
            // Produces the same format that Parse reads.
            return (IsEnabled ? string.Empty : "-") + Id + ":" + Version;
        }
    }
}
