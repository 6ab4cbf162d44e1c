/*
 * Formats fatigue screening damage per element check point as fixed-width Sestra listing tables
 * written through a LisTableWriter. The main path reduces each check point evaluation to a
 * CheckPointDamageForLis that holds the worst damage and its result point for each z side and
 * principal stress component. It then writes the same rows twice: first the 100 largest by
 * MaxDamage, then all rows ordered by check point id. Column widths, header cells and data cells
 * are all built from the same side and principal-stress flags, so they must change together. The
 * methods marked Obsolete work from per-component damage lists or read DamageResults by fixed
 * position, and they group results by run name.
 */
using System.Globalization;

using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.CLI.Commands.Fatigue;

/// <summary>
/// Writes fatigue analysis check point results to the Sestra *.lis file format.
/// </summary>
public static class FatigueAnalysisRunWriter
{
    /// <summary>
    /// General format with five significant digits, always paired with invariant culture:
    /// 0.000123456 prints as 0.00012346 and 1.2345678E-07 prints as 1.2346E-07.
    /// </summary>
    private const string DamageFormat = "G5";

    /// <summary>
    /// Writes one element check block in this order: the check and side banner, the run line, the
    /// worst-100 table, the full table, then the count of rows. Run name, time series length and
    /// screening method come from the first result only, so the other results are taken to share
    /// them. With no results, both tables are still written with headers but no rows, the run name
    /// is empty and the length prints as 0.00.
    /// </summary>
    public static void SaveScreeningResultsToLisFile(
        StreamWriter writer,
        IEnumerable<FatigueCheckPointResult> results,
        SesamFatigueCheckPointSide side,
        SesamFatigueElementCheck check)
    {
        writer.WriteLine($"**** Element check: '{check.ToString()}', side: '{side.ToString()}'.");
        writer.WriteLine("**** Element results point are defined in the Sesam Core user manual.");
        writer.WriteLine();

        // Materialises the sequence once because it is read by three FirstOrDefault calls and by
        // GetCheckPointDamages; a list passed in is used as is.
        var resultList = results as IList<FatigueCheckPointResult> ?? results.ToList();

        // When the list is empty the enum default is used, so a strategy and a column layout can
        // still be built.
        var screeningMethod = resultList.FirstOrDefault()?.ElementScreeningMethod ?? default;
        var strategy        = ElementScreeningMethodStrategyFactory.Create(screeningMethod);
        // The strategy decides whether each side gets one damage column pair (max principal) or
        // two (1st and 2nd principal).
        bool isTwoPrincipal = strategy.HasSecondPrincipalStress;
        bool isBothSides    = side == SesamFatigueCheckPointSide.Both;
        var tableWriter     = CreateTableWriter(writer, isTwoPrincipal, isBothSides);

        string runName              = resultList.FirstOrDefault()?.RunName ?? string.Empty;
        double timeSeriesLength     = resultList.FirstOrDefault()?.TimeSeriesLength ?? 0;
        // Holds one entry per evaluation that has damage results, not one per check point; the
        // total printed at the end is this list's length.
        var    checkPointDamages    = GetCheckPointDamages(resultList, side);

        // Two decimals in invariant culture, so a length of 3600 prints as 3600.00.
        writer.WriteLine($"**** Run {runName}, TimeSeriesLength {timeSeriesLength.ToString("F2", CultureInfo.InvariantCulture)} s");
        writer.WriteLine();
        writer.WriteLine($"**** Summary worst 100 screening element check point results");
        WriteTableHeader(writer, tableWriter, strategy, isBothSides);

        // Only used when a single side is written: PositiveZ shows the +z fields, and any other
        // single-side value shows the -z fields.
        bool isPositiveZSide = side == SesamFatigueCheckPointSide.PositiveZ;
        // OrderByDescending is stable, so entries with equal MaxDamage keep the order
        // GetCheckPointDamages produced; with fewer than 100 entries, all of them are written.
        var top100 = checkPointDamages
            .OrderByDescending(d => d.MaxDamage)
            .Take(100)
            .ToList();
        WriteDamageRows(top100, tableWriter, isTwoPrincipal, isBothSides, isPositiveZSide);

        tableWriter.WriteSeparator();
        writer.WriteLine();

        writer.WriteLine($"**** Damage Results for all screening element check points");
        WriteTableHeader(writer, tableWriter, strategy, isBothSides);

        // The sort is stable, so several evaluations of one check point stay together in input
        // order.
        var allOrderedByCheckPoint = checkPointDamages.OrderBy(d => d.CheckPointId).ToList();
        WriteDamageRows(allOrderedByCheckPoint, tableWriter, isTwoPrincipal, isBothSides, isPositiveZSide);

        tableWriter.WriteSeparator();
        writer.WriteLine();
        writer.WriteLine($"**** Total screening check points: {checkPointDamages.Count}");
        writer.WriteLine();
    }

