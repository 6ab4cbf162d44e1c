using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// A beam element of a member with its end nodes and eccentricities.
    /// </summary>
    public interface IMemberElement
    {
        int ielno { get; }
        int ielExtno { get; }
        int ConceptIsc { get; }
        int node1 { get; }
        int node2 { get; }
        double[] ecc1 { get; }
        double[] ecc2 { get; }
        double length { get; }
        int[] chordid { get; }
    }
}
