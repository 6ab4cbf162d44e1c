namespace MELVENIX.Sesam.Sif.FatigueResultMapper {
    /// <summary>
    /// Interface not available to the public
    /// </summary>
    public interface IFatigueResultMergerHidden {

        /// <summary>
        /// Writes the ```RDRESREF``` and ```RBLODCMB``` data
        /// </summary>
        /// <param name="dataIdentifier">Data indentifier</param>
        /// <param name="fileNamePath">File name path</param>
        void WriteRdresrefRblodcmb(string dataIdentifier, string fileNamePath);


        /// <summary>
        /// Save the merged/fused table of contents
        /// </summary>
        /// <param name="fileNamePath">Full path of the text file that needs to be written</param>
        void WriteTheMergedTableOfContents(string fileNamePath);


        /// <summary>
        /// Save the merged/fused model as a text file
        /// </summary>
        /// <param name="fileNamePath">Full path of the text file that needs to be written</param>
        void WriteTheMergedFileAsSifFile(string fileNamePath);
    }
}
