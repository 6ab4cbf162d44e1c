// Reads a CSV stream, the header line first; used by CsvDataSource.
using System.IO;
using System.Text;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public sealed class CsvReader : IDisposable
    {
        private readonly StreamReader reader;
        private readonly char separator;

        public CsvReader(Stream stream, char separator)
        {
            reader = new StreamReader(stream);
            this.separator = separator;
            Header = ReadRecord() ?? Array.Empty<string>();
        }

        /// <summary>The column titles of the first line.</summary>
        public string[] Header { get; }

        /// <summary>The fields of the next line (quoted fields may hold separators and doubled quotes); null at the end.</summary>
        public string[] ReadRecord()
        {
            var line = reader.ReadLine();
            if (line == null)
            {
                return null;
            }

            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == separator && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }

            if (line.Length > 0)
            {
                fields.Add(field.ToString());
            }

            return fields.ToArray();
        }

        public void Dispose() => reader.Dispose();
    }
}
