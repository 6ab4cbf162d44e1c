using System.Windows;
using System.Windows.Interop;
using GALDALOR.Sesam.Commons.Presentation.Controls;

namespace OBBEBEX.Sigma.Presentation.Controls.Helpers
{
    using GALDALOR.Sesam.Commons.Presentation.Controls;

    /// <summary>
    /// Hides the close button by clearing WS_SYSMENU, which also drops the system menu. The window
    /// needs a native handle first, so call this from SourceInitialized or later; before that the
    /// handle is zero.
    /// </summary>
    public static class WindowStyleHelper
    {
        /// <summary>
        /// Hides the close button for the given window.
        /// <code>WindowStyleHelper.HideCloseButton(this);</code>
        /// </summary>
        public static int HideCloseButton(Window window)
        {
            // Get the handle of the window.
            var handle = new WindowInteropHelper(window).Handle;

            // Set the style.
            var currentStyle = NativeMethods.GetWindowLong(handle, (int)NativeMethods.GWL.GWL_STYLE) & ~(int)NativeMethods.ws.WS_SYSMENU;

            // Returns whatever SetWindowLong returns, passed through unchanged.
            return NativeMethods.SetWindowLong(handle, (int)NativeMethods.GWL.GWL_STYLE, currentStyle);
        }
    }
}
