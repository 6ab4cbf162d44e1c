// Stand-in for the Actipro docking controls for WPF (see Actipro.csproj), written from its callers.
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>A window of a dock site, made for a document or tool item (its DataContext).</summary>
    public class DockingWindow : ContentControl
    {
        internal DockSite Site;

        public bool IsOpen { get; internal set; }
        public bool IsContainerForItem { get; internal set; }

        public void Open()
        {
            IsOpen = true;
            Site?.OnOpened(this);
        }

        public void Activate() => Site?.OnActivated(this);

        public void Close() => Site?.Close(this);
    }

    public class DocumentWindow : DockingWindow
    {
    }

    public class ToolWindow : DockingWindow
    {
    }

    public class DockingWindowEventArgs : RoutedEventArgs
    {
        public DockingWindowEventArgs(DockingWindow window) { Window = window; }

        public DockingWindow Window { get; }
    }

    public class DockingWindowsEventArgs : CancelEventArgs
    {
        public DockingWindowsEventArgs(IEnumerable<DockingWindow> windows) { Windows = windows.ToList(); }

        public IReadOnlyList<DockingWindow> Windows { get; }
    }

    /// <summary>
    /// Holds documents (tabs) and tools (a side tab set), one window per item of DocumentItemsSource and
    /// ToolItemsSource, and raises the window events the view managers follow.
    /// </summary>
    public class DockSite : ContentControl
    {
        public static readonly DependencyProperty DocumentItemsSourceProperty = DependencyProperty.Register("DocumentItemsSource", typeof(System.Collections.IEnumerable), typeof(DockSite),
            new PropertyMetadata(null, (d, e) => ((DockSite)d).documents.ItemsSource = (System.Collections.IEnumerable)e.NewValue));
        public static readonly DependencyProperty ToolItemsSourceProperty = DependencyProperty.Register("ToolItemsSource", typeof(System.Collections.IEnumerable), typeof(DockSite),
            new PropertyMetadata(null, (d, e) => ((DockSite)d).tools.ItemsSource = (System.Collections.IEnumerable)e.NewValue));

        private readonly TabControl documents = new TabControl();
        private readonly TabControl tools = new TabControl { TabStripPlacement = Dock.Bottom, Width = 320 };
        private readonly Dictionary<object, DockingWindow> windows = new Dictionary<object, DockingWindow>();

        /// <summary>
        /// Documents and tools are two plain tab controls here, tools on the left with their tabs
        /// at the bottom; nothing can be docked, floated, split or dragged as in Actipro's dock
        /// site.
        /// </summary>
        public DockSite()
        {
            var panel = new DockPanel();
            DockPanel.SetDock(tools, Dock.Left);
            panel.Children.Add(tools);
            panel.Children.Add(documents);
            Content = panel;
            documents.SelectionChanged += (s, e) =>
            {
                if (e.Source == documents && documents.SelectedItem != null)
                {
                    var window = ContainerFromDocumentItem(documents.SelectedItem);
                    PrimaryDocumentChanged?.Invoke(this, new DockingWindowEventArgs(window));
                    OnActivated(window);
                }
            };
        }

        public event EventHandler<DockingWindowEventArgs> WindowActivated;
        public event EventHandler<DockingWindowEventArgs> PrimaryDocumentChanged;
        public event EventHandler<DockingWindowEventArgs> WindowRegistered;
        public event EventHandler<DockingWindowEventArgs> WindowUnregistered;
        public event EventHandler<DockingWindowsEventArgs> WindowsClosing;
        public event EventHandler<DockingWindowsEventArgs> WindowsClosed;

        public System.Collections.IEnumerable DocumentItemsSource { get => (System.Collections.IEnumerable)GetValue(DocumentItemsSourceProperty); set => SetValue(DocumentItemsSourceProperty, value); }
        public System.Collections.IEnumerable ToolItemsSource { get => (System.Collections.IEnumerable)GetValue(ToolItemsSourceProperty); set => SetValue(ToolItemsSourceProperty, value); }

        public DataTemplateSelector DocumentItemTemplateSelector { get => documents.ContentTemplateSelector; set => documents.ContentTemplateSelector = value; }
        public DataTemplateSelector ToolItemTemplateSelector { get => tools.ContentTemplateSelector; set => tools.ContentTemplateSelector = value; }

        public DockingWindow ActiveWindow { get; private set; }

        public IEnumerable<DockingWindow> DocumentWindows => windows.Values.OfType<DocumentWindow>();
        public IEnumerable<DockingWindow> ToolWindows => windows.Values.OfType<ToolWindow>();

        public DocumentWindow ContainerFromDocumentItem(object item) => item == null ? null : (DocumentWindow)Container(item, true);

        public ToolWindow ContainerFromToolItem(object item) => item == null ? null : (ToolWindow)Container(item, false);

        /// <summary>
        /// A window is made and WindowRegistered raised only when an item is first looked up here,
        /// and removing an item from its source unregisters nothing; Actipro's dock site makes and
        /// registers windows as items are added.
        /// </summary>
        private DockingWindow Container(object item, bool document)
        {
            if (!windows.TryGetValue(item, out var window))
            {
                window = document ? new DocumentWindow() : new ToolWindow();
                window.Site = this;
                window.DataContext = item;
                window.IsContainerForItem = true;
                window.IsOpen = true;
                windows[item] = window;
                WindowRegistered?.Invoke(this, new DockingWindowEventArgs(window));
            }
            return window;
        }

        internal void OnOpened(DockingWindow window) => OnActivated(window);

        internal void OnActivated(DockingWindow window)
        {
            var tabs = window is DocumentWindow ? documents : tools;
            if (tabs.Items.Contains(window.DataContext)) tabs.SelectedItem = window.DataContext;
            ActiveWindow = window;
            WindowActivated?.Invoke(this, new DockingWindowEventArgs(window));
        }

        internal void Close(DockingWindow window)
        {
            var args = new DockingWindowsEventArgs(new[] { window });
            WindowsClosing?.Invoke(this, args);
            if (args.Cancel) return;
            window.IsOpen = false;
            if (ActiveWindow == window) ActiveWindow = null;
            WindowsClosed?.Invoke(this, args);
            windows.Remove(window.DataContext);
            WindowUnregistered?.Invoke(this, new DockingWindowEventArgs(window));
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    public enum DockingWindowDeserializationBehavior
    {
        Discard,
        AutoCreate,
        LazyLoad,
    }

    public enum DockSiteSerializationBehavior
    {
        All,
        ToolWindowsOnly,
    }

    /// <summary>Saves which tool windows are open and which window is active; loads them back.</summary>
    public class DockSiteLayoutSerializer
    {
        public DockingWindowDeserializationBehavior DocumentWindowDeserializationBehavior { get; set; }
        public DockingWindowDeserializationBehavior ToolWindowDeserializationBehavior { get; set; }
        public DockSiteSerializationBehavior SerializationBehavior { get; set; }

        /// <summary>
        /// Only the tool windows' names and open states and the active window's name are written,
        /// and SerializationBehavior is ignored; Actipro's serializer stores the whole layout of
        /// the dock site.
        /// </summary>
        public void SaveToStream(Stream stream, DockSite dockSite)
        {
            var root = new XElement("DockSiteLayout",
                dockSite.ToolWindows.Select(w => new XElement("ToolWindow", new XAttribute("Name", w.Name ?? string.Empty), new XAttribute("IsOpen", w.IsOpen))),
                new XElement("Active", dockSite.ActiveWindow?.Name ?? string.Empty));
            root.Save(stream);
        }

        /// <summary>
        /// Only the saved active window is activated again; saved open states and both
        /// deserialization behaviours are ignored, whereas Actipro's serializer rebuilds the saved
        /// layout.
        /// </summary>
        public void LoadFromStream(Stream stream, DockSite dockSite)
        {
            var root = XElement.Load(stream);
            var active = (string)root.Element("Active");
            foreach (var window in dockSite.ToolWindows.Where(w => w.Name == active))
            {
                window.Activate();
            }
        }
    }
}
