/*
 * Validates the inputs for a fatigue accumulation before it runs, as a worker command whose task
 * takes no input and returns no result. The task first logs any warning passed in from GetDlcs. It
 * then rejects a mismatch between the FlsCheck's check type and the accumulation's run type, and
 * finally rejects duplicate DLC names across the gathered run table rows. Any exception thrown by
 * the task stops it at that point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results
{
    public class FlsResultsAccumulationValidationCommand : MELVENIX.One.Workflow.CommandModel.ExecutableCommands.WorkerCommand
    {
        /// <summary>
        /// Holds the same references that the outer command received and does all the checking in
        /// Execute.
        /// </summary>
        private class FlsAccumulationValidationTask : OBBEBEX.One.TaskExecution.ExecutionModel.IExecutableTask
        {
            private readonly FlsCheck flsCheck;
            private readonly FlsResultsAccumulation flsResultsAccumulation;
            private readonly List<RunTableRow> dlcs;
            private readonly string warningMessage;

            public FlsAccumulationValidationTask(FlsCheck flsCheck,
                FlsResultsAccumulation flsResultsAccumulation,
                List<RunTableRow> dlcs,
                string warningMessage)
            {
                this.flsCheck = flsCheck;
                this.flsResultsAccumulation = flsResultsAccumulation;
                this.dlcs = dlcs;
                this.warningMessage = warningMessage;
            }

            public void Execute(OBBEBEX.One.TaskExecution.ExecutionModel.IScope scope, object context)
            {
                // A non-empty warning, such as multiple matching FlsChecks, is only traced and
                // does not stop validation.
                if (!string.IsNullOrEmpty(warningMessage))
                {
                    Trace.TraceWarning(warningMessage);
                }

                var errorMessage = $"FlsCheck results were possibly run basing on different fatigue check type ({flsCheck.FatigueCheckType}) " +
                                   $"than the FlsResultsAccumulation ({flsResultsAccumulation.FatigueRunType})";

                // A Screening check needs the Screening run type. A Hotspot check accepts any run
                // type except Screening. Other check types are not checked here.
                switch (flsCheck.FatigueCheckType)
                {
                    case Enums.FatigueCheckType.Screening:
                    {
                        if (flsResultsAccumulation.FatigueRunType != Enums.FatigueRunType.Screening)
                        {
                            Trace.TraceWarning(errorMessage);
                            throw new ArgumentException(errorMessage);
                        }

                        break;
                    }
                    case Enums.FatigueCheckType.Hotspot:
                    {
                        if (flsResultsAccumulation.FatigueRunType == Enums.FatigueRunType.Screening)
                        {
                            Trace.TraceWarning(errorMessage);
                            throw new ArgumentException(errorMessage);
                        }

                        break;
                    }
                }

                // Names are compared with default string equality. For example, rows named A, B
                // and A give 2 distinct names out of 3 rows, so validation fails.
                if (dlcs.Select(p => p.Name).Distinct().Count() != dlcs.Count)
                {
                    Trace.TraceError("Duplicate DLC names found across selected Runs. Each DLC must have a unique name.");
                    throw new InvalidOperationException("Duplicate DLC names found across selected Runs. Each DLC must have a unique name.");
                }
            }
        }

        private readonly FlsCheck flsCheck;
        private readonly FlsResultsAccumulation flsResultsAccumulation;
        private readonly List<RunTableRow> dlcs;
        private readonly string warningMessage;

        public FlsResultsAccumulationValidationCommand(FlsCheck flsCheck,
            FlsResultsAccumulation flsResultsAccumulation,
            List<RunTableRow> dlcs,
            string warningMessage)
        {
            this.flsCheck = flsCheck;
            this.flsResultsAccumulation = flsResultsAccumulation;
            this.dlcs = dlcs;
            this.warningMessage = warningMessage;
        }

        public override OBBEBEX.One.TaskExecution.ExecutionModel.IExecutableTask GetExecutableTask()
        {
            // A new task is created for each call, built from the same stored inputs.
            return new FlsAccumulationValidationTask(flsCheck, flsResultsAccumulation, dlcs, warningMessage);
        }

        public override object GetTaskInput(object parentInput = null)
        {
            return null;
        }

        public override object GetTaskResult(object executionContext = null)
        {
            return null;
        }
    }
}
