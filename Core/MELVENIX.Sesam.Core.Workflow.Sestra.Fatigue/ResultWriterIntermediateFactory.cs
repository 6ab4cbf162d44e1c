/*
 * Writes the screening check's intermediate data as text files in the output directory. Create
 * fixes the separator, a blank for DAT and the JNL's CSV separator otherwise, and Write uses it in
 * both files. Stress histories go to PrincipalStressHistoryTextFileWriter, and stress ranges are
 * written here, one line per counted cycle. A file is written only when its option is on and its
 * data is not null.
 */
using System.Globalization;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// Creates the writer of the intermediate screening data the JNL asks for (stress histories, stress
/// ranges) in the text file format it sets: CSV with its separator, or DAT with blanks.
/// </summary>
public static class ResultWriterIntermediateFactory
{
    public static IResultWriterIntermediate Create(ICheckPointAnalysisDataOptions options, AnalysisDataTextFileFormat format, char csvSeparator) =>
        new ResultWriterIntermediate(options, format, format == AnalysisDataTextFileFormat.Dat ? ' ' : csvSeparator);

    private sealed class ResultWriterIntermediate(ICheckPointAnalysisDataOptions options, AnalysisDataTextFileFormat format, char separator) : IResultWriterIntermediate
    {
        public void Write(string outputDirectory, SesamFatigueCheckPointElementMethod method, DirectionStatisticsMethod directionStatisticsMethod,
            IReadOnlyDictionary<(int elementInternalId, int checkPointId), (IReadOnlyList<double> timeInstants, IReadOnlyList<ResultPointStressHistory> histories)> principalStressHistories,
            IReadOnlyDictionary<(int elementInternalId, int checkPointId), StressRangeEntry> stressRangeEntries)
        {
            // Returning here means no file is created, even when the options ask for histories or
            // ranges.
            if (format == AnalysisDataTextFileFormat.None)
            {
                return;
            }
            string extension = format == AnalysisDataTextFileFormat.Dat ? ".dat" : ".csv";
            if (options.WriteStressHistories && principalStressHistories is not null)
            {
                new PrincipalStressHistoryTextFileWriter().Write(Path.Combine(outputDirectory, "PrincipalStressHistories" + extension), principalStressHistories, separator);
            }
            if (options.WriteStressRanges && stressRangeEntries is not null)
            {
                // The using declaration flushes and closes the file when Write returns, and an
                // existing StressRanges file is overwritten.
                using var writer = new StreamWriter(Path.Combine(outputDirectory, "StressRanges" + extension));
                writer.WriteLine(string.Join(separator, "Element", "CheckPoint", "Check", "Side", "ResultPoint", "PrincipalStress", "Range", "Cycles"));
                foreach (var ((_, checkPointId), entry) in stressRangeEntries.OrderBy(e => e.Value.ElementNumber).ThenBy(e => e.Key.checkPointId))
                {
                    foreach (var ranges in entry.StressRanges)
                    {
                        // A result point with no cycles adds no line, and an entry with no result
                        // points adds none at all.
                        foreach (var (range, cycles) in ranges.Cycles)
                        {
                            // Range and cycles use the invariant culture, so their decimal mark is
                            // a point whatever the machine's culture; the other fields use their
                            // default ToString.
                            writer.WriteLine(string.Join(separator, entry.ElementNumber, checkPointId, entry.ElementCheck, entry.Side, ranges.ResultPointNumber,
                                ranges.PrincipalStressComponent, range.ToString(CultureInfo.InvariantCulture), cycles.ToString(CultureInfo.InvariantCulture)));
                        }
                    }
                }
            }
        }
    }
}
