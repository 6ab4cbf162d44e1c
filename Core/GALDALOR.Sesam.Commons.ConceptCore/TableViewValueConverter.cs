/*
 * Turns cell values into display text for the ITableColumn passed as the parameter. A quantity is
 * converted to the column's selected unit if set, else formatted in its display unit when the
 * column has a format, else handed to FormatHelper.FormatJs. Plain int and double values go
 * through Format. Anything else, or a call without a column, is returned unchanged.
 */
using System;
using System.Globalization;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public class TableViewValueConverter
{
    /// <summary>
    /// Used by Format when a column has no format string, and passed to FormatJs.
    /// </summary>
    public DoubleFormatter NumberFormatter { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (parameter is not ITableColumn tableColumn) { return value; }  // cannot do anything more...

        var showUnit = true;
        var parentTable = tableColumn.ParentTable;

        // Cells get a unit suffix when the table's ShowUnit is false, or when there is no parent
        // table.
        if (parentTable != null) { showUnit = !parentTable.ShowUnit; }

        // Handle quantity value, by formatting it with user specified selected unit
        if (value is IQuantity quantity)
        {
            if (tableColumn.SelectedUnit != null)
            {
                var convertedValue = quantity.ConvertTo(tableColumn.SelectedUnit);
                var displayValue = Format(culture, convertedValue, tableColumn.Format, NumberFormatter);

                // The suffix is the column's Unit text, e.g. 12.5 in SelectedUnit with Unit "m"
                // gives "12.5 m".
                var unit = tableColumn.Unit;

                if (!showUnit) { unit = string.Empty; }

                if(!string.IsNullOrWhiteSpace(unit))
                {
                    displayValue += " "+unit;
                }

                return displayValue;
            }

            // Handle quantity value, by formatting it according to user specified 'Format'
            if (!string.IsNullOrWhiteSpace(tableColumn.Format))
            {
                IQuantity unit;
                string unitName;

                // With no registered display unit the raw quantity is returned; otherwise unitName
                // is appended regardless of showUnit.
                if (!UnitProvider.Default.TryGetDisplayUnit(quantity.GetType(), out unit, out unitName))
                {
                    return value;
                }

                return Format(culture, quantity.ConvertTo(unit), tableColumn.Format, NumberFormatter) + " " +
                       unitName;
            }

            // A null result from FormatJs falls back to the raw value.
            return FormatHelper.FormatJs(NumberFormatter, culture, UnitProvider.Default, (IQuantity)value) ?? value;
        }

        // Format ordinary floating point and integer numbers by user specified format, the number formatter, or call 'ToString'
        if (value is int || value is double)
        {
            // An int is widened to double, so 3 with format "F2" gives "3.00" in en-US.
            return Format(culture, System.Convert.ToDouble(value), tableColumn.Format, NumberFormatter);
        }

        return value;
    }

    private string Format(CultureInfo culture, double d, string format, DoubleFormatter formatter)
    {
        // Non-finite values skip the column format and the formatter entirely.
        if (double.IsNaN(d)) { return double.NaN.ToString(culture); }

        if (double.IsPositiveInfinity(d)) { return double.PositiveInfinity.ToString(culture); }

        if (double.IsNegativeInfinity(d)) { return double.NegativeInfinity.ToString(culture); }

        string displayValue;

        if (!string.IsNullOrWhiteSpace(format))
        {
            // The column format becomes a composite item, e.g. "N1" gives "{0:N1}", so 1234.56
            // renders "1,234.6" in en-US.
            var fmt = "{0:" + format + "}";
            displayValue = string.Format(culture, fmt, d);
        }
        else if (formatter != null) { displayValue = NumberFormatter.Format(culture, d); }
        else { displayValue = d.ToString(culture); }

        return displayValue;
    }
}
