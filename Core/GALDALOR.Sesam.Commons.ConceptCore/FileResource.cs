using System.IO;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Represents a data source located on the file system.
	/// </summary>
	public class FileResource : IResource
	{

		/// <summary>
		/// File path
		/// </summary>
		public string FilePath { get; set; }


		/// <summary>
		/// Gets open stream.
		/// </summary>
		/// <returns>
		/// Stream
		/// </returns>
		public Stream OpenRead(IWorkspace workspace)
		{
			// Shared read lets other readers open the same file; the caller owns and must dispose
			// the stream.
			return File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		}
	}
}
