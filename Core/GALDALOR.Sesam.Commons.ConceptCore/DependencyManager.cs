/*
 * Keeps one Dependencies instance in memory, read from and written to a stream through the
 * injected JSON serializer, and exposes its packages as strings of the form "id;version".
 * Dependencies is null until InitializeDependencies or ReadDependencies has run, and
 * UpdatePackageDependencies and GetInstalledPackages dereference it, so one of those two must come
 * first. LoadDependencies and GetAvailablePackages always return empty lists.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class DependencyManager : IDependencyManager, ILocalizable
	{
		private const string WorkspaceExtensionTag = "workspace-extension";
		private readonly IJsonSerializer jsonSerializer;
		private readonly IExceptionService exceptionService;


		public DependencyManager(ILocalizationService localizationService, IJsonSerializer jsonSerializer, IExceptionService exceptionService)
		{
			LocalizationService = localizationService;
			this.jsonSerializer = jsonSerializer;
			this.exceptionService = exceptionService;
		}


		public ILocalizationService LocalizationService { get; }


		public Dependencies Dependencies { get; private set; }


		public void InitializeDependencies()
		{
			Dependencies = new Dependencies();
		}

		public void ReadDependencies(Stream stream)
		{
			// A null result from the serializer is replaced by an empty instance, so Packages
			// stays usable after reading.
			Dependencies = jsonSerializer.Deserialize<Dependencies>(stream) ?? new Dependencies();
		}


		public void StoreDependencies(Stream stream)
		{
			jsonSerializer.Serialize(stream, Dependencies);
		}


		public IEnumerable<string> LoadDependencies()
		{
			// Do not load any dependency files anymore.
            return new List<string>();
		}


		public void UpdatePackageDependencies(IEnumerable<string> packages)
		{
			// ToList parses every string before the list is cleared, so a string without ';'
			// throws here and leaves the existing packages untouched.
			var parsedPackages = packages.Select(PackageDependency.Parse).ToList();

			Dependencies.Packages.Clear();

			Dependencies.Packages.AddRange(parsedPackages);
		}


		public IEnumerable<string> GetInstalledPackages()
		{
			// Each package comes back as "id;version", the same form UpdatePackageDependencies
			// accepts.
			return Dependencies.Packages.Select(p=>p.ToString());
		}


		public IEnumerable<Package> GetAvailablePackages()
		{
			// The support for installed extensions has been removed.
			return new List<Package>();
		}
    }
}
