using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Implements the fatigue result menu of a finite element model.
/// </summary>
public class FiniteElementResultPoint : IFiniteElementResultPoint
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FiniteElementResultPoint"/> class.
    /// </summary>
    /// <param name="resultPointNumber"> the result point number. </param>
    /// <param name="resultPointIndex"> the result point index. </param>
    public FiniteElementResultPoint(List<int> resultPointNumber, List<int> resultPointIndex)
    {
        // Number and index lists are kept as given and are read in parallel by position, so they
        // must stay the same length and order.
        ResultPointNumber = resultPointNumber;
        ResultPointIndex = resultPointIndex;
        // With no method given, the point defaults to the hot spot method.
        Method = Method.HotSpot;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FiniteElementResultPoint"/> class.
    /// </summary>
    /// <param name="resultPointNumber"> the result point number. </param>
    /// <param name="resultPointIndex"> the result point index. </param>
    /// <param name="method"> designates the analysis method. </param>
    public FiniteElementResultPoint(List<int> resultPointNumber, List<int> resultPointIndex, Method method)
    {
        ResultPointNumber = resultPointNumber;
        ResultPointIndex = resultPointIndex;
        Method = method;
    }

    /// <summary>
    /// Gets the result point number.
    /// </summary>
    public List<int> ResultPointNumber { get; }

    /// <summary>
    /// Gets the result point index.
    /// </summary>
    public List<int> ResultPointIndex { get; }

    /// <summary>
    /// Gets the result point method.
    /// </summary>
    public Method Method { get; }
}
