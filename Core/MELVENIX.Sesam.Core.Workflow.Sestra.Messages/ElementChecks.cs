/*
 * Bundles the data for one element's fatigue work: its internal ID, the displacement completion
 * message, element properties, the element checks, the stress computer those checks build on, and
 * the time series interval.
 */
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using CompletionMessage = MELVENIX.Sesam.Core.Sestra.Messages.ElementDisplacementCompletedMessage;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class ElementChecks
    {
        public int InternalElementId { get; set; }

        public CompletionMessage? CompletionMessage { get; set; }

        public SestraElementProperties? ElementProperties { get; set; }

        public List<ElementCheck>? Checks { get; set; }

        public ISesamCoreElementStressComputer? StressComputer { get; set; }

        public TimeHistoryFatigueTime? TimeSeriesInterval { get; set; }

    }
}
