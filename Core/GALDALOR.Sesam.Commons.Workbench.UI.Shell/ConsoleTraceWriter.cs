/*
 * Forwards text written to this TextWriter to System.Diagnostics.Trace, so it reaches the
 * registered trace listeners. The encoding is only stored and reported.
 */
using System.Diagnostics;
using System.IO;
using System.Text;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell;

public sealed class ConsoleTraceWriter : TextWriter
{
    public ConsoleTraceWriter(Encoding encoding)
    {
        Encoding = encoding;
    }

    public override Encoding Encoding { get; }

    public override void Write(string? value)
    {
        Trace.Write(value);
    }

    public override void WriteLine(string? value)
    {
        Trace.WriteLine(value);
    }
}
