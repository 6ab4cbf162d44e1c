/*
 * Collects utilization results per member or per joint across the selected wave-wind combinations
 * of a project folder, and stores each folder's parsed results as a zipped XML archive so that
 * later runs can reuse them. CalculateSummaryOfResults splits the combination index range into
 * halves that run concurrently. Each leaf range walks its combinations, finds each combination's
 * folder and, for every post-processing run and load-factor subfolder, either reads an archive
 * that is not older than its inputs or parses the LIS or HDF5 check output and writes a new
 * archive. Leaf lists are merged upward by MergeLists, which folds rows with the same member and
 * joint together and keeps the highest utilization as MaximumUlsOfRuns. Errors are not thrown but
 * collected as strings in one ConcurrentBag shared by all tasks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using MELVENIX.Sesam.Wind.DamageResults.Hdf5;
using MELVENIX.Sesam.Wind.Helpers.File;
using SesamWindFatigueResults;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.DamageResults
{
    /// <summary>
    /// Holds no mutable static state: its members share data only through parameters, returned
    /// lists and the messages bag they pass along.
    /// </summary>
    public static class UlsDam
    {
        /// <summary>
        /// Writer and reader both build the archive name as Result_{guid}_{PCHK1 or MCHK1} plus
        /// this suffix, for example "Result_abc_MCHK1.ulsdam.zip", so both sides must keep the same
        /// pattern.
        /// </summary>
        private const string FileSuffix = ".ulsdam.zip";

        /// <summary>
        /// Search pattern given to Directory.GetFiles in GetChk1File, which uses only the first
        /// match.
        /// </summary>
        public const string PunchFileSuffixPattern = "*PCHK1*.LIS";
        public const string MemberFileSuffixPattern = "*MCHK1*.LIS";

        /// <summary>
        /// The method used when you want to get utilization ration results based on a given SesamWindExtensionSetUp and a folder containing sub-folders with the different WindWaveCombinations
        /// </summary>
        /// <returns> A UlsSummaryResult object with the result saved in UlsResults and error messages saved in Messages if something has gone wrong </returns>
        public static async Task<UlsSummaryResult> CalculateSummaryOfResults(SesamWindExtensionSetUp model, string projectFolderPath,
            bool punchCheck = false, IProgress<int>? progressTracker = null)
        {
            // Starts as an empty list, so an exception thrown before the recursive call returns
            // leaves an empty result rather than an unset one.
            var ulsResults = new List<UlsResultsTableRow>();
            // A concurrent bag is needed because leaf tasks on the thread pool add messages at the
            // same time; the bag does not keep their order.
            var messages = new ConcurrentBag<string>();
            try
            {
                // One run for the base post-processing file plus one for each additional file: two
                // additional files give 3 runs, indexed 0 to 2 in the leaf loop, and a null model
                // or settings gives 1.
                var numberOfPostProcessingFolders = (model?.ProjectSettings?.GetNumberOfAdditionalPostProcessingFiles() ?? 0) + 1;
                // The folder listing is read once and then only read by every leaf task.
                var directoriesInProjectFolder = Helpers.GetDirectoriesInFolder(projectFolderPath);
                // The second tuple value is used as the exclusive end of the range [0, numberNr)
                // that the recursion splits.
                var (combinations, numberNr, _) = Helpers.GetSelectedCombinationsInfo(model);
                var selectedCombinations = combinations;
                var noOfCombinations = numberNr;
                var codeCheckWithCore = model?.ProjectSettings?.CodeCheckWithSesamCore ?? false;
                // Starts the split at depth 0 over the whole range; the merged list of the top
                // call is the overall result.
                var ulsDamResults = await GetUlsResultsDivideAndConquer(0, noOfCombinations,
                    selectedCombinations,
                    directoriesInProjectFolder, numberOfPostProcessingFolders, messages, model, codeCheckWithCore, 0, punchCheck, progressTracker);
                ulsResults = ulsDamResults;
                // p2 is compared to p1 to get descending order, so factors 0.4, 0.9, 0.7 become
                // 0.9, 0.7, 0.4.
                ulsResults.Sort((p1, p2) => p2.MaximumUlsOfRuns.UtilizationFactor.CompareTo(p1.MaximumUlsOfRuns.UtilizationFactor));
                if (punchCheck)
                {
                    // Must run after the sort, because the fold keeps the first row per joint and
                    // its MaximumUlsOfRuns, which after sorting is the highest.
                    ulsResults = RemoveDoublettesThatMightHaveBeenIntroducedWhenUsingTheAllBracesKeywordInTheJnlFile(ulsResults, ref messages);
                }
            }
            catch (Exception)
            {
                // On failure ulsResults keeps whatever it held when the exception was thrown.
                DamageMessage.AddMessage("Exception: CalculateSummaryOfResults", ref messages);
            }
            // ToList takes a snapshot of the bag once all tasks have finished.
            return new UlsSummaryResult(ulsResults, messages.ToList());
        }

        /// <summary>
        /// Folds rows by Joint alone: the first row seen for a joint stays and the AllResults of
        /// each later row with that joint are appended to it, while the kept MaximumUlsOfRuns is
        /// not compared again. If an exception stops the loop, the part of outList built so far
        /// still goes on to single-result deduplication.
        /// </summary>
        public static List<UlsResultsTableRow> RemoveDoublettesThatMightHaveBeenIntroducedWhenUsingTheAllBracesKeywordInTheJnlFile(
            List<UlsResultsTableRow> ulsResults, ref ConcurrentBag<string> messages)
        {
            var outList = new List<UlsResultsTableRow>();
            try
            {
                foreach (var resultsTableRow in ulsResults)
                {
                    if (outList.Any(x => x.Joint == resultsTableRow.Joint))
                    {
                        outList.First(x => x.Joint == resultsTableRow.Joint).AllResults.AddRange(resultsTableRow.AllResults);
                    }
                    else
                    {
                        outList.Add(resultsTableRow);
                    }
                }
            }
            catch (Exception)
            {
                DamageMessage.AddMessage("Exception: " + nameof(RemoveDoublettesThatMightHaveBeenIntroducedWhenUsingTheAllBracesKeywordInTheJnlFile), ref messages);
            }
            return RemoveDoublettesInAllResults(outList, ref messages);
        }

        /// <summary>
        /// Builds new rows whose AllResults keep only the first result for each RunName, Run,
        /// Brace, Chord and gravity and buoyancy factor pair, the factors compared through
        /// MathBasics.NearlyEqual with a tolerance of 1e-13. Fields such as LoadCase and
        /// UtilizationFactor are not compared, so results that differ only in them collapse to the
        /// first one.
        /// </summary>
        public static List<UlsResultsTableRow> RemoveDoublettesInAllResults(List<UlsResultsTableRow> inList, ref ConcurrentBag<string> messages)
        {
            var returnTable = new List<UlsResultsTableRow>();
            try
            {
                foreach (var resultsTableRow in inList)
                {
                    var allResults = new List<UlsResultsSingleResult>();
                    foreach (var ulsResultsSingleResult in resultsTableRow.AllResults)
                    {
                        if (allResults.Any(x => x.RunName == ulsResultsSingleResult.RunName && x.Run == ulsResultsSingleResult.Run &&
                        x.Brace == ulsResultsSingleResult.Brace && x.Chord == ulsResultsSingleResult.Chord &&
                        MathBasics.NearlyEqual(x.LoadFactorGravity, ulsResultsSingleResult.LoadFactorGravity, 0.0000000000001) &&
                        MathBasics.NearlyEqual(x.LoadFactorBuoyancy, ulsResultsSingleResult.LoadFactorBuoyancy, 0.0000000000001)))
                        {
                            continue;
                        }
                        allResults.Add(ulsResultsSingleResult);
                    }
                    // Only these four properties are set on the replacement row.
                    returnTable.Add(new UlsResultsTableRow { Member = resultsTableRow.Member, Joint = resultsTableRow.Joint, AllResults = allResults, MaximumUlsOfRuns = resultsTableRow.MaximumUlsOfRuns });
                }
            }
            catch (Exception)
            {
                DamageMessage.AddMessage("Exception: " + nameof(RemoveDoublettesInAllResults), ref messages);
                // On failure the caller gets the input list back unchanged.
                return inList;
            }

            return returnTable;
        }

        /// <summary>
        /// Splits [startDlcNumber, endDlcNumber) into halves, recursing until the helper says the
        /// range or depth is small enough, and then reads the leaf range on the thread pool. Both
        /// halves run concurrently and the second half's rows are merged into the first half's
        /// list, which is returned. Returns null if an exception is caught.
        /// </summary>
        private static async Task<List<UlsResultsTableRow>> GetUlsResultsDivideAndConquer(int startDlcNumber, int endDlcNumber,
            IReadOnlyList<SesamWindExtensionSetUpWaveWindCombination> combinations, HashSet<string> directoriesInProjectFolder, int noOfFrameworkRuns,
            ConcurrentBag<string> messages, SesamWindExtensionSetUp model, bool codeCheckWithSesamCore, int recursionDepth = 0,
            bool punchCheck = false, IProgress<int>? progressTracker = null)
        {
            try
            {
                // The stopping rule lives in the helper and depends on both the range size and the
                // depth.
                if (DamageResultGenerationHelper.MaximumRecursionLevelReached(startDlcNumber, endDlcNumber, recursionDepth))
                {
                    List<UlsResultsTableRow>? ulsDamResults = null; 
                    // Task.Run moves the synchronous file reading and parsing off the calling
                    // thread; the lambda assigns its result to the captured local.
                    await Task.Run(() => ulsDamResults = GetResultsForSubSetOfCombinations(startDlcNumber, endDlcNumber, combinations,
                        directoriesInProjectFolder, noOfFrameworkRuns, messages, model, codeCheckWithSesamCore, punchCheck));
                    // Reports the number of combinations in this leaf, for example 3 for the range
                    // 4 to 7; because leaf ranges never overlap and together cover the whole
                    // range, the reports add up to the total count.
                    progressTracker?.Report(endDlcNumber - startDlcNumber);
                    return ulsDamResults;
                }
                recursionDepth++;
                // For start 0 and end 5, middle is 2, giving [0,2) and [2,5); because the end is
                // exclusive the halves never share a combination.
                var middle = startDlcNumber + (endDlcNumber - startDlcNumber) / 2;
                var firstListTask = GetUlsResultsDivideAndConquer(startDlcNumber, middle, combinations, directoriesInProjectFolder,
                    noOfFrameworkRuns, messages, model, codeCheckWithSesamCore, recursionDepth, punchCheck, progressTracker);
                var secondListTask = GetUlsResultsDivideAndConquer(middle, endDlcNumber, combinations, directoriesInProjectFolder,
                    noOfFrameworkRuns, messages, model, codeCheckWithSesamCore, recursionDepth, punchCheck, progressTracker);

                // Awaiting waits until both halves are done. Both tasks start before
                // either is awaited, so they still run in parallel.
                var firstListResult = await firstListTask;
                var secondListResult = await secondListTask;
                // Notes any half that produced no rows before the merge changes the lists.
                DamageResultGenerationHelper.AddMessageIfListEmpty(firstListResult, startDlcNumber, middle, ref messages);
                DamageResultGenerationHelper.AddMessageIfListEmpty(secondListResult, middle, endDlcNumber, ref messages);

                // MergeLists changes firstListResult in place; a message is added only when it
                // returns false, for example when the second half is null.
                if (!MergeLists(firstListResult, secondListResult))
                {
                    DamageMessage.AddMessage($"Could not merge {startDlcNumber} - {middle} - {endDlcNumber}", ref messages);
                }

                return firstListResult;
            }
            catch (Exception)
            {
                DamageMessage.AddMessage($"Exception: GetUlsResultsDivideAndConquer", ref messages);
            }
            // Reached only after a caught exception; the parent then reports this half as empty.
            return null;
        }

        /// <summary>
        /// Merges secondList into firstList in place. A null secondList returns false, and an empty
        /// firstList receives all of secondList. Otherwise each first row takes the second row at
        /// the same index when that row has the same position, or else every second row with the
        /// same position. Second rows whose position is absent from firstList are then appended.
        /// Exceptions are swallowed and the flag reached so far is returned.
        /// </summary>
        internal static bool MergeLists(List<UlsResultsTableRow>? firstList, List<UlsResultsTableRow>? secondList)
        {
            var foundMatch = false;
            try
            {
                if (secondList == null)
                {
                    return false;
                }
                if (firstList == null)
                {
                    firstList = new List<UlsResultsTableRow>();
                    firstList.AddRange(secondList);
                    return true;
                }
                // Returns true even when secondList is also empty.
                if (firstList.Count <= 0)
                {
                    firstList.AddRange(secondList);
                    return true;
                }

                // Each index writes only its own firstList row, but foundMatch is shared, so the
                // result is true if any parallel iteration merged a row, not all of them. Rows in
                // secondList with no matching position are appended to firstList afterwards.
                Parallel.For(0, firstList.Count, index =>
                {
                    // Fast path for two lists built in the same row order, where index i in both
                    // lists holds the same position and no scan is needed.
                    if (secondList.Count > index && IsSamePosition(firstList[index], secondList[index]))
                    {
                        foundMatch = MergeRowAt(firstList, index, secondList[index]);
                    } 
                    else
                    {
                        // Fallback linear scan: every matching row is merged, so several rows in
                        // secondList with one position all fold into the same first row.
                        var sameUlsPositions = secondList.Where(otherCandidates => IsSamePosition(firstList[index], otherCandidates));
                        foreach (var ulsResultsTableRow in sameUlsPositions)
                        {
                            foundMatch = MergeRowAt(firstList, index, ulsResultsTableRow);
                        }
                    }
                });
                // Positions keyed as IsSamePosition compares them, so this pass stays linear.
                var firstPositions = firstList.Select(row => (row.Member, row.Joint)).ToHashSet();
                // Appending only after Parallel.For ends keeps firstList unchanged while the
                // parallel iterations index into it.
                var unmatchedRows = secondList.Where(candidate => !firstPositions.Contains((candidate.Member, candidate.Joint))).ToList();
                firstList.AddRange(unmatchedRows);
                // Appended rows also count as success, so two lists with no shared position still
                // return true.
                foundMatch |= unmatchedRows.Count > 0;

            }
            catch (Exception)
            {

            }

            // A swallowed exception leaves foundMatch as it was at that moment, which callers may
            // report as a failed merge.
            return foundMatch;
        }

        /// <summary>
        /// Rows built in this file set either Member (member check) or Joint (punch check), so in
        /// effect this compares the one field that is set.
        /// </summary>
        internal static bool IsSamePosition(UlsResultsTableRow first, UlsResultsTableRow second)
        {
            return first.Member == second.Member && first.Joint == second.Joint;
        }

        /// <summary>
        /// Reads the combinations in [start, end) one after another. Each combination's folder is
        /// found by generated name or UniqueId; results are taken first from the folder itself and,
        /// if none are found there, from each post-processing run's load-factor subfolders. They
        /// are merged into one per-combination list and then into the running list. A combination
        /// without a folder is reported and skipped.
        /// </summary>
        private static List<UlsResultsTableRow> GetResultsForSubSetOfCombinations(int startDlcNumber, int endDlcNumber,
            IReadOnlyList<SesamWindExtensionSetUpWaveWindCombination> dlcs,
            HashSet<string> directoriesInProjectFolder, int noOfPostProcessingRuns, ConcurrentBag<string> messages, SesamWindExtensionSetUp model, bool codeCheckWithSesamCore, bool punchCheck = false)
        {
            var ulsResults = new List<UlsResultsTableRow>();
            for (var dlcNumber = startDlcNumber; dlcNumber < endDlcNumber; dlcNumber++)
            {
                var dlc = dlcs[dlcNumber];
                try
                {
                    // Matches the folder by the generated name or by UniqueId, so renamed
                    // combinations can still be found by their id.
                    var actualWaveWindCombinationFolder = Helpers.ThatContainsOneOfTheseTexts(directoriesInProjectFolder,
                        Helpers.GenerateDirectoryNameForWaveWindCombination(dlc), dlc.UniqueId);

                    if (string.IsNullOrEmpty(actualWaveWindCombinationFolder))
                    {
                        DamageMessage.AddDlcFolderNoResultsFoundMessage(dlc.Name, dlc.UniqueId, ref messages);
                        continue;
                    }
                    // This empty list is returned unchanged when the code check uses the core,
                    // which sends control into the subfolder search below.
                    var newUlsResultList = new List<UlsResultsTableRow>(); // results from current dlc being evaluated
                    newUlsResultList = AddUlsResultsFromVeryOldSesamWindManagerVersions(ref messages, model, punchCheck, newUlsResultList, actualWaveWindCombinationFolder, dlc);
                    
                    var noDirectResultFromInpFileInTheDlc = dlc.HasNoDirectResultInputFile();
                    // The subfolder search runs only when the folder-level read left an empty
                    // list; for a null list the lifted comparison is false and
                    // MergeNewListIntoUlsResultsList reports the missing results.
                    if (newUlsResultList?.Count <= 0)
                    {
                        var missingResultsFolders = new List<string>();
                        var numberOfPotentialResultFoldersPerDlc = 0;
                        // i is the post-processing run index, passed on as runNumber and used to
                        // name the post-processing file stored with each result.
                        for (var i = 0; i < noOfPostProcessingRuns; i++)
                        {
                            // Each tuple carries the gravity and buoyancy load factors of one
                            // subfolder and its path; the count adds up to the number of folders
                            // expected to hold results.
                            var listOfSubFolders = Helpers.GetListOfPostProcessingSubFolders(noDirectResultFromInpFileInTheDlc,
                                dlc.LoadFactorEnvironment, dlc.LoadFactorGravity, dlc.LoadFactorBuoyancy, actualWaveWindCombinationFolder, i, false, codeCheckWithSesamCore);
                            numberOfPotentialResultFoldersPerDlc += listOfSubFolders.Count;
                            foreach (var (fGrav, fBuo, folder) in listOfSubFolders)
                            {
                                // Missing folders are collected so that one summary message can be
                                // chosen after the loop.
                                if (!Directory.Exists(folder))
                                {
                                    missingResultsFolders.Add(folder);
                                    continue;
                                }
                                // A missing or out-of-date archive gives null, and the source
                                // files are then parsed.
                                var folderResults = ReadUlsDamResultsFromZipIfCurrent(folder, dlc.UniqueId, punchCheck, codeCheckWithSesamCore, ref messages);
                                // Records where the rows came from, so that an archive that was
                                // just read is not written again and its write time stays the
                                // same.
                                bool readFromArchive = folderResults != null;
                                if (folderResults == null)
                                {
                                    folderResults = GetUlsDamResultsFromFileOfThisCombination(folder,
                                        NameOfCombination(dlc), dlc, messages, model, punchCheck, i, fGrav, fBuo);
                                }

                                // A folder that parses to no rows counts as missing, just like an
                                // absent one.
                                if (folderResults == null || !folderResults.Any())
                                {
                                    missingResultsFolders.Add(folder);
                                    continue;
                                }
                                if (!readFromArchive)
                                {
                                    // In punch mode the archive stores a sorted, deduplicated
                                    // copy, while the list merged below is the list as parsed.
                                    CreateUlsDamZipFile(folder, dlc.UniqueId, folderResults, punchCheck, ref messages);
                                }
                                // The first folder fills the empty per-combination list; later
                                // folders merge by member and joint.
                                if (!MergeLists(newUlsResultList, folderResults))
                                {
                                    DamageMessage.AddMessage($"Could not merge with results from {folder}.", ref messages);
                                }
                            }
                        }
                        // Chooses between one combination-level message and one message per
                        // missing folder.
                        AddMessagesIfFewerThanExpectedResultsHaveBeenFound(missingResultsFolders, numberOfPotentialResultFoldersPerDlc, dlc, ref messages);
                    }
                    
                    // Passed by ref so that the first non-empty combination list can replace the
                    // empty running list.
                    MergeNewListIntoUlsResultsList(ref ulsResults, newUlsResultList, dlc, dlcNumber, ref messages);

                }
                catch (Exception)
                {
                    // The try is per combination, so one failing combination is reported and the
                    // loop goes on with the next.
                    DamageMessage.AddMessage("Exception: IsSamePosition", ref messages);
                }
            }

            return ulsResults;
        }

        /// <summary>
        /// Handles results stored directly in the combination folder when the code check does not
        /// use the core: the folder's archive is read if current, otherwise the LIS output is
        /// parsed and written to an archive. With the core check enabled the incoming list is
        /// returned unchanged.
        /// </summary>
        private static List<UlsResultsTableRow> AddUlsResultsFromVeryOldSesamWindManagerVersions(ref ConcurrentBag<string> messages, SesamWindExtensionSetUp? model, bool punchCheck, List<UlsResultsTableRow> newUlsResultList, string actualWaveWindCombinationFolder, SesamWindExtensionSetUpWaveWindCombination combination)
        {
            if (model?.ProjectSettings?.CodeCheckWithSesamCore != true)
            {
                // Passing false checks the archive's age against the LIS source files only.
                newUlsResultList = ReadUlsDamResultsFromZipIfCurrent(actualWaveWindCombinationFolder, combination.UniqueId, punchCheck, false, ref messages);
                if (newUlsResultList == null || newUlsResultList.Count == 0)
                {
                    newUlsResultList = GetUlsDamResultsFromFileOfThisCombination(actualWaveWindCombinationFolder,
                        NameOfCombination(combination), combination, messages, model, punchCheck);
                    // CreateUlsDamZipFile returns false without writing when parsing gave null or
                    // no rows.
                    CreateUlsDamZipFile(actualWaveWindCombinationFolder, combination.UniqueId, newUlsResultList, punchCheck,
                        ref messages);
                }
            }

            return newUlsResultList;
        }

        /// <summary>
        /// Writes the rows as XML into a zip archive named after the combination id and check type.
        /// Returns false without writing for null or empty input. In punch mode it first sorts by
        /// descending maximum utilization and folds rows by joint, so the archive holds one row per
        /// joint with the highest maximum.
        /// </summary>
        internal static bool CreateUlsDamZipFile(string resultFolder, string dlcGuid, List<UlsResultsTableRow> ulsResults, bool punchCheck, ref ConcurrentBag<string> messages)
        {
            if (ulsResults == null || !ulsResults.Any())
            {
                return false;
            }

            if (punchCheck)
            {
                // Messages from the fold go into the same bag as the caller's.
                ulsResults = RemoveDoublettesThatMightHaveBeenIntroducedWhenUsingTheAllBracesKeywordInTheJnlFile(
                    ulsResults.OrderByDescending(result => result.MaximumUlsOfRuns.UtilizationFactor).ToList(), ref messages);
                if (ulsResults == null || !ulsResults.Any())
                {
                    return false;
                }
            }

            try
            {
                var checkType = punchCheck ? "PCHK1" : "MCHK1";
                var fileName = $"Result_{dlcGuid}_{checkType}{FileSuffix}";

                // FileMode.Create replaces an existing archive; the using declarations dispose in
                // reverse order, so the entry stream closes before the ZipArchive writes its
                // directory, and the file stream closes last.
                using var fs = new FileStream(Helpers.GetLongPathIfNeeded(FileUtils.GetValidatedPathUnderRoot(resultFolder, fileName)), FileMode.Create);
                using var archive = new ZipArchive(fs, ZipArchiveMode.Create);
                // GetFileNameWithoutExtension removes only ".zip", so
                // "Result_abc_MCHK1.ulsdam.zip" gets the entry "Result_abc_MCHK1.ulsdam.xml".
                var entryName = Path.GetFileNameWithoutExtension(fileName) + ".xml";
                var entry = archive.CreateEntry(entryName,  CompressionLevel.Fastest);
                using var entryStream = entry.Open();
                // ReadUlsDamArchive must deserialize the same type, List of UlsResultsTableRow.
                new XmlSerializer(typeof(List<UlsResultsTableRow>)).Serialize(entryStream, ulsResults);
                return true;
            }
            catch (Exception)
            {
                DamageMessage.AddMessage($"Could not create ULS result file in folder {resultFolder}", ref messages);
                return false;
            }
        }
        
        /// <summary>
        /// Writes member check and joint check archives for one folder from its HDF5 outputs; a
        /// kind whose HDF5 file is not found is skipped.
        /// </summary>
        public static void CreateUlsDamZipFilesFromHdf5Output(string resultFolder, string dlcGuid, 
            SesamWindExtensionSetUpWaveWindCombination combination, int runNumber, double fGrav, double fBuo, ref ConcurrentBag<string> messages)
        {
            var loadCaseName = NameOfCombination(combination);

            CreateUlsDamZipFileFromHdf5(UlsHdf5ResultsReader.GetMemberCheckHdf5File(resultFolder), resultFolder, dlcGuid,
                false, UlsHdf5ResultsReader.GetUlsMemberCheckResultsFromHdf5File, loadCaseName, combination, runNumber, fGrav, fBuo, ref messages);
            CreateUlsDamZipFileFromHdf5(UlsHdf5ResultsReader.GetJointCheckHdf5File(resultFolder), resultFolder, dlcGuid,
                true, UlsHdf5ResultsReader.GetUlsJointCheckResultsFromHdf5File, loadCaseName, combination, runNumber, fGrav, fBuo, ref messages);
        }

        /// <summary>
        /// readResults is the HDF5 reader for one check kind. A change in the message count during
        /// the read is taken as failure, so no archive is written for results that came with any
        /// new message.
        /// </summary>
        private static void CreateUlsDamZipFileFromHdf5(string? hdf5File, string resultFolder, string dlcGuid, bool punchCheck,
            Func<string, string, SesamWindExtensionSetUpWaveWindCombination, ConcurrentBag<string>, int, double, double, List<UlsResultsTableRow>> readResults,
            string loadCaseName, SesamWindExtensionSetUpWaveWindCombination combination, int runNumber, double fGrav, double fBuo, ref ConcurrentBag<string> messages)
        {
            if (hdf5File is null)
            {
                return;
            }
            var numberOfErrorBeforeReadResults = messages.Count;
            var ulsResults = readResults(hdf5File, loadCaseName, combination, messages, runNumber, fGrav, fBuo);
            if (messages.Count != numberOfErrorBeforeReadResults)
            {
                return;
            }
            
            if (punchCheck)
            {
                ulsResults = ulsResults.OrderByDescending(result => result.MaximumUlsOfRuns.UtilizationFactor).ToList();
            }
            
            CreateUlsDamZipFile(resultFolder, dlcGuid, ulsResults, punchCheck, ref messages);
        }

        /// <summary>
        /// Null or empty names become "Not named.", which is stored as RunName on every result.
        /// </summary>
        private static string NameOfCombination(SesamWindExtensionSetUpWaveWindCombination combination)
        {
            if (string.IsNullOrEmpty(combination.Name))
            {
                return @"Not named.";
            }
            return combination.Name;
        }

        /// <summary>
        /// Returns null when the archive is missing or any of its inputs was written after it, so
        /// the caller parses the sources again; an unreadable archive also gives null, with a
        /// message.
        /// </summary>
        private static List<UlsResultsTableRow>? ReadUlsDamResultsFromZipIfCurrent(string folder, string dlcGuid, bool punchCheck, bool codeCheckWithSesamCore, ref ConcurrentBag<string> messages)
        {
            var checkType = punchCheck ? "PCHK1" : "MCHK1";
            var fileName = $"Result_{dlcGuid}_{checkType}{FileSuffix}";
            var archivePath = Path.Combine(folder, fileName);
            if (!File.Exists(archivePath))
            {
                return null;
            }

            if (IsAnyArchiveInputNewerThanArchive(folder, punchCheck, codeCheckWithSesamCore, archivePath))
            {
                return null;
            }

            return ReadUlsDamArchive(archivePath, ref messages);
        }

        /// <summary>
        /// Without the core check this returns the LIS file. With it, the HDF5 file of the matching
        /// kind is preferred (joint file for punch, member file otherwise), falling back to the LIS
        /// file.
        /// </summary>
        private static string? GetUlsSourceResultFile(string folder, bool punchCheck, bool codeCheckWithSesamCore)
        {
            if (!codeCheckWithSesamCore)
            {
                return GetChk1File(folder, punchCheck ? PunchFileSuffixPattern : MemberFileSuffixPattern);
            }

            return punchCheck
                ? UlsHdf5ResultsReader.GetJointCheckHdf5File(folder) ?? GetChk1File(folder, PunchFileSuffixPattern)
                : UlsHdf5ResultsReader.GetMemberCheckHdf5File(folder) ?? GetChk1File(folder, MemberFileSuffixPattern);
        }

        /// <summary>
        /// Reads only the first entry and returns null when the archive has no entries.
        /// FileShare.Read lets other readers open the archive at the same time, and the as cast
        /// gives null if the XML holds another type.
        /// </summary>
        private static List<UlsResultsTableRow>? ReadUlsDamArchive(string archivePath, ref ConcurrentBag<string> messages)
        {
            try
            {
                using var fs = new FileStream(FileUtils.GetLongPathIfNeeded(archivePath), FileMode.Open, FileAccess.Read, FileShare.Read);
                using var archive = new ZipArchive(fs, ZipArchiveMode.Read);
                var entry = archive.Entries.FirstOrDefault();
                if (entry == null)
                {
                    return null;
                }
                using var entryStream = entry.Open();
                using var reader = new StreamReader(entryStream);
                return new XmlSerializer(typeof(List<UlsResultsTableRow>)).Deserialize(reader) as List<UlsResultsTableRow>;
            }
            catch (Exception)
            {
                DamageMessage.AddMessage($"Cannot read from {archivePath}.", ref messages);
                return null;
            }
        }

        /// <summary>
        /// Inputs are the source result file, FRAMEWORK.MLG and, for member checks,
        /// FatigueCheckPositions.LIS, whose relative positions end up in the results. Inputs that
        /// do not exist are ignored, so an archive whose sources are all gone still counts as
        /// current.
        /// </summary>
        private static bool IsAnyArchiveInputNewerThanArchive(string folder, bool punchCheck, bool codeCheckWithSesamCore, string archivePath)
        {
            var inputs = new List<string?>
            {
                GetUlsSourceResultFile(folder, punchCheck, codeCheckWithSesamCore),
                Path.Combine(folder, "FRAMEWORK.MLG")
            };
            if (!punchCheck)
            {
                inputs.Add(Path.Combine(folder, "FatigueCheckPositions.LIS"));
            }
            return inputs.Any(input => input != null && File.Exists(input) && IsSourceNewerThanArchive(input, archivePath));
        }

        /// <summary>
        /// Strictly newer only, so equal timestamps keep the archive; UTC times keep
        /// daylight-saving changes from affecting the comparison.
        /// </summary>
        private static bool IsSourceNewerThanArchive(string? sourcePath, string archivePath)
        {
            return sourcePath != null && File.GetLastWriteTimeUtc(sourcePath) > File.GetLastWriteTimeUtc(archivePath);
        }

        /// <summary>
        /// When every expected folder is missing, one message is added for the whole combination;
        /// otherwise each missing folder gets its own. Zero expected and zero missing also counts
        /// as all missing.
        /// </summary>
        private static void AddMessagesIfFewerThanExpectedResultsHaveBeenFound(List<string> missingResultsFolders,
            int noOfExpectedFolders, SesamWindExtensionSetUpWaveWindCombination combination, ref ConcurrentBag<string> messages)
        {
            try
            {
                if (missingResultsFolders.Count == noOfExpectedFolders)
                {
                    DamageMessage.AddDlcFolderNoResultsFoundMessage(combination.Name, combination.UniqueId, ref messages);
                }
                else
                {
                    foreach (var missingResultsFolder in missingResultsFolders)
                    {
                        DamageMessage.AddFwFolderNoResultsFoundMessage(missingResultsFolder, ref messages);
                    }
                }
            }
            catch (Exception)
            {
                DamageMessage.AddMessage("Exception: AddMessagesIfFewerThanExpectedResultsHaveBeenFound", ref messages);
            }
        }

        /// <summary>
        /// An empty running list is replaced by the new list itself, not a copy, so later merges
        /// change that list in place.
        /// </summary>
        private static void MergeNewListIntoUlsResultsList(ref List<UlsResultsTableRow> ulsResults, List<UlsResultsTableRow>? newUlsResultList,
            SesamWindExtensionSetUpWaveWindCombination combination, int dlcNumber, ref ConcurrentBag<string> messages)
        {
            try
            {
                if (newUlsResultList == null || !newUlsResultList.Any())
                {
                    DamageMessage.AddDlcFolderNoResultsFoundMessage(combination.Name, combination.UniqueId, ref messages);
                    return;
                }
                if (!ulsResults.Any())
                {
                    ulsResults = newUlsResultList;
                }
                else
                {
                    if (!MergeLists(ulsResults, newUlsResultList))
                    {
                        DamageMessage.AddMessage($"Could not merge with {combination.Name}-{combination.UniqueId}, #{dlcNumber}",
                            ref messages);
                    }
                }
            }
            catch (Exception)
            {
                DamageMessage.AddMessage("Exception: MergeNewListIntoUlsResultsList", ref messages);
            }
        }

        /// <summary>
        /// Chooses the source for one folder: with the core check enabled, the member or joint HDF5
        /// file if it exists, otherwise the LIS file parsed with the beam and joint names from
        /// FRAMEWORK.MLG. Gives an empty list when no LIS file is found, and null when the parser
        /// rejects the file or an exception is caught.
        /// </summary>
        internal static List<UlsResultsTableRow>? GetUlsDamResultsFromFileOfThisCombination(string folder, string loadCaseName,
            SesamWindExtensionSetUpWaveWindCombination combination, ConcurrentBag<string> messages, SesamWindExtensionSetUp? model = null,
            bool punchCheck = false, int runNumber = 0, double fGrav = 1.0, double fBuo = 1.0)
        {
            try
            {
                if (model?.ProjectSettings?.CodeCheckWithSesamCore == true)
                {
                    if (!punchCheck)
                    {
                        var memberHdf5 = UlsHdf5ResultsReader.GetMemberCheckHdf5File(folder);
                        if (memberHdf5 != null)
                        {
                            return UlsHdf5ResultsReader.GetUlsMemberCheckResultsFromHdf5File(memberHdf5, loadCaseName, combination, messages, runNumber, fGrav, fBuo);
                        }
                    }
                    else
                    {
                        var jointHdf5 = UlsHdf5ResultsReader.GetJointCheckHdf5File(folder);
                        if (jointHdf5 != null)
                        {
                            return UlsHdf5ResultsReader.GetUlsJointCheckResultsFromHdf5File(jointHdf5, loadCaseName, combination, messages, runNumber, fGrav, fBuo);
                        }
                    }
                }

                // Without FRAMEWORK.MLG the mappings stay empty and names go into GetRealBeamName
                // and GetRealJointName as read.
                var frameworkMlgFile = FileUtils.GetValidatedPathUnderRoot(folder, "FRAMEWORK.MLG");
                var beamMapping = new Dictionary<string, string>();
                var jointsMapping = new Dictionary<string, string>();
                if (File.Exists(frameworkMlgFile))
                {
                    beamMapping = Parse.GetBeamMapping(frameworkMlgFile);
                    jointsMapping = Parse.GetJointMapping(frameworkMlgFile);
                }

                List<UlsResultsTableRow> ulsResultsTableRows;
                // Which overload runs depends on whether the joint mapping is passed.
                if (punchCheck)
                {
                    if (UlsDamResultsFromFileOfThisCombination(folder, loadCaseName, combination, messages, runNumber, fGrav, fBuo,
                        beamMapping, jointsMapping, out ulsResultsTableRows))
                    {
                        return ulsResultsTableRows;
                    }
                }
                else
                {
                    if (UlsDamResultsFromFileOfThisCombination(folder, loadCaseName, combination, messages, runNumber, fGrav, fBuo,
                        beamMapping, out ulsResultsTableRows))
                    {
                        return ulsResultsTableRows;
                    }
                }
            }
            catch (Exception)
            {
                DamageMessage.AddMessage($"Problems creating results in folder: {folder} for load case ID: {combination.UniqueId}", ref messages);
            }

            return null;
        }

        /// <summary>
        /// Member check overload: returns true with an empty list when no LIS file is found, and
        /// false when the file holds no member records, with a message if it holds punch records
        /// instead, as can happen when the pattern matches in the parent folder. Records are
        /// grouped into one row per mapped beam name.
        /// </summary>
        private static bool UlsDamResultsFromFileOfThisCombination(string folder, string loadCaseName,
            SesamWindExtensionSetUpWaveWindCombination combination, ConcurrentBag<string> messages, int runNumber, double fGrav, double fBuo,
            Dictionary<string, string> beamMapping, out List<UlsResultsTableRow> ulsResultsTableRows)
        {
            ulsResultsTableRows = new List<UlsResultsTableRow>();
            var resultFile = GetChk1File(folder, MemberFileSuffixPattern);
            try
            {
                if (resultFile == null)
                {
                    return true;
                }
                var memberRecords = MemberCheckFileParser.Parse(resultFile);
                if (memberRecords == null || memberRecords.Count == 0)
                {
                    var punchRecords = PunchCheckFileParser.Parse(resultFile);
                    if (punchRecords?.Count > 0)
                    {
                        DamageMessage.AddMessage("The file " + resultFile + " does not contain member check data, but punch check data.", ref messages);
                    }
                    return false;
                }

                // Maps each distinct BeamName to itself; because Where is evaluated lazily during
                // the foreach, names B1, B2, B1 give just the keys B1 and B2. The result serves as
                // the name mapping for the positions lookup.
                var beamsAlreadyCollectedJointsForDictionary = new Dictionary<string, string>();
                foreach (var memberRecord in memberRecords
                             .Where(memberRecord => !beamsAlreadyCollectedJointsForDictionary.ContainsKey(memberRecord.BeamName)))
                {
                    beamsAlreadyCollectedJointsForDictionary.Add(memberRecord.BeamName, memberRecord.BeamName);
                }

                var relativePositionsAllAllJoints =
                    GetRelativePositionsAlongBeamOfAllJoints(folder, beamsAlreadyCollectedJointsForDictionary, messages);

                foreach (var memberRecord in memberRecords)
                {
                    // The key is the beam name followed by the same name in brackets, paired with
                    // Position: beam "B1" at position "J5" looks up ("B1(B1)", "J5"). A missing
                    // key leaves relPos at 0.
                    relativePositionsAllAllJoints.TryGetValue(
                        (memberRecord.BeamName + "(" + memberRecord.BeamName + ")", memberRecord.Position), out var relPos);
                    // When the lookup gave zero and Position is itself a number from 0 to 1, that
                    // number is used: "0.25" gives 0.25, while "1.5" keeps 0. The invariant
                    // culture expects a dot as decimal sign.
                    if (double.TryParse(memberRecord.Position, NumberStyles.Any, CultureInfo.InvariantCulture, out var relPosWithoutSesamName) &&
                        relPosWithoutSesamName >= 0 && relPosWithoutSesamName <= 1 && MathBasics.IsZero(relPos))
                    {
                        relPos = relPosWithoutSesamName;
                    }

                    var ulsResultsSingleResult = new UlsResultsSingleResult
                    {
                        RunName = loadCaseName,
                        Position = memberRecord.Position,
                        SectionName = memberRecord.SectionName,
                        LoadCase = memberRecord.LoadCase,
                        Outcome = memberRecord.Outcome,
                        RunId = combination.UniqueId,
                        UtilizationFactor = memberRecord.UtilizationFactor,
                        LoadFactorGravity = fGrav,
                        LoadFactorBuoyancy = fBuo,
                        LoadFactorEnvironment = combination.LoadFactorEnvironment,
                        RelPos = relPos,
                        Run = runNumber,
                        PostProcessingFileName = Helpers.GetPostProcessingFileName(runNumber, false)
                    };

                    // Grouping is by mapped name, so records of different beams that map to the
                    // same name share one row.
                    var realBeamName = Parse.GetRealBeamName(memberRecord.BeamName, beamMapping);
                    if (ulsResultsTableRows.Any(x => x.Member.Equals(realBeamName)))
                    {
                        ulsResultsTableRows.First(x => x.Member.Equals(realBeamName))?.AllResults.Add(ulsResultsSingleResult);

                        // Strictly greater, so for equal factors the earlier record stays the
                        // maximum.
                        if (ulsResultsSingleResult.UtilizationFactor > ulsResultsTableRows.First(x => x.Member.Equals(realBeamName))?.MaximumUlsOfRuns.UtilizationFactor)
                        {
                            ulsResultsTableRows.First(x => x.Member.Equals(realBeamName)).MaximumUlsOfRuns = ulsResultsSingleResult;
                        }
                    }
                    else
                    {
                        ulsResultsTableRows.Add(new UlsResultsTableRow
                        {
                            Member = realBeamName,
                            MaximumUlsOfRuns = ulsResultsSingleResult,
                            AllResults = new List<UlsResultsSingleResult>
                            {
                                ulsResultsSingleResult
                            }
                        });
                    }
                }

                return true;
            }
            catch (Exception)
            {
                DamageMessage.AddMessage($"Problems creating results in folder: {folder} for load case ID: {combination.UniqueId}", ref messages);
            }

            return false;
        }

        /// <summary>
        /// Punch check overload: one row per record, with no grouping, so rows that share a joint
        /// are folded later by the joint fold. Brace and chord names go through the beam mapping
        /// and the joint name through the joint mapping.
        /// </summary>
        private static bool UlsDamResultsFromFileOfThisCombination(string folder, string loadCaseName,
            SesamWindExtensionSetUpWaveWindCombination combination, ConcurrentBag<string> messages, int runNumber, double fGrav, double fBuo,
            Dictionary<string, string> beamMapping, Dictionary<string, string> jointMapping, out List<UlsResultsTableRow> ulsResultsTableRows)
        {
            ulsResultsTableRows = new List<UlsResultsTableRow>();
            try
            {
                var resultFile = GetChk1File(folder, PunchFileSuffixPattern);
                if (resultFile == null)
                {
                    return true;
                }
                var punchRecords = PunchCheckFileParser.Parse(resultFile);
                if (punchRecords == null || punchRecords.Count == 0)
                {
                    var memberRecords = MemberCheckFileParser.Parse(resultFile);
                    if (memberRecords?.Count > 0)
                    {
                        DamageMessage.AddMessage("The file " + resultFile + " does not contain punch check data, but member check data.", ref messages);
                    }
                    return false;
                }
                foreach (var punchRecord in punchRecords)
                {
                    var ulsResultsSingleResult = new UlsResultsSingleResult
                    {
                        RunName = loadCaseName,
                        Brace = Parse.GetRealBeamName(punchRecord.BraceName, beamMapping),
                        Chord = Parse.GetRealBeamName(punchRecord.ChordName, beamMapping),
                        LoadCase = punchRecord.LoadCase,
                        Outcome = punchRecord.Outcome,
                        RunId = combination.UniqueId,
                        UtilizationFactor = punchRecord.UtilizationFactor,
                        LoadFactorGravity = fGrav,
                        LoadFactorBuoyancy = fBuo,
                        LoadFactorEnvironment = combination.LoadFactorEnvironment,
                        Run = runNumber,
                        PostProcessingFileName = Helpers.GetPostProcessingFileName(runNumber, false),
                    };
                    ulsResultsTableRows.Add(new UlsResultsTableRow
                    {
                        Joint = Parse.GetRealJointName(punchRecord.JointName, jointMapping),
                        MaximumUlsOfRuns = ulsResultsSingleResult,
                        AllResults = new List<UlsResultsSingleResult>
                        {
                            ulsResultsSingleResult
                        }
                    });
                }

                return true;
            }
            catch (Exception)
            {
                DamageMessage.AddMessage($"Problems creating results in folder: {folder} for load case ID: {combination.UniqueId}",
                    ref messages);
            }

            return false;
        }

        /// <summary>
        /// Reads FatigueCheckPositions.LIS and maps each (element name, joint name) to the relative
        /// position of that joint's first position entry; the first occurrence of a key wins. On
        /// failure a message is added and the entries read so far are returned.
        /// </summary>
        private static Dictionary<(string, string), double> GetRelativePositionsAlongBeamOfAllJoints(string folder,
            Dictionary<string, string> beamNameMapping, ConcurrentBag<string> messages)
        {
            var resultFile = Path.Combine(folder, "FatigueCheckPositions.LIS");
            var beamAndJointPositions = new Dictionary<(string, string), double>();
            try
            {
                var positionResults = DamageResultsManager.GetBeamsWithCorrectPositions(resultFile, beamNameMapping);
                if (positionResults?.Beam != null)
                {
                    foreach (var beam in positionResults.Beam)
                    {
                        foreach (var joint in beam.Joint)
                        {
                            // Joints without a first position entry are skipped, and so are keys
                            // already present.
                            if (joint?.Position?.FirstOrDefault() != null && !beamAndJointPositions.ContainsKey((beam.ElementName, joint.JointName)))
                            {
                                beamAndJointPositions.Add((beam.ElementName, joint.JointName), joint.Position.FirstOrDefault().RelativePositionAlongElement);
                            }
                        }
                    }
                }
            }
            catch (Exception) 
            {
                DamageMessage.AddMessage($"Failed to read: {resultFile}", ref messages);
            }
            return beamAndJointPositions;
        }

        /// <summary>
        /// Looks for the pattern in the folder and then in its parent, so a result file kept one
        /// level up also serves its subfolders. Takes whichever file Directory.GetFiles lists first
        /// and returns null when the folder is missing or neither level has a match.
        /// </summary>
        private static string GetChk1File(string folder, string fileSuffixPattern)
        {
            if (!Directory.Exists(folder))
            {
                return null!;
            }
            var postProcessingResultFile = Directory.GetFiles(folder, fileSuffixPattern).FirstOrDefault();
            if (!string.IsNullOrEmpty(postProcessingResultFile))
            {
                return Helpers.GetLongPathIfNeeded(postProcessingResultFile);
            }
            postProcessingResultFile = Directory.GetFiles(Directory.GetParent(folder).FullName, fileSuffixPattern).FirstOrDefault();
            return string.IsNullOrEmpty(postProcessingResultFile) ? null : Helpers.GetLongPathIfNeeded(postProcessingResultFile);
        }

        /// <summary>
        /// Merges one incoming row into the row at index: the incoming maximum replaces the
        /// existing one only if strictly higher (0.6 against 0.8 gives 0.8, while equal values keep
        /// the existing one), and all incoming single results are appended.
        /// </summary>
        internal static bool MergeRowAt(IReadOnlyList<UlsResultsTableRow> ulsResultsTableRows, int index,
            UlsResultsTableRow addThisToFirstList)
        {
            if (ulsResultsTableRows[index].MaximumUlsOfRuns.UtilizationFactor < addThisToFirstList.MaximumUlsOfRuns.UtilizationFactor)
            {
                ulsResultsTableRows[index].MaximumUlsOfRuns = addThisToFirstList.MaximumUlsOfRuns;
            }

            (ulsResultsTableRows[index].AllResults ??= new List<UlsResultsSingleResult>()).AddRange(addThisToFirstList.AllResults);
            // Always true; MergeLists uses this to record that a merge happened.
            return true;
        }
        /// <summary>
        /// A class representing the results of an ULS Damage calculation
        /// UlsResults contains a list of all the results
        /// Messages is a list of non-critical messages regarding the results
        /// </summary>
        public record UlsSummaryResult(List<UlsResultsTableRow> UlsResults, List<string> Messages);
    }
}
