/*
 * Formats a sequence of items as a fixed-width text table or writes it as CSV. Columns are
 * registered with a getter, unit and format. ToString first measures every formatted value to set
 * each column's width, then writes the header, unit and dash rows, one row per item, and a legend
 * of descriptions. Items are enumerated once per column while measuring and once more while
 * writing. WriteCsv uses the same formatting without padding.
 */
namespace GALDALOR.Sesam.Commons.IO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;

    public class Table<T>
    {
        /// <summary>
        /// Kept as given and enumerated several times, so a lazy query runs again on every pass.
        /// </summary>
        private readonly IEnumerable<T> items;
        private readonly List<Column> columns = new List<Column>();

        public Table(IEnumerable<T> items)
        {
            this.items = items;
            this.ColumnSeparator = " | ";
        }

        public class Column
        {
            public Alignment Alignment { get; set; }
            public string Description { get; set; }
            public string Header { get; set; }
            public Alignment HeaderAlignment { get; set; }
            public string Unit { get; set; }
            public string Format { get; set; }
            public Func<T, object> Getter { get; set; }
            /// <summary>
            /// Set by each ToString call to the widest of the header, the unit and every formatted
            /// value; Pad relies on it.
            /// </summary>
            public int Width { get; set; }

            /// <summary>
            /// Without a format, IFormattable values use the invariant culture, so 1.5 prints as
            /// 1.5 whatever the current culture. Other values use their own ToString.
            /// </summary>
            public string GetValue(T item)
            {
                var val = Getter(item);
                if (this.Format == null)
                {
                    if (val is IFormattable f2)
                    {
                        return f2.ToString(null, CultureInfo.InvariantCulture);
                    }

                    return val.ToString();
                }

                // Format is wrapped as a composite format item, so "0.00" becomes "{0:0.00}" and
                // 3.14159 prints as 3.14.
                var fmt = "{0:" + this.Format + "}";
                var res = string.Format(CultureInfo.InvariantCulture, fmt, val);
                // Rounding a small negative can print "-0", as -0.0004 does with format "0". That
                // exact text is shown as "0".
                if (res == "-0")
                {
                    res = "0";
                }

                return res;
            }

            /// <summary>
            /// Pads to Width, so ToString must have set it first. An alignment outside the three
            /// cases returns null.
            /// </summary>
            public string Pad(string text, Alignment alignment)
            {
                switch (alignment)
                {
                    case Alignment.Left:
                        return text.PadRight(this.Width);

                    case Alignment.Right:
                        return text.PadLeft(this.Width);

                    case Alignment.Center:
                        return text.PadCenter(this.Width);

                    default:
                        return null;
                }
            }
        }

        public string ColumnSeparator { get; set; }

        /// <summary>
        /// Unit defaults to an empty string because ToString reads its length when sizing the
        /// column.
        /// </summary>
        public void AddColumn(string header, string description, Func<T, object> getter, string unit = "", string format = null, Alignment alignment = Alignment.Right, Alignment headerAlignment = Alignment.Center)
        {
            this.columns.Add(new Column() { Header = header, Description = description, Unit = unit, Getter = getter, Format = format, Alignment = alignment, HeaderAlignment = headerAlignment });
        }

        public override string ToString()
        {
            foreach (var col in this.columns)
            {
                // Width starts at the longer of header and unit: header Mass, unit kg and values
                // up to 1200.5 give width 6.
                col.Width = Math.Max(col.Header.Length, col.Unit.Length);
                foreach (var item in this.items)
                {
                    var val = col.GetValue(item);
                    if (val.Length > col.Width)
                    {
                        col.Width = val.Length;
                    }
                }
            }

            var numCols = this.columns.Count;
            var sb = new StringBuilder();

            for (var i = 0; i < numCols; i++)
            {
                var col = this.columns[i];
                sb.Append(col.Pad(col.Header, col.HeaderAlignment));
                if (i != numCols - 1)
                {
                    sb.Append(this.ColumnSeparator);
                }
            }

            sb.AppendLine();

            for (var i = 0; i < numCols; i++)
            {
                var col = this.columns[i];
                sb.Append(col.Pad(col.Unit, col.HeaderAlignment));
                if (i != numCols - 1)
                {
                    sb.Append(this.ColumnSeparator);
                }
            }

            sb.AppendLine();

            // The dash row's separator swaps | for + and spaces for -, so the default " | "
            // becomes "-+-" and lines up with the header separators.
            var sep = this.ColumnSeparator.Replace('|', '+').Replace(" ", "-");
            for (var i = 0; i < numCols; i++)
            {
                sb.Append("-".Repeat(this.columns[i].Width));
                if (i != numCols - 1)
                {
                    sb.Append(sep);
                }
            }

            sb.AppendLine();

            foreach (var item in this.items)
            {
                for (var i = 0; i < numCols; i++)
                {
                    var col = this.columns[i];
                    var val = col.GetValue(item);
                    sb.Append(col.Pad(val, col.Alignment));
                    if (i != numCols - 1)
                    {
                        sb.Append(this.ColumnSeparator);
                    }
                }

                sb.AppendLine();
            }

            sb.AppendLine();
            // Descriptions are aligned after the longest header plus a colon and a space. Max
            // requires at least one column.
            var maxHeaderLetters = this.columns.Max(c => c.Header.Length);
            foreach (var col in this.columns)
            {
                sb.Append((col.Header + ":").PadRight(maxHeaderLetters + 2));
                sb.Append(col.Description);
                sb.AppendLine();
            }

            return sb.ToString();
        }

        public void WriteCsv(Stream s, string separator = ";")
        {
            // Disposing the writer at the end also closes the caller's stream.
            using var writer = new StreamWriter(s, System.Text.Encoding.UTF8);

            // Write header
            for (var i = 0; i < this.columns.Count; i++)
            {
                writer.Write(this.columns[i].Header);
                if (!string.IsNullOrEmpty(this.columns[i].Unit))
                {
                    // The unit follows the header after a space, as in Mass kg. With an empty unit
                    // only the header is written.
                    writer.Write(" " + this.columns[i].Unit);
                }

                if (i < this.columns.Count - 1)
                {
                    writer.Write(separator);
                }
            }

            writer.WriteLine();

            // Write rows
            foreach (var item in this.items)
            {
                for (var i = 0; i < this.columns.Count; i++)
                {
                    var col = this.columns[i];
                    writer.Write(col.GetValue(item));
                    if (i < this.columns.Count - 1)
                    {
                        writer.Write(separator);
                    }
                }

                writer.WriteLine();
            }
        }
    }
}
