/*
 * Loads SIMA hydrodynamic results for the rest of the tool. Initialize must run first: it reads
 * the input flags and file paths, creates the wave and motion parsers right away, and only stores
 * the force file paths. The two Calculate methods later open those force files, rotated by a
 * transformation whose angles are given in degrees. Each of them caches its result in the matching
 * force property.
 */
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.HydSim.Interfaces;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.HydSim.Sima
{
    public class SimaHydrodynamicSimulation : IHydrodynamicSimulation
    {
        private string forceFile;
        private string staticForceFile;
        private SimaWaveParser simaWaveParser;

        public ITimeDomainForce NodalForceData { get; private set; }
        public ITimeDomainForce StaticNodalForceData { get; private set; }
        /// <summary>
        /// This flag depends on the stored path, not on parsed data. It is already true after
        /// Initialize, before CalculateStaticTimeDomainForces has filled StaticNodalForceData.
        /// </summary>
        public bool IsStaticNodalForceDataDefined { get { return staticForceFile != null; } }
        public ITimeDomainSignal MotionData { get; private set; }
        public ITimeDomainSignal WaveElevationData { get { return simaWaveParser; } }
        public WaveComponentsData WaveComponentsData { get; private set; }
        public bool IsNodalForceDataDefined { get { return forceFile != null; } }
        public bool IsMotionDataDefined { get { return (MotionData != null); } }
        public bool IsDriftMotionDataDefined { get { return (DriftMotionData != null); } }
        public bool IsWaveElevationDataDefined { get { return (WaveElevationData != null); } }
        public bool IsWaveComponentDataDefined { get { return WaveComponentsData != null; } }

        public ITimeDomainSignal DriftMotionData { get; private set; }

        public void Initialize(RecToolInput input, RecToolInputFiles inputFiles)
        {
            // Only one branch runs, so a single call sets either the wave elevation time series or
            // the wave components, never both. The other one stays null, and its Is...Defined flag
            // reports false.
            if (input.UseWaveElevationForDiffraction)
            {
                if (!string.IsNullOrEmpty(inputFiles.SimaWavePath))
                {
                    simaWaveParser = new SimaWaveParser(inputFiles.SimaWavePath);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(inputFiles.SimaWaveComponentsPath))
                {
                    WaveComponentsData = SimaWaveComponentParser.Parse(inputFiles.SimaWaveComponentsPath);
                }
            }
            if (!string.IsNullOrEmpty(inputFiles.SimaMotionsPath))
            {
                MotionData = new SimaMotionParser(inputFiles.SimaMotionsPath, null, input.NumberOfGeneralizedModes);
            }
            if (!string.IsNullOrEmpty(inputFiles.SimaForcePath))
            {
                forceFile = inputFiles.SimaForcePath;
            }
            // The static force path is stored only when the static correction flag is on. With the
            // flag off, a given path is ignored and IsStaticNodalForceDataDefined stays false.
            if (input.IncludeNodalStaticCorrectionResponse && !string.IsNullOrEmpty(inputFiles.SimaStaticForcePath))
            {
                staticForceFile = inputFiles.SimaStaticForcePath;
            }
            if (!string.IsNullOrEmpty(inputFiles.SimaDriftMotionsPath) && input.IncludeWaveResponseDriftMotionCorrection)
            {
                DriftMotionData = new SimaMotionParser(inputFiles.SimaDriftMotionsPath, new int[] { 0, 1, 5 }, 0);
            }
        }

        public ITimeDomainForce CalculateTimeDomainForces(Transformation3D transformation)
        {
            // phi, theta and psi are converted from degrees to radians before the 3x3 matrix is
            // built. Each call creates a new parser over forceFile and replaces any earlier
            // NodalForceData.
            SimaForceParser timeDomainNodalForceData = new SimaForceParser(forceFile, LinearAlgebra.Get3x3TransformationMatrix(MathUtilities.DegToRad(transformation.phi), MathUtilities.DegToRad(transformation.theta), MathUtilities.DegToRad(transformation.psi)));
            NodalForceData = timeDomainNodalForceData;
            return timeDomainNodalForceData;
        }

        public double? GetHeadingDeg()
        {
            // Returns null when no wave parser was created, either because diffraction does not
            // use wave elevation or because the wave path was empty.
            return simaWaveParser?.GetHeadingDeg();
        }

        /// <summary>
        /// Works like CalculateTimeDomainForces but reads staticForceFile. The assignment also
        /// caches the result in StaticNodalForceData.
        /// </summary>
        public ITimeDomainForce CalculateStaticTimeDomainForces(Transformation3D transformation) => StaticNodalForceData = new SimaForceParser(staticForceFile, LinearAlgebra.Get3x3TransformationMatrix(MathUtilities.DegToRad(transformation.phi), MathUtilities.DegToRad(transformation.theta), MathUtilities.DegToRad(transformation.psi)));
    }
}
