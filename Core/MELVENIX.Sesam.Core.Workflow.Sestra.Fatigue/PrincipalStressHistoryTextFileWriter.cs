/*
 * Writes principal stress histories to a UTF-8 text file at outputPath, replacing any existing
 * file. Each (element, check point) entry becomes one block: a comment line with the element,
 * check point and distinct result point count, a column header, then one row per time instant.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// Simple writer for principal stress histories.
/// </summary>
public sealed class PrincipalStressHistoryTextFileWriter : IPrincipalStressHistoryWriter
{
    public void Write(
        string outputPath,
        IReadOnlyDictionary<(int elementNumber, int checkPointId), (IReadOnlyList<double> timeInstants, IReadOnlyList<ResultPointStressHistory> stressHistoriesByResultPoint)> histories,
        char separator)
    {
        using var writer = new StreamWriter(outputPath, append: false, Encoding.UTF8);
        foreach (var ((elementNumber, checkPointId), (timeInstants, stressHistories)) in histories)
        {
            // An entry with no time instants writes nothing at all, not even its header lines.
            if (timeInstants.Count == 0)
                continue;

            // Columns are ordered by result point, then by component, for example RP1 components
            // 0,1,2 and then RP2.
            var sorted = stressHistories
                .OrderBy(h => h.ResultPointNumber)
                .ThenBy(h => h.PrincipalStressComponent)
                .ToList();

            var resultPointCount = sorted.Select(h => h.ResultPointNumber).Distinct().Count();

            writer.WriteLine($"# Element: {elementNumber}  CheckPoint: {checkPointId}  ResultPoints: {resultPointCount}");

            var header = new StringBuilder("# TimeInstant");
            foreach (var history in sorted)
            {
                header.Append(separator);
                // Adding one to the component labels a zero-based component 1 of result point 3 as
                // RP3_Sig2.
                header.Append(CultureInfo.InvariantCulture, $"RP{history.ResultPointNumber}_Sig{history.PrincipalStressComponent + 1}");
            }

            writer.WriteLine(header.ToString());

            for (var i = 0; i < timeInstants.Count; i++)
            {
                var line = new StringBuilder();
                line.Append(timeInstants[i].ToString("F6", CultureInfo.InvariantCulture));
                foreach (var history in sorted)
                {
                    line.Append(separator);
                    // Indexing by i means each history needs at least as many values as there are
                    // time instants, or the index is out of range. Invariant culture with F6
                    // writes a '.' decimal point and six decimals whatever the machine locale.
                    line.Append(history.PrincipalStresses[i].ToString("F6", CultureInfo.InvariantCulture));
                }

                writer.WriteLine(line.ToString());
            }
        }
    }
}
