/*
 * Reads and writes CSV files through CsvHelper using one shared configuration.
 */
using CsvHelper;
using CsvHelper.Configuration;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Results.AccumulationCommands.Helpers;

internal static class CsvHelperProxy
{
    /// <summary>
    /// Mutable static field, read each time DefaultCsvConfig is built, so changing it affects every
    /// later read and write.
    /// </summary>
    internal static string DefaultSeparator = ";";

    /// <summary>
    /// Builds a new configuration on each access: invariant culture, so decimals use a dot; a
    /// header row is expected; blank lines are skipped; fields are trimmed.
    /// </summary>
    internal static CsvConfiguration DefaultCsvConfig => new CsvConfiguration(CultureInfo.InvariantCulture)
    {
        Delimiter = DefaultSeparator,
        HasHeaderRecord = true,
        IgnoreBlankLines = true,
        TrimOptions = TrimOptions.Trim,
        Mode = CsvMode.Escape,
    };

    /// <summary>
    /// Creates the file or overwrites an existing one, writing a header row first.
    /// </summary>
    internal static void SerializeToCsv<T>(string path, IEnumerable<T> models)
    {
        using var writer = new StreamWriter(path);
        using var csv = new CsvWriter(writer, DefaultCsvConfig);

        csv.WriteRecords(models);
    }

    public static IList<T> DeserializeCsvFile<T>(string loadCasesDefinitionFile)
    {
        using var reader = new StreamReader(loadCasesDefinitionFile);
        using var csv = new CsvReader(reader, DefaultCsvConfig);

        // ToList forces the lazy GetRecords enumeration before the reader is disposed at method
        // exit.
        return csv.GetRecords<T>().ToList();
    }
}
