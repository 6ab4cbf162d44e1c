/*
 * Property keys attached to telemetry events, such as action, concept type, entitlement id, error
 * message and workflow details.
 */
namespace OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry {
	public enum TelemetryProperties
	{
		Action,
		CompanyName,
		ConceptType,
		EntitlementId,
		ErrorMessage,
		FileType,
		FromScript,
		Group,
        InputFile,
		Name,
		Result,
		ScriptingLanguage,
		Source,
		TemplateFile,
		UsedFeatures,
		WorkflowExecutionMode,
		WorkflowConcepts
	}
}
