/*
 * Base view model for a file entry: it keeps the path, takes the Title from the file name without
 * its extension, e.g. "model.fem" gives "model", and exposes an IsDefault flag that raises change
 * notifications.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	public abstract class FileItemViewModel : ObservableObject
	{
		private bool isDefault;

		[SuppressMessage("Reliability", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected FileItemViewModel(string filePath)
		{
			Description = string.Empty;
			FilePath = filePath;
			Title = Path.GetFileNameWithoutExtension(filePath);
		}

		public string Description { get; private set; }
		public string FilePath { get; private set; }

		public bool IsDefault
		{
			get { return isDefault; }
			set { SetValue(ref isDefault, value); }
		}

		public string Title { get; private set; }
	}
}
