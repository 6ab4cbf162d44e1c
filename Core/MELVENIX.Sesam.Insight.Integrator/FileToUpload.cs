using SesamInsight.Explore.WebApi.Client.Model;
namespace MELVENIX.Sesam.Insight.Integrator
{
    /// <summary>
    /// An object encapsulating the file path of the file that we want to upload
    /// and the filename that we want to upload to.
    /// </summary>
    /// <param name="LocalFilePath">The local file path of the file that we want to upload.</param>
    /// <param name="CloudFileName">The remote container file path of the file that we want to upload.</param>
    public record FileToUpload(string LocalFilePath, string CloudFileName, ContainerWorkspaceType UploadType)
    {
        /// <summary>
        /// A constructor that initialises the cloud side of the filename with the local filename.
        /// </summary>
        /// <param name="localFilePath">The local file path of the file that we want to upload.</param>
        public FileToUpload(string localFilePath, ContainerWorkspaceType uploadType) : this(localFilePath, "", uploadType)
        {
            // Positional record properties are init-only, so the chained constructor passes an
            // empty name first and this body then replaces it with the bare file name; directory
            // parts of the local path never reach the container.
            CloudFileName = LocalFilename;
        }


        /// <summary>
        /// Returns just the local filename part of the full filepath, stripping out the directory components.
        /// </summary>
        public string LocalFilename { get => System.IO.Path.GetFileName(LocalFilePath);}
    }
}
