namespace GALDALOR.Sesam.Commons.ApplicationCore {
    /// <summary>
    /// Text-only clipboard access.
    /// </summary>
    public interface IClipboardService {
        /// <summary>
        /// Returns the text that is currently on the clipboard.
        /// </summary>
        string GetText ();

        /// <summary>
        /// Copies specified text to the clipboard.
        /// </summary>
        /// <param name="text">The text to be copied.</param>
        void SetText (string text);
    }
}
