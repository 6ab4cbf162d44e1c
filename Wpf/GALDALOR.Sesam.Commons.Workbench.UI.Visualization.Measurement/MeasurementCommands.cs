using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement
{
    /// <summary>
    /// Shared routed commands used by measurement tools and measurement context menus.
    /// </summary>
    public static class MeasurementCommands
    {
        /// <summary>
        /// A single static instance, so tools and context menus bind to the same command object.
        /// </summary>
        public static readonly RoutedUICommand ClearAllMeasurements =
            new RoutedUICommand("Clear All Measurements", "ClearAllMeasurements", typeof(MeasurementCommands));
    }
}
