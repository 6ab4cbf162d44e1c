/*
 * Reports completed time series reconstruction with the number of elements reconstructed.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

public class ReconstructedTimeSeriesCompletedMessage
{
    public int NumberOfElementsReconstructed { get; set; }
}
