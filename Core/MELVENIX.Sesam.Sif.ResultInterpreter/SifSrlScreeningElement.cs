/*
 * Holds one screening element: its check point id, element id, node list and weld normal line. It
 * can be built either from the two ids alone or from JSON.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlScreeningElement:MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlScreeningElement
{
    /// <summary>
    /// Starts with an empty node list, and WeldNormalLine stays null until it is set.
    /// </summary>
    public SifSrlScreeningElement(int checkPointId, int elementId)
    {
        CheckPointId = checkPointId;
        Element = elementId;
        Nodes = new List<int>();
        WeldNormalLine = null;
    }
    
    public SifSrlScreeningElement(SifScreeningElementJson other)
    {
        CheckPointId = other.CheckPointId;
        Element = other.Element;
        // Nodes are copied into a new list. A null WeldNormalLine in the JSON makes this
        // constructor throw.
        Nodes = new List<int>(other.Nodes);
        WeldNormalLine = new SifSrlWeldNormalLine(other.WeldNormalLine);
    }
    public int CheckPointId { get; set; }
    public int Element { get; set; }
    public List<int> Nodes { get; set; }
    public MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlWeldNormalLine WeldNormalLine { get; set; }
}
