/*
 * Yield check input: named element sets, each listing elements with check point, element and
 * material ids and a utilization scaling factor, next to a list of Material entries.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.Sif.Json;

public class SifYieldElementJson
{
    [Required]
    public int CheckPointId { get; set; }
    [Required]
    public int ElementId { get; set; }
    [Required]
    public int MaterialId { get; set; }
    [Required]
    public double UtilizationScalingFactor { get; set; }
}

public class SifYieldElementSetJson
{
    [Required]
    public List<SifYieldElementJson> Elements { get; set; }
    [Required]
    public List<Material> Materials { get; set; }
    [Required]
    public string Name { get; set; }
}

public class SifYieldModelJson
{
    [Required]
    public List<SifYieldElementSetJson> ElementSets { get; set; }
}
