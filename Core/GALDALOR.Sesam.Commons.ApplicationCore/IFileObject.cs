namespace GALDALOR.Sesam.Commons.ApplicationCore {
    /// <summary>
    /// Exposes the physical file path of an object.
    /// </summary>
    public interface IFileObject {

        /// <summary>
        /// Returns the actual full file path whether the FullPath is set or not.
        /// </summary>
        string GetPhysicalPath ();
    }
}
