/*
 * Writes time series to CSV files with one row per time step: a Time column, a 1-based Time step
 * column, then one column per signal component. The three public methods pick the component
 * headers and prepend the configured prefix to the file name, then call WriteTimeSeries.
 * WriteTimeSeries creates the directory, opens the file through FileStreamWithBackup and exports
 * records that GetTimeSeriesRecords yields lazily. Errors are caught and logged as warnings, so a
 * failed export never stops the caller.
 */
using MELVENIX.Sesam.RecTool.Core;
using GALDALOR.Commons.IO;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Globalization;

namespace MELVENIX.Sesam.RecTool.RecTool1;

/// <summary>
/// Without a logger, messages go to NullLogger and are dropped. Without a prefix, file names are
/// used unchanged.
/// </summary>
public class TimeSeriesWriterCsv(char separator, ILogger? logger = null, string? filenamePrefix = null)
{
    private readonly ILogger logger = logger ?? NullLogger.Instance;
    private readonly char separator = separator;
    private readonly string filenamePrefix = filenamePrefix ?? "";

    public void WriteLoadSumTimeSeries(IEnumerable<double> times, IEnumerable<double[]> loadSum, string filename, int numberOfDigits)
    {
        try
        {
            // Header position selects the array element, so each entry in loadSum must hold at
            // least six values: Fx is element 0 and Mz is element 5.
            WriteTimeSeries(times, loadSum, new List<string> { "Fx", "Fy", "Fz", "Mx", "My", "Mz" }, GetFilenameWithPrefix(filename), numberOfDigits);
        }
        catch (Exception ex)
        {
            logger.LogWarning("Unable to export load sums to file " + GetFilenameWithPrefix(filename) + ". " + ex.Message);
        }
    }

    public void WriteWaveElevationTimeSeries(IEnumerable<double> times, IEnumerable<double[]> loadSum, string filename, int numberOfDigits)
    {
        try
        {
            // A single header means only element 0 of each array is written, whatever the array
            // length.
            WriteTimeSeries(times, loadSum, new List<string> { "WaveElevation" }, GetFilenameWithPrefix(filename), numberOfDigits);
        }
        catch (Exception ex)
        {
            logger.LogWarning("Unable to export wave elevation to file " + GetFilenameWithPrefix(filename) + ". " + ex.Message);
        }
    }

    public void WriteDisplacementTimeSeries(IEnumerable<double> times, IEnumerable<double[]> displacements, string filename, int numberOfDigits)
    {
        try
        {
            WriteTimeSeries(times, displacements, new List<string> { "x", "y", "z", "Rx", "Ry", "Rz" }, GetFilenameWithPrefix(filename), numberOfDigits);
        }
        catch (Exception ex)
        {
            logger.LogWarning("Unable to export displacements to file " + GetFilenameWithPrefix(filename) + ". " + ex.Message);
        }
    }

    private string GetFilenameWithPrefix(string filename)
    {
        return filenamePrefix + filename;
    }

    private void WriteTimeSeries(IEnumerable<double> times, IEnumerable<double[]> timeSeries, IEnumerable<string> columnDataHeaders, string filename, int numberOfDigits)
    {
        try
        {
            // Runs before the stream is opened so that output into a new folder does not fail.
            filename.CreateDirectoryIfDoesNotExist();

            using var stream = FileStreamWithBackup.BackupDeleteAndGetNewFileStream(filename);
            using var writer = new CsvWriter<TimeStepCsvRecord>(stream);
            writer.Separator = this.separator;
            var formatString = SetUpWriterForCsvTemporalOutput(writer, numberOfDigits);

            foreach (var header in columnDataHeaders)
            {
                // Each column looks up its header's position in the header list and reads that
                // element of the record's single array, so "Rx" reads element 3.
                writer.AddColumn(header, x => x.signalValue.First()[columnDataHeaders.ToList().IndexOf(header)], formatString);
            }

            // Records are produced lazily while Export runs. An index error in
            // GetTimeSeriesRecords is therefore caught by the surrounding catch.
            writer.Export(GetTimeSeriesRecords(times, timeSeries));            
        }
        catch (Exception ex)
        {
            logger.LogWarning("Error exporting to file " + filename + ". The file may be locked. " + ex.Message);
        }
    }

    private IEnumerable<TimeStepCsvRecord> GetTimeSeriesRecords(IEnumerable<double> times, IEnumerable<double[]> timeSeries)
    {
        // The row count comes from times. Each step i reads element i of timeSeries, so timeSeries
        // needs at least that many entries, and any extra entries are never written.
        int numberOfTimeSteps = times.Count();
        for (int i = 0; i < numberOfTimeSteps; i++)
        {
            TimeStepCsvRecord record = new TimeStepCsvRecord();
            // Step numbers start at 1 in the file, while time values are taken from index 0.
            record.timeStep = i + 1;
            record.timeValue = times.ElementAt(i);
            record.signalValue = new List<double[]> { timeSeries.ElementAt(i) };
            yield return record; 
        }
    }

    private string SetUpWriterForCsvTemporalOutput(CsvWriter<TimeStepCsvRecord> writer, int numberOfDigits)
    {
        // Invariant culture makes the decimal mark '.' regardless of machine locale or chosen
        // separator.
        writer.FormatProvider = CultureInfo.InvariantCulture;
        // Builds a scientific format with numberOfDigits decimals: 3 digits gives "0.000E+00", so
        // 1500 is written as 1.500E+03. The same format is reused for every data column.
        var formatString = "0.";
        for (int i = 0;i < numberOfDigits; i++)
        {
            formatString = formatString + "0";
        }
        formatString = formatString + "E+00";
        writer.AddColumn("Time", x => x.timeValue, formatString);
        writer.AddColumn("Time step", x => x.timeStep);
        return formatString;
    }
}
