using System.Text.RegularExpressions;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace MELVENIX.SesamX.SesamWorkflows.Utilities
{
    /// <summary>
    /// Reads the first worksheet of an .xlsx file, or a whole .csv file, into rows of strings.
    /// Empty cells are returned as empty strings so that column positions stay aligned.
    /// </summary>
    public class ExcelReader
    {
        /// <summary>
        /// Data in Excel file as a rectangular list of lists of strings.
        /// </summary>
        /// <param name="filePath">Location of the file.</param>
        /// <returns>A list of list of strings.</returns>
        /// <exception cref="NotSupportedException"> is thrown when the method is used on an invalid file extension.</exception>
        public List<List<string>> ReadExcelFile(string filePath)
        {
            // The extension is lower-cased before the switch, so ".XLSX" and ".Csv" are accepted
            // too. Any other extension, or none, throws NotSupportedException.
            var fileType = Path.GetExtension(filePath).ToLower();
            switch (fileType)
            {
                case ".xlsx":
                    return ReadXlsxFile(filePath);
                case ".csv":
                    var csvReader = new CsvReader();
                    return csvReader.ReadCsvFile(filePath);
                default:
                    throw new NotSupportedException($"File extension {fileType} is not supported.");
            }
        }

        /// <summary>
        /// Data in Excel file as a rectangular list of lists of strings.
        /// </summary>
        /// <param name="filePath">Location of the file.</param>
        /// <returns>A list of list of strings.</returns>
        /// <exception cref="ArgumentException"> is thrown when the cell have an invalid name.</exception>
        public List<List<string>> ReadXlsxFile(string filePath)
        {
            var result = new List<List<string>>();
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(filePath, false))
            {
                var workbookPart = document.WorkbookPart;
                var sheets = workbookPart.Workbook.Sheets as Sheets;

                // A workbook with no sheets gives an empty result instead of an exception. Only
                // the first sheet is read; later sheets are ignored.
                if(sheets?.GetFirstChild<Sheet>() is not { } firstSheet)
                    return result;

                var worksheetPart = workbookPart.GetPartById(firstSheet.Id) as WorksheetPart;

                // First() throws when the worksheet holds no SheetData element, so the pattern
                // test below only guards against a null result.
                if(worksheetPart.Worksheet.Elements<SheetData>().First() is not { } sheetData)
                    return result;

                foreach (var row in sheetData.Elements<Row>())
                {
                    // Rows skipped in the file are not padded. Only the cells inside each listed
                    // row are filled to their column position, so rows can differ in length.
                    var rowAsList = GetCellsFromRowIncludingEmptyCells(row).Select(cell => this.GetCellValue(document, cell)).ToList();
                    result.Add(rowAsList);
                }
                return result;

            }
        }

        private string GetCellValue(SpreadsheetDocument document, Cell cell)
        {
            if (cell?.CellValue == null)
            {
                return string.Empty;
            }

            var value = cell.CellValue.InnerText;

            // Shared-string cells store an index into the workbook string table rather than the
            // text, for example "3" meaning the fourth item. Every other data type returns the raw
            // stored text.
            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString)
            {
                // ElementAt walks the table from the start on every lookup, so the cost grows with
                // both the table size and the cell count.
                return document.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(int.Parse(value)).InnerText;
            }

            return value;
        }

        /// <summary>
        /// This extension will allow for the iteration of cells like it was a list of cells, as opposed to a dictionary. 
        /// If a given cell is missing, it will return a null object. 
        /// This extension was added as Excel does not show null cells in the Row element. 
        /// </summary>
        /// <param name="row">An Open XML Spreadsheet Document Row.</param>
        /// <returns>An enumerable of cells in a Row.</returns>
        private static IEnumerable<Cell> GetCellsFromRowIncludingEmptyCells(Row row)
        {
            // currentCount is the zero-based column that the next yielded item stands for.
            int currentCount = 0;

            foreach(Cell cell in row.Descendants<Cell>())
            {
                string columnName = GetColumnName(cell.CellReference);
                int currentColumnIndex = ConvertColumnNameToNumber(columnName);

                // Yields one null for each column skipped since the last stored cell. For cells A1
                // and C1 the output is A, null, C.
                while (currentCount < currentColumnIndex)
                {
                    yield return (null);
                    currentCount++;
                }

                yield return (cell);
                currentCount++;
            }
        }

        /// <summary>
        /// Extracts cell name from cell reference
        /// </summary>
        /// <param name="cellReference">Cell reference in the format like A1</param>
        /// <returns>String cell name for example Cell reference "A1" will have cell name as "A".</returns>
        private static string GetColumnName(string cellReference)
        {
            // Takes the first run of letters, so "AB12" gives "AB". A cell with no reference fails
            // here, before any conversion is tried.
            Regex regex = new Regex("[A-Za-z]+");
            Match match = regex.Match(cellReference);

            return match.Value;
        }

        /// <summary>
        /// Converts a column name to a corresponding integer.
        /// The conversion is analogous to a conversion between base_26 and base_10. 
        /// Note that we use a bijective function for indexing alphabet here : 0 - A, 1 - B, 2 - C, ...
        /// </summary>
        /// <param name="columnName">A string that only contains upper case characters. For example, "CGH"</param>
        /// <returns>The corresponding integer number, base_10</returns>
        private static int ConvertColumnNameToNumber(string columnName)

        {
            // Only upper-case letters pass. Lower-case references taken from the regex above throw
            // ArgumentException.
            Regex regex = new Regex("^[A-Z]+$");
            if (!regex.IsMatch(columnName))
                throw new ArgumentException();

            char[] characters = columnName.ToCharArray();

            Array.Reverse(characters);

            int value = 0;
            for (var i = 0; i < characters.Length; i++)
            {
                var currentLetter = characters[i];
                // The lowest letter counts from zero and every higher letter from one. This is
                // bijective base 26: "A" is 0, "Z" is 25, "AA" is 1*26+0 = 26.
                var d = i == 0 ? ((int)currentLetter - 65) : ((int)currentLetter - 64);
                value += d * (int)Math.Pow(26, i);
            }

            return value;
        }
    }
}
