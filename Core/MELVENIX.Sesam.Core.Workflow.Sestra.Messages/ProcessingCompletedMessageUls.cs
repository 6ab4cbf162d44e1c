/*
 * Reports how many result cases, capacity models and time steps a ULS processing pass handled,
 * tagged with the processing type.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class ProcessingCompletedMessageUls
    {
        public int NumberOfResultCasesProcessed { get; set; }

        public int NumberOfCapacityModelProcessed { get; set; }

        public int NumberOfTimeStepsProcessed { get; set; }

        public ProcessingTypeUls ProcessingType { get; set; }
    }
}
