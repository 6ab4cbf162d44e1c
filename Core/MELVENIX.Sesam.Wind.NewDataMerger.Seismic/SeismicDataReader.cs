/*
 * Parses seismic acceleration or displacement text files into BNDispl cards grouped by node
 * number, and derives the shared time axis from those groups. Each numeric line becomes one card,
 * or, when a line's first column is a z-level, one card for each node of the structure file
 * nearest that level. Before reading, the z-level-to-node mapping is built from the structure
 * file's GCOORD cards. It is then narrowed so each level keeps its nearest nodes and each node
 * stays only under its nearest level. Cards can then be sorted by time per node, with duplicate
 * time steps reported into a caller-supplied error list.
 */
namespace MELVENIX.Sesam.Wind.NewDataMerger.Seismic;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Common;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using File = MELVENIX.Sesam.Wind.Helpers.File.FileUtils;
using Logger;
using Math = MELVENIX.Sesam.Wind.Helpers.Math.Basics;
using Validation;

[ExcludeFromCodeCoverage]
public static class SeismicDataReader
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// Returns null for a null or empty dictionary; otherwise only the first group is inspected, on
    /// the assumption that every node shares the same time steps.
    /// </summary>
    public static TimeInformation GetTimeInformation(Dictionary<int, List<BNDispl>> seismicCards)
    {
        try
        {
            // All nodes and z-levels should have the same time information.
            if (seismicCards == null || !seismicCards.Keys.Any())
                return null;

            var cardsAtFirstZLevelOrNode = seismicCards[seismicCards.Keys.First()];

            var start = cardsAtFirstZLevelOrNode[0].TimeRecord.Time;
            // A single card gives a zero increment and equal start and end.
            if (cardsAtFirstZLevelOrNode.Count == 1)
                return new TimeInformation(start, start, 0);

            var secondTime = cardsAtFirstZLevelOrNode[1].TimeRecord.Time;
            var end = cardsAtFirstZLevelOrNode.Last().TimeRecord.Time;
            var timeDiff = Math.DoubleSubtract(secondTime, start);
            // Increment is the gap between the first two times; if that gap is zero it falls back
            // to the start time, e.g. times 0.5, 0.5, 1.0 give increment 0.5.
            var increment = Math.NotZero(timeDiff) ? timeDiff : start;
            return new TimeInformation(start, end, increment);
        }
        catch (Exception e)
        {
            Log.Error("GetTimeInformation Exception: ", e);
            throw;
        }
    }

    /// <summary>
    /// Returns an empty dictionary when the selected file path is null or empty, so callers need
    /// not check the configuration first.
    /// </summary>
    public static Dictionary<int, List<BNDispl>> ReadAndGroupCardsByNodeOrZLevelId(
        SeismicDataConfiguration configuration, bool useAccelerationFile,
        bool sortAndCheckForDuplicates, List<LoadsValidationError> errorList)
    {
        var seismicDataFile = useAccelerationFile ? configuration.SeismicAccelerationDataFile : configuration.SeismicDisplacementDataFile;
        var bnDisplCardsDict = new Dictionary<int, List<BNDispl>>();
        if (string.IsNullOrEmpty(seismicDataFile))
            return bnDisplCardsDict;

        try
        {
            // Cards are built as displacement cards exactly when the displacement file was chosen.
            bnDisplCardsDict = ReadAndGroupCardsByNodeOrZLevelsId(seismicDataFile, configuration, !useAccelerationFile);

            // Without this step each group keeps the order in which lines appear in the file.
            if (sortAndCheckForDuplicates)
                bnDisplCardsDict = SortAndCheckCardsForDuplicates(seismicDataFile, configuration.HasNodeNumberOrZLevelInFile, errorList, bnDisplCardsDict);
        }
        catch (Exception e)
        {
            Log.Error("ReadAndGroupCardsByNodeOrZLevelId Exception: ", e);
            throw;
        }

        return bnDisplCardsDict;
    }

    private static Dictionary<int, List<BNDispl>> SortAndCheckCardsForDuplicates(string seismicDataFile,
                                                                                 bool nodeIsInFile,
                                                                                 List<LoadsValidationError> errorList,
                                                                                 Dictionary<int, List<BNDispl>> bnDisplCardsDict)
    {
        var sortedBnDisplCardsDict = new Dictionary<int, List<BNDispl>>();
        try
        {
            foreach (var key in bnDisplCardsDict.Keys)
            {
                var typeCheckTime = 0d;
                var first = true;
                var bnDisplList = bnDisplCardsDict[key].OrderBy(c => c.TimeRecord.Time).ToList();
                foreach (var card in bnDisplList)
                {
                    // Each card is compared with the last non-duplicate time, so times 0, 0, 0 in
                    // one group raise two errors.
                    if (!first && Math.IsZero(card.TimeRecord.Time -  typeCheckTime))
                    {
                        errorList.Add(new LoadsValidationError(LoadsValidationErrorType.DuplicateTimeSteps, seismicDataFile, 0, nodeIsInFile, key));
                    }
                    else
                    {
                        first = false;
                        typeCheckTime = card.TimeRecord.Time;
                    }
                }
                sortedBnDisplCardsDict[key] = bnDisplList;
            }
        }
        catch (Exception e)
        {
            Log.Error("SortAndCheckCardsForDuplicates Exception: ", e);
            throw;
        }
        return sortedBnDisplCardsDict;
    }

    /// <summary>
    /// Reads every valid line once and adds its cards to the dictionary keyed by node number; the
    /// z-level mapping is empty unless the file holds z-levels.
    /// </summary>
    private static Dictionary<int, List<BNDispl>> ReadAndGroupCardsByNodeOrZLevelsId(string seismicDataFile, SeismicDataConfiguration configuration, bool isDisplacement)
    {
        var bnDisplCardsDict = new Dictionary<int, List<BNDispl>>();
        StreamReader reader = null;
        var levelsToNodes = TranslateZLevelsToNodes(seismicDataFile, configuration);
        levelsToNodes = OnlyTakeNodesThatAreClosestToTheGivenZLevels(levelsToNodes, ReadNodesCoordinates(configuration));

        try
        {
            // loadCaseIndex numbers the lines since the most recent zero time, starting at 1, e.g.
            // times 0, 0.1, 0.2, 0 give indices 1, 2, 3, 1.
            var loadCaseIndex = 1;
            int lineNumber = 0;

            reader = File.StreamWithRetry<StreamReader>(seismicDataFile, 5);
            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                lineNumber ++;
                if (IsValidLine(line))
                {
                    // Throws WindDataException with the file name and line number when the column
                    // count is wrong.
                    var lineAsNumbers = NumbersInThisLine(line, configuration.HasNodeNumberOrZLevelInFile, seismicDataFile, lineNumber);
                    // Must run before cards are built so a zero-time line gets index 1.
                    ResetIndexIfNecessary(ref loadCaseIndex, lineAsNumbers);

                    AddCardsToDictionary(configuration.ZLevelsInInSeismicFile
                                             ? GetBnDisplForZLevel(lineAsNumbers, loadCaseIndex, levelsToNodes, configuration, isDisplacement)
                                             : GetBnDispl(lineAsNumbers, loadCaseIndex, isDisplacement), bnDisplCardsDict);
                    loadCaseIndex ++;
                }
            }
        }
        catch (Exception e)
        {
            Log.Error("ReadAndGroupCardsByNodeOrZLevelId Exception: ", e);
            throw;
        }
        finally
        {
            reader?.Close();
        }

        return bnDisplCardsDict;
    }

    /// <summary>
    /// Appends each card to its node's list, creating the list on first use, so per-node order
    /// follows input order.
    /// </summary>
    private static void AddCardsToDictionary(List<BNDispl> cards, IDictionary<int, List<BNDispl>> bnDisplCardsDict)
    {
        foreach (var card in cards)
        {
            if (!bnDisplCardsDict.ContainsKey(card.NodeNumber))
                bnDisplCardsDict.Add(card.NodeNumber, []);
            bnDisplCardsDict[card.NodeNumber].Add(card);
        }
    }

    /// <summary>
    /// Maps each distinct z-level of the file to all nodes whose z-coordinate is within
    /// ZLevelTolerance of it and whose number is in InternalNodeNumbersToApplySeismicLoadsTo;
    /// levels with no match map to an empty list.
    /// </summary>
    internal static Dictionary<double, List<int>> TranslateZLevelsToNodes(string seismicDataFile, SeismicDataConfiguration configuration)
    {
        try
        {
            Dictionary<double, List<int>> levelsToNodes = [];
            if (!configuration.ZLevelsInInSeismicFile)
            {
                return levelsToNodes;
            }

            var zLevels = ReadZLevels(seismicDataFile);
            var nodesCoordinates = ReadNodesCoordinates(configuration);

            // Keys come from a HashSet, so ToDictionary meets no duplicate keys.
            return zLevels.ToDictionary<double, double, List<int>>(zLevel => zLevel,
                zLevel =>
                    nodesCoordinates.Where(c => Math.NearlyEqual(c.Zcoord, zLevel, configuration.ZLevelTolerance))
                            .Where(c => configuration.InternalNodeNumbersToApplySeismicLoadsTo.Contains(c.Nodeno))
                            .Select(c => c.Nodeno).ToList());
        }
        catch (Exception e)
        {
            Log.Error("ReadAndGroupCardsByNodeOrZLevelId Exception: ", e);
            throw;
        }
    }

    /// <summary>
    /// For every level with several candidate nodes, keeps only those at the smallest distance from
    /// the level, keeping ties within NearlyEqual; e.g. nodes at z 10.01, 9.99 and 10.05 for level
    /// 10 keep the first two. The lists are edited in place.
    /// </summary>
    internal static Dictionary<double, List<int>> OnlyTakeNodesThatAreClosestToTheGivenZLevels(Dictionary<double, List<int>> levelsToNodes, List<Gcoord> nodesCoordinates)
    {
        foreach (var levelsToNode in levelsToNodes)
        {
            var minDelta = double.MaxValue;
            if (levelsToNode.Value.Count > 1)
            {
                var closestNodesForZLevel = new List<int>();
                foreach (var node in levelsToNode.Value)
                {
                    var delta = System.Math.Abs(nodesCoordinates.First(c => c.Nodeno == node).Zcoord - levelsToNode.Key);
                    if (Math.NearlyEqual(delta, minDelta))
                    {
                        closestNodesForZLevel.Add(node);
                    }
                    else if (delta < minDelta)
                    {
                        closestNodesForZLevel.Clear();
                        closestNodesForZLevel.Add(node);
                        minDelta = delta;
                    }
                }
                // Clearing and refilling the existing list changes the value stored in the
                // dictionary, not a copy.
                levelsToNode.Value.Clear();
                levelsToNode.Value.AddRange(closestNodesForZLevel);
            }
        }
        // A node can still sit under two neighbouring levels, which the next step resolves.
        return IfNodesAreInMoreThanOneZLevelThenKeepOnlyTheClosestOnesInTheList(levelsToNodes, nodesCoordinates);
    }

    /// <summary>
    /// Removes a node from a level when another level holding the same node lies strictly closer to
    /// it; ties keep the node in both.
    /// </summary>
    private static Dictionary<double, List<int>> IfNodesAreInMoreThanOneZLevelThenKeepOnlyTheClosestOnesInTheList(Dictionary<double, List<int>> levelsToNodes, List<Gcoord> nodesCoordinates)
    {
        // Removals go into a deep copy so the lists being iterated stay unchanged and every
        // comparison uses the original membership.
        var levelsToNodesCopy = levelsToNodes.ToDictionary(levelsToNode => levelsToNode.Key, levelsToNode => levelsToNode.Value.ToList());

        foreach (var levelsToNode in levelsToNodes)
        {
            foreach (var node in levelsToNode.Value)
            {
                foreach (var levelsToNodeCopy in levelsToNodes.Where(levelsToNodeCopy => !Math.NearlyEqual(levelsToNodeCopy.Key, levelsToNode.Key) && levelsToNodeCopy.Value.Contains(node)))
                {
                    var delta = System.Math.Abs(nodesCoordinates.First(c => c.Nodeno == node).Zcoord - levelsToNodeCopy.Key);
                    var deltaNodeToInActiveZLevel = System.Math.Abs(nodesCoordinates.First(c => c.Nodeno == node).Zcoord - levelsToNode.Key);
                    // E.g. a node at z 5.0 listed under 4.9 and 5.2 is removed from 5.2, since 0.1
                    // < 0.2.
                    if (delta < deltaNodeToInActiveZLevel)
                    {
                        levelsToNodesCopy[levelsToNode.Key].Remove(node);
                    }
                }
            }
        }

        return RemoveEntriesWithNoNodesInTheListAndSortTheRest(levelsToNodesCopy);
    }

    /// <summary>
    /// Drops levels left without nodes and sorts each remaining node list ascending.
    /// </summary>
    private static Dictionary<double, List<int>> RemoveEntriesWithNoNodesInTheListAndSortTheRest(Dictionary<double, List<int>> levelsToNodesCopy)
    {
        Dictionary<double, List<int>> consolidatedMapping = [];
        foreach (var levelsToNode in levelsToNodesCopy)
        {
            if (levelsToNode.Value.Count > 0)
            {
                consolidatedMapping.Add(levelsToNode.Key, levelsToNode.Value.OrderBy(x => x).ToList());
            }
        }
        return consolidatedMapping;
    }

    /// <summary>
    /// Returns null when no structure file is configured; otherwise opens the structure file
    /// through a reader working in a fresh random temp folder and converts every GCOORD card to a
    /// Gcoord.
    /// </summary>
    private static List<Gcoord> ReadNodesCoordinates(SeismicDataConfiguration configuration)
    {
        if (configuration.StructureFilePath == null)
        {
            return null;
        }
        var tempfolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(tempfolder);

        using ISifDataReader reader = SesamDataFactory.CreateReader(tempfolder, configuration.StructureFilePath);
        reader.CreateModel();
        var nodesCoordinates = reader.ReadAllCards("GCOORD  ").Select(x => new Gcoord(x.Data, false)).ToList();
        reader.Close();

        Directory.Delete(tempfolder);
        return nodesCoordinates;
    }

    /// <summary>
    /// Collects the distinct first-column values of all valid lines, requiring eight columns per
    /// line.
    /// </summary>
    private static IEnumerable<double> ReadZLevels(string seismicDataFile)
    {
        StreamReader reader = null;
        var lineNumber = 0;
        var zLevels = new HashSet<double>();
        try
        {
            reader = File.StreamWithRetry<StreamReader>(seismicDataFile, 5);
            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                ++ lineNumber;

                if (IsValidLine(line))
                {
                    var lineAsNumbers = NumbersInThisLine(line, true, seismicDataFile, lineNumber);
                    zLevels.Add(lineAsNumbers.First());
                }

            }
            reader.Close();
        }
        catch (Exception e)
        {
            Log.Error("ReadZLevels Exception: ", e);
            throw;
        }
        finally
        {
            reader?.Close();
        }

        return zLevels;
    }

    /// <summary>
    /// A line counts only if it is non-empty, does not start with '#' and contains at least one
    /// digit; blank lines, comments and headers are skipped.
    /// </summary>
    private static bool IsValidLine(string line) => !string.IsNullOrEmpty(line) && !line.StartsWith("#") && line.Any(char.IsDigit);

    private static void ResetIndexIfNecessary(ref int loadCaseIndex, IList<double> lineAsNumbers)
    {
        // With seven columns the time is the first number; with eight it follows the node or
        // z-level column.
        var indexOfTime = lineAsNumbers.Count == 7 ? 0 : 1;
        if (Math.IsZero(((IConvertible)lineAsNumbers[indexOfTime]).ToDouble(CultureInfo.InvariantCulture)))
            loadCaseIndex = 1;
    }

    /// <summary>
    /// One card is produced per node mapped to the line's z-level, all sharing the same time and
    /// values.
    /// </summary>
    private static List<BNDispl> GetBnDisplForZLevel(IList<double> lineAsNumbers, int llc, IReadOnlyDictionary<double, List<int>> zLevelsToNodes,
                                          SeismicDataConfiguration configuration, bool isDisplacement)
    {
        if (lineAsNumbers.Count != 8)
            throw new WindDataException("Not enough numbers for z-Levels in line: '" + string.Join(" ", lineAsNumbers) + "'.");

        var zLevel = ((IConvertible)lineAsNumbers[0]).ToDouble(CultureInfo.InvariantCulture);
        // The lookup is exact, which matches because the keys were parsed from the same file text.
        if (!zLevelsToNodes.TryGetValue(zLevel, out var nodesOnZLevel) || nodesOnZLevel.Count == 0)
            throw new WindDataException(FormattableString.Invariant($"No prescribed nodes found on z-level {zLevel} in the structure file {configuration.StructureFilePath}."));

        return nodesOnZLevel.Select(nodeId => BuildBnDispl(llc, isDisplacement, nodeId, lineAsNumbers)).ToList();
    }

    /// <summary>
    /// Seven-column lines give one card with node number -1, so all such cards group under key -1;
    /// eight-column lines use the first column as node number.
    /// </summary>
    private static List<BNDispl> GetBnDispl(IList<double> lineAsNumbers, int loadIndex, bool isDisplacement)
    {
        if (lineAsNumbers.Count != 8)
        {
            return
            [
                BNDisplFactory.GetInstance(loadIndex, isDisplacement, -1,
                    new TimeRecord(lineAsNumbers[0], new Record(lineAsNumbers.Skip(1))))
            ];
        }

        // Resets only the local index; the caller has already applied the same rule before
        // calling.
        if (Math.IsZero(((IConvertible)lineAsNumbers[1]).ToDouble(CultureInfo.InvariantCulture)))
        {
            loadIndex = 1;
        }

        return
        [
            BuildBnDispl(loadIndex, isDisplacement, lineAsNumbers[0].ToInt(), lineAsNumbers)
        ];
    }

    /// <summary>
    /// Reads time from the second column and passes the remaining columns as the record values, six
    /// for an eight-column line.
    /// </summary>
    private static BNDispl BuildBnDispl(int loadCaseIndex, bool isDisplacement, int nodeNumber, IList<double> lineAsNumbers) => BNDisplFactory.GetInstance(loadCaseIndex, isDisplacement, nodeNumber,
                                                                                                                                                           new TimeRecord(lineAsNumbers[1],
                                                                                                                                                                new Record(lineAsNumbers.Skip(2))));

    /// <summary>
    /// Splits on the configured separator and requires exactly 8 numbers with a node or z-level
    /// column, or 7 without, otherwise throwing WindDataException.
    /// </summary>
    public static IList<double> NumbersInThisLine(string line, bool hasNodeNumberOrZLevelInFile, string fileName, int lineNumber)
    {
        var tokenizedLine = line.Split(NewDataMerger.Constants.SeismicAccelerationDataFileSeparator, StringSplitOptions.RemoveEmptyEntries);
        var lineAsNumbers = SeriesReader.NumbersInLine(tokenizedLine);

        var minNumberOfColumns = hasNodeNumberOrZLevelInFile ? 8 : 7;
        if (lineAsNumbers.Count != minNumberOfColumns)
            throw new WindDataException(Helpers.GetErrorMessage(lineAsNumbers.Count, minNumberOfColumns, fileName, hasNodeNumberOrZLevelInFile, lineNumber, hasNodeNumberOrZLevelInFile));
        return lineAsNumbers;
    }
}
