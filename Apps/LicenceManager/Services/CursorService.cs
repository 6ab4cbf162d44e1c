/*
 * Switches the desktop main window's cursor between arrow and wait. Callers should pair
 * SetWaitCursor with a later SetNormalCursor, because nothing restores the arrow on its own.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Services
{
    public static class CursorService
    {
        public static void SetNormalCursor()
        {
            // Under a non-desktop lifetime or before MainWindow is assigned, the check fails and
            // the call silently does nothing.
            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
                && desktop.MainWindow != null)
            {
                desktop.MainWindow.Cursor = new Cursor(StandardCursorType.Arrow);
            }
        }

        public static void SetWaitCursor()
        {
            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
                && desktop.MainWindow != null)
            {
                desktop.MainWindow.Cursor = new Cursor(StandardCursorType.Wait);
            }
        }
    }
}
