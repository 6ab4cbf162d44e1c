using System.Globalization;
using System.Text;

namespace GALDALOR.Commons.IO;

/// <summary>
/// Writes records as CSV: one header line with the column names, then one line a record, each column's value
/// taken by its selector and formatted with the column's format string and <see cref="FormatProvider"/>.
/// </summary>
public sealed class CsvWriter<T> : IDisposable
{
    private readonly List<(string Header, Func<T, object?> Selector, string? Format)> columns = [];
    private readonly StreamWriter writer;

    public CsvWriter(Stream stream)
    {
        writer = new StreamWriter(stream, new UTF8Encoding(false), leaveOpen: false);
    }

    public char Separator { get; set; } = ',';

    public IFormatProvider FormatProvider { get; set; } = CultureInfo.CurrentCulture;

    public void AddColumn<TValue>(string header, Func<T, TValue> selector, string? format = null) =>
        columns.Add((header, record => selector(record), format));

    public void Export(IEnumerable<T> records)
    {
        writer.WriteLine(string.Join(Separator, columns.Select(c => Escape(c.Header))));
        foreach (var record in records)
        {
            writer.WriteLine(string.Join(Separator, columns.Select(c => Escape(Format(c.Selector(record), c.Format)))));
        }
        writer.Flush();
    }

    public void Close() => writer.Close();

    public void Dispose() => writer.Dispose();

    private string Format(object? value, string? format) =>
        value is IFormattable formattable ? formattable.ToString(format, FormatProvider) : value?.ToString() ?? string.Empty;

    private string Escape(string text) =>
        text.IndexOfAny([Separator, '"', '\n', '\r']) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
}