    /// <summary>
    /// Widths are 9 for the check point id and 7 for the element, then a 15-wide damage column and
    /// a 7-wide result point column per side and principal component, then 25 for the S-N curve.
    /// Both sides with two principals give 2 + 2*2*2 + 1 = 11 columns; one side with max principal
    /// gives 5. WriteTableHeader and WriteDamageRows must produce the same count and order.
    /// </summary>
    private static LisTableWriter CreateTableWriter(StreamWriter writer, bool isTwoPrincipal, bool isBothSides)
    {
        var columnWidths = new List<int> { 9, 7 };
        int sides       = isBothSides ? 2 : 1;
        int principals  = isTwoPrincipal ? 2 : 1;
        for (int s = 0; s < sides; s++)
            for (int p = 0; p < principals; p++)
            {
                columnWidths.Add(15);
                columnWidths.Add(7);
            }
        columnWidths.Add(25);
        return new LisTableWriter(columnWidths.ToArray(), writer);
    }

    /// <summary>
    /// Writes a separator, a banner naming the damage columns, three label rows and a closing
    /// separator. Label columns follow the same side-outer, principal-inner loop as
    /// CreateTableWriter, giving -z p1, -z p2, +z p1, +z p2 for both sides with two principals.
    /// </summary>
    private static void WriteTableHeader(
        StreamWriter writer,
        LisTableWriter tableWriter,
        IElementScreeningMethodStrategy strategy,
        bool isBothSides)
    {
        tableWriter.WriteSeparator();
        if (isBothSides)
        {
            writer.WriteLine(strategy.HasSecondPrincipalStress
                ? "**** -z side: 1st & 2nd principal stress damage    +z side: 1st & 2nd principal stress damage"
                : "**** -z side: max principal stress damage    +z side: max principal stress damage");
        }
        else
        {
            // For a single side, the banner text comes from the strategy rather than from fixed
            // strings.
            writer.WriteLine($"**** {strategy.PrimaryDamageHeaderText}");
        }

        string emptyLabel = string.Empty;
        var row1 = new List<string> { "Element",  emptyLabel };
        var row2 = new List<string> { "check",    emptyLabel };
        var row3 = new List<string> { "point",    "Element"  };

        int sides       = isBothSides ? 2 : 1;
        string[] zLabels = isBothSides ? ["-z", "+z"] : [""];

        for (int s = 0; s < sides; s++)
        {
            int principals = strategy.HasSecondPrincipalStress ? 2 : 1;
            for (int p = 0; p < principals; p++)
            {
                string principalLabel = strategy.HasSecondPrincipalStress ? $"p{p + 1}" : "max-p";
                string zLabel         = isBothSides ? zLabels[s] : "";
                string fullLabel      = isBothSides ? $"Damage {principalLabel} {zLabel}" : $"Damage {principalLabel}";
                // Labels are cut to fit the 15-wide damage column; the longest one built here,
                // "Damage max-p +z", is exactly 15 characters, so current labels pass unchanged.
                string shortLabel     = fullLabel.Length > 15 ? fullLabel.Substring(0, 15) : fullLabel;
                row1.Add(emptyLabel);
                row1.Add("Element");
                row2.Add(shortLabel);
                row2.Add("result");
                row3.Add(emptyLabel);
                row3.Add("point");
            }
        }

        // The S-N curve column is labelled only on the bottom row, which keeps each row at the
        // column count set by CreateTableWriter.
        row1.Add(emptyLabel);
        row2.Add(emptyLabel);
        row3.Add("S-N curve");

        tableWriter.WriteRow(row1.ToArray());
        tableWriter.WriteRow(row2.ToArray());
        tableWriter.WriteRow(row3.ToArray());
        tableWriter.WriteSeparator();
    }

