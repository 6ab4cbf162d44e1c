/*
 * Names of telemetry events: application start, file loads, command, concept, context menu,
 * method, script and wizard actions, update completion, workflow stages and workspace lifecycle.
 */
namespace OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry {
	public enum TelemetryEventNames
	{
		ApplicationStarted,
		FileLoaded,
        CommandExecuted,
		ConceptCreated,
	    ConceptDeleted,
	    ConceptExecuted,
		ConceptSelected,
		ContextMenuExecuted,
		InitialUpdatesCompleted,
		AdditionalUpdatesCompleted,
		MethodCalled,
		ScriptExecuted,
		WizardStepExecuted,
		WorkflowExecutionStarted,
		WorkflowRunGenerated,
		WorkflowRunExecuted,
		WorkspaceCreated,
		WorkspaceOpened,
		WorkspaceSessionEnded
	}
}
