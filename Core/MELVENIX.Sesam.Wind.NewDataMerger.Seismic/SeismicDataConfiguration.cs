using System.Collections.Generic;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Seismic;

/// <summary>
/// Configuration for seismic data merging.
/// </summary>
public class SeismicDataConfiguration
{
    public string LoadCaseProjectDirectory { get; set; } = null;
    public string LoadCaseWorkingDirectory { get; set; } = null;
    public string SeismicAccelerationDataFile { get; set; } = null;
    public string SeismicDisplacementDataFile { get; set; } = null;
    public int WindMergeFemFileNumber { get; set; } = 1;
    public string StructureFilePath { get; set; } = null;
    /// <summary>
    /// Defines the internal node numbers where the seismic loads shall be applied.
    /// </summary>
    public List<int> InternalNodeNumbersToApplySeismicLoadsTo { get; set; } = new List<int>();
    /// <summary>
    /// Zero defaults leave step and length unset until a caller assigns them.
    /// </summary>
    public double Increment { get; set; } = 0.0;
    public double SimulationLength { get; set; } = 0.0;
    public bool NodeIdsInWindFile { get; set; } = false;
    public bool NodeIdsInSeismicFile { get; set; } = false;

    public bool ZLevelsInInSeismicFile { get; set; } = false;
    /// <summary>
    /// A field rather than a property, so it is not set through the same property-based paths as
    /// the settings above.
    /// </summary>
    public double ZLevelTolerance = 0.01;
    public string LFileToUpdate { get; set; } = null;

    /// <summary>
    /// True if the seismic file holds either node IDs or Z levels to place the loads.
    /// </summary>
    public bool HasNodeNumberOrZLevelInFile => NodeIdsInSeismicFile || ZLevelsInInSeismicFile;
    public int WindMergeInternalNumberOfNodeWhereWindForcesShallBeApplied { get; set; } = 0;
    public string WindMergeFilePrefix { get; set; } = null;
    public string WajacResultsPrefix { get; set; } = null;

    /// <summary>
    /// Set to true if the conversion is from fixed to superelement. If true, all interface points will be moved to their actual location.
    /// </summary>
    public bool IsSuperelementConversion { get; set; } = false;
}
