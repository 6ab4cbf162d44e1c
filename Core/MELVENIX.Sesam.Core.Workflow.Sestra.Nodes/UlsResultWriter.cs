/*
 * Writes the ULS code-check results for one capacity model to a LIS text report and a CSV file.
 * Unless only usage factors are wanted, it also writes JSON files with criterion results and
 * variable definitions. The constructor opens the files, writes the LIS banner and prepares an
 * UlsResultFormatter and the table widths. Callers then use WriteTableHeader, WriteResult for each
 * result case, WriteTableFooter, and finally Dispose. Every write takes writeLock, so results may
 * arrive from several threads. While rows are written, it keeps the largest usage factor seen and
 * notes on unchecked connections, and the footer prints both.
 */
using System;
using System.IO;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using GALDALOR.Sesam.Commons.IO;
using Google.Protobuf.Collections;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

public class UlsResultWriter : IDisposable
{
    public UlsResultWriter(UlsSgcmChecker codeChecker, ResultOutputConfiguration outputConfiguration, string capacityModelOutputPrefix)
    {
        var criterionResultsName = default(string);
        var lisName = capacityModelOutputPrefix + ".LIS";
        var csvName = capacityModelOutputPrefix + ".csv";

        // With UsageFactorsOnly, neither JSON file is created and criterionResultsWriter stays
        // null.
        if (!outputConfiguration.UsageFactorsOnly)
        {
            criterionResultsName = capacityModelOutputPrefix + "_CriteriaResults.json";
            WriteVariableDefinitions(codeChecker, capacityModelOutputPrefix);
        }
        lisFileWriter = new StreamWriter(lisName);
        csvWriter = new CsvWriter(csvName, null);
        if (!string.IsNullOrEmpty(criterionResultsName))
        {
            criterionResultsWriter = new StreamWriter(criterionResultsName);
        }
        WriteLisFileHeader(lisFileWriter);

        connectionType = UlsCapacityModelHelper.GetEntSGCMnReinforcementStringRepresentation(codeChecker.CapacityModel.Type);
        writeLock = new object() ;
        lisFileSummaryInfo = new List<string>();

        resultOutputConfiguration = outputConfiguration;
        // Maps each connection id to its stiffener name with separators replaced by underscores. A
        // connection missing from StiffenersAndPlatesOnConnectionId makes the indexer throw.
        foreach (var entConnection in codeChecker.CapacityModel.Connections)
        {
            stiffenerNameByConnectionId[entConnection.Id] =
                UlsResultFormatter.ReplaceSpecialCharactersByUnderscore(
                codeChecker.StiffenersAndPlatesOnConnectionId[entConnection.Id].Stiffener.Name);
        }

        formatter = new UlsResultFormatter(connectionType);
        // Definitions are registered before acronyms, and the width vector is built after both,
        // since it has one column per acronym.
        formatter.AppendCriteriaDefinitions(codeChecker.RuleCriteria);
        formatter.AppendAcronyms(codeChecker.RuleCriteria);
        lisTableWriter = new LisTableWriter(formatter.CreateLisWidthVector(stiffenerNameByConnectionId.Values), lisFileWriter);

        // Opens the JSON array that WriteTableRowsForPanel fills and WriteTableFooter closes.
        criterionResultsWriter?.WriteLine("[");
    }

