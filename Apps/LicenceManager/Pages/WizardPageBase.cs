/*
 * Base Avalonia control for wizard pages: calls an overridable sizing hook whenever the page is
 * attached to the visual tree, and detaches that handler on Dispose.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages
{
    public class WizardPageBase : UserControl, IDisposable
    {
        public WizardPageBase()
        {
            // Fires on every attachment, not just the first, so a page re-added to the tree
            // applies its sizing again.
            AttachedToVisualTree += OnAttachedToVisualTree;
        }

        private void OnAttachedToVisualTree(object? sender, Avalonia.VisualTreeAttachmentEventArgs e) => SetWindowSize();

        private Window? MainWindow =>
            (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

        protected virtual void SetWindowSize()
        {
            // Base implementation - can be overridden by derived classes
        }

        protected void SetWindowToSizeToContent() => RedrawWindow();

        protected void SetWindowToFixedSize() => RedrawWindow();

        private void RedrawWindow() => InvalidateVisual();

        public void Dispose()
        {
            // After Dispose, later attachments no longer call SetWindowSize.
            AttachedToVisualTree -= OnAttachedToVisualTree;
        }
    }
}
