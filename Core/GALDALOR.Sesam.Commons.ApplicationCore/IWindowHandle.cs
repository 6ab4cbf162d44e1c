namespace GALDALOR.Sesam.Commons.ApplicationCore {
    /// <summary>
    /// The native window is typed as object, so callers cast it to the UI framework's window type.
    /// </summary>
    public interface IWindowHandle {
        /// <summary>
        /// Gets the handle of the current window.
        /// </summary>
        /// <remarks>The native window handle</remarks>
        System.IntPtr Handle { get; }

        /// <summary>
        /// Get the WPF native window
        /// </summary>
        /// <remarks>An instance of a <ref>Window</ref> in the current context.</remarks>
        object NativeWindow { get; }
    }
}
