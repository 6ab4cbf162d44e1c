/*
 * Outcome values recorded with telemetry for executed actions, including Unknown.
 */
namespace OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry {
	public enum TelemetryExecutionResult
	{
		Completed,
		Failed,
		Aborted,
		Unknown
	}
}
