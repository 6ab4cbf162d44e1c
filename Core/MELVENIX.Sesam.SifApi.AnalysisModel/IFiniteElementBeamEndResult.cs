/*
 * Contract for a beam end result: element number, an array of end forces, axial stress and a list
 * of component descriptions.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementBeamEndResult
    {
        int ElementNumber { get; }
        double[] EndForces { get; }
        double AxialStress { get; }
        List<FiniteElementResultDescription> Components { get; }
    }
}
