/*
 * Pairs a finite element result case, which serves as the time step, with one finite element
 * result.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface ITimeStepAndFiniteElementResult
{
    IFiniteElementResultCase TimeStep { get; }

    IFiniteElementResult Result { get; }
}
