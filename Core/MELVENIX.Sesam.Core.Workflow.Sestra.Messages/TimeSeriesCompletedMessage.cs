/*
 * Reports the number of time steps and the bytes of temporary storage used.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class TimeSeriesCompletedMessage
    {
        public int NumberOfTimeSteps { get; set; }

        public long SizeOfTemporaryStorageBytes { get; set; }
    }
}
