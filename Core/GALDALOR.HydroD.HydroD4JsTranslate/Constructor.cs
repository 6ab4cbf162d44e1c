/*
 * Matches a line of the form "name = Type(arguments);" and exposes its three trimmed parts, or
 * empty strings when the line does not match. For example, "W = Wave(1 m, 2 s);" gives W, Wave and
 * "1 m, 2 s".
 */
using System.Text.RegularExpressions;

namespace GALDALOR.HydroD.HydroD4JsTranslate;

public class Constructor
{
    private static readonly Regex RegularExpressionPattern = new(@"^([a-z|A-Z]\w*)\s*\=\s*([a-z|A-Z]\w*)\((.*)\);$");

    private readonly Match matchResult;

    public Constructor(string line)
    {
        matchResult = RegularExpressionPattern.Match(line);
    }

    public bool IsValid => matchResult.Success;

    public string ConceptName => IsValid ? matchResult.Groups[1].Value.Trim() : string.Empty;

    public string ConceptType => IsValid ? matchResult.Groups[2].Value.Trim() : string.Empty;

    public string ConstructorParameters => IsValid ? matchResult.Groups[3].Value.Trim() : string.Empty;
}
