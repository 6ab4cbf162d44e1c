/*
 * Exports workspace concepts to an .xlsx workbook with the Open XML SDK, then opens the file
 * through the shell. GenerateReport walks the concepts and looks up a results view for each one by
 * its runtime type. For each view tab it calls CreateWorkSheet, and a table gets a single call.
 * CreateWorkSheet adds a worksheet part and fills it through GenerateTableConceptSheetData or
 * through GenerateSheetData, CreateRows and CreateTablePropertyRows, which lay out header rows
 * over value rows and expand 3D points, vectors and positions into three columns. Cells come from
 * the CreateCell overloads, and GenerateWorksheetName makes sheet names fit and differ only after
 * every sheet exists, just before the save.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore.ReportGenerator
{
    using OBBEBEX.One.Geometry;
    using OBBEBEX.Sigma.ApplicationCore;
    using OBBEBEX.Sigma.ConceptCore;
    using GALDALOR.Commons.ModelCore;
    using GALDALOR.Sesam.Commons.ApplicationCore;
    using GALDALOR.Sesam.Commons.ConceptCore.Localization;
    using GALDALOR.Sesam.Commons.Quantities;
    using global::DocumentFormat.OpenXml;
    using global::DocumentFormat.OpenXml.Packaging;
    using global::DocumentFormat.OpenXml.Spreadsheet;
    using QuantityTypes;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Process = System.Diagnostics.Process;
    using Table = GALDALOR.Sesam.Commons.ConceptCore.Table;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Holds only the injected services, and each GenerateReport call builds a fresh workbook, so
    /// one instance can be reused for several reports.
    /// </summary>
    public class WorkspaceReportGenerator : ILocalizable
    {
        /// <summary>
        /// Used only to check whether a current workspace exists and, in CreateRows and
        /// CreateTablePropertyRows, to get the display unit symbol written into quantity headers.
        /// </summary>
        readonly IWorkspaceService workspaceService;
        /// <summary>
        /// Applied only in GenerateWorksheetName; CreateWorkSheet builds names of any length, so
        /// truncation waits until every sheet has been added.
        /// </summary>
        private const int MaxWorksheetNameLength = 31;

        /// <summary>
        /// Receives any exception thrown while the workbook is built or opened; GenerateReport does
        /// not rethrow.
        /// </summary>
        private readonly IExceptionService exceptionService;
        /// <summary>
        /// The localization service does double duty: GenerateReport casts it to
        /// IResultsViewProvider to find tab layouts, and if that cast fails no report is written.
        /// </summary>
        public WorkspaceReportGenerator(ILocalizationService localizationService, IWorkspaceService workspaceService, IExceptionService exceptionService)
        {
            this.LocalizationService = localizationService;
            this.workspaceService = workspaceService;
            this.exceptionService = exceptionService;
        }

        public ILocalizationService LocalizationService { get; private set; }

        /// <summary>
        /// A null workspace, or a localization service with no results views, makes this a silent
        /// no-op; otherwise the workbook named after the workspace is replaced on every call.
        /// </summary>
        public void GenerateReport(IWorkspace workspace, IEnumerable<IConcept> concepts)
        {
            if (workspace == null)
            {
                return;
            }
            var resultsProvider = LocalizationService as IResultsViewProvider;
            if (resultsProvider == null)
            {
                return;
            }
            try
            {
                // The name is the workspace name plus .xlsx, resolved by GetFilePath, so each
                // report for the same workspace overwrites the previous one.
                var fileName = workspace.GetFilePath(workspace.Name + ".xlsx");
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                // Disposing the document at the end of the using block writes the package to disk,
                // which must finish before the shell is asked to open the file below.
                using (SpreadsheetDocument spreadsheet = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
                {
                    // Add a WorkbookPart to the document.
                    WorkbookPart workbookPart = spreadsheet.AddWorkbookPart();
                    workbookPart.Workbook = new Workbook();

                    // Add Sheets to the Workbook.
                    Sheets sheets = spreadsheet.WorkbookPart.Workbook.AppendChild(new Sheets());
                    // Dispatch order matters: a concept that is both an ITable and an
                    // IResultsProvider is exported only as a table, and only concepts that are
                    // neither fall back to a view found by the concept's own type.
                    foreach (var concept in concepts)
                    {
                        var table = concept as ITable;
                        if (table != null)
                        {
                            // A table gets exactly one sheet and is passed no tab, so
                            // CreateWorkSheet names the sheet after the table alone.
                            this.CreateWorkSheet(workbookPart, sheets, table, table.Name, null);
                            continue;
                        }
                        var resultConcept = concept as IResultsProvider;
                        if (resultConcept != null)
                        {
                            // The view is chosen by the runtime type of each Results object, not
                            // of the concept, and a type with no view produces no sheet.
                            var results = resultConcept.GetResults().ToArray();
                            foreach (var result in results)
                            {
                                if (result.SubResultSets == null)
                                {
                                    var view = resultsProvider.GetResultsView(result.Results.GetType());
                                    if (view != null)
                                    {
                                        foreach (var tab in view.Tabs)
                                        {
                                            this.CreateWorkSheet(workbookPart, sheets, result.Results, result.Title, tab);
                                        }
                                    }
                                }
                                else
                                {
                                    // When sub-result sets exist, the parent's own Results are not
                                    // exported; each sub-result gets sheets titled by its own
                                    // title.
                                    foreach (var subResult in result.SubResultSets)
                                    {
                                        var view = resultsProvider.GetResultsView(subResult.Results.GetType());
                                        if (view != null)
                                        {
                                            foreach (var tab in view.Tabs)
                                            {
                                                this.CreateWorkSheet(workbookPart, sheets, subResult.Results, subResult.Title, tab);
                                            }
                                        }
                                    }
                                }
                            }
                            continue;
                        }

                        // Concepts whose type has no view are skipped without any sheet or
                        // message.
                        var conceptView = resultsProvider.GetResultsView(concept.GetType());
                        if (conceptView != null)
                        {
                            foreach (var tab in conceptView.Tabs)
                            {
                                this.CreateWorkSheet(workbookPart, sheets, concept, concept.Name, tab);
                            }
                        }
                    }
                    // Names are fixed only after every sheet exists, because finding duplicates
                    // needs the full set of names.
                    this.GenerateWorksheetName(sheets);
                    workbookPart.Workbook.Save();
                }
                // Open the generated file in Excel
                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                // Failures anywhere, such as a locked output file that cannot be deleted or a
                // failed shell launch, are traced and swallowed, so the caller gets no signal.
                this.exceptionService.Trace(e);
            }
        }

        /// <summary>
        /// Adds one worksheet part, fills it and registers it in Sheets; the Sheet entry points at
        /// the part by relationship id, so the part must be added before GetIdOfPart is called.
        /// </summary>
        private void CreateWorkSheet(WorkbookPart workbookPart, Sheets sheets, object concept, string conceptName, Tab tab)
        {
            // Add a blank WorksheetPart.
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            var sheetData = new SheetData();
            worksheetPart.Worksheet = new Worksheet(sheetData);

            // The id is one more than the largest id present, e.g. ids 1, 2 and 4 give 5, and the
            // first sheet gets 1; this sheet is appended only at the end of the method, so it is
            // not counted in its own id.
            UInt32Value sheetId = 1;
            if (sheets.Elements<Sheet>().Any())
            {
                sheetId = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).Max() + 1;
            }

            // Only slashes are replaced here, e.g. concept Loads/Wind with tab Summary gives
            // Loads_Wind_Summary; overlong or repeated names are left for GenerateWorksheetName.
            Sheet sheet = new Sheet()
            {
                Id = workbookPart.GetIdOfPart(worksheetPart),
                SheetId = sheetId,
                Name = tab == null ? conceptName.Replace("/", "_") : string.Format("{0}_{1}", conceptName.Replace("/", "_"), tab.Header)
            };
            // The check is on the concrete Table class, not the ITable interface, so other ITable
            // implementations go down the tab-driven path.
            if (concept is Table)
            {
                this.GenerateTableConceptSheetData(sheetData, concept as Table);
            }
            else
            {
                this.GenerateSheetData(sheetData, concept, tab);
            }
            sheets.AppendChild(sheet);
        }

        /// <summary>
        /// Scalar properties come first as one header row and one value row, then each table
        /// property adds its own block of rows below them.
        /// </summary>
        private void GenerateSheetData(SheetData sheetData, object concept, Tab tab)
        {
            var properties = this.GetProperties(tab);
            // GetProperties already returns a List, so the cast normally succeeds and both row
            // builders share one list without enumerating it again.
            var ps = properties as IList<Property> ?? properties.ToList();
            this.CreateRows(sheetData, concept, ps);
            this.CreateTablePropertyRows(sheetData, concept, ps);
        }

        /// <summary>
        /// Writes one header row, then one row per item in the data source's AllItems.
        /// </summary>
        private void GenerateTableConceptSheetData(SheetData sheetData, Table table)
        {
            var dataSource = table.GetActualDataSource();
            // The header row is built from the first item. A table with no items produces an empty
            // sheet with no header either.
            var items = table.GetActualItems();
            if (items == null || items.Count == 0)
            {
                return;
            }
            var item = items[0];
            Row headerRow = sheetData.AppendChild(new Row());
            // Headers follow column order; a point or vector column takes three header cells, e.g.
            // Origin gives Origin X, Origin Y and Origin Z, matching the three value cells
            // AppendValue writes for it.
            foreach (var column in table.Columns)
            {
                var header = column.Header;
                var value = WordReportGenerator.GetPropertyValue(item, column.PropertyName);
                if (value is Point3D || value is Vector3D)
                {
                    headerRow.AppendChild(this.CreateCell(string.Format("{0} X", header)));
                    headerRow.AppendChild(this.CreateCell(string.Format("{0} Y", header)));
                    headerRow.AppendChild(this.CreateCell(string.Format("{0} Z", header)));
                }
                else if (value is Position3D)
                {
                    // Position3D headers show the column's unit symbol, the same symbol
                    // AppendValue uses to convert the components.
                    headerRow.AppendChild(this.CreateCell(string.Format("{0} X [{1}]", header, column.Unit)));
                    headerRow.AppendChild(this.CreateCell(string.Format("{0} Y [{1}]", header, column.Unit)));
                    headerRow.AppendChild(this.CreateCell(string.Format("{0} Z [{1}]", header, column.Unit)));
                }
                else
                {
                    // Quantity headers show the column unit only while a workspace is open, but
                    // the value cells are converted with the column unit either way.
                    if (value is IQuantity && this.workspaceService.GetCurrentWorkspace() != null)
                    {
                        header = string.Format("{0} [{1}]", header, column.Unit);
                    }
                    headerRow.AppendChild(this.CreateCell(header));
                }
            }
            // Headers are built from GetActualItems while values come from the data source's
            // AllItems, so the two collections are read separately.
            if (dataSource.AllItems == null)
            {
                return;
            }
            // A row is opened before the loop and a new one after each item, so when AllItems is
            // not null the sheet ends with one empty row.
            Row itemRow = sheetData.AppendChild(new Row());
            foreach (var i in dataSource.AllItems)
            {
                foreach (var column in table.Columns)
                {
                    // Columns whose DataField is "Splitter" get a header cell and an empty value
                    // cell, so later value cells stay under their headers.
                    if (!string.Equals(column.DataField, "Splitter"))
                    {
                        // Passing the column's unit symbol and format makes numbers appear in the
                        // column unit and with the column's number format.
                        this.AppendValue(itemRow, i, column.PropertyName, column.Unit, column.Format);
                    }
                    else
                    {
                        itemRow.AppendChild(this.CreateCell(string.Empty));
                    }
                }
                itemRow = sheetData.AppendChild(new Row());
            }
        }

        /// <summary>
        /// Flattens the tab's groups in group order into one list; header and value columns follow
        /// that order.
        /// </summary>
        private IEnumerable<Property> GetProperties(Tab tab)
        {
            return tab.Groups.SelectMany(group => group.Properties).ToList();
        }

        /// <summary>
        /// Appends one or three cells for a single value. With no property name the object itself
        /// is the value; otherwise the property is read by reflection on the runtime type. A
        /// quantity is written as a number in the given unit symbol if there is one, otherwise in
        /// UnitProvider's display unit for its type, otherwise in its stored unit.
        /// </summary>
        private void AppendValue(Row rowValue, object concept, string propertyName, string rowValueUnitSymbol = null, string rowValueFormat = null)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                // This branch serves table columns with a blank name, where each list item is
                // itself the cell value.
                IQuantity quantity = concept as IQuantity;
                if (quantity != null)
                {
                    double doubleValue = quantity.Value;
                    if (!string.IsNullOrEmpty(rowValueUnitSymbol))
                    {
                        // An explicit unit symbol wins over the display unit, e.g. 2.5 m converted
                        // to the unit found for mm is written as 2500.
                        var rowUnit = UnitProvider.Default.GetUnit(rowValueUnitSymbol);
                        doubleValue = quantity.ConvertTo(rowUnit);
                    }
                    else
                    {
                        IQuantity displayUnit;
                        string symbol;
                        if (UnitProvider.Default.TryGetDisplayUnit(quantity.GetType(), out displayUnit, out symbol))
                        {
                            doubleValue = quantity.ConvertTo(displayUnit);
                        }
                    }
                    rowValue.AppendChild(this.CreateCell(doubleValue, rowValueFormat));
                    return;
                }
                // A value with no property name that is not a quantity is written as its ToString
                // text.
                rowValue.AppendChild(this.CreateCell(concept.ToString()));
                return;
            }

            // References are written as their ToString text without reading the property, so the
            // property name is ignored for them.
            if (concept is IReference)
            {
                rowValue.AppendChild(this.CreateCell(concept.ToString()));
                return;
            }
            // The named property must exist on the runtime type; GetProperty returns null for an
            // unknown name, and the call then throws.
            object value = concept.GetType().GetProperty(propertyName).GetValue(concept);
            // A null value still takes one cell, so the cells after it stay under their headers.
            if (value == null)
            {
                rowValue.AppendChild(this.CreateCell(string.Empty));
                return;
            }
            // Points and vectors are written as three numbers without any unit conversion.
            if (value is Point3D)
            {
                rowValue.AppendChild(this.CreateCell(((Point3D)value).X, rowValueFormat));
                rowValue.AppendChild(this.CreateCell(((Point3D)value).Y, rowValueFormat));
                rowValue.AppendChild(this.CreateCell(((Point3D)value).Z, rowValueFormat));
                return;
            }
            if (value is Vector3D)
            {
                rowValue.AppendChild(this.CreateCell(((Vector3D)value).X, rowValueFormat));
                rowValue.AppendChild(this.CreateCell(((Vector3D)value).Y, rowValueFormat));
                rowValue.AppendChild(this.CreateCell(((Vector3D)value).Z, rowValueFormat));
                return;
            }
            if (value is Position3D)
            {
                // With a unit symbol the Position3D components are converted to that unit;
                // otherwise they are written as their raw Value, matching the [m] headers.
                if (!string.IsNullOrEmpty(rowValueUnitSymbol))
                {
                    // The unit symbol has to resolve to a Length unit, since the result is cast to
                    // Length before converting each component.
                    var positionUnit = (Length)UnitProvider.Default.GetUnit(rowValueUnitSymbol);
                    rowValue.AppendChild(this.CreateCell(((Position3D)value).X.ConvertTo(positionUnit), rowValueFormat));
                    rowValue.AppendChild(this.CreateCell(((Position3D)value).Y.ConvertTo(positionUnit), rowValueFormat));
                    rowValue.AppendChild(this.CreateCell(((Position3D)value).Z.ConvertTo(positionUnit), rowValueFormat));
                    return;
                }
                rowValue.AppendChild(this.CreateCell(((Position3D)value).X.Value, rowValueFormat));
                rowValue.AppendChild(this.CreateCell(((Position3D)value).Y.Value, rowValueFormat));
                rowValue.AppendChild(this.CreateCell(((Position3D)value).Z.Value, rowValueFormat));
                return;
            }
            // Uses the same conversion order as the no-property-name branch above: explicit unit
            // symbol, then display unit, then stored value.
            var quantityValue = value as IQuantity;
            if (quantityValue != null)
            {
                double doubleValue = quantityValue.Value;
                if (!string.IsNullOrEmpty(rowValueUnitSymbol))
                {
                    var rowUnit = UnitProvider.Default.GetUnit(rowValueUnitSymbol);
                    doubleValue = quantityValue.ConvertTo(rowUnit);
                }
                else
                {
                    IQuantity displayUnit;
                    string symbol;
                    if (UnitProvider.Default.TryGetDisplayUnit(quantityValue.GetType(), out displayUnit, out symbol))
                    {
                        doubleValue = quantityValue.ConvertTo(displayUnit);
                    }
                }
                rowValue.AppendChild(this.CreateCell(doubleValue, rowValueFormat));
                return;
            }
            // Anything left goes to CreateCell(object): a double stays numeric, and any other
            // type, including integers and decimals, becomes inline text.
            rowValue.AppendChild(this.CreateCell(value, rowValueFormat));
        }

        /// <summary>
        /// Writes the scalar properties as two rows, headers first and values second, with one or
        /// three cells per property. If there are no scalar properties, including when the list is
        /// empty, no rows are added.
        /// </summary>
        private void CreateRows(SheetData sheetData, object concept, IEnumerable<Property> properties)
        {
            var propertyList = properties as IList<Property> ?? properties.ToList();
            if (propertyList.All(p => p is TableProperty))
            {
                return;
            }

            Row owner = sheetData.AppendChild(new Row());
            Row valueRow = sheetData.AppendChild(new Row());
            foreach (var property in propertyList.Where(p => !(p is TableProperty)))
            {
                var header = property.Header;
                // The value is read here only to choose the header shape; AppendValue reads the
                // property again to fill the cell.
                object value = concept.GetType().GetProperty(property.Name).GetValue(concept);
                if (value is Point3D || value is Vector3D)
                {
                    owner.AppendChild(this.CreateCell(string.Format("{0} X", header)));
                    owner.AppendChild(this.CreateCell(string.Format("{0} Y", header)));
                    owner.AppendChild(this.CreateCell(string.Format("{0} Z", header)));
                }
                else if (value is Position3D)
                {
                    // Position3D headers say metres because AppendValue gets no unit symbol here
                    // and writes the components' raw values.
                    owner.AppendChild(this.CreateCell(string.Format("{0} X [m]", header)));
                    owner.AppendChild(this.CreateCell(string.Format("{0} Y [m]", header)));
                    owner.AppendChild(this.CreateCell(string.Format("{0} Z [m]", header)));
                }
                else
                {
                    var quantity = value as IQuantity;
                    if (quantity != null)
                    {
                        // The bracketed unit is the workspace's display unit for the quantity's
                        // runtime type, while AppendValue converts through UnitProvider.Default's
                        // display unit; with no open workspace the header shows no unit.
                        var workspace = this.workspaceService.GetCurrentWorkspace();
                        if (workspace != null)
                        {
                            string unit = workspace.GetDisplayUnit(quantity.GetType());
                            header = string.Format("{0} [{1}]", header, unit);
                        }
                    }
                    owner.AppendChild(this.CreateCell(header));
                }
                this.AppendValue(valueRow, concept, property.Name);
            }
        }

        /// <summary>
        /// Each table property gets its own block: a header row built from the first list item,
        /// then one row per item, then an empty row. A value that is not an IList, or is an empty
        /// one, still leaves two rows with no cells.
        /// </summary>
        private void CreateTablePropertyRows(SheetData sheetData, object concept, IEnumerable<Property> properties)
        {
            foreach (var property in properties.Where(p => p is TableProperty))
            {
                Row header = sheetData.AppendChild(new Row());
                Row valueRow = sheetData.AppendChild(new Row());

                var tableProperty = property as TableProperty;
                if (tableProperty != null)
                {
                    var items = concept.GetType().GetProperty(tableProperty.Name).GetValue(concept) as IList;
                    foreach (var column in tableProperty.TableColumns)
                    {
                        var header1 = column.Header;
                        if (items != null && items.Count > 0)
                        {
                            // Headers depend on the first item only, so every item is expected to
                            // share its value shapes; e.g. a Point3D in the first item's column
                            // gives three headers for every row.
                            var item = items[0];
                            // A blank column name makes the item itself the column's value,
                            // matching how AppendValue treats an empty property name.
                            var value = string.IsNullOrWhiteSpace(column.Name) ? item : item.GetType().GetProperty(column.Name).GetValue(item);
                            if (value is Point3D || value is Vector3D)
                            {
                                header.AppendChild(this.CreateCell(string.Format("{0} X", header1)));
                                header.AppendChild(this.CreateCell(string.Format("{0} Y", header1)));
                                header.AppendChild(this.CreateCell(string.Format("{0} Z", header1)));
                            }
                            else if (value is Position3D)
                            {
                                header.AppendChild(this.CreateCell(string.Format("{0} X [m]", header1)));
                                header.AppendChild(this.CreateCell(string.Format("{0} Y [m]", header1)));
                                header.AppendChild(this.CreateCell(string.Format("{0} Z [m]", header1)));
                            }
                            else
                            {
                                var quantity = value as IQuantity;
                                if (quantity != null)
                                {
                                    var workspace = this.workspaceService.GetCurrentWorkspace();
                                    if (workspace != null)
                                    {
                                        string unit = workspace.GetDisplayUnit(quantity.GetType());
                                        header1 = string.Format("{0} [{1}]", header1, unit);
                                    }
                                }
                                header.AppendChild(this.CreateCell(header1));
                            }
                        }
                    }
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            foreach (var column in tableProperty.TableColumns)
                            {
                                this.AppendValue(valueRow, item, column.Name);
                            }
                            // Opening a new row after each item leaves an empty row at the end of
                            // the block, which separates it from the next table property's header.
                            valueRow = sheetData.AppendChild(new Row());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The text is stored inline in the cell instead of in a shared string table, so the
        /// workbook needs no shared strings part.
        /// </summary>
        private Cell CreateCell(string cellValue)
        {
            Cell cell = new Cell();
            cell.DataType = CellValues.InlineString;

            var inlineString = new InlineString();
            var t = new Text { Text = cellValue };
            inlineString.AppendChild(t);

            cell.AppendChild(inlineString);
            return cell;
        }

        /// <summary>
        /// NaN and both infinities are written as the text NaN in an inline string cell instead of
        /// as a number.
        /// </summary>
        private Cell CreateCell(double cellValue, string cellValueFormat = null)
        {
            if (double.IsNaN(cellValue) || double.IsInfinity(cellValue))
            {
                return this.CreateCell(Double.NaN.ToString(CultureInfo.InvariantCulture));
            }
            Cell cell = new Cell();
            cell.DataType = CellValues.Number;
            string value;
            if (!string.IsNullOrEmpty(cellValueFormat))
            {
                // The format is spliced into a composite format, e.g. F2 gives {0:F2} and 3.14159
                // becomes 3.14; invariant culture keeps a point as the decimal separator in the
                // stored number.
                var format = "{0:" + cellValueFormat + "}";
                value = string.Format(CultureInfo.InvariantCulture, format, cellValue);
            }
            else
            {
                value = cellValue.ToString(CultureInfo.InvariantCulture);
            }

            var cv = new CellValue { Text = value };
            cell.AppendChild(cv);
            return cell;
        }

        /// <summary>
        /// Chooses the cell kind by runtime type: only a boxed double becomes a numeric cell,
        /// everything else is written through ToString.
        /// </summary>
        private Cell CreateCell(object cellValue, string cellValueFormat = null)
        {
            if (cellValue is double)
            {
                return this.CreateCell((double)cellValue, cellValueFormat);
            }
            return this.CreateCell(cellValue.ToString());
        }

        /// <summary>
        /// Makes two passes over the finished Sheets list: first it truncates long names, then it
        /// makes repeated names differ by appending each sheet's numeric id.
        /// </summary>
        private void GenerateWorksheetName(Sheets sheets)
        {
            foreach (var s in sheets.Elements<Sheet>())
            {
                // Max sheetname length in Excel doc is 31
                if (s.Name.Value.Length > MaxWorksheetNameLength)
                {
                    // Can not have slashes in sheetnames, trim and remove slash if present
                    s.Name = s.Name.Value.Substring(0, MaxWorksheetNameLength).Replace("/", "_");
                }
            }

            // Duplicates are found after truncation, so names that differed only beyond the 31st
            // character are caught too; every sheet with a repeated name is renamed, the first one
            // included.
            var duplictaeSheetsKeys = sheets.Elements<Sheet>()
                .GroupBy(s => s.Name.Value).Select(n => new { n.Key, Count = n.Count() }).Where(c => c.Count > 1)
                .Select(n => n.Key).ToList();

            foreach (var s in sheets.Elements<Sheet>())
            {
                if (duplictaeSheetsKeys.Contains(s.Name.Value))
                {
                    // If name too long, trim to fit
                    if (s.Name.Value.Length >= 28)
                    {
                        s.Name = string.Format("{0}_{1}", s.Name.Value.Substring(0, 28), s.SheetId);
                    }
                    else
                    {
                        s.Name = string.Format("{0}_{1}", s.Name.Value, s.SheetId);
                    }
                }
            }
        }
    }
}
