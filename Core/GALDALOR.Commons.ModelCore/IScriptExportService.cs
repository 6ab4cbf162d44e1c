namespace GALDALOR.Commons.ModelCore
{
    using System.IO;

    /// <summary>
    /// The script export service.
    /// This interface allows exporting of scripts.
    /// </summary>
    public interface IScriptExportService
    {
        /// <summary>
        /// Exports the specified script source to the specified stream.
        /// </summary>
        /// <param name="source">The script.</param>
        /// <param name="stream">The stream to write into.</param>
        /// <param name="productName">The name of the product.</param>
        /// <param name="productVersion">The version of the product.</param>
        void Export(IScriptableObject source, Stream stream, string productName, string productVersion);
    }
}
