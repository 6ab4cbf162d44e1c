/*
 * Telemetry sources naming the user-interface area where an event began.
 */
namespace OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry {
	public enum TelemetryEventSources
	{
		Backstage,
		BrowserViewModel,
		ContextMenuItem,
		PropertyGrid,
		RibbonBar,
		ToolBar,
		Shell,
		QuickAccessToolbar
	}
}
