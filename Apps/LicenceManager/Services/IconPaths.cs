/*
 * Holds vector icon shapes as shared, read-only geometries. Each is parsed from SVG-style path
 * data once, during static initialization, and views can reuse it.
 */
using Avalonia.Media;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Services
{
    public static class IconPaths
    {
        /// <summary>
        /// The parse happens when the class first initializes, so a malformed path string throws a
        /// TypeInitializationException on first access to any of these fields, not just the faulty
        /// one.
        /// </summary>
        public static readonly StreamGeometry InfoIconPath = StreamGeometry.Parse(
            "M10 18a8 8 0 1 1 0-16 8 8 0 0 1 0 16zM10 19a9 9 0 1 0 0-18 9 9 0 0 0 0 18zm0-13a.75.75 0 0 1 .75.75v5a.75.75 0 0 1-1.5 0v-5A.75.75 0 0 1 10 6zm0 9a1 1 0 1 1 0-2 1 1 0 0 1 0 2z");

        /// <summary>
        /// The first three icons begin with the same two subpaths, and only the trailing inner mark
        /// differs, so any edit to that shared part must be repeated in all three.
        /// </summary>
        public static readonly StreamGeometry CheckmarkIconPath = StreamGeometry.Parse(
            "M10 18a8 8 0 1 1 0-16 8 8 0 0 1 0 16zM10 19a9 9 0 1 0 0-18 9 9 0 0 0 0 18zm4.78-12.22a.75.75 0 0 0-1.06-1.06L9 10.44 6.78 8.22a.75.75 0 0 0-1.06 1.06l2.75 2.75a.75.75 0 0 0 1.06 0l5.25-5.25z");

        public static readonly StreamGeometry WarningIconPath = StreamGeometry.Parse(
            "M10 18a8 8 0 1 1 0-16 8 8 0 0 1 0 16zM10 19a9 9 0 1 0 0-18 9 9 0 0 0 0 18zm0-13a.75.75 0 0 1 .75.75v4.5a.75.75 0 0 1-1.5 0v-4.5A.75.75 0 0 1 10 6zm0 8a1 1 0 1 1 0 2 1 1 0 0 1 0-2z");

        public static readonly StreamGeometry PadlockIconPath = StreamGeometry.Parse(
            "M5 8 V6 C5 2.7 7.2 0.5 10 0.5 C12.8 0.5 15 2.7 15 6 V8 H13.5 V6 C13.5 3.5 12 2 10 2 C8 2 6.5 3.5 6.5 6 V8 H5 Z M5 8 H15 C15.5523 8 16 8.44772 16 9 V17 C16 17.5523 15.5523 18 15 18 H5 C4.44772 18 4 17.5523 4 17 V9 C4 8.44772 4.44772 8 5 8 Z M10 11.5 A1.2 1.2 0 1 1 10 13.9 A1.2 1.2 0 1 1 10 11.5 M9.6 13 h0.8 v3.5 h-0.8 z");

        /// <summary>
        /// This path and the cross below have no closing Z and only outline strokes, so they show
        /// up only when drawn with a stroke brush, not a fill.
        /// </summary>
        public static readonly StreamGeometry TickIconPath = StreamGeometry.Parse(
            "M2 10L7 15L18 4");

        public static readonly StreamGeometry CrossIconPath = StreamGeometry.Parse(
            "M4 4L16 16M16 4L4 16");

        public static readonly StreamGeometry SettingsIconPath = StreamGeometry.Parse(
            "M19.4 15a1.7 1.7 0 0 0 .3 1.9l.1.1-1.8 1.8-.1-.1a1.7 1.7 0 0 0-1.9-.3 1.7 1.7 0 0 0-1 1.6v.2h-2.5V20a1.7 1.7 0 0 0-1-1.6 1.7 1.7 0 0 0-1.9.3l-.1.1-1.8-1.8.1-.1a1.7 1.7 0 0 0 .3-1.9 1.7 1.7 0 0 0-1.6-1H6.3v-2.5h.2a1.7 1.7 0 0 0 1.6-1 1.7 1.7 0 0 0-.3-1.9l-.1-.1 1.8-1.8.1.1a1.7 1.7 0 0 0 1.9.3 1.7 1.7 0 0 0 1-1.6v-.2H15v.2a1.7 1.7 0 0 0 1 1.6 1.7 1.7 0 0 0 1.9-.3l.1-.1 1.8 1.8-.1.1a1.7 1.7 0 0 0-.3 1.9 1.7 1.7 0 0 0 1.6 1h.2v2.5H21a1.7 1.7 0 0 0-1.6 1ZM13.7 15a2.7 2.7 0 1 1 0-5.4 2.7 2.7 0 0 1 0 5.4Z");
    }
}