    public void WriteTableHeader(string panelName, string capacityModelType)
    {
        lock (writeLock)
        {
            lisFileWriter.WriteLine();
            lisFileWriter.WriteLine("Buckling code check results:");
            lisFileWriter.WriteLine("  Model name: " + panelName);
            lisFileWriter.WriteLine("  Model type: " + capacityModelType);
            lisFileWriter.WriteLine();

            lisTableWriter.BeginTable();

            lisFileWriter.WriteLine("Abbreviations:");
            lisFileWriter.WriteLine("  CMax: acronym for criteria for which max usage factor was found");
            lisFileWriter.WriteLine("  UfMax: usage factor associated with the CMax check");
            lisFileWriter.WriteLine("Criteria acronyms:");
            // Writes one legend line per criterion: the acronym, then the description and
            // reference when present, or the id when both are null. A description "Plate buckling"
            // with no reference gives "  Uf1 := Plate buckling. ".
            foreach (var (key, definition) in formatter.CriteriaByCriteriaId)
            {
                var shortName = formatter.AcronymsByCriteriaId[key];
                var description = $"  {shortName} := ";
                if (definition.Description != null)
                    description += definition.Description + ". ";
                if (definition.Reference != null)
                    description += definition.Reference + ". ";
                if (definition is { Reference: null, Description: null })
                    description += definition.Id + ".";
                lisFileWriter.WriteLine(description);
            }
            lisFileWriter.WriteLine();

            foreach (var header in formatter.CreateLisHeader())
            {
                lisTableWriter.WriteRow(header.ToArray());
            }

            // The CSV header has no panel name cell, matching the CreateCsvRow2 rows written for
            // each result.
            csvWriter?.WriteHeader(formatter.CreateCsvHeader2());

            lisTableWriter.WriteSeparator();
        }
    }

    /// <summary>
    /// Writes one code check result: its rows in the LIS table and the CSV file (those at or above
    /// the usage factor threshold), and the result in the criteria JSON file when all results are wanted.
    /// </summary>
    public void WriteResult(UlsCodeCheckResult result)
    {
        WriteTableRowsForPanel(result, resultOutputConfiguration.ResultOutputUfThreshold, resultOutputConfiguration.UsageFactorsOnly);
    }

    /// <summary>
    /// Closes the table with the maximum usage factor over all result cases and the notes on
    /// connections that were not checked, and closes the criteria JSON array.
    /// </summary>
    public void WriteTableFooter()
    {
        lock (writeLock)
        {
            lisTableWriter.EndTable();
            lisFileWriter.WriteLine();
            // maxStiffenerId stays -1, and this line is skipped, unless some checked connection
            // had a usage factor above 0. Invariant F3 prints 0.98765 as 0.988.
            if (maxStiffenerId >= 0)
            {
                lisFileWriter.WriteLine(FormattableString.Invariant(
                    $"Maximum usage factor {maxUfAllResultCases:F3} ({maxCriterionIdAllResultCases}) for {connectionType} {stiffenerNameByConnectionId[maxStiffenerId]}, result case {maxResultCase}, time instant {maxResultTimeInstant}"));
            }

            foreach (var info in lisFileSummaryInfo)
            {
                lisFileWriter.WriteLine(info);
            }

            criterionResultsWriter?.WriteLine("]");
        }
    }

    public void Dispose()
    {
        lock (writeLock)
        {
            // The null checks cover criterionResultsWriter, which is not opened when only usage
            // factors are written.
            lisFileWriter?.Dispose();
            csvWriter?.Dispose();
            criterionResultsWriter?.Dispose();
        }
    }

    private readonly LisTableWriter lisTableWriter;
    private readonly StreamWriter lisFileWriter;
    private readonly StreamWriter criterionResultsWriter;
    private readonly string connectionType;
    private readonly CsvWriter csvWriter;
    private readonly object writeLock;
    private readonly List<string> lisFileSummaryInfo;
    private readonly ResultOutputConfiguration resultOutputConfiguration;
    private readonly UlsResultFormatter formatter;
    private readonly Dictionary<int, string> stiffenerNameByConnectionId = new ();

    private string maxCriterionIdAllResultCases = string.Empty;
    private double maxUfAllResultCases;
    /// <summary>
    /// -1 means that no maximum has been recorded yet.
    /// </summary>
    private int maxStiffenerId = -1;
    private int maxResultCase;
    private UlsCodeCheckResult maxUfResult;
    /// <summary>
    /// Counts the results written to the JSON array, so that commas go only between elements.
    /// </summary>
    private int jsonResultCount;
    private double maxResultTimeInstant;

