/*
 * Writes a list of report rows as a fixed-width text file: a metadata line, one header line, then
 * one line per row. The header and row builders must pick the same columns from the same flags
 * (report type, detailedReport and recordLoadCaseGuid) and pad them to matching widths. A change
 * to one therefore needs the same change to the other. Cells are left-aligned and padded, but only
 * the load case name and id are cut to width, so longer values push later columns to the right.
 */
using System.Globalization;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Wind.DamageResults.ExportToFile;
using MELVENIX.Sesam.Wind.DamageResults.Floating;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{
    public class FloatingResultsWriter : BaseResultsWriter
    {
        public static void FloatingFlsToFile(List<FatigueDamageResultModel> damageResults, string reportFile,
            FloatingFlsReportType? floatingFlsReportType, bool detailedReport = false, bool recordLoadCaseGuid = false)
        {
            // A null report type throws even when there is nothing to write, because it is checked
            // before the empty-list return.
            if (floatingFlsReportType == null)
            {
                throw new ArgumentNullException(nameof(floatingFlsReportType));
            }

            // With no rows the report file is never opened, so an existing file keeps its content.
            if (damageResults is null || damageResults.Count == 0)
            {
                return;
            }

            TextWriter streamWriter = null;

            try
            {
                streamWriter =
                    Helpers.StreamWriterWithRetry(
                        reportFile, false);
                var description = "Floating OWT FLS Report: " + Helpers.GetDescription(floatingFlsReportType);
                streamWriter.WriteLine(MetaDataInfo(description));
                streamWriter.WriteLine(FloatingFlsResultsReportHeader(recordLoadCaseGuid, floatingFlsReportType,
                    detailedReport));
                foreach (var r in damageResults)
                {
                    streamWriter.WriteLine(FloatingFlsResultsReportContent(r, recordLoadCaseGuid,
                        floatingFlsReportType, detailedReport));
                }

            }
            catch (Exception)
            {
                throw; // So we can see stack trace
            }
            finally
            {
                // This closes the writer whether writing succeeded or threw. The writer is still
                // null if opening failed.
                streamWriter?.Close();
            }
        }

        internal static string HeaderCell(string propertyName, int padWidth = 16)
        {
            // The cell is padWidth wide plus one blank. A heading longer than padWidth is kept
            // whole and widens the cell.
            return BaseResultsWriter.GetDisplayName<FatigueDamageResultModel>(propertyName).PadRight(padWidth) + Blank;
        }

        internal static string NumberCell(double value, int padWidth = 16)
        {
            // Invariant culture keeps a decimal point whatever the machine locale. Example: 12.5
            // becomes "12.5" padded to 16, then a blank, 17 characters in all.
            return value.ToString(CultureInfo.InvariantCulture).PadRight(padWidth) + Blank;
        }

        internal static string TextCell(string value, int padWidth = StandardRowWidth)
        {
            // A null or empty value gives an all-blank cell, so later columns stay aligned.
            return string.IsNullOrEmpty(value)
                ? string.Empty.PadRight(padWidth) + Blank
                : value.PadRight(padWidth) + Blank;
        }

        internal static string FloatingFlsResultsReportHeader(bool recordLoadCaseGuid,
            FloatingFlsReportType? floatingFlsReportType, bool detailedReport)
        {
            bool isMultiDirCheckpoints = floatingFlsReportType == FloatingFlsReportType.HotSpotMultiDirectional;
            // In the summary report the name column holds the most damaging load case, so a
            // literal label is used. GetDisplayName returns it unchanged because no property has
            // that name.
            var loadCaseNameToReport = detailedReport
                ? HeaderCell(nameof(FatigueDamageResultModel.LoadCaseName), NameWidth)
                : HeaderCell("Load Case with most damage", NameWidth);
            // Element screening rows are identified by element number, and every other type by hot
            // spot name.
            var idString = floatingFlsReportType == FloatingFlsReportType.ElementScreening
                ? nameof(FatigueDamageResultModel.ElementId)
                : nameof(FatigueDamageResultModel.HotspotName);
            // Widths pair with the content builder: name NameWidth, id NameWidth+1, text cells 20
            // and number cells 16, each followed by one blank. The Damage heading is padded to 20,
            // but damage values are not padded.
            return loadCaseNameToReport
                   + (recordLoadCaseGuid ? HeaderCell(nameof(FatigueDamageResultModel.LoadCaseId), NameWidth + 1) : string.Empty)
                   + (detailedReport ? HeaderCell(nameof(FatigueDamageResultModel.OutputFilesFolder), StandardRowWidth) : string.Empty)
                   + (detailedReport ? HeaderCell(nameof(FatigueDamageResultModel.OutputFilesName), StandardRowWidth) : string.Empty)
                   + (detailedReport ? HeaderCell(nameof(FatigueDamageResultModel.Depth)) : string.Empty)
                   + (detailedReport ? HeaderCell(nameof(FatigueDamageResultModel.Start)) : string.Empty)
                   + (detailedReport ? HeaderCell(nameof(FatigueDamageResultModel.Stop)) : string.Empty)
                   + (detailedReport ? HeaderCell(nameof(FatigueDamageResultModel.NumberOfOccurrences)) : string.Empty)
                   + HeaderCell(nameof(FatigueDamageResultModel.CheckpointId))
                   + HeaderCell(idString, StandardRowWidth)
                   + HeaderCell(nameof(FatigueDamageResultModel.PlateSide), StandardRowWidth)
                   + (isMultiDirCheckpoints ? HeaderCell(nameof(FatigueDamageResultModel.DominatingDamageType), StandardRowWidth) : string.Empty)
                   + HeaderCell(nameof(FatigueDamageResultModel.Damage), StandardRowWidth);
        }

        internal static string FloatingFlsResultsReportContent(FatigueDamageResultModel damageResult,
            bool recordLoadCaseGuid, FloatingFlsReportType? floatingFlsReportType, bool detailedReport)
        {
            var record = damageResult;
            var multiDirCheckpoints = floatingFlsReportType == FloatingFlsReportType.HotSpotMultiDirectional;
            // This is the enum name of the dominating damage type, or empty when none was set. It
            // is written only for multi-direction reports.
            var checkpointSide = damageResult.DominatingDamageType.HasValue
                ? damageResult.DominatingDamageType.ToString()!
                : "";
            // The name is padded and then cut to exactly NameWidth characters. Example: "LC1"
            // becomes "LC1" plus 33 spaces, and a 40-character name loses its last 4 characters.
            var loadCaseName = !string.IsNullOrEmpty(damageResult.LoadCaseName)
                ? damageResult.LoadCaseName.PadRight(NameWidth).Substring(0, NameWidth)
                : string.Empty.PadRight(NameWidth);
            loadCaseName += " ";
            // The id column is NameWidth+1, 37 characters, which matches its header. When this
            // column is requested, LoadCaseId is dereferenced, so a null id throws here.
            var loadCaseGuid = recordLoadCaseGuid
                ? record.LoadCaseId.PadRight(NameWidth + 1).Substring(0, NameWidth + 1) + " "
                : string.Empty;

            var id = floatingFlsReportType is FloatingFlsReportType.ElementScreening
                ? TextCell(damageResult.ElementId.ToString())
                : TextCell(damageResult.HotspotName);

            return loadCaseName
                   + loadCaseGuid
                   + (detailedReport ? TextCell(damageResult.OutputFilesFolder) : string.Empty)
                   + (detailedReport ? TextCell(damageResult.OutputFilesName) : string.Empty)
                   + (detailedReport ? NumberCell(damageResult.Depth) : string.Empty)
                   + (detailedReport ? NumberCell(damageResult.Start) : string.Empty)
                   + (detailedReport ? NumberCell(damageResult.Stop) : string.Empty)
                   + (detailedReport ? NumberCell(damageResult.NumberOfOccurrences) : string.Empty)
                   + NumberCell(damageResult.CheckpointId)
                   + id
                   + TextCell(damageResult.PlateSide)
                   + (multiDirCheckpoints
                       ? TextCell(checkpointSide)
                       : string.Empty) // Only for multiDir checkpoints
                   + GetPaddedDamageValue(damageResult.Damage);
        }

        private static string GetPaddedDamageValue(double value)
        {
            // Damage is the last column and is not padded. G15 keeps up to 15 significant digits
            // and switches to exponent form for very small values, for example 1.5E-07.
            return value.ToString("G15", CultureInfo.InvariantCulture) + " ";
        }
    }
}
