namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// LisTableWriter is a class for writing tabular data to a .lis output file.
    /// </summary>
    /// <remarks>
    /// Initializes a new instance of the <see cref="LisTableWriter"/> class.
    /// </remarks>
    /// <param name="columnWidths">Column widths.</param>
    /// <param name="writer">Output stream writer.</param>
    public class LisTableWriter(IEnumerable<int> columnWidths, StreamWriter writer)
    {
        /// <summary>
        /// Number of blank characters written after each column, including the last one.
        /// </summary>
        private const int ColumnSpacing = 1;
        private readonly int[] columnWidths = [.. columnWidths];
        private readonly StreamWriter writer = writer;
        /// <summary>
        /// Counts one spacing character per column, so the separator line is as wide as a full row.
        /// Widths 10, 8 and 6 give 24 + 3 = 27 characters.
        /// </summary>
        private readonly int tableWidth = columnWidths.Sum() + columnWidths.Count();

        /// <summary>
        /// Begins to write a table.
        /// </summary>
        public void BeginTable()
        {
            this.WriteSeparator();
        }

        /// <summary>
        /// Ends to write a table.
        /// </summary>
        public void EndTable()
        {
            this.WriteSeparator();
        }

        /// <summary>
        /// Writes a separator, i.e., a line with '=' for the entire width of the table.
        /// </summary>
        public void WriteSeparator()
        {
            for (int i = 0; i < this.tableWidth; i++)
            {
                this.writer.Write("=");
            }

            this.writer.WriteLine();
        }

        /// <summary>
        /// Writes a row in the table.
        /// </summary>
        /// <param name="rowContent">Content of row.</param>
        public void WriteRow(string? rowContent = null)
        {
            // A null row writes an empty line; the text is otherwise written as given, without
            // column formatting.
            if (rowContent == null)
            {
                this.writer.WriteLine();
            }
            else
            {
                this.writer.WriteLine(rowContent);
            }
        }

        /// <summary>
        /// Writes multiple columns for one row.
        /// </summary>
        /// <param name="entries">Row entries.</param>
        public void WriteRow(params string[] entries)
        {
            for (int i = 0; i < entries.Length; i++)
            {
                // Extra entries beyond the defined columns are dropped; fewer entries leave the
                // trailing columns unwritten.
                if (i >= this.columnWidths.Length)
                {
                    break; // More entries than columns.
                }

                string text = entries[i];
                int width = this.columnWidths[i];

                string formatted;

                // Text longer than the column is cut to the width, so columns never shift. A null
                // entry throws here.
                if (text.Length > width)
                {
                    formatted = text.Substring(0, width);
                }
                else if (text.Length < width)
                {
                    // Left-align, i.e., pad right.
                    formatted = text.PadRight(width);
                }
                else
                {
                    formatted = text;
                }

                this.writer.Write(formatted);
                this.writer.Write(new string(' ', LisTableWriter.ColumnSpacing));
            }

            this.writer.WriteLine();
        }
    }
}
