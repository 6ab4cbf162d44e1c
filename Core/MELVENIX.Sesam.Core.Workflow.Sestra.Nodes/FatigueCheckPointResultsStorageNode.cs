/*
 * Writes aggregated fatigue check point results to SIN files, with one file per run. Hotspot
 * checks arrive as separate messages and are kept in a concurrent dictionary keyed by check point
 * id. When an aggregated result arrives, its results are grouped by run name and each group gets a
 * new file. In that file, each check point is defined on a FatigueResultWriter, filled with its
 * per-angle damage results and then finalized. Sector angles come from a registered hotspot only
 * for multi-direction plate hotspot runs, so that hotspot must be registered before the aggregate
 * arrives or its sectors are written as a single zero sector.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Sif.Storage.Fatigue;
using MELVENIX.Sesam.SifApi.Storage.Fatigue;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// A node that saves fatigue check point results to a SIN input result files for SESTRA.
    /// </summary>
    public class FatigueCheckPointResultsStorageNode : AnalysisNetworkNode
    {
        /// <summary>
        /// When null, the current working directory is used. A relative path is resolved against
        /// the current working directory at save time.
        /// </summary>
        public string ResultDirectory { get; set; }

        /// <summary>
        /// Appended to the run name to form the file name, so run R1 with the default gives
        /// R1F1.SIN.
        /// </summary>
        public string ResultFilePostfix { get; set; } = "F1";

        /// <summary>
        /// Filled by RegisterHotspot and read by GetSectorDefinitions. A later hotspot with the
        /// same check point id replaces the earlier one.
        /// </summary>
        private ConcurrentDictionary<int, HotSpotCheck> hotspots = new ConcurrentDictionary<int, HotSpotCheck>();
        public FatigueCheckPointResultsStorageNode() : base(false)
        {
            // Binds AggregatedFatigueCheckResult messages to saving and HotSpotCheck messages to
            // registration.
            DefineAction<AggregatedFatigueCheckResult>(SaveFatigueCheckPointResults);
            DefineAction<HotSpotCheck>(RegisterHotspot);
        }

        /// <summary>
        /// Register a hotspot check for later retrieval of information about the sectors. This is needed because the calculation of fatigue damage for hotspots can be multi-stepped (e.g., screening, reconstruction, and stress cycle truncation), and the sector information may not be available until after the reconstruction step. By registering the hotspot check when it is received, we can ensure that the sector information is available when saving the fatigue check point results, regardless of when that information becomes available.
        /// </summary>
        /// <param name="hotspotCheck">The hotspot.</param>
        public void RegisterHotspot(HotSpotCheck hotspotCheck)
        {
            // The indexer adds the entry or overwrites an existing one, so a duplicate id does not
            // throw.
            hotspots[hotspotCheck.CheckPointId] = hotspotCheck;
        }

        public void SaveFatigueCheckPointResults(AggregatedFatigueCheckResult fatigueCheckPointResults)
        {
            // Each distinct run name gets its own output file and its own writer.
            var runResultGroups = fatigueCheckPointResults.FatigueCheckPointResults
                .GroupBy(r => r.RunName)
                .ToArray();
            foreach (var runResults in runResultGroups)
            {
                string fileName = runResults.Key + ResultFilePostfix + ".SIN";
                string outputDirectory = ResultDirectory ?? Environment.CurrentDirectory;

                if (!Path.IsPathRooted(outputDirectory))
                {
                    outputDirectory = Path.Combine(Environment.CurrentDirectory, outputDirectory);
                }

                if (!Directory.Exists(outputDirectory))
                {
                    Directory.CreateDirectory(outputDirectory);
                }

                // The file is deleted first because the stream below opens with
                // FileMode.CreateNew, which fails if the file already exists.
                if (File.Exists(Path.Combine(outputDirectory, fileName)))
                {
                    File.Delete(Path.Combine(outputDirectory, fileName));
                }

                using var fs = new FileStream(
                    Path.Combine(outputDirectory, fileName),
                    FileMode.CreateNew);

                // The number of distinct check point ids sizes the writer and sets the upper limit
                // for ids. For example, ids 1, 2, 2 and 3 give 3.
                int totalNumberOfCheckPoints = runResults.GroupBy(r => r.CheckPointId).Count();
                const int numberOfLoadCasesToBeAnalyzed = 1;

                using var writer = new FatigueResultWriter(fs, totalNumberOfCheckPoints, numberOfLoadCasesToBeAnalyzed);

                int classId = 1; // We assume fatigue is in fatigue class group 1

                foreach (FatigueCheckPointResult checkPointResults in runResults)
                {
                    int checkPointIndex = checkPointResults.CheckPointId;

                    // Only the upper bound is checked. With 3 distinct ids, an id of 5 throws,
                    // while ids 1 to 3 pass.
                    if (checkPointIndex > totalNumberOfCheckPoints)
                    {
                        throw new ApplicationException(
                            "FatigueCheckPointResultsStorageNode.SaveFatigueCheckPointResults - Illegal fatigue check point identifier = " +
                            checkPointIndex.ToString(CultureInfo.InvariantCulture) + "\n The identifier must be less than or equal to the total number of check points = "
                            + totalNumberOfCheckPoints.ToString(CultureInfo.InvariantCulture));
                    }

                    // Unpublished results still count toward the total above but write nothing.
                    if (!checkPointResults.PublishResults)
                    {
                        continue;
                    }

                    string checkPointName = checkPointResults.CheckPointName;
                    int checkPointSesamId = checkPointResults.SesamEntityId;
                    var checkPointSide = checkPointResults.FatigueCheckPointSide;

                    FatigueCheckPointResult.EvaluationResult evaluationResult = checkPointResults.ResultEvaluations.FirstOrDefault(); // Only one evalaution result per fatigue check point is assumed
                    // A check point with no evaluations is skipped without being defined in the
                    // writer.
                    if (evaluationResult == null)
                    {
                        continue;
                    }

                    List<(double Start, double End)> sectorDefinitions = GetSectorDefinitions(checkPointResults);
                    // The damage result count of the first evaluation is declared as the number of
                    // result points for the check point.
                    int numberOfResultPoints = evaluationResult.DamageResults.Length;
                    List<int> numberOfAnglesPerSector = checkPointResults.NumberOfAnglesPerSector.ToList();

                    writer.DefineFatigueCheckPoint(
                        checkPointIndex, // Assuming that the check point indices are 1, 2, ..., N
                        checkPointName,
                        sectorDefinitions,
                        numberOfAnglesPerSector,
                        checkPointSesamId,
                        (int)checkPointSide,
                        numberOfResultPoints,
                        checkPointResults.TimeSeriesLength);

                    // Every evaluation, not just the first, is written under its own sector index,
                    // angle index and angle.
                    foreach (var result in checkPointResults.ResultEvaluations)
                    {
                        // Damage is divided by TimeSeriesLength and cycle counts are kept as they
                        // are. For example, damage 0.02 with a length of 20 becomes 0.001.
                        var flgResults = result.DamageResults.Select(
                            dr => new ResultPointDamageResult(
                                dr.ResultPointNumber,
                                dr.Damage / checkPointResults.TimeSeriesLength,
                                dr.NumberOfCycles))
                            .ToList();

                        writer.AddCheckPointResults(
                            classId,
                            checkPointIndex,
                            result.SectorIndex,
                            result.AngleIndex,
                            result.Angle,
                            flgResults.Cast<IResultPointDamageResult>().ToList());
                    }

                    // Closes this check point after all its evaluations are added and before the
                    // next one is defined.
                    writer.FinalizeFatigueCheckPointResults(classId, checkPointIndex);
                }

                List<(double Start, double End)> GetSectorDefinitions(FatigueCheckPointResult checkPointResult)
                {
                    // Only multi-direction plate hotspot runs use real sectors. Every other run
                    // type, and any multi-direction check point without a registered hotspot, gets
                    // a single (0, 0) sector.
                    if (checkPointResult.RunCalculationType == RunCalculationType.HotspotFatigueCheckPlateMultiDir)
                    {
                        if (!hotspots.ContainsKey(checkPointResult.CheckPointId))
                        {
                            return new List<(double Start, double End)> { (0, 0) };
                        }
                        else
                        {
                            // A missing start or end angle becomes 0.0.
                            return hotspots[checkPointResult.CheckPointId].HotSpotModel.SectorDefinitions
                                .Select(sd => (sd.Start?.Angle ?? 0.0, sd.End?.Angle ?? 0.0)).ToList();
                        }
                    }
                    else
                    {
                        return new List<(double Start, double End)> { (0, 0) };
                    }
                }
            }
        }
    }
}
