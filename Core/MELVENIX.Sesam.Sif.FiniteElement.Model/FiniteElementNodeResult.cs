/*
 * Wraps one node's result values together with the component definition that lists which
 * components are present. Results flattens all real values, followed by all imaginary ones for
 * complex results. ResultsPairSorted and ComponentsSorted instead walk only the listed components
 * and key them by component number. Nothing is cached: every property read builds a new list or
 * dictionary from the wrapped objects.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Generic;
using System.Linq;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;

public class FiniteElementNodeResult : IFiniteElementNodeResult
{
    protected readonly RvNodalValuesBase _rvnodres;
    protected readonly Rdnodres _rdnodres;
    /// <summary>
    /// Selects the wording of component names and descriptions.
    /// </summary>
    private readonly NodeResultType _nodeResultType;

    public FiniteElementNodeResult(RvNodalValuesBase rvnodres, Rdnodres rdnodres, NodeResultType nodeResultType)
    {
        _rvnodres = rvnodres;
        _rdnodres = rdnodres;

        Ires = _rvnodres.Ires;
        Inod = rvnodres.Iinod;

        _nodeResultType = nodeResultType;
    }
    public int Ires { get; }
    public int Inod { get; }
    public List<double> Results
    {
        get
        {
            List<double> results = [];
            // Real values go in array order, so the count is the array length, not the number of
            // listed components.
            results.AddRange(_rvnodres.Real.ToList());
            if (_rvnodres.Icompl != 0)
            {
                results.AddRange(_rvnodres.Imag.ToList());
            }
            return results;
        }
    }
    public List<FiniteElementNodeResultDescription> Components => ComponentsSorted.Select(kvp => kvp.Value).ToList();

    public SortedDictionary<int, Pair<double>> ResultsPairSorted
    {
        get
        {
            SortedDictionary<int, Pair<double>>  pairSorted = [];
            List<int> components = [.. _rdnodres.Icomp];
            foreach (int component in components)
            {
                // Component numbers are 1-based, so component 3 reads index 2 of the real and
                // imaginary arrays; real-only results get an imaginary part of 0.0.
                double real = _rvnodres.Real[component - 1];
                double imag = 0.0;
                if (_rvnodres.Icompl != 0)
                {
                    imag = _rvnodres.Imag[component - 1];
                }
                // A component listed twice in Icomp makes SortedDictionary.Add throw
                // ArgumentException.
                pairSorted.Add(component, new Pair<double>(real, imag));
            }
            return pairSorted;
        }
    }

    public SortedDictionary<int, FiniteElementNodeResultDescription> ComponentsSorted
    {
        get
        {
            // Any Itrans other than 1 is treated as eigenmode when component descriptions are
            // chosen.
            bool eigenMode = !(_rvnodres.Itrans == 1);
            SortedDictionary<int, FiniteElementNodeResultDescription> componentsSorted = [];
            List<int> components = [.. _rdnodres.Icomp];
            foreach (int component in components)
            {
                componentsSorted.Add(component, new FiniteElementNodeResultDescription(component, Rdnodres.GetNodeComponentName((NodeComponents)component, _nodeResultType), Rdnodres.GetNodeComponentDescription((NodeComponents)component, _nodeResultType, eigenMode)));
            }
            return componentsSorted;
        }
    }
}
