/*
 * Turns a concept table into Word tables, one for each column block returned by GetColumnBlocks.
 * Each table gets properties, a grid, a header row that repeats across pages, one row per item and
 * then one row per total item. The grid, rows and content steps are virtual, and
 * FlippedTableCreator overrides them. Every cell value is read with
 * WordReportGenerator.GetPropertyValue and formatted by the shared Converter in the current
 * culture. Pixel widths are converted to twips identically in grid columns and cells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.Reporting;
using Concepts = GALDALOR.Sesam.Commons.ConceptCore;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace GALDALOR.Sesam.Commons.ConceptCore.ReportGenerator
{
    using Table = DocumentFormat.OpenXml.Wordprocessing.Table;
    using Text = DocumentFormat.OpenXml.Wordprocessing.Text;

    public class TableCreator
    {
        /// <summary>
        /// Shared with subclasses; it turns each raw property value into display text for its
        /// column.
        /// </summary>
        protected readonly TableViewValueConverter Converter;

        public TableCreator(TableViewValueConverter converter)
        {
            Converter = converter;
        }

        public virtual IEnumerable<Table> CreateContent(Concepts.Table concept)
        {
            var blocks = concept.GetColumnBlocks();
            // The block lists are modified in place. When the table is split into blocks, each
            // block missing block 0's first column gets it prepended, so every split table repeats
            // that column; a single block is left unchanged.
            if (blocks.Count > 1 && concept.DuplicateFirstColumn)
            {
                var firstColumn = blocks[0][0];

                foreach (var cb in blocks.Where(cb => !cb.Contains(firstColumn)))
                {
                    cb.Insert(0, firstColumn);
                }
            }
            
            // ToList builds every table now rather than lazily on enumeration.
            return blocks.Select(cb => CreateContent(concept, cb)).ToList();
        }

        protected virtual Table CreateContent(Concepts.Table concept, IList<TableColumn> blockColumns)
        {
            Table table = CreateTable();
            
            table.AppendChild(CreateTableGrid(concept, blockColumns));
            // The header is appended before any data rows, so it is the first TableRow found
            // below.
            table.AppendChild(CreateTableHeader(blockColumns));
            CreateTableRows(concept, blockColumns).ForEach(c => table.AppendChild(c));
            
            TableRow headerRow = table.GetFirstChild<TableRow>();
            if (headerRow.TableRowProperties == null)
            {
                headerRow.TableRowProperties = new TableRowProperties();
            }
            
            // TableHeader tells Word to repeat this row at the top of each page the table spans.
            headerRow.TableRowProperties.AppendChild(new TableHeader());
            
            return table;
        }

        protected Table CreateTable()
        {
            var table = new Table();

            // Width is given as a percentage of the available width. Only dashed top and bottom
            // borders are set, so the table has no side or inner lines unless cells add them.
            table.AppendChild(new TableProperties(new OpenXmlElement[]
            {
                new TableWidth
                {
                    Type = new EnumValue<TableWidthUnitValues>(TableWidthUnitValues.Pct),
                    Width = "99%"
                },
                new TableBorders(new OpenXmlElement[]
                {
                    new TopBorder { Val = new EnumValue<BorderValues>(BorderValues.DashSmallGap), Size = 1U },
                    new BottomBorder { Val = new EnumValue<BorderValues>(BorderValues.DashSmallGap), Size = 1U },
                })
            }));
            
            return table;
        }

        /// <summary>
        /// Each cell holds exactly one paragraph with one run. A null width gives an Auto-width
        /// cell, and null text gives an empty cell.
        /// </summary>
        protected TableCell CreateTableCell(double? width, object text)
        {
            var cell = new TableCell();
            var cellWidth = new TableCellWidth();
            if (width.HasValue)
            {
                cellWidth.Type = TableWidthUnitValues.Dxa;
                // Converts 96-dpi pixels to twips (1440 per inch): 96 px gives 1440 dxa, and 100
                // px gives 1500. Invariant culture keeps the output stable; a fractional
                // result is rounded to a whole twip.
                cellWidth.Width = ((long)Math.Round((width.Value * 1440) / 96)).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                cellWidth.Type = TableWidthUnitValues.Auto;
            }
            
            cell.AppendChild(new TableCellProperties(cellWidth));

            var formatedText = text != null ? text.ToString() : string.Empty;
            cell.AppendChild(new Paragraph(new Run(new Text(formatedText))));

            return cell;
        }

        protected virtual TableGrid CreateTableGrid(Concepts.Table concept, IList<TableColumn> blockColumns)
        {
            var tableGrid = new TableGrid();
            foreach (var column in blockColumns)
            {
                var gridColumn = new GridColumn();
                if (column.Width.HasValue)
                {
                    // The conversion matches CreateTableCell so grid and cell widths agree. A
                    // column without a width leaves its GridColumn width unset.
                    gridColumn.Width = ((long)Math.Round((column.Width.Value * 1440) / 96)).ToString(CultureInfo.InvariantCulture);
                }
                
                tableGrid.AppendChild(gridColumn);
            }

            return tableGrid;
        }

        protected virtual IEnumerable<TableRow> CreateTableRows(Concepts.Table concept, IList<TableColumn> blockColumns)
        {
            var rows = new List<TableRow>();
            var dataSource = concept.GetActualDataSource();
            // When the item list is null, no rows are produced at all, including the total rows.
            var items = concept.GetActualItems();
            if (items == null)
            {
                return rows;
            }

            foreach (var item in items)
            {
                var row = new TableRow();

                foreach (var column in blockColumns)
                {
                    var value = WordReportGenerator.GetPropertyValue(item, column.PropertyName);
                    var formattedValue = Converter.Convert(value, typeof(string), column, CultureInfo.CurrentCulture);

                    row.AppendChild(CreateTableCell(column.Width, formattedValue));
                }

                rows.Add(row);
            }

            // Total rows follow the item rows, and only the first one gets a dashed top border to
            // separate totals from data. With two total items, only the first row is bordered.
            if (dataSource.TotalItems != null)
            {
                var firstRow = true;
                foreach (var item in dataSource.TotalItems)
                {
                    var row = new TableRow();

                    foreach (var column in blockColumns)
                    {
                        var value = WordReportGenerator.GetPropertyValue(item, column.PropertyName);
                        var formattedValue = Converter.Convert(value, typeof(string), column, CultureInfo.CurrentCulture);

                        var cell = CreateTableCell(column.Width, formattedValue);

                        if (firstRow)
                        {
                            // CreateTableCell already appends cell properties, so this normally
                            // reuses them and the borders join the existing width setting.
                            cell.TableCellProperties ??= new TableCellProperties();

                            var cellBorders = new TableCellBorders();
                            var topBorder = new TopBorder {Val = new EnumValue<BorderValues>(BorderValues.DashSmallGap), Size = 1U};
                            cellBorders.AppendChild(topBorder);
                            
                            cell.TableCellProperties.AppendChild(cellBorders);
                        }
                        
                        row.AppendChild(cell);
                    }

                    // This is cleared after the first total row, so later total rows get no top
                    // border.
                    firstRow = false;
                    rows.Add(row);
                }
            }

            return rows;
        }

        /// <summary>
        /// Each header cell uses the column's width and formatted header and gets a dashed bottom
        /// border, forming a line under the header row.
        /// </summary>
        private TableRow CreateTableHeader(IEnumerable<TableColumn> blockColumns)
        {
            var headerRow = new TableRow();
            
            foreach (var column in blockColumns)
            {
                var borders = new TableCellBorders();
                var bottomBorder = new BottomBorder {Val = new EnumValue<BorderValues>(BorderValues.DashSmallGap), Size = 1U};
                borders.AppendChild(bottomBorder);

                var cell = CreateTableCell(column.Width, column.GetFormattedHeader());
                cell.TableCellProperties ??= new TableCellProperties();
                cell.TableCellProperties.AppendChild(borders);
                
                headerRow.AppendChild(cell);
            }

            return headerRow;
        }
    }
}
