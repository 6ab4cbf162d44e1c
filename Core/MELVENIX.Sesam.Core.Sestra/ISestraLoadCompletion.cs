namespace MELVENIX.Sesam.Core.Sestra
{
    /// <summary>
    /// Interface for handling complete loads
    /// </summary>
    public interface ISestraLoadCompletion
    {
        /// <summary>
        /// Called once every load has been processed.
        /// </summary>
        void CompleteLoads();
    }
}
