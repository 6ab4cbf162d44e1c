/*
 * Read-only record of a result point's principal stresses and direction at a time step. The list
 * and array are kept by reference, so the caller can still change their contents.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public readonly struct HotSpotPrincipalStressResult
    {
        public HotSpotPrincipalStressResult(int resultPointId, double timeStep, List<double> principalStress, double[] direction)
        {
            ResultPointId = resultPointId;
            TimeStep = timeStep;
            PrincipalStress = principalStress;
            Direction = direction;
        }

        public int ResultPointId { get; }

        public double TimeStep { get; }

        public List<double> PrincipalStress { get; }

        public double[] Direction { get; }
    }
}
