using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Implements a finite element result point.
/// </summary>
public static class FiniteElementResultPointFactory
{
    /// <summary>
    /// Creates a finite element result point.
    /// </summary>
    /// <param name="resultPointNumber"> the result point number. </param>
    /// <param name="resultPointIndex"> the result point index. </param>
    /// <param name="method"> the method. </param>
    /// <returns> the finite element result point. </returns>
    public static IFiniteElementResultPoint Create(List<int> resultPointNumber, List<int> resultPointIndex, Method method)
    {
        // Passes the caller's method through; the overload below falls back to the hot spot
        // method.
        return new FiniteElementResultPoint(resultPointNumber, resultPointIndex, method);
    }

    /// <summary>
    /// Creates a finite element result point.
    /// </summary>
    /// <param name="resultPointNumber"> the result point number. </param>
    /// <param name="resultPointIndex"> the result point index. </param>
    /// <returns> the finite element result point. </returns>
    public static IFiniteElementResultPoint Create(List<int> resultPointNumber, List<int> resultPointIndex)
    {
        // The lists are passed through to the constructor, which keeps them without copying.
        return new FiniteElementResultPoint(resultPointNumber, resultPointIndex);
    }
}
