/*
 * Screening input: a header and a list of elements, each tying a check point id to one element,
 * its node list and a weld normal vector, all marked Required.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Sif.Json;


public class SifScreeningElementJson : ISifScreeningElementJson
{
    [Required]
    public int CheckPointId { get; set; }
    [Required]
    public int Element { get; set; }
    [Required]
    public List<int> Nodes { get; set; }
    [Required]
    public WeldNormalLineJson WeldNormalLine { get; set; }


}
public class SifScreeningModelJson : ISifScreeningModelJson
{
    [Required]
    public SifHeaderJson Header { get; set; }
    [Required]
    public List<SifScreeningElementJson> ScreeningElements { get; set; }

}
