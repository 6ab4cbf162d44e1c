/*
 * Exposes a weld line's direction as an array of doubles.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface IWeldLine
{
    double[] Direction { get; }
}
