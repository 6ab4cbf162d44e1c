/*
 * Joint fatigue check point contract that adds only the list of connected elements to the common
 * check point.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueCheckPointJoint : IFatigueCheckPoint, IFatigueCheckResultAdapter, IFatigueCheckResult, IFatigueCheckStressTypeKFactor
    {
        List<int> ConnectedElements { get; }
    }
}
