/*
 * File directive OPEN naming a file type, a file prefix and a file name.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File;

public class OpenFile : ExecutionDirective<IFileable>, IFileable
{
    public OpenFile()
    {
        // Ctor
    }

    public string FilePrefix { get; set; }
    public string FileName { get; set; }
    public FileType FileType { get; set; }
    public override string GetMoniker() => "OPEN";

    public override string ToString()
    {
        // Any type other than the two listed prints UNKNOWN.
        var fileType = FileType switch
        {
            FileType.SinDirectAccess => "SIN-DIRECT-ACCESS",
            FileType.CapacityModel => "CAPACITY-MODEL",
            _ => "UNKNOWN"
        };

        // The prefix is always quoted, so an empty or null prefix gives ''. A null file name
        // prints as an empty token.
        return $"{base.ToString()} {fileType} '{FilePrefix}' {FileName ?? string.Empty}";
    }
}
