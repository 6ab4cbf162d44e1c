/*
 * Turns a parsed JNL set statement into a Set action carrying one configuration directive: CSV
 * separator, CSV writing on or off, use of the weld normal line, screening sector angle, or active
 * checkpoint set. VisitSetStatement dispatches on the first alternative present and returns null
 * if none is. The two CSV builders also write directly to the static CsvWriterOptions, so those
 * settings change when the statement is parsed, independently of the returned action. Invalid
 * option or angle text raises ArgumentException or ArgumentOutOfRangeException instead of
 * producing a directive.
 */
using Antlr4.Runtime.Misc;

namespace MELVENIX.Sesam.Core.Jnl.Parser.Commands;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.Directives;
using JnlParser;
using static JnlParser.JnlParser;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Set;

public class SetCommand
{
    /// <summary>
    /// Alternatives are checked in a fixed order, and the first one present wins.
    /// </summary>
    public static IExecutionAction? VisitSetStatement([NotNull] JnlParser.SetStatementContext context, IJnlVisitor<object?> visitor)
    {
        CsvSeparatorContext csvSeparatorContext;
        if ((csvSeparatorContext = context.csvSeparator()) != null)
        {
            return AssignCsvSeparatorCommand(csvSeparatorContext);
        }
        
        JnlParser.WriteToCsvContext writeToCsvContext;
        if ((writeToCsvContext = context.writeToCsv()) != null)
        {
            return AssignWriteToCsvCommand(writeToCsvContext);
        }

        JnlParser.UseWeldNormalLineContext useWeldNormalLineContext;
        if ((useWeldNormalLineContext = context.useWeldNormalLine()) != null)
        {
            return SetUseWeldNormalLineCommand(useWeldNormalLineContext);
        }

        JnlParser.SectorAngleContext sectorAngleContext;
        if ((sectorAngleContext = context.sectorAngle()) != null)
        {
            return SetSectorAngleCommand(sectorAngleContext);
        }

        JnlParser.ElementScreeningCheckpointSetContext elementScreeningCheckpointSetContext;
        if ((elementScreeningCheckpointSetContext = context.elementScreeningCheckpointSet()) != null)
        {
            return SetElementScreeningCheckpointSetCommand(elementScreeningCheckpointSetContext);
        }
        
        return null;
    }
    
    public static IExecutionAction? AssignCsvSeparatorCommand(CsvSeparatorContext csvSeparatorContext)
    {
        // Missing separator text yields ';'. ParseTheSeparatorValue also stores the result in
        // CsvWriterOptions.CsvSeparator.
        char separator = ParseTheSeparatorValue(csvSeparatorContext.separatorValue()?.GetText());
        return new Set(new CsvSeparatorDirective()
        {
            Separator = separator
        });
    }

    public static IExecutionAction? AssignWriteToCsvCommand(WriteToCsvContext writeToCsvContext)
    {
        // The static options are first set to ON and then given the raw option, which may be null.
        // For an unsupported option, the exception below is thrown after these writes, so
        // WriteToCsv is left true.
        CsvWriterOptions.WriteToCsv = true;
        CsvWriterOptions.SetWriteToCsv("ON");
        var option = writeToCsvContext.option()?.GetText();
        CsvWriterOptions.SetWriteToCsv(option);
        // Case-insensitive: a missing option or ON (any case) means true, and OFF means false.
        if (string.IsNullOrEmpty(option) || option.Equals("ON", StringComparison.OrdinalIgnoreCase))
        {
            CsvWriterOptions.WriteToCsv = true;
        }
        else if (option.Equals("OFF", StringComparison.OrdinalIgnoreCase))
        {
            CsvWriterOptions.WriteToCsv = false;
        }
        else
        {
            throw new ArgumentException("Unsupported option for WRITE-TO-CSV: " + option);
        }

        // Option keeps the raw text, which is null when the option was omitted.
        return new Set(new WriteToCsvDirective()
        {
            Option = option
        });
    }

    public static IExecutionAction? SetUseWeldNormalLineCommand(UseWeldNormalLineContext context)
    {
        var option = context.weldNormalLineOption()?.GetText();

        // Upper-casing means on and On are both accepted. A missing option gives null, which falls
        // to the default arm and throws.
        bool use = option?.ToUpperInvariant() switch
        {
            "ON" => true,
            "OFF" => false,
            _ => throw new ArgumentException(
                "Unsupported option for ELEMENT-SCREENING-USE-WELD-NORMAL-LINE: " + option)
        };

        return new Set(new UseWeldNormalLineDirective()
        {
            Use = use
        });
    }

    public static IExecutionAction? SetSectorAngleCommand(SectorAngleContext context)
    {
        var valueText = context.sectorAngleValue()?.GetText();

        // Parsed with the invariant culture, so the decimal mark is a dot: 22.5 parses, but 22,5
        // fails and throws. Missing text also fails.
        if (!double.TryParse(valueText, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out var angle))
        {
            throw new ArgumentException(
                "Invalid numeric value for ELEMENT-SCREENING-SECTOR-ANGLE: " + valueText);
        }

        // Both bounds are exclusive: 0 and 90 are rejected, while 0.5 and 89.9 are accepted.
        if (angle <= 0 || angle >= 90)
        {
            throw new ArgumentOutOfRangeException("angleDegrees", angle,
                "ELEMENT-SCREENING-SECTOR-ANGLE must be greater than 0 and less than 90 degrees.");
        }

        return new Set(new SectorAngleDirective()
        {
            AngleDegrees = angle
        });
    }

    public static IExecutionAction? SetElementScreeningCheckpointSetCommand(ElementScreeningCheckpointSetContext context)
    {
        // The set name is passed through as raw text, null when absent, without any check.
        var setName = context.checkpointSetNameValue()?.GetText();

        return new Set(new ActiveCheckpointSetDirective()
        {
            SetName = setName
        });
    }

    /// <summary>
    /// Resets the shared separator to ';' before anything else, so empty input and every call start
    /// from that default.
    /// </summary>
    public static char ParseTheSeparatorValue(string separatorValue)
    {
        CsvWriterOptions.CsvSeparator = ';';

        if (string.IsNullOrEmpty(separatorValue))
        {
            return CsvWriterOptions.CsvSeparator;;
        }

        // Strips one pair of surrounding single quotes only when at least one character lies
        // between them. For example, '|' becomes |, while '' (length 2) is left unchanged and
        // yields a quote character.
        if (separatorValue.Length >= 3 && 
            separatorValue[0] == '\'' &&
            separatorValue[separatorValue.Length - 1] == '\'')
        {
            separatorValue = separatorValue.Substring(1, separatorValue.Length - 2);
        }
        // Only the first character is kept, so 'ab' gives a. That same value is stored in
        // CsvWriterOptions and returned.
        CsvWriterOptions.CsvSeparator = separatorValue[0];
        return separatorValue[0];
    }
}
