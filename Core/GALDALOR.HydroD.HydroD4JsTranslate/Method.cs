/*
 * Matches a call "conceptName.Method(arguments);" for one concept and exposes the method name and
 * argument text. For example, "W.SetDirections(0 deg, 90 deg);" gives SetDirections and "0 deg, 90
 * deg".
 */
using System.Text.RegularExpressions;

namespace GALDALOR.HydroD.HydroD4JsTranslate;

public class Method
{
    private static Regex GetRegularExpressionPattern(string conceptName)
    {
        return new(@"^" + conceptName + @"\.([a-z|A-Z]\w*)\((.*)\);$");
    }

    private readonly Match matchResult;

    public Method(string conceptName, string line)
    {
        matchResult = GetRegularExpressionPattern(conceptName).Match(line);
    }

    public bool IsValid => matchResult.Success;

    public string MethodName => IsValid ? matchResult.Groups[1].Value.Trim() : string.Empty;

    public string MethodParameters => IsValid ? matchResult.Groups[2].Value.Trim() : string.Empty;
}
