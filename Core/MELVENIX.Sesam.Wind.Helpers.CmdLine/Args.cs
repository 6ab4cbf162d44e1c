/*
 * Defines the command-line switches of the application as string constants and gathers the single
 * switches into one list. Each switch is a slash-prefixed token, and several steps have a long
 * form and a short alias, kept as separate constants. A few switches are public and can be used
 * from other assemblies, while the rest are internal to this assembly. The combined workflow
 * strings are space-separated runs of single switches and are left out of the list.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Wind.Helpers.CmdLine
{
    public static class Args
    {
        /// <summary>
        /// Public, unlike most switches below, and so usable from other assemblies.
        /// </summary>
        public const string Debug = "/Debug";
        public const string LogOverrideDir = "/LogOverrideDir";
        internal const string BHawC = "/BHawC";
        internal const string Bladed = "/Bladed";
        internal const string DeleteRegressionTestData = "/DeleteRegressionTestData";
        internal const string DirectResultsNewRun = "/DirectResultsNewRun";
        internal const string DirectResultsReRun = "/DirectResultsReRun";
        /// <summary>
        /// Long form and short alias are distinct constants and both appear in the list; the same
        /// pairing holds for help, interface loads, post processing, unit response, response
        /// reconstruction, structural analysis and wave loads.
        /// </summary>
        internal const string DownloadFromCloud = "/Download";
        internal const string DownloadFromCloudShort = "/D";
        /// <summary>
        /// Help, new, old and ULS switches are spelled in upper case while the rest use mixed case;
        /// the constants fix only the spelling, not how input is compared with them.
        /// </summary>
        internal const string Help = "/HELP";
        internal const string HelpShort = "/?";
        internal const string InterfaceLoads = "/InterfaceLoads";
        internal const string InterfaceLoadsShort = "/I";
        internal const string NewWorkspace = "/NEW";
        internal const string NoReport = "/NoReport";
        internal const string FlsResultAccumulationOnly = "/FlsResultAccumulationOnly"; // Doing result-accumulation only. No unit Response or Response Reconstruction.
        internal const string UlsResultsOnly = "/UlsResultsOnly"; // Doing a post processing based on Bladed 6d forces only.
        internal const string OldWorkspace = "/OLD";
        internal const string PostProcessing = "/PostProcessing";
        internal const string PostProcessingShort = "/P";
        internal const string PreComputeUnitResponse = "/PrecomputeUnitResponse";
        internal const string PreComputeUnitResponseShort = "/PUR";
        internal const string ResponseReconstruction = "/ResponseReconstruction";
        internal const string ResponseReconstructionShort = "/REC";
        internal const string RunSilent = "/RunSilent";
        internal const string ShowConsole = "/ShowConsole";
        internal const string SpatialConvergence = "/SpatialConvergence";
        internal const string SpectralConvergence = "/SpectralConvergence";
        internal const string StructuralAnalysis = "/StructuralAnalysis";
        internal const string StructuralAnalysisShort = "/S";
        internal const string Uls = "/ULS";
        internal const string UpdateSeismicFiles = "/UpdateSeismicFiles";
        internal const string VtsFlex5 = "/VTSFlex5";
        internal const string WasimSetup = "/WasimSetup";
        internal const string WasimSnapshots = "/WasimSnapshots";
        internal const string WasimSolve = "/WasimSolve";
        internal const string WasimStru = "/WasimStru";
        internal const string WaveLoads = "/WaveLoads";
        internal const string WaveLoadsShort = "/W";

        /// <summary>
        /// The report switches are public like Debug and LogOverrideDir and are also entries of the
        /// list.
        /// </summary>
        public const string ReportFatigueHotspotPlate = "/ReportFatigueHotspotPlate";
        public const string ReportFatigueHotspotMultiDir = "/ReportFatigueHotspotMultiDir";
        public const string ReportFatigueElementScreening = "/ReportFatigueElementScreening";

        /// <summary>
        /// Combined strings hold several switches separated by single spaces, so they are not
        /// single tokens and are kept out of the list; splitting on spaces yields the individual
        /// switches.
        /// </summary>
        internal const string FixedWorkflowAllSteps = "/WaveLoads /InterfaceLoads /StructuralAnalysis /PostProcessing";
        /// <summary>
        /// Short run of four steps, with the aliases in the order W, S, P, I.
        /// </summary>
        internal const string FixedWorkflowAllStepsShort = "/W /S /P /I";
        /// <summary>
        /// Same as the short run above without the interface-loads alias.
        /// </summary>
        internal const string FixedWorkflowAllStepsExceptInterfaceLoadsShort = "/W /S /P";

        /// <summary>
        /// Chains the four Wasim switches in the order WasimSetup, WasimSolve, WasimSnapshots,
        /// WasimStru.
        /// </summary>
        internal const string WasimAllSteps = "/WasimSetup /WasimSolve /WasimSnapshots /WasimStru";
        /// <summary>
        /// Holds every single-switch constant of this class, long and short forms alike, and none
        /// of the combined strings; a new switch must be added here as well as declared above for
        /// the list to contain it. The field is readonly, but the list itself can still be
        /// modified.
        /// </summary>
        internal static readonly List<string> ListOfAllArguments = new List<string>{
                        Debug,
                        LogOverrideDir,
                        BHawC,
                        Bladed,
                        DeleteRegressionTestData,
                        DirectResultsNewRun,
                        DirectResultsReRun,
                        DownloadFromCloud,
                        DownloadFromCloudShort,
                        Help,
                        HelpShort,
                        InterfaceLoads,
                        InterfaceLoadsShort,
                        NewWorkspace,
                        NoReport,
                        FlsResultAccumulationOnly,
                        UlsResultsOnly,
                        OldWorkspace,
                        PostProcessing,
                        PostProcessingShort,
                        PreComputeUnitResponse,
                        PreComputeUnitResponseShort,
                        ResponseReconstruction,
                        ResponseReconstructionShort,
                        RunSilent,
                        ShowConsole,
                        SpatialConvergence,
                        SpectralConvergence,
                        StructuralAnalysis,
                        StructuralAnalysisShort,
                        Uls,
                        UpdateSeismicFiles,
                        VtsFlex5,
                        WasimSetup,
                        WasimSnapshots,
                        WasimSolve,
                        WasimStru,
                        WaveLoads,
                        WaveLoadsShort,
                        ReportFatigueHotspotPlate,
                        ReportFatigueHotspotMultiDir,
                        ReportFatigueElementScreening
            };
    }
}
