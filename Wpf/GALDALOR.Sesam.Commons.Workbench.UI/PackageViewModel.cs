/*
 * Wraps an extension package for the extension manager. It exposes the package's metadata
 * read-only, while the user picks a Version and an IsEnabled flag. Info compares the chosen
 * version with the installed one to give a status text. ToSpec packs the user's choices into a
 * PackageSpec.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	using GALDALOR.Sesam.Commons.ApplicationCore;

	public class PackageViewModel : ObservableObject, ILocalizable
	{
		#region Nested Types

		private enum LocalizationKeys
		{
			[Context("Version info for an extension that is not installed.", "(not installed)")] NotInstalled = 0,
			[Context("Version info for an extension that is installed in an older version than the selected version.", "(update)")] OldVersion = 1,
			[Context("Version info for an extension that is installed in the same version as the selected version.", "(installed)")] LatestVersion = 2
		}

		#endregion

		#region Fields

		/// <summary>
		/// Shared across all instances and loaded on first use of DefaultIcon.
		/// </summary>
		private static ImageSource defaultIcon;
		private string version;

		#endregion

		#region Properties

		private Package Package { get; }
		public string Id => Package.Id;
		public string Title => Package.Title;
		public string Description => Package.Description;
		public string Authors => Package.Description;
		public string Source => Package.Source;

		/// <summary>
		/// The setter also raises Info because the status text depends on the selected version.
		/// </summary>
		[ItemsSourceProperty("Versions")]
		public string Version
		{
			get { return version; }
			set
			{
				version = value;
				RaisePropertyChanged("Version");
				RaisePropertyChanged("Info");
			}
		}

		public bool IsEnabled { get; set; }

		public IEnumerable<string> Versions => Package.Versions;

		/// <summary>
		/// Falls back to the shared package icon when the package has no icon URL.
		/// </summary>
		public ImageSource Icon => Package.IconUrl != null ? IconProvider.GetIconFromUri(Package.IconUrl) : DefaultIcon;

		public static ImageSource DefaultIcon => defaultIcon ?? (defaultIcon = IconProvider.GetIcon(typeof(ExtensionManagerViewModel).Assembly, "Package"));

		/// <summary>
		/// An empty installed version means not installed. Otherwise versions are compared ignoring
		/// case: installed "1.0" with "1.1" selected gives the update text, while the same version
		/// gives the installed text. Any difference, including picking an older version, gives the
		/// update text.
		/// </summary>
		public string Info
		{
			get
			{
				if (string.IsNullOrEmpty(Package.Version))
					return this.GetLocalizedString(LocalizationKeys.NotInstalled);
				if (!string.Equals(Package.Version, Version, StringComparison.OrdinalIgnoreCase))
					return this.GetLocalizedString(LocalizationKeys.OldVersion);
				return this.GetLocalizedString(LocalizationKeys.LatestVersion);
			}
		}

		public ILocalizationService LocalizationService { get; }
		#endregion

		#region Constructors

		public PackageViewModel(ILocalizationService localizationService, Package p)
		{
			LocalizationService = localizationService;
			Package = p;
			// Starting from the installed version, Info first reads installed or not installed.
			Version = p.Version;
			IsEnabled = p.IsEnabled;
		}

		#endregion

		#region Methods

		public PackageSpec ToSpec()
		{
			return new PackageSpec { Id = Id, Version = Version, IsEnabled = IsEnabled };
		}

		#endregion
	}
}
