/*
 * Echoes trace output through Python's builtins.print, holding the Python GIL for each print call.
 */
using System.Diagnostics;
using Python.Runtime;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell;

public class PythonTraceListener : TraceListener
{
    public override void Write(string? message)
    {
        // Empty partial writes are dropped before the lock is taken. WriteLine, by contrast, still
        // prints a bare newline for them.
        if (string.IsNullOrEmpty(message))
            return;

        using (Py.GIL())
        {
            dynamic python = Py.Import("builtins");
            // The empty end keeps partial writes on one line with the text that follows, and flush
            // makes each piece appear at once.
            python.print(message, end: string.Empty, flush: true);
        }
    }

    public override void WriteLine(string? message)
    {
        using (Py.GIL())
        {
            dynamic python = Py.Import("builtins");

            if (string.IsNullOrEmpty(message))
            {
                python.print();
            }
            else
            {
                python.print(message);
            }
        }
    }
}
