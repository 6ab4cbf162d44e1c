using System.Reflection;

namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// A base implementation of <see cref="IExtensionService"/>.
/// </summary>
public abstract class ExtensionService : IExtensionService
{
    private const string ExtensionsFolderName = "Extensions";
    private readonly IApplicationConstants applicationConstants;
    private readonly IApplicationPreferences applicationPreferences;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExtensionService"/> class.
    /// </summary>
    /// <param name="applicationConstants">The application constants.</param>
    /// <param name="applicationPreferences">The application preferences.</param>
    protected ExtensionService(IApplicationConstants applicationConstants, IApplicationPreferences applicationPreferences)
    {
        this.applicationConstants = applicationConstants;
        this.applicationPreferences = applicationPreferences;
        ExtensionFolders = [];
    }

    /// <summary>
    /// Gets or sets the extension folders.
    /// </summary>
    public string[] ExtensionFolders { get; set; }

    /// <summary>
    /// Composes the container.
    /// </summary>
    public abstract void Compose();

    /// <summary>
    /// Gets all extensions of specified type. Note that <see cref="ExtensionService.Compose"/> needs to be called first.
    /// </summary>
    /// <typeparam name="T">A type inheriting from <see cref="IExtension"/></typeparam>
    /// <returns>A list of extensions.</returns>
    public abstract IEnumerable<T> Get<T>() where T : IExtension;

    /// <summary>
    /// Gets the folders.
    /// </summary>
    /// <returns>The folders.</returns>
    protected IEnumerable<string> GetFolders()
    {
        // Falls back to this type's assembly when there is no entry assembly, as under some test
        // hosts.
        var assemblyPath = Assembly.GetEntryAssembly()
                           ?? Assembly.GetAssembly(GetType());
        var applicationFolder = Path.GetDirectoryName(assemblyPath.Location) ?? string.Empty;
        var applicationExtensionFolder = Path.Combine(applicationFolder, ExtensionsFolderName);
        var productName = applicationConstants.ProductFolderName;
        var companyName = applicationConstants.CompanyFolderName;

        var version = assemblyPath.GetName().Version;
        // Search order is: application folder, its Extensions subtree, the preference or user
        // extensions folder subtrees, then ExtensionFolders.
        yield return applicationFolder;
        if (Directory.Exists(applicationExtensionFolder))
        {
            foreach (var folder in ExtensionService.GetDirectoriesIn(applicationExtensionFolder))
            {
                yield return folder;
            }
        }

        var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        string[] extensionsFolders;
        // The preference holds one or more folders, separated as in a PATH; those that exist are
        // used. If none does, the per-version folder under local app data is used and created when
        // missing.
        var preferenceFolders = (applicationPreferences?.ExtensionsFolder ?? string.Empty).Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries).Where(Directory.Exists).ToArray();
        if (preferenceFolders.Length > 0)
        {
            extensionsFolders = preferenceFolders;
        }
        else
        {
            // Only major and minor form the folder name, so version 3.2.5 uses "3.2" and builds of
            // one minor version share extensions.
            var productVersion = $"{version?.Major ?? 0}.{version?.Minor ?? 0}";
            var extensionsFolder = Path.Combine(localAppData, companyName, productName, productVersion, ExtensionsFolderName);
            if (!Directory.Exists(extensionsFolder))
            {
                Directory.CreateDirectory(extensionsFolder);
            }
            extensionsFolders = [extensionsFolder];
        }

        foreach (var folder in extensionsFolders.SelectMany(ExtensionService.GetDirectoriesIn))
        {
            yield return folder;
        }

        foreach (var folder in ExtensionFolders)
        {
            yield return folder;
        }
    }

    /// <summary>
    /// Gets folders recursively.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns>The directories.</returns>
    private static IEnumerable<string> GetDirectoriesIn(string path)
    {
        yield return path;
        // Includes every nested directory at any depth, with the root itself yielded first.
        foreach (var subdirectory in Directory.GetDirectories(path, "*.*", SearchOption.AllDirectories))
        {
            yield return subdirectory;
        }
    }
}
