/*
 * Holds shared static resources for the parallel activation page: a boolean inverter, vector
 * geometries parsed from path data, and a horizontal items-panel template, each created once and
 * reused.
 */
#pragma warning disable CS0105
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using MELVENIX.One.Licensing.Thales.LicenseManager.Components;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using ReactiveUI;
#pragma warning restore CS0105

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages
{
    public partial class ParallelActivationPage : WizardPageBase
    {
        /// <summary>
        /// One instance is created at type initialisation and shared by every reference in the
        /// assembly.
        /// </summary>
        internal static readonly BooleanInverterConverter BooleanInverter = new BooleanInverterConverter();

        /// <summary>
        /// Path strings are parsed once, on first use of the class, so a malformed string would
        /// fail during type initialisation.
        /// </summary>
        internal static readonly Geometry ChevronUpIcon = StreamGeometry.Parse("M1,5 L5.5,1 L10,5");

        /// <summary>
        /// Same extent as the up chevron with its vertical points swapped, so the two can replace
        /// each other in place.
        /// </summary>
        internal static readonly Geometry ChevronDownIcon = StreamGeometry.Parse("M1,1 L5.5,5 L10,1");

        internal static readonly Geometry CloudIcon = StreamGeometry.Parse("M5,15 A3.5,3.5 0 0,1 5,8.5 A4.5,4.5 0 0,1 13.5,9 A3,3 0 0,1 13,15 Z");

        internal static readonly Geometry ServerIcon = StreamGeometry.Parse("M3,3 H15 V8 H3 Z M3,10 H15 V15 H3 Z M5,5.5 H7 M5,12.5 H7");

        internal static readonly Geometry LockIcon = StreamGeometry.Parse("M5,8 V6 A4,4 0 0,1 13,6 V8 M3,8 H15 V17 H3 Z M9,11 V14");

        internal static readonly Geometry RefreshIcon = StreamGeometry.Parse("M15,8 A6,6 0 1,0 15,12 M15,8 V3 M15,8 H10");

        internal static readonly Geometry CloseIcon = StreamGeometry.Parse("M2,2 L14,14 M14,2 L2,14");

        /// <summary>
        /// The template builds a new horizontal StackPanel with 6-unit spacing on every build, so
        /// each items control gets its own panel.
        /// </summary>
        internal static readonly ITemplate<Panel?> HorizontalItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6d
        });
    }
}
