/*
 * Carries the settings a wind load case operator needs, all init-only so they are fixed once the
 * object is built; WindOperatorBase receives one through its constructor and exposes it to
 * subclasses as Config.
 */
using MELVENIX.Sesam.Wind.NewDataMerger.Cards;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind;

/// <summary>
/// Shared configuration parameters for wind load case operators.
/// </summary>
public class WindOperatorConfiguration
{
    public string Prefix { get; init; }
    public string WorkingDirectory { get; init; }
    public int ExternalNodeId { get; init; }
    public bool IsDisplacementControlled { get; init; }
    public string WindDataFile { get; init; }
    public string MarineGrowthDataFile { get; init; }
    public double Increment { get; init; }
    public double WindDirection { get; init; }
    public double SimulationLength { get; init; }
    public string StructureFilePath { get; init; }
    public bool CheckBnbcdForInterfacePoints { get; init; }
    public bool LcNodeIdsInWindFile { get; init; }
    public bool IsFloatingOwt { get; init; }
}
