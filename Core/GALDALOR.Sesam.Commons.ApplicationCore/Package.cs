using System;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// Describes a package as the package manager reports it. Id and Version identify it, and the
    /// rest is descriptive.
    /// </summary>
    public class Package
    {
        /// <summary>
        ///     Gets or sets package ID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///     Gets or sets package version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        ///     Gets or sets whether the package is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        ///     Gets or sets the available version for the package.
        /// </summary>
        public string[] Versions { get; set; }

        /// <summary>
        ///     Gets or sets package title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        ///     Gets or sets package icon URL.
        /// </summary>
        public Uri IconUrl { get; set; }

        /// <summary>
        ///     Gets or sets package description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        ///     Gets or sets package authors.
        /// </summary>
        public string Authors { get; set; }

        /// <summary>
        ///     Gets or sets package tags.
        /// </summary>
        public string Tags { get; set; }

        /// <summary>
        ///     Gets or sets the source of the package.
        /// </summary>
        public string Source { get; set; }
    }
}
