using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// A tubular joint: its node, the elements and braces at it and its chords.
    /// </summary>
    public interface IJoint
    {
        int nodeid { get; }
        int nodeExtid { get; }
        string Name { get; }
        double[] xyzn2 { get; }
        List<int> ElementsAtNode { get; }
        List<int> BracesAtNode { get; }
        int[] globalchordid { get; }
    }
}
