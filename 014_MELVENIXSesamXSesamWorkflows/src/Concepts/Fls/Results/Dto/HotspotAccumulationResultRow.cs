/*
 * Result row for hotspot runs, adding the hotspot label.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;

public class HotspotAccumulationResultRow : BaseFlsAccumulationResultRow
{
    public string HotSpot { get; set; }
}
