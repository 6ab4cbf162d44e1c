/*
 * Parses S-N curve specification text from a stream into string-based specification creators, all
 * in the constructor. Lines before the first \BEGINSNSPEC line are ignored. That line may give a
 * group name in braces. Each following line is split on '&' into a curve name and value fields.
 * The first line containing \ENDSNSPEC stops reading. Value fields are rewritten as
 * invariant-culture number strings, with NaN for any that cannot be parsed.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class SnCurvePreparator : ISnCurvePreparator
{
    /// <summary>
    /// The field count includes the curve name, so a data line needs exactly 15 '&amp;' separators.
    /// </summary>
    private const int SPEC_TEXT_LENGTH = 16;
    private const string LEFT_CURLY_BRACE = "{";
    private const string RIGHT_CURLY_BRACE = "}";
    private const string BEGIN_SPEC = "BEGINSNSPEC";
    private const string END_SPEC = "ENDSNSPEC";
    private const string BLANK = " ";
    /// <summary>
    /// The stream is searched for the backslash-prefixed markers; the bare forms are exposed only
    /// through the getters.
    /// </summary>
    private const string SLASH_BEGIN_SPEC = @"\BEGINSNSPEC";
    private const string SLASH_END_SPEC = @"\ENDSNSPEC";

    public static int GetSpecificationTextLength()
    {
        return SPEC_TEXT_LENGTH;
    }

    public static string GetLeftCurlyBrace()
    {
        return LEFT_CURLY_BRACE;
    }

    public static string GetRightCurlyBrace()
    {
        return RIGHT_CURLY_BRACE;
    }

    public static string GetBeginSpec()
    {
        return BEGIN_SPEC;
    }

    public static string GetEndSpec()
    {
        return END_SPEC;
    }

    public SnCurvePreparator(Stream snCurveData)
    {
        this.SnCurveSpecificationList = [];
        StreamReader streamReader = new StreamReader(snCurveData);
        var mainSnCurveName = string.Empty;
        var isReadingSpecData = false;
        while(!streamReader.EndOfStream)
        {
            var textLine = streamReader.ReadLine();
            // The end check comes first, so the \ENDSNSPEC line is never parsed as data.
            if (textLine != null && textLine.Contains(SLASH_END_SPEC))
            {
                break;
            }
            // This runs before the begin test, so the line that opens the section is not parsed as
            // data. Once set, the flag is never cleared.
            if (textLine != null && isReadingSpecData)
            {
                this.InterpretSnCurveData(mainSnCurveName, textLine);
            }
            if (textLine != null && textLine.Contains(SLASH_BEGIN_SPEC))
            {
                var beginIndex = textLine.IndexOf(LEFT_CURLY_BRACE, StringComparison.Ordinal);
                var endIndex = textLine.IndexOf(RIGHT_CURLY_BRACE, StringComparison.Ordinal);
                // For example, "\BEGINSNSPEC{DNV}" has '{' at 12 and '}' at 16, giving
                // Substring(13, 3) = "DNV". With "{}" or both braces missing, the name is empty.
                if (beginIndex+1 < endIndex)
                {
                    mainSnCurveName = textLine.Substring(beginIndex + 1, endIndex - beginIndex - 1);
                }
                else
                {
                    mainSnCurveName = string.Empty;
                }
                isReadingSpecData = true;
            }
        }
    }

    public List<ISnCurveSpecificationStringCreator> SnCurveSpecificationList { get; }

    private void InterpretSnCurveData(string mainSnCurveName, string textLine)
    {
        var splitString = Regex.Split(textLine, "&");
        // A wrong field count throws, which aborts the whole constructor.
        if (splitString.Length != SPEC_TEXT_LENGTH)
        {
            throw new System.ApplicationException(
                "SnCurvePreparator.InterpretSnCurveData" + System.Environment.NewLine +
                " -- Specification string is not of correct length" + System.Environment.NewLine +
                " --- length = " + splitString.Length.ToString(CultureInfo.InvariantCulture) +
                System.Environment.NewLine +
                " --- required length = " + SPEC_TEXT_LENGTH.ToString(CultureInfo.InvariantCulture)
                );
        }

        var theValuesList = new List<string>(splitString.Length - 1);
        var snCurveName = string.Empty;
        // With group "DNV" and first field " C1 ", the name becomes "DNV-C1"; with no group it is
        // just "C1".
        if (string.IsNullOrEmpty(mainSnCurveName))
        {
            snCurveName += splitString[0].Trim();
        }
        else
        {
            snCurveName += mainSnCurveName + "-" + splitString[0].Trim();
        }

        for (var i = 1; i < splitString.Length; ++i)
        {
            var theString = splitString[i].Trim();
            // A value is re-serialized rather than copied, so " 3.0 " is stored as "3".
            if (double.TryParse(theString, NumberStyles.Float, CultureInfo.InvariantCulture, out var theValue))
            {
                theValuesList.Add(theValue.ToString(CultureInfo.InvariantCulture));
            }
            else if (theString.Contains(BLANK))
            {
                var index = theString.IndexOf(BLANK, StringComparison.Ordinal);
                theString = theString.Substring(0, index);
                if (double.TryParse(theString, NumberStyles.Float, CultureInfo.InvariantCulture, out var theSecondValue))
                {
                    theValuesList.Add(theSecondValue.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    theValuesList.Add(double.NaN.ToString(CultureInfo.InvariantCulture));
                }
            }
            else
            {
                // Every field always adds exactly one entry, so the list stays at 15 values in
                // order even when a field is unreadable.
                theValuesList.Add(double.NaN.ToString(CultureInfo.InvariantCulture));
            }
        }

        var snCurveSpecificationCreator = SnCurveSpecificationStringCreatorFactory.Create(snCurveName, theValuesList);

        this.SnCurveSpecificationList.Add(snCurveSpecificationCreator);
    }
}
