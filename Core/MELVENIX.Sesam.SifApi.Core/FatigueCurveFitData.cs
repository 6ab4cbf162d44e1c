using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public class FatigueCurveFitData : IFatigueCurveFitData
{
    /// <summary>
    /// The lists are stored by reference, so changes the caller makes later are seen by fits
    /// created after them.
    /// </summary>
    public FatigueCurveFitData(List<double> abscissas, List<double> ordinates)
    {
        Abscissas = abscissas;
        Ordinates = ordinates;
    }

    /// <summary>
    /// A double list containing the 'X' ordinate interval.
    /// </summary>
    public List<double> Abscissas { get; }

    /// <summary>
    /// A double array containing the corresponding 'F(X)' vector.
    /// </summary>
    public List<double> Ordinates { get; }
}