    /// <summary>
    /// Writes one row per entry in the column order set by CreateTableWriter. The first damage pair
    /// is -z when both sides are shown or the side is not PositiveZ, and +z otherwise. The +z pairs
    /// are appended only for both sides, after the -z second-principal pair when there is one. The
    /// S-N curve cell joins institution and name with a hyphen.
    /// </summary>
    private static void WriteDamageRows(
        List<CheckPointDamageForLis> damages,
        LisTableWriter tableWriter,
        bool isTwoPrincipal,
        bool isBothSides,
        bool isPositiveZSide = false)
    {
        foreach (var d in damages)
        {
            double damage1   = isBothSides || !isPositiveZSide ? d.DamageNegativeZ1stPrincipal   : d.DamagePositiveZ1stPrincipal;
            int    result1   = isBothSides || !isPositiveZSide ? d.ResultPointNegativeZ1stPrincipal : d.ResultPointPositiveZ1stPrincipal;

            var row = new List<string>
            {
                $"{d.CheckPointId}",
                $"{d.EntityId}",
                damage1.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                $"{result1}"
            };
            if (isTwoPrincipal)
            {
                double damage2 = isBothSides || !isPositiveZSide ? d.DamageNegativeZ2ndPrincipal   : d.DamagePositiveZ2ndPrincipal;
                int    result2 = isBothSides || !isPositiveZSide ? d.ResultPointNegativeZ2ndPrincipal : d.ResultPointPositiveZ2ndPrincipal;
                row.Add(damage2.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "");
                row.Add($"{result2}");
            }
            if (isBothSides)
            {
                row.Add(d.DamagePositiveZ1stPrincipal.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "");
                row.Add($"{d.ResultPointPositiveZ1stPrincipal}");
                if (isTwoPrincipal)
                {
                    row.Add(d.DamagePositiveZ2ndPrincipal.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "");
                    row.Add($"{d.ResultPointPositiveZ2ndPrincipal}");
                }
            }
            row.Add(d.SnCurveInstitution + "-" + d.SnCurveName);
            tableWriter.WriteRow(row.ToArray());
        }
    }

    /// <summary>
    /// Takes the 100 largest of each component list separately. Row i therefore pairs the i-th
    /// worst first-principal entry with the i-th worst second-principal entry, and these may belong
    /// to different check points.
    /// </summary>
    [Obsolete("Replaced by WriteDamageRows with CheckPointDamageForLis.")]
    private static void WriteWorstDamageSummary(
        List<DamageResultForLisFile> listOfMaxFstPrincipalStresses,
        List<DamageResultForLisFile> listOfMaxSndPrincipalStresses,
        LisTableWriter tableWriter,
        StreamWriter writer,
        bool isTwoPrincipal)
    {
        var fst = GetMaxDamageList(listOfMaxFstPrincipalStresses, writer);
        var snd = isTwoPrincipal ? GetMaxDamageList(listOfMaxSndPrincipalStresses, writer) : [];
        WriteDamage(fst, snd, tableWriter, isTwoPrincipal);
        tableWriter.WriteSeparator();
        writer.WriteLine();
    }

    /// <summary>
    /// Sorts each component list by check point id, then pairs the two lists by position in
    /// WriteDamage.
    /// </summary>
    [Obsolete("Replaced by WriteDamageRows with CheckPointDamageForLis.")]
    private static void WriteAllDamageResultsInCheckPointOrder(
        List<DamageResultForLisFile> fstPrincipalStresses,
        List<DamageResultForLisFile> sndPrincipalStresses,
        LisTableWriter tableWriter,
        bool isTwoPrincipal)
    {
        var fst = fstPrincipalStresses.OrderBy(d => d.CheckPointId).ToList();
        var snd = isTwoPrincipal ? sndPrincipalStresses.OrderBy(d => d.CheckPointId).ToList() : [];
        WriteDamage(fst, snd, tableWriter, isTwoPrincipal);
        tableWriter.WriteSeparator();
    }

    /// <summary>
    /// In two-principal mode each row has ten cells, five per component, and the loop stops at the
    /// end of the shorter list; otherwise each entry gets five cells.
    /// </summary>
    [Obsolete("Replaced by WriteDamageRows with CheckPointDamageForLis.")]
    private static void WriteDamage(
        List<DamageResultForLisFile> fstPrincipalStresses,
        List<DamageResultForLisFile> sndPrincipalStresses,
        LisTableWriter tableWriter,
        bool isTwoPrincipal)
    {
        if (isTwoPrincipal)
        {
            for (int i = 0; i < Math.Min(fstPrincipalStresses.Count, sndPrincipalStresses.Count); i++)
            {
                var f = fstPrincipalStresses[i];
                var s = sndPrincipalStresses[i];
                tableWriter.WriteRow(
                    $"{f.CheckPointId}",
                    $"{f.EntityId}",
                    f.Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    $"{f.ResultPointNumber}",
                    f.SnCurveInstitution + "-" + f.SnCurveName,
                    $"{s.CheckPointId}",
                    $"{s.EntityId}",
                    s.Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    $"{s.ResultPointNumber}",
                    s.SnCurveInstitution + "-" + s.SnCurveName);
            }
        }
        else
        {
            for (int i = 0; i < fstPrincipalStresses.Count; i++)
            {
                var f = fstPrincipalStresses[i];
                tableWriter.WriteRow(
                    $"{f.CheckPointId}",
                    $"{f.EntityId}",
                    f.Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    $"{f.ResultPointNumber}",
                    f.SnCurveInstitution + "-" + f.SnCurveName);
            }
        }
    }

