using System.ComponentModel.Composition;
using System.Linq;

using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;


namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    [Export(typeof(IUnitResponseAnalysisFactory))]
    public class UnitResponseAnalysisFactory : IUnitResponseAnalysisFactory
    {
        private ILogger? logger;

        [Import(AllowDefault = true)]
        private ILogger? Logger
        {
            get => logger;
            set
            {
                logger = value ?? NullLogger.Instance;
            }
        }

        public IUnitResponseAnalysis CreateAnalysisWorkspace(string femFilePath,
            string? inputFolder,
            string? executionFolder,
            string? outputFolder,
            bool excludeTanks,
            Host host,
            bool formatted = false,
            bool isSequential = true,
            bool removeLoads = false)
        {
            // Each call creates a new workspace that shares the imported logger.
            return
            new AnalysisWorkspace(logger, femFilePath, inputFolder, executionFolder, outputFolder, host, excludeTanks, formatted, isSequential, removeLoads);
        }
    }

    /// <summary>
    /// Control the Unit response generation analysis
    /// </summary>
    public interface IUnitResponseAnalysis
    {
        public string InputFolder { get; }

        public string OutputFolder { get; }

        public PressureLoadContext CreatePressureLoadsContext(int idofId);
        public (NodalLoadContext nodalLoadContext, MELVENIX.Sesam.RecTool.Sif.Transformation3D? transform) CreateNodalLoadsContext(int[] externalNodeNumbers, string simaPath, string bladedPosPath, int[] crossSectionTypes);
        public LineLoadsContext CreateLineLoadsContext(int[] crossSectionTypes);


        /// <summary>
        /// Read waterdepth and gravity from fem file
        /// </summary>
        /// <returns></returns>
        (double waterDepth, double gravity)? ReadWaterDepthAndGravity();


        /// <summary>
        /// Read using SIF BODY card.
        /// </summary>
        /// <returns></returns>
        Sif.Transformation3D? ReadCoordinateSystemTransformation();

        /// <summary>
        /// Convert i loop counter to the RunOption enum.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static RunOptions GetRunOption(int? i = null)
        {
            // Maps loop index 0..6 (the IDOF of the prefixes: diffraction, then radiation Tx..Rz) to
            // the run options; any other value, including null, maps to diffraction, as the prefix does.
            return i switch
            {
                0 => RunOptions.StaticAndUnitWaveResponse,
                1 => RunOptions.UnitMotionResponseTx,
                2 => RunOptions.UnitMotionResponseTy,
                3 => RunOptions.UnitMotionResponseTz,
                4 => RunOptions.UnitMotionResponseRx,
                5 => RunOptions.UnitMotionResponseRy,
                6 => RunOptions.UnitMotionResponseRz,
                _ => RunOptions.StaticAndUnitWaveResponse,
            };
        }

    }
}
