/*
 * Init-only window settings with value equality from the record type. Unless set otherwise, the
 * window is centred on its owner, resizable, kept out of the taskbar, activated when shown,
 * topmost and single-bordered.
 */
using System.Windows;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public record DialogWindowConfiguration
    {
        public WindowStartupLocation WindowStartupLocation { get; init; } = WindowStartupLocation.CenterOwner;
        public ResizeMode ResizeMode { get; init; } = ResizeMode.CanResize;
        public bool ShowInTaskbar { get; init; }
        public bool ShowActivated { get; init; } = true;
        public bool Topmost { get; init; } = true;
        public WindowStyle WindowStyle { get; init; } = WindowStyle.SingleBorderWindow;
    }
}
