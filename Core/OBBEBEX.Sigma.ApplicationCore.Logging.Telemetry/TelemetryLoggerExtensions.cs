/*
 * Turns application activity into telemetry calls on an ITelemetryLogger. Each extension method
 * pairs a fixed event name with a string property dictionary and a double metric dictionary. Some
 * methods log at once through LogEvent; the others start a timed event through the private
 * BeginTimedEvent, which wraps the logger, name and dictionaries in a TimedTelemetryEvent that the
 * caller keeps. AttachCreateWorkspaceTelemetryData later adds properties and size metrics to an
 * event that has already begun. A few methods use the null-conditional and tolerate a null logger,
 * while the rest throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;

namespace OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry
{
    /// <summary>
    /// The class holds no state. Each call builds new dictionaries and hands them to the logger, so
    /// no data carries over between calls.
    /// </summary>
    public static class TelemetryLoggerExtensions
    {
        #region Log Application Events

        /// <summary>
        /// Throws on a null logger or a null usedFeatures. Unlike LogFileLoaded, no
        /// null-conditional is used here.
        /// </summary>
        public static void LogApplicationStarted(this ITelemetryLogger logger, IEnumerable<string> usedFeatures)
        {
            // string.Join turns ["A","B"] into "A,B" and an empty sequence into an empty string,
            // and null elements become empty entries, so ["A",null] gives "A,".
            logger.LogEvent("ApplicationStarted", new Dictionary<string, string>
            {
                { "UsedFeatures", string.Join(",", usedFeatures) }
            });
        }

        #endregion
        
        #region Log File Events

        /// <summary>
        /// A null logger makes this a no-op.
        /// </summary>
        public static void LogFileLoaded(this ITelemetryLogger logger, string fileType, long fileInfoLength, double elapsedMs)
        {
            // With a null logger the null-conditional also skips building both dictionaries.
            // SizeKB uses integer division on the long before it is widened to double, so 1500
            // bytes gives SizeKB 1 and 1023 bytes gives 0.
            logger?.LogEvent("FileLoaded", new Dictionary<string, string>
                {
                    { "FileType", fileType },
                },
                new Dictionary<string, double>
                {
                    { "ElapsedMilliseconds", elapsedMs },
                    { "SizeB", fileInfoLength },
                    { "SizeKB", fileInfoLength / 1024 },
                });
        }

        #endregion

        #region Time Measured Events

        public static TimedTelemetryEvent LogInitialUpdatesCompleted(this ITelemetryLogger logger)
        {
            // Returns null for a null logger. Callers must tolerate a null event, and a using
            // statement does.
            return logger?.BeginTimedEvent("InitialUpdatesCompleted");
        }
        
        /// <summary>
        /// Same pattern as LogInitialUpdatesCompleted: a null logger yields a null event, and only
        /// the event name is sent, with no properties or metrics.
        /// </summary>
        public static TimedTelemetryEvent LogAdditionalUpdatesCompleted(this ITelemetryLogger logger)
        {
            return logger?.BeginTimedEvent("AdditionalUpdatesCompleted");
        }

        /// <summary>
        /// stepIndex becomes a double metric while name and action go in as string properties, and
        /// a Dictionary accepts null for either value.
        /// </summary>
        public static TimedTelemetryEvent LogWizardStepExecuted(this ITelemetryLogger logger, string wizardName, int stepIndex, string action)
        {
            // Unlike the two methods above, a null logger throws here through BeginTimedEvent.
            return logger.BeginTimedEvent("WizardStepExecuted",
                new Dictionary<string, string>
                {
                    { "Name", wizardName },
                    { "Action", action },
                },
                new Dictionary<string, double>
                {
                    { "Index", stepIndex }
                });
        }

        /// <summary>
        /// WorkspaceCreated and WorkspaceOpened have no null-conditional, so a null logger reaches
        /// BeginTimedEvent and throws ArgumentNullException.
        /// </summary>
        public static TimedTelemetryEvent LogWorkspaceCreated(this ITelemetryLogger logger)
        {
            return logger.BeginTimedEvent("WorkspaceCreated");
        }
        
        public static TimedTelemetryEvent LogWorkspaceOpened(this ITelemetryLogger logger)
        {
            return logger.BeginTimedEvent("WorkspaceOpened");
        }

        /// <summary>
        /// Logs under the name InitialUpdatesCompleted, the same name as the timed event above, but
        /// measures elapsed time in seconds instead.
        /// </summary>
        public static void LogUpdatesCompleted(this ITelemetryLogger logger, double elapsedSeconds)
        {
            // Properties are passed as null rather than as an empty dictionary, so only the
            // ElapsedSeconds metric is sent.
            logger.LogEvent("InitialUpdatesCompleted", properties: null, new Dictionary<string, double>
            {
                { "ElapsedSeconds", elapsedSeconds }
            });
        }

        #endregion
        
        #region Log Concept Events

        public static void LogConceptCreated(this ITelemetryLogger logger, string conceptType, string eventSource)
        {
            // Source is taken here as a free string, whereas LogConceptDeleted takes the enum and
            // logs its name.
            logger.LogEvent("ConceptCreated", new Dictionary<string, string> { { "ConceptType", conceptType }, { "Source", eventSource } });
        }
        
        public static void LogConceptDeleted(this ITelemetryLogger logger, string conceptType, TelemetryEventSources eventSource)
        {
            // Enum ToString yields the member name, or the number for an undefined value, so
            // (TelemetryEventSources)99 logs "99".
            logger.LogEvent("ConceptDeleted", new Dictionary<string, string> { { "ConceptType", conceptType }, { "Source", eventSource.ToString() } });
        }

        public static void LogConceptsSelected(this ITelemetryLogger logger, List<string> conceptTypes, string eventSource)
        {
            // Logs only when exactly one type is selected, so Count is always 1. Null or
            // multi-selection lists are skipped.
            if (conceptTypes?.Count != 1) return;
            // The event name is the singular ConceptSelected, and FirstOrDefault returns the sole
            // element, which may itself be null.
            logger.LogEvent("ConceptSelected", 
                new Dictionary<string, string>
                {
                    { "ConceptType", conceptTypes.FirstOrDefault() },
                    { "Source", eventSource },
                }, new Dictionary<string, double>
                {
                    { "Count", conceptTypes.Count }
                });
        }

        #endregion

        #region Log Command Events

        public static void LogButtonClicked(this ITelemetryLogger logger, string commandName, TelemetryEventSources eventSource)
        {
            // Logs under CommandExecuted, the same name LogCommandExecutedTimedEvent uses, so
            // untimed clicks and timed commands share an event name with the same Name and Source
            // keys.
            logger.LogEvent("CommandExecuted", new Dictionary<string, string>
            {
                { "Name", commandName },
                { "Source", eventSource.ToString() },
            });
        }
        
        public static TimedTelemetryEvent LogMethodCalledTimedEvent(this ITelemetryLogger logger, string commandName, string eventSource)
        {
            // Source stays a raw string here, unlike LogCommandExecutedTimedEvent, which converts
            // the enum with ToString.
            return logger.BeginTimedEvent("MethodCalled", new Dictionary<string, string>
            {
                { "Name", commandName },
                { "Source", eventSource},
            });
        }
        
        public static TimedTelemetryEvent LogScriptExecutedTimedEvent(this ITelemetryLogger logger, int scriptLength)
        {
            // The named argument leaves properties at its null default, so ScriptLength is the
            // only data attached.
            return logger.BeginTimedEvent("ScriptExecuted", metrics: new Dictionary<string, double>
            {
                { "ScriptLength", scriptLength },
            });
        }

        public static TimedTelemetryEvent LogCommandExecutedTimedEvent(this ITelemetryLogger logger, string commandName, TelemetryEventSources eventSource)
        {
            return logger.BeginTimedEvent("CommandExecuted", new Dictionary<string, string>
            {
                { "Name", commandName },
                { "Source", eventSource.ToString() },
            });
        }
        
        public static TimedTelemetryEvent LogContextMenuActionExecuted(this ITelemetryLogger logger, string actionName, string actionGroup, string conceptType, int numberOfConcepts)
        {
            // Name and ConceptType are added even when null, since Dictionary values may be null.
            var properties = new Dictionary<string, string>()
            {
                { "Name", actionName },
                { "ConceptType", conceptType },
            };

            // Group is added only when non-blank, so events without a group leave the key out
            // instead of sending an empty value.
            if (!string.IsNullOrWhiteSpace(actionGroup))
            {
                properties.Add("Group", actionGroup);
            }
            
            var metrics = new Dictionary<string, double>()
            {
                { "ConceptsCount", numberOfConcepts }
            };
            // For actionGroup "  " and 3 concepts, the event carries Name, ConceptType and
            // ConceptsCount 3, but no Group.
            return logger.BeginTimedEvent("ContextMenuExecuted", properties, metrics);
        }

        #endregion
        
        #region Concept Update

        /// <summary>
        /// ErrorMessage is stored even when null, so the dictionary can hold a null value.
        /// </summary>
        public static void LogConceptExecuted(this ITelemetryLogger logger, string conceptType, TelemetryExecutionResult result, int elapsedSeconds, string errorMessage = null)
        {
            // Result is the enum member name. elapsedSeconds is an int widened to double, so this
            // metric is always a whole number.
            logger.LogEvent("ConceptExecuted", new Dictionary<string, string>
            {
                { "ConceptType", conceptType }, 
                { "Result", result.ToString() },
                { "ErrorMessage", errorMessage },
            },
            new Dictionary<string, double>
            {
                { "ElapsedSeconds", elapsedSeconds }
            });
        }

        #endregion

        #region Workspace Session

        public static void LogWorkspaceSessionEnded(this ITelemetryLogger logger, int elapsed)
        {
            // The value is stored under ElapsedSeconds exactly as given, with no unit conversion
            // here, and the null properties argument means only this metric is sent.
            logger.LogEvent("WorkspaceSessionEnded", null,
                new Dictionary<string, double> { { "ElapsedSeconds", elapsed } });
        }

        #endregion
        
        #region Workflow engine execution
        public static void LogWorkflowExecutionStarted(this ITelemetryLogger logger, int runsCount)
        {
            // runsCount is widened to double and is the only data sent, under WorkflowRunsCount.
            logger.LogEvent("WorkflowExecutionStarted", properties: null,
                new Dictionary<string, double>
                {
                    { "WorkflowRunsCount", runsCount } 
                });
        }
        
        public static void LogWorkflowRunGenerated(this ITelemetryLogger logger, int loadCasesCount)
        {
            // loadCasesCount is logged under the key DlcCount, the same key LogWorkflowRunExecuted
            // uses for its count.
            logger.LogEvent("WorkflowRunGenerated", properties: null,
                new Dictionary<string, double>
                {
                    { "DlcCount", loadCasesCount } 
                });
        }
        
        public static void LogWorkflowRunExecuted(this ITelemetryLogger logger, string executionMode, int loadCasesCount, List<string> workflowConcepts)
        {
            // A null workflowConcepts throws ArgumentNullException from string.Join before
            // LogEvent is reached, and an empty list gives an empty WorkflowConcepts value.
            logger.LogEvent("WorkflowRunExecuted",
                new Dictionary<string, string>
                {
                    { "WorkflowConcepts", string.Join(",", workflowConcepts) },
                    { "WorkflowExecutionMode", executionMode },
                },
                new Dictionary<string, double>
                {
                    { "DlcCount", loadCasesCount }
                });
        }
        #endregion

        /// <summary>
        /// File paths are reduced to their file names before logging. A zero commandFileLength
        /// marks the workspace as not created from a script.
        /// </summary>
        public static void AttachCreateWorkspaceTelemetryData(this TimedTelemetryEvent createWorkspaceEvent, string templateFile, string inputUnitFile, long commandFileLength, ScriptingLanguage scriptingLanguage)
        {
            // Path.GetFileName keeps only the last path segment and returns null for a null path.
            // FromScript is "true" for any non-zero length, while the metrics below need a
            // positive one.
            createWorkspaceEvent.AddProperties(
                (TelemetryProperties.ScriptingLanguage, scriptingLanguage.ToString()),
                (TelemetryProperties.TemplateFile, Path.GetFileName(templateFile)),
                (TelemetryProperties.FromScript, commandFileLength == 0 ? "false" : "true"),
                (TelemetryProperties.InputFile, Path.GetFileName(inputUnitFile)));

            // Size metrics are attached only for a non-empty command file. SizeKB truncates, the
            // same as in LogFileLoaded.
            if (commandFileLength > 0)
            {
                // For a 2048-byte command file this adds SizeB 2048 and SizeKB 2.
                createWorkspaceEvent.AddMetrics(new Dictionary<string, double>
                {
                    { "SizeB", commandFileLength },
                    { "SizeKB", commandFileLength / 1024 },
                });
            }
        }

        /// <summary>
        /// Every timed-event method in this class goes through here. properties and metrics default
        /// to null and are handed to TimedTelemetryEvent unchanged, so the caller's dictionaries
        /// become the event's.
        /// </summary>
        private static TimedTelemetryEvent BeginTimedEvent(this ITelemetryLogger logger, string eventName,
            Dictionary<string, string> properties = null, Dictionary<string, double> metrics = null)
        {
            // Timed events require a logger. Null-safe wrappers must check for null before calling
            // this.
            if (logger == null) throw new ArgumentNullException(nameof(logger), "Telemetry logger cannot be null.");
            return new TimedTelemetryEvent(logger, eventName, properties, metrics);
        }
    }
}
