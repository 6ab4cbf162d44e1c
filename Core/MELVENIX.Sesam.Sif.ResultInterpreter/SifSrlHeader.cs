/*
 * Holds the time stamp, program and workspace strings of a screening header, either copied from a
 * SifHeaderJson or set to fixed defaults.
 */
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlHeader:MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlHeader
{
    /// <summary>
    /// These defaults are used when no JSON header is supplied.
    /// </summary>
    public SifSrlHeader()
    {
        TimeStamp = "Not Set";
        Program = "Sesam Core";
        Workspace = "None";
    }
    
    public SifSrlHeader(SifHeaderJson other)
    {
        TimeStamp = other.TimeStamp;
        Program = other.Program;
        Workspace = other.Workspace;
    }

    public string TimeStamp { get; set; }

    public string Program { get; set; }

    public string Workspace { get; set; }
}
