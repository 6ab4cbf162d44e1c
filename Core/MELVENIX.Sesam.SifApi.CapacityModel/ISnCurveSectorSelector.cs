using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Picks the S-N curve sector that a principal stress direction falls in.
    /// </summary>
    public interface ISnCurveSectorSelector
    {
        bool IsValid { get; }
        SnCurveSectorSelection EffSector { get; }
        IReadOnlyList<double> CpiSectorBoundaries { get; }
        IReadOnlyList<string> Log { get; }
        SnCurveSectorSelection SelectSector(double angleDeg, string componentLabel, int resultPointKey);
    }
}
