/*
 * Converts a screening model from JSON into a header and a list of screening elements, each
 * wrapped in its SifSrl type.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlScreening : MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlScreening
{

    public SifSrlScreening(SifScreeningModelJson other)
    {
        Header = new SifSrlHeader(other.Header);
        // Elements keep their JSON order. A null header or a null element list makes the
        // constructor throw.
        ScreeningElements = new List<MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlScreeningElement>();
        foreach (var item in other.ScreeningElements)
        {
            ScreeningElements.Add(new SifSrlScreeningElement(item));
        }
    }

    public MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlHeader Header { get; set; }
    public List<MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlScreeningElement> ScreeningElements { get; set; }
}
