/*
 * Receives each model's node displacement time series keyed by element, with their times, and a
 * final count of completed models.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Sestra
{
    public interface IModelTimeSeriesCompletion
    {
        void CompleteModelTimeSeries(int modelId, Dictionary<int, NodeDisplacementTimeSeries> elementTimeSeries, IReadOnlyList<double> times);
        void CompleteTimeSeries(int numberOfCompletedModels);
    }
}
