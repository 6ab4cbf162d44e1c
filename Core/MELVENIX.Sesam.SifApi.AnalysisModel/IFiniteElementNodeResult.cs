/*
 * Contract for one node's result in a result case: a flat list of values with component
 * descriptions, plus sorted dictionaries keyed by int holding Pair values and descriptions.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementNodeResult
    {
        int Ires { get; }
        int Inod { get; }
        List<double> Results { get; }
        List<FiniteElementNodeResultDescription> Components { get; }
        SortedDictionary<int, Pair<double>> ResultsPairSorted { get; }
        SortedDictionary<int, FiniteElementNodeResultDescription> ComponentsSorted { get; }
    }
}
