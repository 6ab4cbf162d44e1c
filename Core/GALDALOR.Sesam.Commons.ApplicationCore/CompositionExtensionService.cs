using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;

namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// A MEF based implementation of <see cref="IExtensionService"/>.
/// </summary>
public class CompositionExtensionService : ExtensionService
{
    /// <summary>
    /// Values added through AddExportedValue are held in this batch until Compose puts them into
    /// the container, so they must be added before Compose is called.
    /// </summary>
    private readonly CompositionBatch compositionBatch = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="CompositionExtensionService"/> class.
    /// </summary>
    /// <param name="applicationConstants">The application constants.</param>
    /// <param name="applicationPreferences">The application preferences.</param>
    public CompositionExtensionService(IApplicationConstants applicationConstants, IApplicationPreferences applicationPreferences) : base(applicationConstants, applicationPreferences)
    {
    }

    /// <summary>
    /// Gets or sets the extensions.
    /// </summary>
    /// <value>The extensions.</value>
    [ImportMany]
    public IEnumerable<IExtension> Extensions { get; set; }

    /// <summary>
    /// Gets all extensions of specified type. Note that <see cref="Compose"/> needs to be called first.
    /// </summary>
    /// <typeparam name="T">A type inheriting from <see cref="IExtension"/></typeparam>
    /// <returns>A list of extensions.</returns>
    public override IEnumerable<T> Get<T>()
    {
        // Before Compose, or if no import happened, Extensions is null and an empty sequence is
        // returned instead of throwing.
        return Extensions?.OfType<T>() ?? [];
    }

    /// <summary>
    /// Composes the container.
    /// </summary>
    /// <exception cref="ReflectionTypeLoadException">When an assembly being loaded couldn't be resolved.</exception>
    public override void Compose()
    {
        var aggregateCatalog = new AggregateCatalog();

        foreach (var folder in GetFolders())
        {
            // Only assemblies matching this file name pattern in each searched folder are scanned
            // for parts.
            aggregateCatalog.Catalogs.Add(new DirectoryCatalog(folder, "MELVENIX*.dll"));
        }

        var container = new CompositionContainer(aggregateCatalog);
        container.Compose(compositionBatch);
        try
        {
            // Type load failures surface here when parts are composed, so the catch below covers
            // composition and enumeration, not catalog creation.
            container.ComposeParts(this);
            foreach (var extension in Extensions)
            {
                // Touches each extension's assembly so load problems show up inside the try rather
                // than later at first use.
                extension.GetType().Assembly.GetName();
            }
        }
        catch (ReflectionTypeLoadException e)
        {
            WriteExceptionToConsole(e);
            Console.WriteLine("Loader exceptions:");

            foreach (var exception in e.LoaderExceptions)
            {
                WriteExceptionToConsole(exception);
                Console.WriteLine();
            }

            // After writing the messages to the console the exception is rethrown, so a failed
            // load still stops the caller.
            throw;
        }
    }

    /// <summary>
    /// Adds an exported value.
    /// </summary>
    /// <typeparam name="T">The type of the value being exported.</typeparam>
    /// <param name="value">The value.</param>
    public void AddExportedValue<T>(T value)
    {
        compositionBatch.AddExportedValue(value);
    }

    private static void WriteExceptionToConsole(Exception exception)
    {
        while (exception != null)
        {
            Console.WriteLine(exception.Message);
            exception = exception.InnerException;
        }
    }
}
