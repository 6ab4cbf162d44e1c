/*
 * Moves tabular data between the clipboard and grids of objects. Every clipboard call goes through
 * ExecuteClipboardOperation, which retries calls that fail with a COMException and returns the
 * type's default value once the last attempt fails. Reading first looks for an object[,] stored
 * under the DataGrid type's format and otherwise parses tab-separated text with TextToArray.
 * GetOrganisedData then turns such a grid into row arrays and drops the blank rows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Threading;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    internal static class DataGridClipboardHelper
    {
        internal static object[,]? GetClipboardData()
        {
            return ExecuteClipboardOperation<object[,]>(() =>
            {
                // Returns null when the clipboard holds no text, even if a grid was stored under
                // the DataGrid format.
                if (!Clipboard.ContainsText())
                {
                    return null;
                }
                object[,]? output = null;
                var dataObject = Clipboard.GetDataObject();
                if (dataObject != null)
                {
                    // GetData(Type) looks up the format named after the type. The "as" cast gives
                    // null when the stored data is not an object[,], and that null sends the read
                    // on to the text fallback.
                    output = dataObject.GetData(typeof(DataGrid)) as object[,];
                }
                if (output == null && Clipboard.ContainsText())
                {
                    output = TextToArray(Clipboard.GetText());
                }
                return output;
            });
        }

        internal static void SetClipboardData(DataObject dataObject)
        {
            ExecuteClipboardOperation<bool>(() =>
            {
                Clipboard.SetDataObject(dataObject);
                return true; // Arbitrary return value to fit generic method signature
            });
        }

        internal static string GetClipboardText()
        {
            return ExecuteClipboardOperation(() => Clipboard.GetText());
        }

        internal static void SetClipboardText(string text)
        {
            ExecuteClipboardOperation<bool>(() =>
            {
                Clipboard.SetText(text);
                return true; // Arbitrary return value to fit generic method signature
            });
        }

        /// <summary>
        /// Only COMException is retried, and any other exception propagates. With the defaults
        /// there are up to 3 attempts with a 10 ms sleep between them and none after the last. A
        /// maxRetries of 0 or less returns default without calling the operation. The set methods
        /// discard the result, so a write that fails every time passes silently.
        /// </summary>
        internal static T? ExecuteClipboardOperation<T>(Func<T> operation, int maxRetries = 3, int retryDelayMs = 10)
        {
            for (int i = 0; i < maxRetries; i++)
            {
                try
                {
                    return operation();
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    if (i < maxRetries - 1)
                    {
                        System.Threading.Thread.Sleep(retryDelayMs);
                    }
                }
            }

            return default(T);
        }

        internal static List<object[]> GetOrganisedData(object[,] data)
        {
            var output = new List<object[]>();

            if (data == null)
            {
                return output;
            }

            for (int r = 0; r < data.GetLength(0); r++)
            {
                var row = new object[data.GetLength(1)];
                bool rowHasContent = false;
                for (int c = 0; c < data.GetLength(1); c++)
                {
                    row[c] = data[r, c];
                    // A row is kept only if at least one cell's ToString is not null, empty or
                    // whitespace. For example, rows ("a", null) and (" ", null) produce a single
                    // array, ["a", null].
                    if (!string.IsNullOrWhiteSpace(row[c]?.ToString()))
                    {
                        rowHasContent = true;
                    }
                }
                if (rowHasContent)
                {
                    output.Add(row);
                }
            }

            return output;
        }

        internal static object[,]? TextToArray(string text)
        {
            // Splits only on '\n', so each row of "\r\n" text keeps a '\r' until Trim removes it
            // from the last cell. Split always returns at least one element, so "" gives a 1x1
            // grid.
            string[] rows = text!.Split('\n');
            int numRows = rows.Length;
            int numCols = 0;
            foreach (var row in rows)
            {
                var cols = row.Split('\t');
                if (cols.Length > numCols)
                {
                    numCols = cols.Length;
                }
            }
            if (numRows == 0 || numCols == 0)
            {
                return null;
            }
            // The width comes from the widest row, and shorter rows leave their trailing cells
            // null. For example, "a\tb\r\nc" gives [["a","b"],["c",null]]. Text that ends in a
            // newline adds a final row whose first cell is "".
            var output = new object[numRows, numCols];
            for (int r = 0; r < numRows; r++)
            {
                var cols = rows[r].Split('\t');
                for (int c = 0; c < cols.Length; c++)
                {
                    output[r, c] = cols[c].Trim();
                }
            }
            return output;
        }
    }
}
