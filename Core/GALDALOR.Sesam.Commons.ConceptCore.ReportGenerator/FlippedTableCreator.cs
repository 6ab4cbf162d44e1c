/*
 * Builds a single Word table with rows and columns swapped: each column, except those whose
 * DataField is "Splitter", becomes a row. Each row starts with that column's formatted header and
 * then has one cell per data item. CreateContent bypasses the base class's column blocks and
 * header row, and calls the overridden CreateTableGrid and CreateTableRows. Both overrides read
 * the data source and cap the item count with the same bound, so every row matches the grid's
 * column count.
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

    public class FlippedTableCreator : TableCreator
    {
        /// <summary>
        /// Cap on total grid columns, counting the header column, so at most 62 item columns are
        /// produced.
        /// </summary>
        private const int MaxColumnNumber = 63;

        public FlippedTableCreator(TableViewValueConverter converter) : base(converter)
        {
        }

        public override IEnumerable<Table> CreateContent(Concepts.Table concept)
        {
            Table table = CreateTable();

            // The comparison is ordinal and case-sensitive, so only an exact "Splitter" DataField
            // is dropped.
            var columns = concept.Columns.Where(column => string.CompareOrdinal(column.DataField, "Splitter") != 0).ToList();

            table.AppendChild(CreateTableGrid(concept, columns));

            // Unlike the base class, no header row is added and no row is marked to repeat,
            // because headers sit in each row's first cell.
            CreateTableRows(concept, columns).ForEach(c => table.AppendChild(c));

            return new List<Table> { table };
        }

        protected override TableGrid CreateTableGrid(Concepts.Table concept, IList<TableColumn> blockColumns)
        {
            var tableGrid = new TableGrid();

            var dataSource = concept.GetActualDataSource();
            // With no data source the grid stays empty, and CreateTableRows also returns nothing,
            // so the table holds only its properties.
            if (dataSource != null)
            {
                tableGrid.AppendChild(new GridColumn());

                // One grid column per item up to the cap: 5 items give 6 grid columns in total,
                // and 100 items give 63.
                for (int i = 0; i < MaxColumnNumber - 1 && i < dataSource.Items.Count; i++)
                {
                    var gridColumn = new GridColumn();
                    tableGrid.AppendChild(gridColumn);
                }
            }

            return tableGrid;
        }

        protected override IEnumerable<TableRow> CreateTableRows(Concepts.Table concept, IList<TableColumn> blockColumns)
        {
            var rows = new List<TableRow>();
            // Returning early here means CreateTableRow is only reached with a data source, so its
            // throw does not fire through this path.
            if (concept.GetActualDataSource() == null)
            {
                return rows;
            }
            
            rows.AddRange(blockColumns.Select(t => CreateTableRow(concept, t)));
            return rows;
        }

        private TableRow CreateTableRow(Concepts.Table concept, TableColumn column)
        {
            var row = new TableRow();

            row.AppendChild(CreateTableCell(column.Width, column.GetFormattedHeader()));

            var dataSource = concept.GetActualDataSource();
            if (dataSource == null)
            {
                throw new InvalidOperationException("The items source of the concept is null.");
            }

            // This uses the same bound as CreateTableGrid, so each row has as many cells as the
            // grid has columns.
            for (int i = 0; i < MaxColumnNumber - 1 && i < dataSource.Items.Count; i++)
            {
                var value = WordReportGenerator.GetPropertyValue(dataSource.Items[i], column.PropertyName);
                var formattedValue = Converter.Convert(value, typeof(string), column, CultureInfo.CurrentCulture);
                row.AppendChild(CreateTableCell(column.Width, formattedValue));
            }

            return row;
        }
    }
}
