/*
 * Matches an assignment "conceptName.Name = value;" and exposes the trimmed name and value, so
 * "W.Height = 2 m;" gives Height and "2 m". The name group is greedy, so it runs up to the last
 * "=".
 */
using System.Text.RegularExpressions;

namespace GALDALOR.HydroD.HydroD4JsTranslate;

public class Property
{
    private readonly Match matchResult;

    public Property(string conceptName, string line)
    {
        matchResult = GetRegularExpressionPattern(conceptName).Match(line);
    }

    private static Regex GetRegularExpressionPattern(string conceptName)
    {
        return new(@"^" + conceptName + @"\.(.*)\s*\=\s*(.*);$");
    }

    public bool IsValid => matchResult.Success;

    public string PropertyName => IsValid ? matchResult.Groups[1].Value.Trim() : string.Empty;

    public string PropertyValue => IsValid ? matchResult.Groups[2].Value.Trim() : string.Empty;
}
