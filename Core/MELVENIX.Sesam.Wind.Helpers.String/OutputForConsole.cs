/*
 * Builds fixed-width text for the console: a bracketed progress bar with the percentage set inside
 * it, and a boxed status table of the selected wave-wind combinations. The table method writes
 * header rows, then calls the per-state helper once for each analysis state in a fixed order, then
 * adds a summary of counts. Every row is padded to Divider.Length - 2 and closed with " |", so its
 * right border lines up with the divider.
 */
using System;
using System.Linq;
using System.Text;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Logger;
using MathNet.Numerics;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.Helpers.String;

/// <summary>
/// Use this class to build console output strings
/// </summary>
public static class OutputForConsole
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// The width of this divider sets the table width. PadRight never shortens, so a row whose
    /// content is longer than the divider runs past the border.
    /// </summary>
    private const string Divider =
        "+----------------------------------------------------------------------------------------------------------------------------------------------------+";

    /// <summary>
    /// Get a string with a progress bar
    /// </summary>
    /// <param name="progress">A double from 0.0 to 1, or a percentage from 0-100</param>
    public static string GetProgressBar(double progress)
    {
        // Any value above 1 skips the bar and returns the raw number, so 45 gives "45". A value of
        // exactly 1 still draws a full bar.
        if (progress > 1)
        {
            return progress.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        var progressBar = string.Empty;

        // Draws 41 cells, i from 0 to 40. A cell is "#" while progress*40 exceeds i, so 0.5 gives
        // 20 "#" followed by 21 ".".
        for (var i = 0; i <= 40; i++)
        {
            var progressSymbol = progress * 40 <= i ? "." : "#";
            progressBar += progressSymbol;
        }

        var percentage = $" {progress * 100:0}% ";

        // The percentage ends at cell 23. The left part keeps 23 minus the percentage's length,
        // and the right part keeps cells 23 to 39, so cell 40 is dropped. For " 50% " this gives
        // 18 + 5 + 17 = 40 chars inside the brackets.
        var progressBarSplitted1 = progressBar.Substring(0, 23 - percentage.Length);
        var progressBarSplitted2 = progressBar.Substring(23, 17);
        var progressBarWithPercentage = progressBarSplitted1 + percentage + progressBarSplitted2;
        return "[" + progressBarWithPercentage + "]";
    }

    /// <summary>
    /// Get a string with a status list
    /// </summary>
    public static StringBuilder GetStatusListOfSelectedCombinations(SesamWindExtensionSetUp model, int onlyTheFirst = 5)
    {
        var builder = new StringBuilder()
            .AppendLine(Divider)
            .Append("| Status list of selected combinations:".PadRight(Divider.Length - 2)).Append(" |").AppendLine()
            .AppendLine(Divider)
            ;

        try
        {
            builder.Append(
                    $"| {PadAndTruncate("DLC:", 50)} | {PadAndTruncate("Progress:", 10)} | {PadAndTruncate("Status:", 60)} | {PadAndTruncate("AnalysisState:",16)}"
                .PadRight(Divider.Length - 2)).Append(" |").AppendLine();
            builder.Append(Divider).AppendLine();

            // Executing first
            StatusListContentForThisAnalysisType(model, AnalysisState.Running, builder, onlyTheFirst);

            // Completed second
            StatusListContentForThisAnalysisType(model, AnalysisState.Completed, builder, onlyTheFirst);

            // Faulted third
            StatusListContentForThisAnalysisType(model, AnalysisState.Faulted, builder, onlyTheFirst);

            // Aborted fourth
            StatusListContentForThisAnalysisType(model, AnalysisState.Aborted, builder, onlyTheFirst);

            // Created last
            StatusListContentForThisAnalysisType(model, AnalysisState.Created, builder, onlyTheFirst);

            builder.Append(Divider).AppendLine();

            // Pending combinations are counted here, but no group is listed for Pending, so they
            // never get rows of their own. Started counts every selected combination, whatever its
            // state.
            var selectedCombinations = model.WaveWindCombination.Where(x => x.Selected).ToList();

            builder.Append(
                    $"| Started: {selectedCombinations.Count} | Executing: {selectedCombinations.Count(x => x.AnalysisState == AnalysisState.Running)} | Completed: {selectedCombinations.Count(x => x.AnalysisState == AnalysisState.Completed)} | Pending: {selectedCombinations.Count(x => x.AnalysisState == AnalysisState.Pending)} | Faulted: {selectedCombinations.Count(x => x.AnalysisState == AnalysisState.Faulted)} | Aborted: {selectedCombinations.Count(x => x.AnalysisState == AnalysisState.Aborted)} | Created: {selectedCombinations.Count(x => x.AnalysisState == AnalysisState.Created)}"
                .PadRight(Divider.Length - 2)).Append(" |").AppendLine();
        }
        catch (Exception exception)
        {
            builder.Append(("| Problems: " + Log.Debug(exception)).PadRight(Divider.Length - 2)).Append(" |")
                .AppendLine();
        }


        builder.Append(Divider).AppendLine();

        return builder;
    }
    /// <summary>
    /// Lists the selected combinations in one state, in their order in model.WaveWindCombination,
    /// up to onlyTheFirst rows.
    /// </summary>
    private static void StatusListContentForThisAnalysisType(SesamWindExtensionSetUp model, AnalysisState analysisState, StringBuilder builder, int onlyTheFirst)
    {
        var count = 0;
        foreach (var combination in model.WaveWindCombination.Where(x => x.Selected && x.AnalysisState == analysisState))
            {
                try
                {
                    builder.Append(
                            $"| {PadAndTruncate(FileUtils.GenerateDirectoryNameForWaveWindCombination(combination.Name, combination.UniqueId), 50)} | {PadAndTruncate(Precision.Round(combination.Progress, 0).ToString(System.Globalization.CultureInfo.InvariantCulture), 10)} | {PadAndTruncate(combination.JobStatus, 60)} | {PadAndTruncate(combination.AnalysisState.ToString(), 16)}"
                        .PadRight(Divider.Length - 2)).Append(" |")
                        .AppendLine();
                    count++; 
                    // count grows only for rows appended without an exception. The "..." row is
                    // written as soon as the limit is reached, even if no further combination
                    // follows. With onlyTheFirst at 0 or less, one row is still written before it.
                    if (count >= onlyTheFirst)
                    {
                        builder.Append("| ...".PadRight(Divider.Length - 2)).Append(" |").AppendLine();
                        return;
                    }
                }
                catch (Exception exception)
                {
                    builder.Append(("| Problems: " + Log.Debug(exception)).PadRight(Divider.Length - 2)).Append(" |").AppendLine();
                }
            }
    }

    private static string PadAndTruncate(string text, int length)
    {
        // A null text returns null, which the interpolated row prints as an empty string. That
        // column is then unpadded and the columns to its right shift left.
        if (text is null)
        {
            return null;
        }

        return text.PadRight(length).Truncate(length);
    }
}
