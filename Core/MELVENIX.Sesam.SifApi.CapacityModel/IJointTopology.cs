using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Which beam elements meet at which joints.
    /// </summary>
    public interface IJointTopology
    {
        SortedDictionary<int, List<int>> ComputeBeamJointTopology();
        List<int> BeamElementsConnectedToJoint(int jointNode);
    }
}
