/*
 * Contract for a workspace's package dependencies: they are written to and read from streams,
 * loaded as names and updated from a package list, alongside queries for installed and available
 * packages.
 */
using System.Collections.Generic;
using System.IO;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Manages the package dependencies of a workspace.
/// </summary>
public interface IDependencyManager
{
    void StoreDependencies(Stream stream);

    void ReadDependencies(Stream stream);

    IEnumerable<string> LoadDependencies();

    void UpdatePackageDependencies(IEnumerable<string> packages);

    IEnumerable<string> GetInstalledPackages();

    IEnumerable<Package> GetAvailablePackages();

    void InitializeDependencies();
}
