/*
 * Wraps a WPF Window so other layers can get its Win32 handle, or the window object itself,
 * without referencing WPF types.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public class WindowHandle : IWindowHandle
    {
        private readonly Window window;

        public WindowHandle(Window window)
        {
            this.window = window ?? throw new ArgumentNullException(nameof(window));
        }

        public IntPtr Handle
        {
            get
            {
                if (this.window.IsLoaded)
                {
                    return new WindowInteropHelper(this.window).Handle;
                }

                // Before the window is loaded, EnsureHandle creates the underlying Win32 window
                // without showing it, so a handle is returned in either case.
                return new WindowInteropHelper(this.window).EnsureHandle();
            }
        }

        public object NativeWindow
        {
            get
            {
                return this.window;
            }
        }
    }
}
