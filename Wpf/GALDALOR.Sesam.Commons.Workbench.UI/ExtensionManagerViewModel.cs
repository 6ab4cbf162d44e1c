/*
 * Builds a dialog listing the dependency manager's available packages, each stamped with its
 * installed version or an empty string and wrapped as a PackageViewModel. On submit, every item
 * whose Version is non-empty becomes a package id, and those ids go back to the dependency manager
 * as the new set of package dependencies.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    using System.Collections.Generic;
    using System.Linq;

    public class ExtensionManagerViewModel : DialogViewModel
    {
        private readonly IDependencyManager dependencyManager;

        private enum LocalizationKeys
        {
            Title
        }

        public ExtensionManagerViewModel(
            ILocalizationService localizationService,
            IPresentationPreferences presentationPreferences,
            IDependencyManager dependencyManager)
            : base(localizationService, presentationPreferences, true, true)
        {
            this.dependencyManager = dependencyManager;
            Title = this.GetLocalizedString(LocalizationKeys.Title);
            Icon = IconProvider.GetConceptIcon(GetType());
            Width = 640;
            Height = 480;
            // The minimum size is pinned to the starting 640 by 480, so the dialog cannot shrink
            // below it, while SizeToContent lets its height grow with the content.
            MinWidth = Width;
            MinHeight = Height;
            SizeToContent = System.Windows.SizeToContent.Height;
            // Copying into a List runs the lazy iterator once, here, so versions are fixed at
            // construction and later reads of Packages do not query the dependency manager again.
            Packages = new List<PackageViewModel>(GetWorkspaceExtensions());
        }

        public List<PackageViewModel> Packages { get; private set; }

        public override void Submit()
        {
            base.Submit();

            UpdateDependencyManager();
        }

        private IEnumerable<PackageViewModel> GetWorkspaceExtensions()
        {
            var packages = dependencyManager.GetAvailablePackages().ToArray();
            // Installed packages arrive as strings and are parsed once, so each available package
            // can be matched by Id.
            var installedPackages = dependencyManager.GetInstalledPackages().Select(PackageDependency.Parse)
                .ToArray();
            foreach (var package in packages)
            {
                // When several installed entries share an Id, the first one supplies the version.
                var pck = installedPackages.FirstOrDefault(pk => pk.Id == package.Id);
                // The version is written straight onto the package object; an empty version marks
                // it as not installed, and UpdateDependencyManager later drops it.
                if (pck != null)
                {
                    package.Version = pck.Version;
                }
                else
                {
                    package.Version = string.Empty;
                }

                yield return new PackageViewModel(LocalizationService, package);
            }
        }

        private void UpdateDependencyManager()
        {
            // For example, three packages of which one was never installed yield two ids.
            dependencyManager.UpdatePackageDependencies(Packages.Where(w => !string.IsNullOrEmpty(w.Version))
                .Select(w => PackageDependency.CreateId(w.Id, w.Version)));
        }
    }
}
