using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// A member of a tubular structure: its end joints, elements and check positions.
    /// </summary>
    public interface IMember
    {
        int iscon { get; }
        string Name { get; }
        int[] EndJointid { get; }
        double Length { get; }
        List<int> Elements { get; }
        int[] chordid { get; }
        bool[] isChord { get; }
        int NPOS { get; }
        double[] Chkpos { get; }
    }
}
