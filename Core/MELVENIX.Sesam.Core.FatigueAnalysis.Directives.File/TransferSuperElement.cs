/*
 * File directive TRANSFER writing a superelement number, a name, a load set name and a
 * description.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File;

public class TransferSuperElement : ExecutionDirective<IFileable>, IFileable
{
    public int SuperElement { get; set; }
    public string SuperElementName { get; set; }
    public string LoadSetName { get; set; }
    public string Description { get; set; }

    public override string GetMoniker() => "TRANSFER";

    public override string ToString()
    {
        // A missing description is written as NONE; a given one is quoted, so "hull part" becomes
        // 'hull part'.
        var descr = string.IsNullOrEmpty(Description) ? "NONE" : $"'{Description}'";
        return $"{base.ToString()} {SuperElement} {SuperElementName} {LoadSetName} {descr}";
    }
}
