/*
 * Turns ULS rule-check results into header and row cells for a LIS text table and for CSV files,
 * with one column per criterion and per sub-criterion. Call the two Append methods first.
 * AppendCriteriaDefinitions fills the definition and column-index maps, and AppendAcronyms assigns
 * the Uf labels; every header, width and row method reads these maps. Each row has five fixed
 * leading cells and then the criterion columns. Sub-criteria are keyed by the composite id that
 * GetSubCriteriaId builds, both when they are registered and when results are looked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

public class UlsResultFormatter
{
    public UlsResultFormatter(string connectionType, string formatCsv = "0.000000E+00", string formatLis = " 0.0000E+00;-0.0000E+00")
    {
        FormatCsv = formatCsv;
        FormatLis = formatLis;
        // Capitalises the first letter and lower-cases the rest using the invariant culture, so
        // "STIFFENER" shows as "Stiffener". A null or empty value gives an empty prefix in the
        // headers.
        connectionTypeDisplay = string.IsNullOrEmpty(connectionType) ? string.Empty : connectionType[..1].ToUpper(System.Globalization.CultureInfo.InvariantCulture) + connectionType[1..].ToLower(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Number of fixed leading cells in CreateCsvRow2 and CreateLisRow: result case, time, name,
    /// UfMax and UfMax criterion. A criterion with column index 0 therefore lands in cell 5.
    /// </summary>
    private const int ColumnOffset = 5;
    private readonly System.IFormatProvider csvCulture = System.Globalization.CultureInfo.InvariantCulture;
    /// <summary>
    /// Holds definitions keyed by plain or composite id. Its enumeration order drives the criterion
    /// header cells and the LIS legend.
    /// </summary>
    private readonly Dictionary<string, ICriterionDefinition> criteriaByCriteriaId = new(StringComparer.Ordinal);
    /// <summary>
    /// Zero-based criterion column per id, assigned by AppendCriteriaDefinitions; the first
    /// registration of an id keeps its column.
    /// </summary>
    private readonly Dictionary<string, int> columnByCriteriaId = new(StringComparer.Ordinal);
    private readonly Dictionary<string, string> acronymsByCriteriaId = new(StringComparer.Ordinal);
    private readonly string connectionTypeDisplay;

    public string FormatCsv { get; }
    public string FormatLis { get; }
    public IDictionary<string, string> AcronymsByCriteriaId => acronymsByCriteriaId;
    public IDictionary<string, ICriterionDefinition> CriteriaByCriteriaId => criteriaByCriteriaId;

    public IFormatProvider Culture => csvCulture;

    /// <summary>
    /// Scans only the sub-criterion results of each criterion and keeps the largest usage factor,
    /// returning its composite id in maxCriticalId. The comparison is strict, so the first of equal
    /// maxima wins. If no factor exceeds 0, it returns 0 and an empty id.
    /// </summary>
    public static double GetMaxUsageFactor(RuleCheckResult result, out string maxCriticalId)
    {
        maxCriticalId = string.Empty;
        double maxUf = 0;
        foreach (var criterionResult in result.CriteriaResults)
        {
            foreach (var relevantCriterionResult in criterionResult.RelevantCriterionResults)
            {
                if (relevantCriterionResult.Utilization.UsageFactor > maxUf)
                {
                    maxUf = relevantCriterionResult.Utilization.UsageFactor;
                    maxCriticalId = GetSubCriteriaId(criterionResult.CriterionId, relevantCriterionResult.CriterionId);
                }
            }
        }

        return maxUf;
    }

    public static string ReplaceSpecialCharactersByUnderscore(string theString)
    {
        // Might be inefficient for long strings, but adequate.
        char[] charsToReplace = [',', ' ', '(', ')'];
        // Replacing ", " first turns it into one underscore instead of two. For example, "L
        // 200(x), top" becomes "L 200(x)_top", and then "L_200_x__top" after the single-character
        // pass.
        string replacement = theString.Replace(", ", "_");
        return charsToReplace.Aggregate(replacement, (current, c) => current.Replace(c, '_'));
    }

    public IEnumerable<string> CreateCsvRow1(string capacityModelName, string stiffenerName, UlsRuleCheckResultWithTimeStamp result)
        => new List<string>
        {
            capacityModelName,
            stiffenerName,
            result.Result.MaxUsageFactor.ToString(FormatCsv, csvCulture),
            result.Result.MaxUfCriterionResult.Reference,
            result.ResultCaseId.ToString(System.Globalization.CultureInfo.InvariantCulture),
            result.Time.ToString("F4", csvCulture)
        };

    public IEnumerable<string> CreateCsvHeader1()
        => new List<string>
        {
            "Panel name",
            "Stiffener name",
            "UfMax",
            "UfMax Criterion",
            "Result case id",
            "Time"
        };

    public IEnumerable<string> CreateCsvHeader2()
    {
        // These header cells line up with CreateCsvRow2 only while criteriaByCriteriaId enumerates
        // in the order in which column indices were assigned.
        List<string> ret =
        [
            "Result case id",
            "Time",
            connectionTypeDisplay + " name",
            "UfMax",
            "UfMax criterion",
            ..criteriaByCriteriaId.Values.Select(t => t.Reference)
        ];
        return ret;
    }

    public IEnumerable<string> CreateCsvHeader3()
    {
        var csvHeader2 = CreateCsvHeader2();
        List<string> ret = ["Panel name"];
        ret.AddRange(csvHeader2);
        return ret;
    }

    public IEnumerable<string> CreateCsvRow2(int resultCase, double timeInstant, string stiffenerName, RuleCheckResult result, double maxVal, string maxCriticalId)
    {
        // A non-empty maxCriticalId must have been registered by AppendCriteriaDefinitions, or the
        // indexer throws KeyNotFoundException.
        var maxCritReference = maxCriticalId == string.Empty ? string.Empty : criteriaByCriteriaId[maxCriticalId].Reference;
        var ret = new List<string>
        {
            resultCase.ToString(System.Globalization.CultureInfo.InvariantCulture),
            timeInstant.ToString("F4", csvCulture),
            stiffenerName,
            string.Empty, // UfMax
            string.Empty  // UfMax criterion
        };

        // Pre-fills every criterion column so that criteria absent from this result stay as empty
        // cells and every row has the same length.
        for (var i = 0; i < columnByCriteriaId.Count; i++)
        {
            ret.Add(string.Empty);
        }

        foreach (var relevantCriterionResult in result.CriteriaResults)
        {
            // A top-level result fills its own column, and its sub-results are looked up by
            // composite id. Ids without a registered column are skipped.
            if (columnByCriteriaId.TryGetValue(relevantCriterionResult.CriterionId, out var columnIndex))
                ret[columnIndex + ColumnOffset] =
                    relevantCriterionResult.Utilization.UsageFactor.ToString(FormatCsv, csvCulture);

            foreach (var criterionResult in relevantCriterionResult.RelevantCriterionResults)
            {
                if (columnByCriteriaId.TryGetValue(GetSubCriteriaId(relevantCriterionResult.CriterionId, criterionResult.CriterionId), out columnIndex))
                    ret[columnIndex + ColumnOffset] = criterionResult.Utilization.UsageFactor.ToString(FormatCsv, csvCulture);
            }
        }

        // UfMax and its criterion are written into cells 3 and 4 after the loop. With FormatCsv, a
        // maximum of 0.5 is written as 5.000000E-01.
        ret[3] = maxVal.ToString(FormatCsv, csvCulture);
        ret[4] = maxCritReference;

        return ret;
    }

    public IEnumerable<string> CreateCsvRow3(string capacityModelName, int resultCase, double timeInstant, string stiffenerName, RuleCheckResult result, double maxVal, string maxCriticalId)
    {
        var csvRow2 = CreateCsvRow2(resultCase, timeInstant, stiffenerName, result, maxVal, maxCriticalId);
        List<string> ret = [capacityModelName];
        ret.AddRange(csvRow2);
        return ret;
    }

    public IEnumerable<int> CreateLisWidthVector(IEnumerable<string> stiffenerNames)
    {
        static int GetColumnWidth(IEnumerable<string> values)
        {
            const int minWidth = 15;
            var maxWidth = minWidth;
            foreach (var value in values)
            {
                maxWidth = Math.Max(maxWidth, value.Length);
            }
            return maxWidth;
        }

        // Fixed widths for result case, time, name, UfMax and criterion, then 11 per acronym. The
        // name width is the longest name but never below 15. For example, names of up to 20
        // characters with two acronyms give 8, 11, 20, 11, 10, 11, 11.
        List<int> ret = [8, 11, GetColumnWidth(stiffenerNames), 11, 10];

        for (var i = 0; i < acronymsByCriteriaId.Count; i++)
        {
            ret.Add(11);
        }
        return ret;
    }

    public IEnumerable<IEnumerable<string>> CreateLisHeader()
    {
        // FormatLis writes positive values with a leading blank and negatives with "-", so 0.5
        // becomes " 5.0000E-01". The numeric header cells also start with a blank.
        List<string> header1 =
        [
            "Result",
            "Time",
            connectionTypeDisplay,
            " UfMax",
            "UfMax"
        ];

        foreach (var kvp in CriteriaByCriteriaId)
        {
            // Throws KeyNotFoundException for a criterion that AppendAcronyms has not labelled.
            header1.Add(" " + AcronymsByCriteriaId[kvp.Key]);
        }

        List<string> header2 =
        [
            "case id",
            "[sec]",
            "name",
            string.Empty,
            "criterion"
        ];

        for (var i = 4; i < header1.Count; i++)
        {
            header2.Add(string.Empty);
        }

        return [header1, header2];
    }

    public IEnumerable<string> CreateLisRow(int resultCase, double timeInstant, string stiffenerName, RuleCheckResult result, double maxVal, string maxCriticalId = "")
    {
        // The criterion cell shows the Uf acronym rather than the reference used in the CSV; the
        // default empty id leaves it blank.
        var maxCritAcronym = maxCriticalId == string.Empty ? string.Empty : AcronymsByCriteriaId[maxCriticalId];
        var ret = new List<string>
        {
            resultCase.ToString(System.Globalization.CultureInfo.InvariantCulture),
            timeInstant.ToString("F4", csvCulture),
            stiffenerName,
            string.Empty, // UfMax
            string.Empty  // UfMax criterion
        };

        for(var i = 0; i < columnByCriteriaId.Count; i++)
            ret.Add(string.Empty);

        foreach (var relevantCriterionResult in result.CriteriaResults)
        {
            if (columnByCriteriaId.TryGetValue(relevantCriterionResult.CriterionId, out var columnIndex))
                ret[columnIndex + ColumnOffset] =
                    relevantCriterionResult.Utilization.UsageFactor.ToString(FormatLis, csvCulture);

            foreach (var criterionResult in relevantCriterionResult.RelevantCriterionResults)
            {
                if (columnByCriteriaId.TryGetValue(GetSubCriteriaId(relevantCriterionResult.CriterionId, criterionResult.CriterionId), out columnIndex))
                    ret[columnIndex + ColumnOffset] = criterionResult.Utilization.UsageFactor.ToString(FormatLis, csvCulture);
            }
        }

        ret[3] = maxVal.ToString(FormatLis, csvCulture);
        ret[4] = maxCritAcronym;

        return ret;
    }

    public void AppendCriteriaDefinitions(IEnumerable<ICriterionDefinition> definitions)
    {
        // New columns continue after the existing ones, so repeated calls append. For example,
        // criterion A with sub-criteria x and y, then B, give A:0, "A,x":1, "A,y":2, B:3. A
        // repeated id replaces its definition but keeps its first column.
        var uf = columnByCriteriaId.Count;

        foreach (var definition in definitions)
        {
            criteriaByCriteriaId[definition.Id] = definition;
            if (columnByCriteriaId.TryAdd(definition.Id, uf))
            {
                uf++;
            }

            foreach (var subDefinition in definition.UsedCriteria)
            {
                var subId = GetSubCriteriaId(definition.Id, subDefinition.Id);
                criteriaByCriteriaId[subId] = subDefinition;
                if (columnByCriteriaId.TryAdd(subId, uf))
                {
                    uf++;
                }
            }
        }
    }

    public void AppendAcronyms(IEnumerable<ICriterionDefinition> definitions)
    {
        // Labels continue from the current count and increase for every id visited, repeats
        // included. The same input A(x, y), B yields Uf1, Uf2, Uf3, Uf4.
        var count = acronymsByCriteriaId.Count + 1;
        foreach (var definition in definitions)
        {
            acronymsByCriteriaId[definition.Id] = $"Uf{count++}";
            foreach (var subDefinition in definition.UsedCriteria)
            {
                var subId = GetSubCriteriaId(definition.Id, subDefinition.Id);
                acronymsByCriteriaId[subId] = $"Uf{count++}";
            }
        }
    }

    /// <summary>
    /// Joins the ids with a comma, so "A" and "x" give "A,x". If either is null or empty, the key
    /// is the empty string.
    /// </summary>
    private static string GetSubCriteriaId(string criteriaId, string subCriteriaId)
    {
        if (string.IsNullOrEmpty(criteriaId) || string.IsNullOrEmpty(subCriteriaId))
        {
            return string.Empty;
        }

        return criteriaId + "," + subCriteriaId;
    }
}
