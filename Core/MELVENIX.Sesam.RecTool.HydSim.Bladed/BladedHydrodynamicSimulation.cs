/*
 * Adapts a single Bladed run folder to the hydrodynamic simulation interface. The constructor does
 * all the work up front: it parses the run through BladedRunParser. If the folder holds any .SEA
 * file, it turns the first one returned into wave component data tied to the run's start time.
 * Nodal forces, motions and drift motions are served straight from the parsed results. Static
 * forces, wave elevation and heading are not provided.
 */
using MELVENIX.Sesam.RecTool.HydSim.Interfaces;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.Sesam.RecTool.Sif;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.HydSim.Bladed;

public class BladedHydrodynamicSimulation : IHydrodynamicSimulation
{
    private string bladedRunPath;
    private ResultsFromRun resultsFromRun;

    public BladedHydrodynamicSimulation (RecToolInput input, RecToolInputFiles inputFiles, ILogger logger)
    {
        bladedRunPath = inputFiles.BladedRunPath;
        resultsFromRun = BladedRunParser.Parse (bladedRunPath, logger);
        var seaFiles = FindSeaFiles (inputFiles.BladedRunPath);
        if (seaFiles.Length > 0)
        {
            var seaFile = SeaFileParser.Parse (seaFiles.First ());
            // Wave components are built relative to resultsFromRun.StartTime. With no .SEA file
            // this property stays null and IsWaveComponentDataDefined reports false.
            WaveComponentsData = seaFile.ToWaveComponentData (resultsFromRun.StartTime);
        }
        // When the drift correction is switched off in the input, DriftMotionData returns null
        // even if the run holds drift data.
        IgnoreDriftMotion = !input.IncludeWaveResponseDriftMotionCorrection;
    }

    public bool IsNodalForceDataDefined => resultsFromRun.Forces != null;
    public ITimeDomainForce NodalForceData => resultsFromRun.Forces!;

    public bool IsStaticNodalForceDataDefined => false;
    public ITimeDomainForce StaticNodalForceData => throw new NotSupportedException ("Explicit static nodal forces are not supported for Bladed.");
    public ITimeDomainForce CalculateStaticTimeDomainForces (Transformation3D transformation) => throw new NotSupportedException ("Explicit static nodal forces are not supported for Bladed.");

    public bool IsMotionDataDefined => resultsFromRun.Displacements != null;
    public ITimeDomainSignal MotionData => resultsFromRun.Displacements!;


    public bool IsWaveElevationDataDefined => false;
    public ITimeDomainSignal? WaveElevationData => null;

    public bool IsWaveComponentDataDefined => WaveComponentsData != null;
    public WaveComponentsData? WaveComponentsData { get; }

    public ITimeDomainSignal? DriftMotionData => (!IgnoreDriftMotion && resultsFromRun.DriftMotion != null) ? resultsFromRun.DriftMotion : null;
    public bool IsDriftMotionDataDefined => DriftMotionData != null;

    private string[] FindSeaFiles (string folderPath)
    {
        if (!Directory.Exists (folderPath))
        {
            // Parse has already read the same folder by the time this check runs in the
            // constructor.
            throw new DirectoryNotFoundException ($"The directory '{folderPath}' does not exist.");
        }

        string[] seaFiles = Directory.GetFiles (folderPath, "*.SEA");
        return seaFiles;
    }

    /// <summary>
    /// The transformation argument is not used; the nodal forces are returned exactly as read from
    /// the run.
    /// </summary>
    public ITimeDomainForce CalculateTimeDomainForces (Transformation3D transformation) => NodalForceData;

    public double? GetHeadingDeg()
    {
        throw new NotSupportedException ("Undefined for Bladed. Should never be called.");
    }

    private bool IgnoreDriftMotion;
}
