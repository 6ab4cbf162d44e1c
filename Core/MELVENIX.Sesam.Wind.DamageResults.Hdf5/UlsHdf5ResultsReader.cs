/*
 * Finds member-check and joint-check HDF5 files in an analysis folder by file-name pattern and
 * parses them through shared parser instances. It turns each record into a UlsResultsSingleResult
 * stamped with the run name, combination id, run number and load factors. Member records are
 * merged per beam, keeping the highest utilization as the maximum and one entry per position. Each
 * joint record becomes its own row. Any exception during parsing or mapping is caught and added to
 * the messages bag, and the caller still gets the rows built up to that point.
 */
using MELVENIX.Sesam.Wind.Helpers;
using MELVENIX.Sesam.Wind.Logger;
using SesamWindModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Wind.DamageResults.Hdf5
{
    internal static class UlsHdf5ResultsReader
    {
        // only one .h5 file for each loadcase. ex: DLC-1F-01-07.XMCQ1_PCHK_0.h5 & DLC-1F-01-07.XMCQ1_MCHK_0.h5
        public const string MemberCheckHdf5FileSuffixPattern = "*MCHK*.h5";
        public const string JointCheckHdf5FileSuffixPattern = "*PCHK*.h5";
        private const string MemberCheckHdf5FileIdentifier = "MCHK";
        private const string JointCheckHdf5FileIdentifier = "PCHK";
        /// <summary>
        /// These prefixes are stripped case-insensitively from a governing field name before the
        /// outcome text is derived.
        /// </summary>
        private const string MemberUtilizationFactorFieldPrefix = "Um";
        private const string JointUtilizationFactorFieldPrefix = "Uj";
        /// <summary>
        /// The suffixes are tried in this order and matched case-sensitively, and only the first
        /// match is removed.
        /// </summary>
        private static readonly string[] AxialOrMomentSuffixes = { "ax", "mo" };
        /// <summary>
        /// Each call, from either public method, uses these same static parser instances.
        /// </summary>
        private static readonly IUlsHdf5MemberCheckParser Hdf5MemberCheckParser = new Hdf5UlsMemberCheckParser();
        private static readonly IUlsHdf5JointCheckParser Hdf5JointCheckParser = new Hdf5UlsJointCheckParser();
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(typeof(UlsHdf5ResultsReader));


        /// <summary>
        /// Returns null when the folder does not exist or no file name matches the member pattern.
        /// </summary>
        internal static string GetMemberCheckHdf5File(string folder)
        {
            return GetHdf5File(folder, MemberCheckHdf5FileSuffixPattern);
        }

        internal static string GetJointCheckHdf5File(string folder)
        {
            return GetHdf5File(folder, JointCheckHdf5FileSuffixPattern);
        }

        /// <summary>
        /// Returns one row per distinct beam name. Position is stored as an invariant-culture
        /// string, for example 0.5 becomes "0.5" whatever the thread culture, so the merge below
        /// can compare positions textually.
        /// </summary>
        public static List<UlsResultsTableRow> GetUlsMemberCheckResultsFromHdf5File(
            string hdf5File,
            string loadCaseName,
            SesamWindExtensionSetUpWaveWindCombination combination,
            ConcurrentBag<string> messages,
            int runNumber,
            double fGrav,
            double fBuo)
        {
            var ulsResultsTableRowsByMember = new Dictionary<string, UlsResultsTableRow>();
            var parseWatch = Stopwatch.StartNew();

            try
            {
                IReadOnlyList<UlsHdf5MemberCheckRecord> records = Hdf5MemberCheckParser.ParseMemberCheckResults(hdf5File);

                // This snapshot is taken before mapping, so the log reports parse time and total
                // time separately.
                var parseMilliseconds = parseWatch.ElapsedMilliseconds;

                foreach (var record in records)
                {
                    var ulsResultsSingleResult = new UlsResultsSingleResult()
                    {
                        RunName = loadCaseName,
                        Position = record.Position.ToString(CultureInfo.InvariantCulture),
                        LoadCase = GetTrailingLoadCaseNumber(record.LoadCase),
                        Outcome = GetOutcomeFromGoverningCheckFieldName(record.GoverningCheckFieldName, MemberUtilizationFactorFieldPrefix),
                        RunId = combination.UniqueId,
                        UtilizationFactor = record.UtilizationFactor,
                        LoadFactorGravity = fGrav,
                        LoadFactorBuoyancy = fBuo,
                        LoadFactorEnvironment = combination.LoadFactorEnvironment,
                        RelPos = record.RelativePosition,
                        Run = runNumber,
                        PostProcessingFileName = Helpers.GetPostProcessingFileName(runNumber, true)
                    };

                    // Rows are keyed by beam name, so repeated records for the same beam fold into
                    // a single row.
                    AddOrMergeMemberResult(ulsResultsTableRowsByMember, record.BeamName, ulsResultsSingleResult);
                }

                Log.Info(
                    $"HDF5 member ULS results parsed and compiled. File: '{hdf5File}', records: {records.Count}, result rows: {ulsResultsTableRowsByMember.Count}, parse ms: {parseMilliseconds}, total ms: {parseWatch.ElapsedMilliseconds}");
            }
            catch (Exception ex)
            {
                // A failure in the parser leaves the dictionary empty, and the method returns an
                // empty list. A failure partway through mapping returns the beams merged before
                // it.
                DamageMessage.AddMessage($"Problems parsing HDF5 results in file: {hdf5File} for load case ID: {combination.UniqueId}. Exception: {ex}", ref messages);
            }

            return ulsResultsTableRowsByMember.Values.ToList();
        }

        /// <summary>
        /// Unlike the member method, there is no merging here. Two records with the same joint name
        /// give two separate rows, each holding its single result as both the maximum and the only
        /// entry.
        /// </summary>
        public static List<UlsResultsTableRow> GetUlsJointCheckResultsFromHdf5File(
            string hdf5File,
            string loadCaseName,
            SesamWindExtensionSetUpWaveWindCombination combination,
            ConcurrentBag<string> messages,
            int runNumber,
            double fGrav,
            double fBuo)
        {
            var ulsResultsTableRows = new List<UlsResultsTableRow>();
            var parseWatch = Stopwatch.StartNew();

            try
            {
                IReadOnlyList<UlsHdf5JointCheckRecord> records = Hdf5JointCheckParser.ParseJointCheckResults(hdf5File);

                var parseMilliseconds = parseWatch.ElapsedMilliseconds;

                foreach (var record in records)
                {
                    var ulsResultsSingleResult = new UlsResultsSingleResult()
                    {
                        RunName = loadCaseName,
                        Brace = record.BraceName,
                        Chord = record.ChordName,
                        LoadCase = GetTrailingLoadCaseNumber(record.LoadCase),
                        Outcome = GetOutcomeFromGoverningCheckFieldName(record.GoverningCheckFieldName, JointUtilizationFactorFieldPrefix),
                        RunId = combination.UniqueId,
                        UtilizationFactor = record.UtilizationFactor,
                        LoadFactorGravity = fGrav,
                        LoadFactorBuoyancy = fBuo,
                        LoadFactorEnvironment = combination.LoadFactorEnvironment,
                        Run = runNumber,
                        PostProcessingFileName = Helpers.GetPostProcessingFileName(runNumber, true)
                    };

                    ulsResultsTableRows.Add(new UlsResultsTableRow()
                    {
                        Joint = record.JointName,
                        MaximumUlsOfRuns = ulsResultsSingleResult,
                        AllResults = new List<UlsResultsSingleResult> { ulsResultsSingleResult }
                    });
                }

                Log.Info(
                    $"HDF5 joint ULS results parsed and compiled. File: '{hdf5File}', records: {records.Count}, result rows: {ulsResultsTableRows.Count}, parse ms: {parseMilliseconds}, total ms: {parseWatch.ElapsedMilliseconds}");
            }
            catch (Exception ex)
            {
                // As with members, this reports the error into messages instead of throwing, and
                // returns whatever rows were added before the exception.
                DamageMessage.AddMessage($"Problems parsing HDF5 results in file: {hdf5File} for load case ID: {combination.UniqueId}. Exception: {ex}", ref messages);
            }

            return ulsResultsTableRows;
        }

        /// <summary>
        /// Returns null for a missing folder. Otherwise it returns the first name
        /// Directory.GetFiles lists for the pattern, or null when nothing matches.
        /// </summary>
        private static string GetHdf5File(string folder, string fileSuffixPattern)
        {
            if (!Directory.Exists(folder))
            {
                return null;
            }
            var files = Directory.GetFiles(folder, fileSuffixPattern);
            return files.FirstOrDefault(); // should only be 1 per directory (the analysis directory argument)
        }

        /// <summary>
        /// Merges a result into the beam's row. For example, results at "0" with 0.4, then "0" with
        /// 0.7, then "1" with 0.6 leave the maximum at 0.7 and AllResults as [pos "0" 0.7, pos "1"
        /// 0.6].
        /// </summary>
        private static void AddOrMergeMemberResult(
            Dictionary<string, UlsResultsTableRow> ulsResultsTableRowsByMember,
            string beamName,
            UlsResultsSingleResult ulsResultsSingleResult)
        {
            if (ulsResultsTableRowsByMember.TryGetValue(beamName, out var existingRow))
            {
                // The comparison is strict, so on a tie the earlier result stays as the maximum.
                if (ulsResultsSingleResult.UtilizationFactor > existingRow.MaximumUlsOfRuns.UtilizationFactor)
                {
                    existingRow.MaximumUlsOfRuns = ulsResultsSingleResult;
                }

                // Positions are matched by their invariant string form. At a matching position
                // only a strictly higher utilization replaces the stored entry.
                var existingIndex = existingRow.AllResults.FindIndex(p => p.Position == ulsResultsSingleResult.Position);
                if (existingIndex >= 0)
                {
                    if (existingRow.AllResults[existingIndex].UtilizationFactor < ulsResultsSingleResult.UtilizationFactor)
                    {
                        existingRow.AllResults[existingIndex] = ulsResultsSingleResult;
                    }
                }
                else
                {
                    existingRow.AllResults.Add(ulsResultsSingleResult);
                }

                return;
            }

            // For a beam's first record, the same object serves as the maximum and as the sole
            // AllResults entry.
            ulsResultsTableRowsByMember[beamName] = new UlsResultsTableRow
            {
                Member = beamName,
                MaximumUlsOfRuns = ulsResultsSingleResult,
                AllResults = new List<UlsResultsSingleResult> { ulsResultsSingleResult }
            };
        }

        /// <summary>
        /// Takes the run of digits at the end of the load case name, for example "A-07" gives 7. It
        /// returns 0 for null or empty input, for a name with no trailing digits such as "ABC", and
        /// for digits too large for int.
        /// </summary>
        private static int GetTrailingLoadCaseNumber(string loadCase)
        {
            if (string.IsNullOrEmpty(loadCase))
            {
                return 0;
            }

            var startIndex = loadCase.Length;
            // Scans backwards from the end while the preceding character is a digit, leaving
            // startIndex at the first trailing digit.
            while (startIndex > 0 && char.IsDigit(loadCase[startIndex - 1]))
            {
                startIndex--;
            }

            var trailingNumber = loadCase.Substring(startIndex);
            // The length check keeps an empty suffix from being parsed. TryParse failing on
            // overflow, such as "99999999999", yields 0 instead of an exception.
            return trailingNumber.Length > 0 && int.TryParse(trailingNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out var loadCaseNumber)
                ? loadCaseNumber
                : 0;
        }

        /// <summary>
        /// Derives the outcome from the governing field name. For example, "UmA_1ax" with prefix
        /// "Um" gives "A_1ax", then "A_1" after the suffix is removed, then "A.1". A null or empty
        /// name returns an empty string.
        /// </summary>
        private static string GetOutcomeFromGoverningCheckFieldName(string governingCheckFieldName, string utilizationFactorFieldPrefix)
        {
            if (string.IsNullOrEmpty(governingCheckFieldName))
            {
                return string.Empty;
            }

            // A name without the prefix is used unchanged, so suffix removal and underscore
            // replacement still apply to it.
            var fieldName = governingCheckFieldName.StartsWith(utilizationFactorFieldPrefix, StringComparison.OrdinalIgnoreCase)
                ? governingCheckFieldName.Substring(utilizationFactorFieldPrefix.Length)
                : governingCheckFieldName;

            foreach (var suffix in AxialOrMomentSuffixes)
            {
                if (fieldName.EndsWith(suffix, StringComparison.Ordinal))
                {
                    return ParseOutcome(fieldName.Substring(0, fieldName.Length - suffix.Length));
                }
            }

            return ParseOutcome(fieldName);
        }

        /// <summary>
        /// Underscores become dots. The null-conditional passes a null through as null, though the
        /// caller never sends one.
        /// </summary>
        private static string ParseOutcome(string outcome)
        {
            return outcome?.Replace("_", ".");
        }
    }
}
