/*
 * Presents a delimited text file as a DataSource whose items are rows of strings. The constructor
 * reads only the header and turns each column title into a string DataField whose Binding picks
 * that column's position out of a row list. Items opens the file again on first access, reads
 * records until none comes back, and caches them as List<string> rows; setting Items replaces that
 * cache. When the file does not exist, columns and rows are empty and DataFields is left unset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class CsvDataSource : DataSource
    {
        private readonly string csvFileName;
        private readonly char separator;
        private List<CsvColumn> columns;
        private IList items;

        public CsvDataSource(string csvFileName, char separator = ',')
        {
            this.csvFileName = csvFileName;
            this.separator = separator;
            if (!File.Exists(csvFileName))
            {
                columns = new List<CsvColumn>();
                return;
            }

            using (var reader = new CsvReader(File.OpenRead(csvFileName), separator))
            {
                columns = reader.Header.Select(h => new CsvColumn { Title = h }).ToList();

                var dataFields = new List<DataField>();
                for (var index = 0; index < columns.Count; index++)
                {
                    // Copies the loop counter so each Binding keeps its own column position; a
                    // closure over index itself would see its final value, columns.Count, on every
                    // call.
                    var columnIndex = index;
                    // Titles that differ only in stripped characters, such as "a b" and "ab",
                    // yield the same Name, and DataField equality compares Name only.
                    var dataField = new DataField(CreateIdentifier(columns[index].Title), string.Empty, typeof(string))
                    {
                        Binding = o =>
                        {
                            var row = o as IList;
                            // Any item that is not a list, including null, binds to null.
                            return row != null ? row[columnIndex] : null;
                        }
                    };
                    dataFields.Add(dataField);
                }

                DataFields = dataFields;
            }
        }

        public override IList Items
        {
            get
            {
                if (items == null)
                {
                    var rows = new List<List<string>>();
                    if (!File.Exists(csvFileName))
                    {
                        items = rows;
                        return items;
                    }

                    using (var stream = File.OpenRead(csvFileName))
                    using (var reader = new CsvReader(stream, separator))
                    {
                        while (true)
                        {
                            var record = reader.ReadRecord();
                            // A null or zero-length record ends reading, so no rows after it are
                            // loaded.
                            if (record == null || record.Length == 0)
                            {
                                break;
                            }

                            rows.Add(record.ToList());
                        }

                        items = rows;
                    }
                }
                
                return items;
            }
            set { items = value; }
        }

        /// <summary>
        /// Keeps only ASCII letters, digits and underscores, and prefixes an underscore when the
        /// result starts with a digit. For example, "2nd Value (kg)" becomes "2ndValuekg" and then
        /// "_2ndValuekg", while null or empty input gives "_".
        /// </summary>
        public static string CreateIdentifier(string inputString)
        {
            if (string.IsNullOrEmpty(inputString))
            {
                return "_";
            }

            var s = Regex.Replace(inputString, @"[^a-zA-Z0-9_]", string.Empty);
            // A header made only of stripped characters leaves an empty string here, which becomes
            // a lone underscore.
            if (s.Length == 0 || char.IsDigit(s[0]))
            {
                s = "_" + s;
            }

            return s;
        }

        public class CsvColumn
        {
            public string Title { get; set; }

            public override bool Equals(object obj)
            {
                var column = obj as CsvColumn;
                return column != null && column.Title == Title;
            }
        }
    }
}
