/*
 * Connects an Actipro DockSite to the IViewManager held in its data context once the attached
 * IsManaged property is set to true. Turning IsManaged on subscribes static handlers to the site's
 * load, closing, closed, registration, activation and primary document events, and turning it off
 * removes them. Activation and primary document changes are copied to the view manager's
 * ActiveContent and ActiveDocument, closing asks each document view model whether it can close,
 * and closed document windows are reported through CloseDocument. Windows registered before the
 * site has loaded are kept in a private attached list and opened when Loaded fires.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    public static class DockSiteViewModelBehavior
    {
        /// <summary>
        /// Defaults to false; WPF runs the change callback only when the value actually changes, so
        /// setting true twice does not subscribe the handlers twice.
        /// </summary>
        public static readonly DependencyProperty IsManagedProperty = DependencyProperty.RegisterAttached("IsManaged",
                                                                                                          typeof(bool),
                                                                                                          typeof(DockSiteViewModelBehavior),
                                                                                                          new FrameworkPropertyMetadata(false, OnIsManagedPropertyChanged));

        /// <summary>
        /// Private per-site list of windows registered before loading; it exists only from the
        /// first such registration until the Loaded event clears it.
        /// </summary>
        private static readonly DependencyProperty WindowsPendingOpenProperty = DependencyProperty.RegisterAttached("WindowsPendingOpen",
                                                                                                                    typeof(IList<DockingWindow>),
                                                                                                                    typeof(DockSiteViewModelBehavior),
                                                                                                                    new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public static bool GetIsManaged(DockSite obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (bool)obj.GetValue(IsManagedProperty);
        }

        public static void SetIsManaged(DockSite obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(IsManagedProperty, value);
        }

        private static void OnDockSiteLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is DockSite dockSite))
            {
                return;
            }
            IList<DockingWindow> pendingWindows = dockSite.GetValue(WindowsPendingOpenProperty) as IList<DockingWindow>;
            // Cleared before the windows are opened, so a later Loaded finds nothing and opens
            // nothing from a stale list.
            dockSite.ClearValue(WindowsPendingOpenProperty);
            if (pendingWindows != null && pendingWindows.Count != 0)
            {
                foreach (DockingWindow item in pendingWindows)
                {
                    // Windows that are already open are skipped.
                    if (!item.IsOpen)
                    {
                        item.Open();
                    }
                }
            }
        }

        private static void OnDockSiteWindowActivated(object sender, DockingWindowEventArgs e)
        {
            if (!(sender is DockSite dockSite))
            {
                return;
            }
            IViewManager viewManager = dockSite.DataContext as IViewManager;
            if (viewManager == null)
            {
                return;
            }
            // A window whose data context is not an IContentViewModel sets ActiveContent to null.
            IContentViewModel activeContent = e.Window.DataContext as IContentViewModel;
            viewManager.ActiveContent = activeContent;
        }

        private static void OnDockSiteLastActiveDocumentChanged(object sender, DockingWindowEventArgs e)
        {
            if (!(sender is DockSite dockSite))
            {
                return;
            }
            IViewManager viewManager = dockSite.DataContext as IViewManager;
            if (viewManager == null)
            {
                return;
            }
            // A null window means no primary document remains, so the view manager's active
            // document is cleared.
            if (e.Window == null)
            {
                viewManager.ActiveDocument = null;
            }
            else
            {
                viewManager.ActiveDocument = e.Window.DataContext as IDocumentViewModel;
            }
        }

        private static void OnDockSiteWindowClosed(object sender, DockingWindowsEventArgs e)
        {
            if (!(sender is DockSite dockSite))
            {
                return;
            }
            IViewManager viewManager = dockSite.DataContext as IViewManager;
            if (viewManager == null)
            {
                return;
            }
            // ActiveContent is cleared only when the site reports no active window after the
            // close.
            if (dockSite.ActiveWindow == null)
            {
                viewManager.ActiveContent = null;
            }
            foreach (DockingWindow window in e.Windows)
            {
                DockingWindow dockingWindow = window;
                // Only document windows bound to an IDocumentViewModel are passed on; other
                // windows close without a CloseDocument call.
                if (dockingWindow is DocumentWindow && dockingWindow.DataContext is IDocumentViewModel documentViewModel)
                {
                    viewManager.CloseDocument(documentViewModel);
                }
            }
        }

        private static void OnDockSiteWindowClosing(object sender, DockingWindowsEventArgs e)
        {
            foreach (DockingWindow window in e.Windows)
            {
                // A single view model that refuses to close cancels the close for every window in
                // the event.
                if (window is DocumentWindow documentWindow && sender is DockSite dockSite && dockSite.DataContext is IViewManager && documentWindow.DataContext is IDocumentViewModel documentViewModel && !documentViewModel.CanClose())
                {
                    e.Cancel = true;
                }
            }
        }

        private static void OnDockSiteWindowRegistered(object sender, DockingWindowEventArgs e)
        {
            if (!(sender is DockSite dockSite))
            {
                return;
            }
            DockingWindow window = e.Window;
            // Only windows generated as containers for bound items are handled.
            if (window == null || !window.IsContainerForItem)
            {
                return;
            }
            // An unnamed window takes its view model's type name; for example, a view model of
            // type SearchViewModel gives the window the name SearchViewModel.
            if (string.IsNullOrEmpty(window.Name) && window.DataContext is IContentViewModel contentViewModel)
            {
                window.Name = contentViewModel.GetType().Name;
            }
            // Before loading, the window is queued for OnDockSiteLoaded instead; the list is
            // created on the first queued window.
            if (!dockSite.IsLoaded)
            {
                IList<DockingWindow> pendingWindows = dockSite.GetValue(WindowsPendingOpenProperty) as IList<DockingWindow>;
                if (pendingWindows == null)
                {
                    pendingWindows = new List<DockingWindow>();
                    dockSite.SetValue(WindowsPendingOpenProperty, pendingWindows);
                }
                pendingWindows.Add(window);
            }
        }

        private static void OnDockSiteWindowUnregistered(object sender, DockingWindowEventArgs e)
        {
            if (!(sender is DockSite dockSite))
            {
                return;
            }
            DockingWindow window = e.Window;
            if (window == null || !window.IsContainerForItem)
            {
                return;
            }
            // Dropping the window from the pending list keeps OnDockSiteLoaded from opening a
            // window that is no longer registered.
            IList<DockingWindow> pendingWindows = dockSite.GetValue(WindowsPendingOpenProperty) as IList<DockingWindow>;
            if (pendingWindows != null)
            {
                int index = pendingWindows.IndexOf(window);
                if (index != -1)
                {
                    pendingWindows.RemoveAt(index);
                }
            }
        }

        private static void OnIsManagedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DockSite dockSite))
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                dockSite.Loaded += OnDockSiteLoaded;
                dockSite.WindowsClosing += OnDockSiteWindowClosing;
                dockSite.WindowsClosed += OnDockSiteWindowClosed;
                dockSite.WindowRegistered += OnDockSiteWindowRegistered;
                dockSite.WindowUnregistered += OnDockSiteWindowUnregistered;
                dockSite.WindowActivated += OnDockSiteWindowActivated;
                dockSite.PrimaryDocumentChanged += OnDockSiteLastActiveDocumentChanged;
            }
            else
            {
                dockSite.Loaded -= OnDockSiteLoaded;
                dockSite.WindowsClosed -= OnDockSiteWindowClosed;
                dockSite.WindowsClosing -= OnDockSiteWindowClosing;
                dockSite.WindowRegistered -= OnDockSiteWindowRegistered;
                dockSite.WindowUnregistered -= OnDockSiteWindowUnregistered;
                dockSite.WindowActivated -= OnDockSiteWindowActivated;
                dockSite.PrimaryDocumentChanged -= OnDockSiteLastActiveDocumentChanged;
            }
        }
    }
}
