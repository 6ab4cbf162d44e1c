/*
 * Builds and runs the command-line host. It first builds a MEF catalog from the DLLs beside the
 * program that match the configured pattern, plus the entry assembly. It then builds a container
 * that exports the console and an object container. Caller compositions run before any command is
 * requested, so the values they add are present when the commands are composed. Each exported
 * ICommand that is a CommandLineApplication becomes a subcommand of a root application. With no
 * verb given, the root shows help and returns 0. Failures become exit codes unless throwOnError is
 * set.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Configuration;
using Sesam.Connector.Interfaces;
using Sesam.Connector.Interfaces.exceptions;

namespace Sesam.Connector.CLI;

/// <summary>
/// The command framework of the host: composes the verbs with MEF from the assemblies that the configuration's
/// <c>AssemblySearchPattern</c> names (beside the program) and from the program itself, and runs the one the arguments name.
/// </summary>
public static class Program
{
    public static int Run(string[] args, IConfiguration configuration, Action<IContainerComposer>? compositions, bool throwOnError)
    {
        using var catalog = new AggregateCatalog();
        // The pattern defaults to "*", and ".dll" is appended unless already present. For example
        // "Sesam.*" becomes "Sesam.*.dll".
        var pattern = configuration["AssemblySearchPattern"] ?? "*";
        catalog.Catalogs.Add(new DirectoryCatalog(AppContext.BaseDirectory, pattern.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? pattern : pattern + ".dll"));
        var entryAssembly = Assembly.GetEntryAssembly();
        // The entry assembly is added only if the directory catalog has not already loaded it. A
        // second copy would export each of its parts twice.
        if (entryAssembly != null && !IsInCatalog(catalog, entryAssembly))
        {
            catalog.Catalogs.Add(new AssemblyCatalog(entryAssembly));
        }

        using var container = new CompositionContainer(catalog);
        var objectContainer = new ObjectContainer(container);
        objectContainer.ComposeExportedValue<IConsole>(PhysicalConsole.Singleton);
        objectContainer.ComposeExportedValue<IObjectContainer>(objectContainer);
        // Must run before GetExportedValues below, which triggers composition of the commands.
        compositions?.Invoke(objectContainer);

        var root = new CommandLineApplication
        {
            Name = entryAssembly != null ? Path.GetFileNameWithoutExtension(entryAssembly.Location) : "command",
        };
        root.HelpOption(inherited: true);
        // Exports that are not CommandLineApplications are dropped. Sorting by name fixes the
        // order of verbs in the help output.
        foreach (var command in container.GetExportedValues<ICommand>().OfType<CommandLineApplication>().OrderBy(c => c.Name))
        {
            root.AddSubcommand(command);
        }

        root.OnExecute(() =>
        {
            root.ShowHelp();
            return 0;
        });

        try
        {
            return root.Execute(args);
        }
        catch (Exception e) when (!throwOnError)
        {
            PhysicalConsole.Singleton.Error.WriteLine(e.Message);
            // The message goes to the error stream. The exit code is the exception's own code for
            // an ExceptionWithErrorCode, -100 for a parse error, and -1 otherwise.
            return e is ExceptionWithErrorCode withCode ? withCode.ErrorCode : e is CommandParsingException ? -100 : -1;
        }
    }

    /// <summary>
    /// Files are compared by full path ignoring case, so different spellings of the same location
    /// still match.
    /// </summary>
    private static bool IsInCatalog(AggregateCatalog catalog, Assembly assembly) =>
        catalog.Catalogs.OfType<DirectoryCatalog>().Any(c => c.LoadedFiles.Any(f =>
            string.Equals(Path.GetFullPath(f), Path.GetFullPath(assembly.Location), StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// The MEF container as the commands and the application's compositions see it.
    /// </summary>
    private sealed class ObjectContainer(CompositionContainer container) : IObjectContainer, IContainerComposer
    {
        /// <summary>
        /// A null name uses the type's default contract; a non-null name selects a named contract.
        /// </summary>
        public T? GetObject<T>(string? name = null) =>
            name == null ? container.GetExportedValueOrDefault<T>() : container.GetExportedValueOrDefault<T>(name);

        public IEnumerable<T> GetObjects<T>(string? name = null) =>
            name == null ? container.GetExportedValues<T>() : container.GetExportedValues<T>(name);

        public void ComposeExportedValue<T>(T exportedValue, string? contractName = null)
        {
            if (contractName == null)
            {
                container.ComposeExportedValue(exportedValue);
            }
            else
            {
                container.ComposeExportedValue(contractName, exportedValue);
            }
        }
    }
}
