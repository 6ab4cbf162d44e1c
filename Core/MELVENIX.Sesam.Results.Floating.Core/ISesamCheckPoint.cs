using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Results.Floating.Core;

/// <summary>
/// Represents a Sesam hot spot.
/// </summary>
public interface ISesamCheckPoint
{
    /// <summary>
    /// Hot spot number, database Extid.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Plate side indicator, upper or lower level of plate.
    /// </summary>
    public SesamFatigueCheckPointSide Side { get; init; }
}
