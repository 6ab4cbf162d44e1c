/*
 * Reduced hot spot input: each entry gives a check point id, continuity point nodes, a patch and
 * weld normal and direction vectors, reusing the full model's patch and vector types.
 */
namespace MELVENIX.Sesam.Sif.Json;

using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;


public class SimpleSifHotSpotModelJson
{
    [Required]
    public List<SimpleSifHotSpotJson> Hotspots { get; set; }
}
public class SimpleSifHotSpotJson
{
    [Required]
    public int CheckPointId { get; set; }
    [Required]
    public List<int> ContinuityPointNodes { get; set; }
    [Required]
    public HotSpotPatchJson HotSpotPatch { get; set; }
    [Required]
    public WeldNormalLineJson WeldNormalLine { get; set; }
    [Required]
    public WeldNormalLineJson WeldDirection { get; set; }
}
