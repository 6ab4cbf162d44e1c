using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Core.Jnl.Parser;

namespace MELVENIX.Sesam.Core.Sestra
{
    /// <summary>
    /// Writes a CSV file line by line: a header, then rows of numbers or of strings, separated by the
    /// separator the JNL sets (CsvWriterOptions.CsvSeparator).
    /// </summary>
    public class CsvWriter : IDisposable
    {
        private readonly StreamWriter writer;
        private readonly CultureInfo culture;
        private readonly string? format;

        public CsvWriter(string path, CultureInfo? culture = null, string? format = null)
        {
            writer = new StreamWriter(path);
            this.culture = culture ?? CsvWriterOptions.Culture;
            this.format = format;
        }

        public void WriteHeader(IEnumerable<string> columnNames) => WriteRowOfStrings(columnNames);

        public void WriteRow(IEnumerable<double> values) =>
            WriteRowOfStrings(values.Select(value => value.ToString(format, culture)));

        public void WriteRowOfStrings(IEnumerable<string> values) =>
            writer.WriteLine(string.Join(CsvWriterOptions.CsvSeparator, values));

        public void Dispose() => writer.Dispose();
    }
}