    private void WriteVariableDefinitions(UlsSgcmChecker codeChecker, string capacityModelOutputPrefix)
    {
        var jsonVariableWriterName = capacityModelOutputPrefix + "_VariableDefinitions.json";

        // Groups (criterion, variable) pairs by criterion and writes, as indented JSON, one object
        // per criterion with its id, description, reference, and the names and descriptions of its
        // variables.
        var json = JsonConvert.SerializeObject(codeChecker.GetCriteriaAndVariables()
                .GroupBy(cv => cv.Criteria, cv => cv.VariableDefinition).ToList().Select(cg => new
                {
                    cg.Key.Id,
                    cg.Key.Description,
                    cg.Key.Reference,
                    VariableNames = cg.Select(vd => new { vd.VariableName, vd.Description}).ToArray()
                }).ToArray(),
            Formatting.Indented);

        using StreamWriter writer = new (jsonVariableWriterName);
        writer.WriteLine(json);
    }

    private void WriteLisFileHeader(StreamWriter writer)
    {
        var branding = "Sesam Core";
        writer.WriteLine($"{branding} execution started {DateTime.Now:s}");
        writer.WriteLine(branding + " Version: " +
                         GetType().Assembly.GetLongVersionString() + ". Copyright MELVENIX AS");
        writer.WriteLine("===========================================================================");
    }

    private void WriteTableRowsForPanel(UlsCodeCheckResult result, double threshold, bool usageFactorsOnly)
    {
        // A result with null Results writes nothing, not even its JSON entry.
        if (result.Results == null)
        {
            return;
        }

        lock (writeLock)
        {
            // Zip pairs each criteria result with the connection id at the same position and stops
            // at the end of the shorter sequence.
            foreach (var (criteriaResult, stiffenerId) in result.Results.Zip(result.ConnectionIds))
            {
                if (criteriaResult.Checked)
                {
                    var maxUf = UlsResultFormatter.GetMaxUsageFactor(criteriaResult, out var criticalId);

                    // Rows below the threshold are left out of the LIS and CSV tables but still
                    // compete for the overall maximum below.
                    if (maxUf >= threshold)
                    {
                        var stiffenerName = stiffenerNameByConnectionId[stiffenerId];
                        var lisRow = formatter.CreateLisRow(result.ResultCase, result.TimeInstant, stiffenerName, criteriaResult,
                            maxUf, criticalId);

                        var csvRow = formatter.CreateCsvRow2(result.ResultCase, result.TimeInstant, stiffenerName, criteriaResult, maxUf, criticalId);

                        lisTableWriter.WriteRow([.. lisRow]);
                        csvWriter?.WriteRowOfStrings(csvRow);
                    }

                    // The strict comparison keeps the first of equal maxima across result cases.
                    if (maxUf > maxUfAllResultCases)
                    {
                        maxUfResult = result;
                        maxUfAllResultCases = maxUf;
                        maxResultCase = result.ResultCase;
                        maxCriterionIdAllResultCases = criticalId;
                        maxStiffenerId = stiffenerId;
                        maxResultTimeInstant = result.TimeInstant;
                    }
                }
                else
                {
                    // An unchecked connection with no known name is reported as "None" instead of
                    // making the lookup throw.
                    if (!stiffenerNameByConnectionId.TryGetValue(stiffenerId, out var stiffenerName))
                    {
                        stiffenerName = "None";
                    }
                    lisFileSummaryInfo.Add($"For result case {result.ResultCase}, time instant {result.TimeInstant.ToString(formatter.Culture)}, " +
                                           $"{connectionType} {stiffenerName} was not checked.");
                }
            }

            // The whole UlsCodeCheckResult, unchecked connections included, becomes one JSON array
            // element, preceded by a comma after the first one.
            if (!usageFactorsOnly)
            {
                if (jsonResultCount > 0)
                {
                    criterionResultsWriter?.WriteLine(",");
                }

                var criterionJson = JsonConvert.SerializeObject(result, Formatting.Indented);
                criterionResultsWriter?.WriteLine(criterionJson);
                jsonResultCount++;
            }
        }
    }

}
