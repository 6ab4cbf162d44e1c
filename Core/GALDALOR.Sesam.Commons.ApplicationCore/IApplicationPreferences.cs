using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ApplicationCore {

    /// <summary>
    /// Preference values. Templates, Extensions and ExtensionsFolder are settable. The folder
    /// properties are read-only defaults.
    /// </summary>
    public interface IApplicationPreferences {

        /// <summary>
        /// Gets the default workspace folder.
        /// </summary>
        /// <value>The default workspace folder.</value>
        string DefaultWorkspaceFolder { get; }

        /// <summary>
        /// Gets the default template folder.
        /// </summary>
        /// <value>The default template folder.</value>
        string DefaultTemplateFolder { get; }

        /// <summary>
        /// Gets the executable folder.
        /// </summary>
        /// <value>The executable folder.</value>
        string ExecutableFolder { get; }

        /// <summary>
        /// Gets or sets the custom Templates to be added to the application's catalog.
        /// </summary>
        IEnumerable<PackageSpec> Templates { get; set; }

        /// <summary>
        /// Gets or sets the Extensions location to be used when composing the application's extensions.
        /// </summary>
        IEnumerable<PackageSpec> Extensions { get; set; }

        /// <summary>
        /// Gets or sets the Extensions folders to be used when composing the application's extensions.
        /// </summary>
        /// <value>
        /// The Extensions folders.
        /// </value>
        /// <remarks>
        /// The value is a <see cref="PreferencesService.Pathstring"/> containing zero or more folder paths.
        /// </remarks>
        string ExtensionsFolder { get; set; }
    }
}
