/*
 * Read-only principal stress angle statistics of one result point: the representative, minimum and
 * maximum angle, each also in degrees, and how many angles went into them.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The principal stress angles accumulated for a result point.
    /// </summary>
    public interface IPrincipalStressAngleResult
    {
        double Angle { get; }
        double AngleMin { get; }
        double AngleMax { get; }
        int NumberOfAnglesAccumulated { get; }
        double AngleDegrees { get; }
        double AngleDegreesMin { get; }
        double AngleDegreesMax { get; }
    }
}