    /// <summary>
    /// Sorts by damage, largest first, and keeps the first numberOfEntries (100 by default). When
    /// writeListOfStresses is set, the kept entries are also written as comma-separated lines
    /// before the table.
    /// </summary>
    [Obsolete("Replaced by GetCheckPointDamages.")]
    private static List<DamageResultForLisFile> GetMaxDamageList(List<DamageResultForLisFile> damageResults, StreamWriter writer, int numberOfEntries = 100, bool writeListOfStresses = false)
    {
        var listOfMaxPrincipalStresses = damageResults.OrderByDescending(d => d.Damage).Take(numberOfEntries).ToList();
        if (writeListOfStresses)
        {
            writer.WriteLine($"CheckPointId,EntityId,ResultPointNumber,Damage,NumberOfCycles");
            foreach (var item in listOfMaxPrincipalStresses)
            {
                writer.WriteLine($"{item.CheckPointId},{item.EntityId},{item.ResultPointNumber},{item.Damage},{item.NumberOfCycles}");
            }
        }

        return listOfMaxPrincipalStresses;
    }

    /// <summary>
    /// Appends at most one entry per evaluation to each list. The first list gets the result with
    /// the largest damage among the first-ranked components; when the strategy has a second
    /// principal stress, the second list gets the largest among the second-ranked ones. Runs or
    /// evaluations with null collections add nothing.
    /// </summary>
    [Obsolete("Use GetCheckPointDamages instead.")]
    internal static void GetDamageLists(FatigueCheckPointResult checkPointRun, List<DamageResultForLisFile> listOfFstPrincipalStresses, List<DamageResultForLisFile> listOfSndPrincipalStresses)
    {
        if (checkPointRun.ResultEvaluations != null)
        {
            IElementScreeningMethodStrategy strategy = ElementScreeningMethodStrategyFactory.Create(checkPointRun.ElementScreeningMethod);
            foreach (var evaluation in checkPointRun.ResultEvaluations)
            {
                if (evaluation.DamageResults != null)
                {
                    // Group by result point, then order by principal stress component and number them (0 = first principal stress, 1 = second principal stress)
                    var flattenedResults = evaluation.DamageResults
                                        .GroupBy(d => d.ResultPointNumber)
                                        // get only first and second principal stresses, it's either two stresses or one
                                        .SelectMany(g => g.OrderBy(d => d.PrincipalStressComponent)
                                                      .Select((d, index) => new { DamageResult = d, Index = index })).ToList();

                    // Index 0 is the lowest component at each result point. For example, result
                    // points 1 and 2 each have components 0 and 1; if their component-0 damages
                    // are 0.2 and 0.5, the 0.5 entry from point 2 is appended.
                    var listelem = flattenedResults
                        .Where(x => x.Index == 0)
                        .Select(x => ToDamageResultForLisFile(x.DamageResult, checkPointRun, evaluation))
                        .OrderByDescending(d => d.Damage).ToList();
                    if (listelem.Count > 0)
                        listOfFstPrincipalStresses.Add(listelem.First());

                    if (strategy.HasSecondPrincipalStress)
                    {
                        var twoStresses = flattenedResults.Where(x => x.Index == 1)
                            .Select(x => ToDamageResultForLisFile(x.DamageResult, checkPointRun, evaluation))
                            .OrderByDescending(d => d.Damage).ToList();
                        if (twoStresses.Count > 0)
                            listOfSndPrincipalStresses.Add(twoStresses.First());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies the damage fields, taking the element id from the run and the S-N curve from the
    /// evaluation.
    /// </summary>
    private static DamageResultForLisFile ToDamageResultForLisFile(DamageResult damageResult, FatigueCheckPointResult checkPointRun, FatigueCheckPointResult.EvaluationResult evaluation)
    {
        return new DamageResultForLisFile
        {
            CheckPointId = damageResult.CheckPointId,
            EntityId = checkPointRun.SesamEntityId,
            ResultPointNumber = damageResult.ResultPointNumber,
            Damage = damageResult.Damage,
            NumberOfCycles = damageResult.NumberOfCycles,
            SnCurveInstitution = evaluation.SnCurveInstitution,
            SnCurveName = evaluation.SnCurveName
        };
    }

    /// <summary>
    /// Builds one CheckPointDamageForLis per evaluation with a non-empty DamageResults array, and
    /// skips runs with no evaluations. Each damage result is routed to -z or +z by its result point
    /// number, and to the 1st or 2nd principal slot by PrincipalStressComponent 0 or 1. Each slot
    /// keeps the largest damage seen and its result point.
    /// </summary>
    internal static List<CheckPointDamageForLis> GetCheckPointDamages(
        IEnumerable<FatigueCheckPointResult> results,
        SesamFatigueCheckPointSide side)
    {
        var checkPointDamages = new List<CheckPointDamageForLis>();

        foreach (var checkPointRun in results)
        {
            if (checkPointRun.ResultEvaluations == null)
                continue;

            foreach (var evaluation in checkPointRun.ResultEvaluations)
            {
                if (evaluation.DamageResults == null || evaluation.DamageResults.Length == 0)
                    continue;

                var spec = checkPointRun.ElementCheckPointSpecification;
                int[] negativeZ = spec?.NegativeZSurfaceResultPointIds ?? Array.Empty<int>();
                int[] positiveZ = spec?.PositiveZSurfaceResultPointIds ?? Array.Empty<int>();

                // When both ID lists are identical, the first half is taken as -z side
                // and the second half as +z side.
                if (negativeZ.Length != 0 && negativeZ.AsSpan().SequenceEqual(positiveZ))
                {
                    // For example, identical lists [1,2,3,4] become -z [1,2] and +z [3,4]; a
                    // length of 5 gives half = 2, so -z gets two ids and +z gets three.
                    int half  = negativeZ.Length / 2;
                    negativeZ = negativeZ.Take(half).ToArray();
                    positiveZ = positiveZ.Skip(half).ToArray();
                }

                var damage = new CheckPointDamageForLis
                {
                    CheckPointId       = checkPointRun.CheckPointId,
                    EntityId           = checkPointRun.SesamEntityId,
                    SnCurveInstitution = evaluation.SnCurveInstitution ?? string.Empty,
                    SnCurveName        = evaluation.SnCurveName ?? string.Empty,
                };

                // With no ids on either side, every result point counts as -z and none as +z, for
                // example when the specification is null.
                bool hasSurfaceFilter = negativeZ.Length > 0 || positiveZ.Length > 0;
                foreach (var dr in evaluation.DamageResults)
                {
                    bool isInPositiveZ = hasSurfaceFilter && positiveZ.AsSpan().Contains(dr.ResultPointNumber);
                    bool belongsToNeg  = !hasSurfaceFilter || negativeZ.AsSpan().Contains(dr.ResultPointNumber);
                    bool belongsToPos  = isInPositiveZ;

                    // A point listed on both sides counts only toward +z.
                    if (belongsToNeg && !isInPositiveZ)
                    {
                        // Because the test is >=, a later result with equal damage replaces the
                        // stored result point. Components other than 0 or 1 are not stored.
                        if (dr.PrincipalStressComponent == 0 && dr.Damage >= damage.DamageNegativeZ1stPrincipal)
                        {
                            damage.DamageNegativeZ1stPrincipal   = dr.Damage;
                            damage.ResultPointNegativeZ1stPrincipal = dr.ResultPointNumber;
                        }
                        else if (dr.PrincipalStressComponent == 1 && dr.Damage >= damage.DamageNegativeZ2ndPrincipal)
                        {
                            damage.DamageNegativeZ2ndPrincipal   = dr.Damage;
                            damage.ResultPointNegativeZ2ndPrincipal = dr.ResultPointNumber;
                        }
                    }

                    if (belongsToPos)
                    {
                        if (dr.PrincipalStressComponent == 0 && dr.Damage >= damage.DamagePositiveZ1stPrincipal)
                        {
                            damage.DamagePositiveZ1stPrincipal   = dr.Damage;
                            damage.ResultPointPositiveZ1stPrincipal = dr.ResultPointNumber;
                        }
                        else if (dr.PrincipalStressComponent == 1 && dr.Damage >= damage.DamagePositiveZ2ndPrincipal)
                        {
                            damage.DamagePositiveZ2ndPrincipal   = dr.Damage;
                            damage.ResultPointPositiveZ2ndPrincipal = dr.ResultPointNumber;
                        }
                    }
                }

                checkPointDamages.Add(damage);
            }
        }

        return checkPointDamages;
    }

    /// <summary>
    /// Writes a -z/+z damage table for each run name in key order, each with a worst-100 part and a
    /// full part ordered by check point id. The time series length of the first result is printed
    /// for every run. Each evaluation needs at least four damage results and each run a
    /// specification for the ranking and the side lookups.
    /// </summary>
    [Obsolete("No longer needed.")]
    public static void SaveElementStressPointsScreeningResultsToLisFile(StreamWriter writer, IEnumerable<FatigueCheckPointResult> results, SesamFatigueCheckPointSide side)
    {
        (int DamageResultPoint, double Damage) GetMaxDamageOnSpecifiedResultPoints(DamageResult[] damages, int[] resultPointIds)
        {
            // Returns the largest positive damage among results whose point is in resultPointIds,
            // together with that point. The strict > keeps the first of equal values, and (0, 0)
            // is returned when nothing matches or no damage is above zero.
            var maxDamage = 0d;
            var resultPoint = 0;
            foreach (var d in damages)
            {
                if (d.Damage > maxDamage && resultPointIds.Contains(d.ResultPointNumber))
                {
                    resultPoint = d.ResultPointNumber;
                    maxDamage = d.Damage;
                }
            }

            return (resultPoint, maxDamage);
        }

        void WriteResultTableHeader(LisTableWriter lisTableWriter)
        {
            lisTableWriter.WriteSeparator();

            var emptyLabel = string.Empty;
            lisTableWriter.WriteRow("Element", emptyLabel, emptyLabel, "Element", emptyLabel, "Element", emptyLabel);
            lisTableWriter.WriteRow("check", emptyLabel, "Damage", "result", "Damage", "result", emptyLabel);
            lisTableWriter.WriteRow("point", "Element", "-z side", "point", "+z side", "point", "S-N curve");

            lisTableWriter.WriteSeparator();
        }

        writer.WriteLine("**** Damage -z side (worst of element result points on -z side)");
        writer.WriteLine("**** Damage +z side (worst of element result points in +z side)");
        writer.WriteLine("**** Element result point is defined in the Sesam Core user manual.");
        writer.WriteLine();
        var tableWriter = new LisTableWriter([9, 7, 15, 7, 15, 7, 25], writer);
        var timeSeriesLength = results?.FirstOrDefault()?.TimeSeriesLength ?? 0;
        // Grouping by run name gives each run its own pair of tables, which share one table
        // writer.
        var resultsByRunNames = results!.GroupBy(cpr => cpr.RunName);
        foreach (var runs in resultsByRunNames.OrderBy(cpr => cpr.Key))
        {
            writer.WriteLine($"**** Run {runs.Key}, TimeSeriesLength {timeSeriesLength.ToString("F2", CultureInfo.InvariantCulture)} s");
            writer.WriteLine("**** Summary worst 100 screening element check point results");
            writer.WriteLine();

            WriteResultTableHeader(tableWriter);

            // For shell elements four element result points are required for correct first/second
            // principal stress damage per result point.
            int numberOfRelevantResultPoints = 4;
            // Ranks each run/evaluation pair by the largest of its first four damage results. The
            // ranking is per evaluation, so one check point can appear more than once.
            var topList = runs
            .SelectMany(cpr => cpr.ResultEvaluations.Select(re => (cpr, re)))
            .OrderByDescending(r =>
            {
                double max = 0;
                for (int i = 0; i < numberOfRelevantResultPoints; i++)
                    max = Math.Max(max, r.re.DamageResults[i].Damage);
                return max;
            });
            var counter = 0;
            foreach (var r in topList)
            {
                var checkPointRun = r.cpr;
                var evaluation = r.re;
                (int DamageResultPoint, double Damage) maxDamagePositiveSide = GetMaxDamageOnSpecifiedResultPoints(evaluation.DamageResults, checkPointRun.ElementCheckPointSpecification.PositiveZSurfaceResultPointIds);
                (int DamageResultPoint, double Damage) maxDamageNegativeSide = GetMaxDamageOnSpecifiedResultPoints(evaluation.DamageResults, checkPointRun.ElementCheckPointSpecification.NegativeZSurfaceResultPointIds);
                tableWriter.WriteRow(
                    $"{checkPointRun.CheckPointId}",
                    $"{checkPointRun.SesamEntityId}",
                    maxDamageNegativeSide.Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    $"{maxDamageNegativeSide.DamageResultPoint}",
                    maxDamagePositiveSide.Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    $"{maxDamagePositiveSide.DamageResultPoint}",
                    evaluation.SnCurveInstitution + "-" + evaluation.SnCurveName);
                counter++;
                // Stops the summary after 100 rows; shorter runs list every pair.
                if (counter == 100)
                    break;
            }

            tableWriter.WriteSeparator();
            writer.WriteLine();
            writer.WriteLine($"**** Damage Results for all screening element check points");
            WriteResultTableHeader(tableWriter);
            foreach (var checkPointRun in runs.OrderBy(cpr => cpr.CheckPointId))
            {
                foreach (var evaluation in checkPointRun.ResultEvaluations)
                {
                    (int DamageResultPoint, double Damage) maxDamagePositiveSide = GetMaxDamageOnSpecifiedResultPoints(evaluation.DamageResults, checkPointRun.ElementCheckPointSpecification.PositiveZSurfaceResultPointIds);
                    (int DamageResultPoint, double Damage) maxDamageNegativeSide = GetMaxDamageOnSpecifiedResultPoints(evaluation.DamageResults, checkPointRun.ElementCheckPointSpecification.NegativeZSurfaceResultPointIds);
                    tableWriter.WriteRow(
                        $"{checkPointRun.CheckPointId}",
                        $"{checkPointRun.SesamEntityId}",
                        maxDamageNegativeSide.Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                        $"{maxDamageNegativeSide.DamageResultPoint}",
                        maxDamagePositiveSide.Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                        $"{maxDamagePositiveSide.DamageResultPoint}",
                        evaluation.SnCurveInstitution + "-" + evaluation.SnCurveName);
                }
            }

            tableWriter.WriteSeparator();
        }
    }

    /// <summary>
    /// Each evaluation is read by position: indices 0 and 1 go under result point 1 (1st and 2nd
    /// principal), and indices 2 and 3 under result point 2, so at least four damage results are
    /// needed.
    /// </summary>
    [Obsolete("No longer needed.")]
    public static void SaveCentreSurfacePointsScreeningResultsToLisFile(StreamWriter writer, IEnumerable<FatigueCheckPointResult> results)
    {
        void WriteResultTableHeader(LisTableWriter lisTableWriter)
        {
            lisTableWriter.WriteSeparator();

            var emptyLabel = string.Empty;
            lisTableWriter.WriteRow(emptyLabel, emptyLabel, "Result point 1", emptyLabel, "Result point 2", emptyLabel);
            lisTableWriter.WriteRow("Element", emptyLabel, "Damage", "Damage", "Damage", "Damage");
            lisTableWriter.WriteRow("check", emptyLabel, "caused by", "caused by", "caused by", "caused by");
            lisTableWriter.WriteRow("point", "Element", "1. p-stress", "2. p-stress", "1. p-stress", "2. p-stress", "S-N curve");

            lisTableWriter.WriteSeparator();
        }

        writer.WriteLine("**** Result point 1: -z side element lower surface centre");
        writer.WriteLine("**** Result point 2: +z side element upper surface centre");
        writer.WriteLine();

        var tableWriter = new LisTableWriter([9, 9, 15, 15, 15, 15, 25], writer);
        var timeSeriesLength = results?.FirstOrDefault()?.TimeSeriesLength ?? 0;
        var resultsByRunNames = results!.GroupBy(cpr => cpr.RunName);
        foreach (var runs in resultsByRunNames.OrderBy(cpr => cpr.Key))
        {
            writer.WriteLine($"**** Run {runs.Key}, TimeSeriesLength {timeSeriesLength.ToString("F2", CultureInfo.InvariantCulture)} s");
            writer.WriteLine("**** Summary worst 100 screening element check point results");
            writer.WriteLine();

            WriteResultTableHeader(tableWriter);
            var topList = runs
            .SelectMany(cpr => cpr.ResultEvaluations.Select(re => (cpr, re)))
            .OrderByDescending(r => Math.Max(r.re.DamageResults[3].Damage, Math.Max(r.re.DamageResults[2].Damage, Math.Max(r.re.DamageResults[1].Damage, r.re.DamageResults[0].Damage))));
            var counter = 0;
            foreach (var r in topList)
            {
                var checkPointRun = r.cpr;
                var evaluation = r.re;

                tableWriter.WriteRow(
                    $"{checkPointRun.CheckPointId}",
                    $"{checkPointRun.SesamEntityId}",
                    evaluation.DamageResults[0].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    evaluation.DamageResults[1].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    evaluation.DamageResults[2].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    evaluation.DamageResults[3].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    evaluation.SnCurveInstitution + "-" + evaluation.SnCurveName);
                counter++;
                if (counter == 100)
                    break;
            }

            tableWriter.WriteSeparator();
            writer.WriteLine();
            writer.WriteLine($"**** Damage Results for all screening element check points");
            WriteResultTableHeader(tableWriter);
            foreach (var checkPointRun in runs.OrderBy(cpr => cpr.CheckPointId))
            {
                foreach (var evaluation in checkPointRun.ResultEvaluations)
                {
                    tableWriter.WriteRow(
                        $"{checkPointRun.CheckPointId}",
                        $"{checkPointRun.SesamEntityId}",
                        evaluation.DamageResults[0].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                        evaluation.DamageResults[1].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                        evaluation.DamageResults[2].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                        evaluation.DamageResults[3].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                        evaluation.SnCurveInstitution + "-" + evaluation.SnCurveName);
                }
            }

            tableWriter.WriteSeparator();
        }
    }

    /// <summary>
    /// Each evaluation is read by position: index 0 is the 1st and index 1 the 2nd principal damage
    /// at the centroid, so at least two damage results are needed.
    /// </summary>
    [Obsolete("No longer needed.")]
    public static void SaveCentroidPointScreeningResultsToLisFile(StreamWriter writer, IEnumerable<FatigueCheckPointResult> results)
    {
        void WriteResultTableHeader(LisTableWriter lisTableWriter)
        {
            lisTableWriter.WriteSeparator();

            var emptyLabel = string.Empty;
            lisTableWriter.WriteRow(emptyLabel, emptyLabel, "Result point 1", emptyLabel);
            lisTableWriter.WriteRow("Element", emptyLabel, "Damage", "Damage");
            lisTableWriter.WriteRow("check", emptyLabel, "caused by", "caused by");
            lisTableWriter.WriteRow("point", "Element", "1. p-stress", "2. p-stress", "S-N curve");

            lisTableWriter.WriteSeparator();
        }

        writer.WriteLine("**** Result point 1: element centroid");
        writer.WriteLine();

        var tableWriter = new LisTableWriter([9, 9, 15, 15, 25], writer);
        var timeSeriesLength = results?.FirstOrDefault()?.TimeSeriesLength ?? 0;
        var resultsByRunNames = results!.GroupBy(cpr => cpr.RunName);
        foreach (var runs in resultsByRunNames.OrderBy(cpr => cpr.Key))
        {
            writer.WriteLine($"**** Run {runs.Key}, TimeSeriesLength {timeSeriesLength.ToString("F2", CultureInfo.InvariantCulture)} s");
            writer.WriteLine("**** Summary worst 100 screening element check point results");
            writer.WriteLine();

            WriteResultTableHeader(tableWriter);
            var topList = runs
            .SelectMany(cpr => cpr.ResultEvaluations.Select(re => (cpr, re)))
            .OrderByDescending(r => Math.Max(r.re.DamageResults[1].Damage, r.re.DamageResults[0].Damage));
            var counter = 0;
            foreach (var r in topList)
            {
                var checkPointRun = r.cpr;
                var evaluation = r.re;

                tableWriter.WriteRow(
                    $"{checkPointRun.CheckPointId}",
                    $"{checkPointRun.SesamEntityId}",
                    evaluation.DamageResults[0].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    evaluation.DamageResults[1].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                    evaluation.SnCurveInstitution + "-" + evaluation.SnCurveName);
                counter++;
                if (counter == 100)
                    break;
            }
            tableWriter.WriteSeparator();
            writer.WriteLine();
            writer.WriteLine($"**** Damage Results for all screening element check points");
            WriteResultTableHeader(tableWriter);
            foreach (var checkPointRun in runs.OrderBy(cpr => cpr.CheckPointId))
            {
                foreach (var evaluation in checkPointRun.ResultEvaluations)
                {
                    tableWriter.WriteRow(
                        $"{checkPointRun.CheckPointId}",
                        $"{checkPointRun.SesamEntityId}",
                        evaluation.DamageResults[0].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                        evaluation.DamageResults[1].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",
                        evaluation.SnCurveInstitution + "-" + evaluation.SnCurveName);
                }
            }

            tableWriter.WriteSeparator();
        }
    }
}
