/*
 * Checks the seismic acceleration and displacement card sets, keyed by node ID or z-level, before
 * they are used. CheckNodesInSeismicFiles runs the checks in a fixed order. First
 * CheckSeismicFiles rejects a configured file that produced no cards and reports whether both sets
 * have cards. Next GeNodesAndTimeInformation collects each set's keys and time span, and when only
 * one set is present it also matches that set's keys against the target nodes. The two
 * cross-checks then require disjoint keys and equal start and end times, and match the combined
 * keys against the targets. Every failure throws WindDataException. The steps are virtual so a
 * subclass can replace any of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Helpers.String;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Seismic;

public class SeismicNodesValidator : ISeismicNodesValidator
{
    protected const string DifferentStartEndTimeInSeismicFilesMessage =
        "The Start/End-values in the seismic acceleration file and the seismic displacement file are different.";

    /// <summary>
    /// The wording depends on whether the keys are z-levels or node IDs.
    /// </summary>
    protected static string GetNotUniqueNodeIdentifierMessage(bool hasZLevelsInFile)
    {
        return hasZLevelsInFile
            ? "Z-levels in the seismic acceleration file and the seismic displacement file are not unique."
            : "The node IDs in the seismic acceleration file and the seismic displacement file are not unique.";
    }

    /// <summary>
    /// The order of these steps matters. The flag from the first step decides whether keys are
    /// matched per file inside step two or jointly in the last step.
    /// </summary>
    public virtual void CheckNodesInSeismicFiles(
        Dictionary<int, List<BNDispl>> seismicAccelerationCards,
        Dictionary<int, List<BNDispl>> seismicDisplacementCards,
        SeismicDataConfiguration configuration,
        List<int> idsOfNodesToApplySeismicLoadsTo
    )
    {
        var hasMultipleSeismicFiles = CheckSeismicFiles(seismicAccelerationCards, seismicDisplacementCards, configuration);

        var (nodeIdsAccelerations, accTimeInformation, nodeIdsDisplacements, dispTimeInformation) =
            GeNodesAndTimeInformation(
                seismicAccelerationCards,
                seismicDisplacementCards,
                configuration,
                idsOfNodesToApplySeismicLoadsTo,
                hasMultipleSeismicFiles
            );

        GeneralCrossCheckOfMultipleSeismicFiles(
            configuration,
            nodeIdsAccelerations,
            nodeIdsDisplacements,
            accTimeInformation,
            dispTimeInformation
        );

        CrossCheckOfMultipleSeismicFilesWithNodeInformation(
            configuration,
            idsOfNodesToApplySeismicLoadsTo,
            hasMultipleSeismicFiles,
            nodeIdsAccelerations,
            nodeIdsDisplacements
        );
    }

    /// <summary>
    /// This runs only when keys are read from the files and both sets have cards. With a single
    /// set, CheckAndGetNodesFromDataFile has already done this matching. The non-short-circuit
    /// &amp; gives the same result as &amp;&amp; here.
    /// </summary>
    protected virtual void CrossCheckOfMultipleSeismicFilesWithNodeInformation(
        SeismicDataConfiguration configuration,
        List<int> idsOfNodesToApplySeismicLoadsTo,
        bool multipleSeismicFiles,
        List<int> nodeIdsAccelerations,
        List<int> nodeIdsDisplacements
    )
    {
        if (!(configuration.HasNodeNumberOrZLevelInFile & multipleSeismicFiles))
        {
            return;
        }

        // This word is put into the missing-information messages.
        var level = configuration.ZLevelsInInSeismicFile ? "z-level" : "node";
        if (nodeIdsAccelerations == null || !nodeIdsAccelerations.Any())
        {
            throw new WindDataException($"Missing {level} information in the seismic acceleration file.");
        }
        if (nodeIdsDisplacements == null || !nodeIdsDisplacements.Any())
        {
            throw new WindDataException($"Missing {level} information in the seismic displacement file.");
        }

        // Each key is tagged with its source so that an error message can name the right file. For
        // example, key 7 from the displacement cards becomes (7, false).
        var nodeIdsTagged = nodeIdsAccelerations
            .Select(nodeId => (NodeId: nodeId, Acceleration: true))
            .ToList();

        nodeIdsTagged.AddRange(nodeIdsDisplacements
                .Select(nodeId => (NodeId: nodeId, Acceleration: false))
                .ToList()
        );

        // Keys that match no target are reported before targets missing from both files, so a file
        // with both problems reports the wrong key first.
        var errorMessage =
            CheckIfWrongNodeNumbersAreUsed(idsOfNodesToApplySeismicLoadsTo, nodeIdsTagged);
        if (!string.IsNullOrEmpty(errorMessage))
        {
            throw new WindDataException(errorMessage);
        }

        // A target is satisfied if it appears in either file. For example, targets {1,2,3} with
        // acceleration keys {1,2} and displacement keys {3} pass.
        var allNodeIdsInSeismicFiles = new List<int>();
        allNodeIdsInSeismicFiles.AddRange(nodeIdsAccelerations);
        allNodeIdsInSeismicFiles.AddRange(nodeIdsDisplacements);

        errorMessage = CheckIfNodeNumbersAreMissing(idsOfNodesToApplySeismicLoadsTo,
            allNodeIdsInSeismicFiles);
        if (!string.IsNullOrEmpty(errorMessage))
        {
            throw new WindDataException(
                errorMessage);
        }
    }

    /// <summary>
    /// This returns early unless both key lists are non-empty. When keys aren't read from the
    /// files, the lists are null, so the time comparison below is skipped too.
    /// </summary>
    protected virtual void GeneralCrossCheckOfMultipleSeismicFiles(
        SeismicDataConfiguration configuration,
        List<int> nodeIdsAccelerations,
        List<int> nodeIdsDisplacements,
        TimeInformation accTimeInformation,
        TimeInformation dispTimeInformation
    )
    {
        if (nodeIdsAccelerations == null ||
            !nodeIdsAccelerations.Any() ||
            nodeIdsDisplacements == null ||
            !nodeIdsDisplacements.Any())
        {
            return;
        }

        // The two files must prescribe disjoint keys. For example, acceleration keys {10,20} and
        // displacement keys {20,30} throw because of 20.
        if (nodeIdsAccelerations.Any(nodeIdsDisplacements.Contains))
        {
            throw new WindDataException(GetNotUniqueNodeIdentifierMessage(configuration.ZLevelsInInSeismicFile));
        }

        // A missing time span on either side skips the comparison instead of failing.
        if (accTimeInformation == null ||
            dispTimeInformation == null ||
            IsStartEndEqual(accTimeInformation, dispTimeInformation,
                configuration.SimulationLength))
        {
            return;
        }

        throw new WindDataException(DifferentStartEndTimeInSeismicFilesMessage);
    }

    /// <summary>
    /// An empty dictionary yields an empty key list and a null time span without touching its file.
    /// Otherwise CheckAndGetNodesFromDataFile is called, with isDisplacements false for the
    /// acceleration set and true for the displacement set.
    /// </summary>
    protected virtual (List<int>, TimeInformation, List<int>, TimeInformation) GeNodesAndTimeInformation(
        Dictionary<int, List<BNDispl>> seismicAccelerationCards,
        Dictionary<int, List<BNDispl>> seismicDisplacementCards,
        SeismicDataConfiguration configuration,
        List<int> idsOfNodesToApplySeismicLoadsTo,
        bool multipleSeismicFiles)
    {
        List<int> nodeIdsAccelerations;
        TimeInformation accTimeInformation;
        if (!seismicAccelerationCards.Keys.Any())
        {
            nodeIdsAccelerations = new List<int>();
            accTimeInformation = null;
        }
        else
        {
            (nodeIdsAccelerations, accTimeInformation) = CheckAndGetNodesFromDataFile(seismicAccelerationCards,
                configuration.SeismicAccelerationDataFile, false, multipleSeismicFiles,
                configuration.HasNodeNumberOrZLevelInFile, idsOfNodesToApplySeismicLoadsTo);
        }

        List<int> nodeIdsDisplacements;
        TimeInformation dispTimeInformation;
        if (!seismicDisplacementCards.Keys.Any())
        {
            nodeIdsDisplacements = new List<int>();
            dispTimeInformation = null;
        }
        else
        {
            (nodeIdsDisplacements, dispTimeInformation) = CheckAndGetNodesFromDataFile(seismicDisplacementCards,
                configuration.SeismicDisplacementDataFile, true, multipleSeismicFiles,
                configuration.HasNodeNumberOrZLevelInFile, idsOfNodesToApplySeismicLoadsTo);
        }

        return (nodeIdsAccelerations, accTimeInformation, nodeIdsDisplacements, dispTimeInformation);
    }

    /// <summary>
    /// Each flag is true when a file path is configured but its dictionary has no cards. The first
    /// flag concerns the acceleration file and the second the displacement file. For example, an
    /// acceleration path with cards and an empty displacement path raise no error and return false,
    /// because only one set has cards.
    /// </summary>
    protected virtual bool CheckSeismicFiles(
        Dictionary<int, List<BNDispl>> seismicAccelerationCards,
        Dictionary<int, List<BNDispl>> seismicDisplacementCards,
        SeismicDataConfiguration configuration
    )
    {
        // The return value is true only when both dictionaries hold cards.
        var multipleSeismicFiles = seismicAccelerationCards.Keys.Any() && seismicDisplacementCards.Keys.Any();
        var filledInAccFileEmptyDisplFil = !string.IsNullOrEmpty(configuration.SeismicAccelerationDataFile) &&
                                           !seismicAccelerationCards.Keys.Any();
        var filledInDisplFileEmptyAccFil = !string.IsNullOrEmpty(configuration.SeismicDisplacementDataFile) &&
                                           !seismicDisplacementCards.Keys.Any();

        if (filledInAccFileEmptyDisplFil)
        {
            if (filledInDisplFileEmptyAccFil)
            {
                throw new WindDataException("Both the seismic acceleration file and the seismic displacement file are empty");
            }
            if (!filledInDisplFileEmptyAccFil)
            {
                throw new WindDataException("The seismic acceleration file is empty");
            }
        }
        else if (filledInDisplFileEmptyAccFil)
        {
            throw new WindDataException("The seismic displacement file is empty");
        }

        return multipleSeismicFiles;
    }

    /// <summary>
    /// Start times are compared directly, but end times are first capped at the simulation length.
    /// For example, with length 100, ends of 120 and 150 both become 100 and count as equal.
    /// Differences are tested with a 1e-13 tolerance.
    /// </summary>
    private static bool IsStartEndEqual(TimeInformation accelerationTime, TimeInformation displacementTime,
        double simulationLength)
    {
        return
            (displacementTime.Start - accelerationTime.Start).IsZero(1e-13) &&
            (Math.Min(displacementTime.End, simulationLength) - Math.Min(accelerationTime.End, simulationLength))
            .IsZero(1e-13);
    }


    /// <summary>
    /// Lists the targets that are absent from the file keys. It returns null when there are none, a
    /// singular message for one, and a comma-separated list for more. For example, targets {4,5,6}
    /// with keys {4} give "support points 5, 6".
    /// </summary>
    internal static string CheckIfNodeNumbersAreMissing(IEnumerable<int> idsOfNodesToApplySeismicDataTo, List<int> nodeIdsInSeismicFiles)
    {
        var nodeIdsNotPrescribedInSeismicFiles = idsOfNodesToApplySeismicDataTo
            .Where(nodeId => !nodeIdsInSeismicFiles.Contains(nodeId))
            .ToList();
        if (!nodeIdsNotPrescribedInSeismicFiles.Any())
        {
            return null;
        }

        if (nodeIdsNotPrescribedInSeismicFiles.Count == 1)
        {
            return
                $"The prescribed support point {nodeIdsNotPrescribedInSeismicFiles[0]} is not assigned a seismic value in the seismic file.";
        }

        // A separator is added only before the second and later entries.
        var missingNodesListString = string.Empty;
        foreach (var node in nodeIdsNotPrescribedInSeismicFiles)
        {
            if(!string.IsNullOrEmpty(missingNodesListString))
            {
                AddComma(ref missingNodesListString);
            }
            missingNodesListString += node;
        }

        return
            $"The prescribed support points {missingNodesListString} are not assigned a seismic value in the seismic file.";
    }

    /// <summary>
    /// This is the reverse direction: it finds file keys that match no target and returns null when
    /// there are none. A single wrong key gets a message naming its file. Several wrong keys are
    /// split by source into per-file lists.
    /// </summary>
    internal static string CheckIfWrongNodeNumbersAreUsed(List<int> idsOfNodesToApplySeismicDataTo,
        IEnumerable<(int NodeId, bool Acceleration)> nodeIdsInSeismicFiles)
    {
        var wrongNodeIdsInSeismicFiles = nodeIdsInSeismicFiles
            .Where(nodeId => !idsOfNodesToApplySeismicDataTo.Contains(nodeId.NodeId))
            .ToList();
        if (!wrongNodeIdsInSeismicFiles.Any())
        {
            return null;
        }

        if (wrongNodeIdsInSeismicFiles.Count == 1)
        {
            var accOrDispl = wrongNodeIdsInSeismicFiles[0].Acceleration ? "acceleration" : "displacement";
            return
                $"The node ID {wrongNodeIdsInSeismicFiles[0].NodeId} in the seismic {accOrDispl} file does not match a prescribed support point.";
        }

        var wrongAccelerationNodesListString = string.Empty;
        var wrongDisplacementNodesListString = string.Empty;
        foreach (var (nodeId, acceleration) in wrongNodeIdsInSeismicFiles)
        {
            if (acceleration)
            {
                if (!string.IsNullOrEmpty(wrongAccelerationNodesListString))
                {
                    AddComma(ref wrongAccelerationNodesListString);
                }

                wrongAccelerationNodesListString += nodeId;
                continue;
            }
            if (!string.IsNullOrEmpty(wrongDisplacementNodesListString))
            {
                AddComma(ref wrongDisplacementNodesListString);
            }

            wrongDisplacementNodesListString += nodeId;
        }

        // When all the wrong keys come from one file, one of the strings is empty, so the
        // concatenation gives just the other list in a single sentence. For example, acceleration
        // keys 8 and 9 give "8, 9 in the seismic acceleration file".
        if (string.IsNullOrEmpty(wrongAccelerationNodesListString) ||
            string.IsNullOrEmpty(wrongDisplacementNodesListString))
        {
            var accOrDispl = !string.IsNullOrEmpty(wrongAccelerationNodesListString) ? "acceleration" : "displacement";
            return
                $"The node ID{wrongNodeIdsInSeismicFiles.Count.PluralS()} {wrongAccelerationNodesListString + wrongDisplacementNodesListString} " +
                $"in the seismic {accOrDispl} file {wrongNodeIdsInSeismicFiles.Count.DoOrDoes()} not match a prescribed support point.";
        }

        // When both files have wrong keys, each half of the message gets its own count-based
        // wording.
        var accelerationCount = wrongNodeIdsInSeismicFiles.Count(n => n.Acceleration);
        var displacementCount = wrongNodeIdsInSeismicFiles.Count(n => !n.Acceleration);

        return $"The node ID{accelerationCount.PluralS()} {wrongAccelerationNodesListString} in the seismic acceleration file and " +
               $"the node ID{displacementCount.PluralS()} {wrongDisplacementNodesListString} in the seismic displacement file do not match a prescribed support point.";
    }


    /// <summary>
    /// Appends the separator to the caller's string through ref.
    /// </summary>
    private static void AddComma(ref string listOfNodesAccelerations)
    {
        listOfNodesAccelerations += ", ";
    }

    /// <summary>
    /// This is the only use of the logger: it records the missing-file error before that error is
    /// thrown.
    /// </summary>
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// Checks that the file exists first, and the message names only the file, not its directory.
    /// It then reads the time span from the cards. The key list comes back null when keys aren't
    /// read from the files, and unchecked when both sets are present or there are no keys.
    /// Otherwise, with a single file, its keys are matched against the targets in both directions.
    /// </summary>
    internal (List<int>, TimeInformation) CheckAndGetNodesFromDataFile(
        Dictionary<int, List<BNDispl>> seismicCards, string seismicDataFile,
        bool isDisplacements, bool hasMultipleSeismicFiles, bool hasNodeIDsOrZLevelsInSeismicFile,
        List<int> idsOfNodesToApplySeismicLoadsTo
    )
    {
        if (!System.IO.File.Exists(seismicDataFile))
        {
            var cardDescription = isDisplacements ? "Displacement" : "Acceleration";
            var errorMsg = $"The Seismic {cardDescription} file \"{System.IO.Path.GetFileName(seismicDataFile)}\" does not exist.";
            Log.Error(errorMsg);
            throw new WindDataException(errorMsg);
        }

        // The time span is read whatever the key mode, so the start and end check can still use
        // it.
        var accelerationTime = SeismicDataReader.GetTimeInformation(seismicCards);

        if (!hasNodeIDsOrZLevelsInSeismicFile)
        {
            return (null, accelerationTime);
        }

        var nodeIds = seismicCards.Keys.ToList();

        // With both sets present, the matching is deferred to
        // CrossCheckOfMultipleSeismicFilesWithNodeInformation, which uses the keys of both files.
        if (hasMultipleSeismicFiles || !nodeIds.Any())
        {
            return (nodeIds, accelerationTime);
        }

        var nodeIdsTagged = nodeIds
            .Select(nodeId => (NodeId: nodeId, Acceleration: !isDisplacements))
            .ToList();

        var errorMessage =
            CheckIfWrongNodeNumbersAreUsed(idsOfNodesToApplySeismicLoadsTo, nodeIdsTagged);
        if (!string.IsNullOrEmpty(errorMessage))
        {
            throw new WindDataException(errorMessage);
        }

        errorMessage = CheckIfNodeNumbersAreMissing(idsOfNodesToApplySeismicLoadsTo, nodeIds);
        if (!string.IsNullOrEmpty(errorMessage))
        {
            throw new WindDataException(
                errorMessage);
        }

        return (nodeIds, accelerationTime);
    }
}
