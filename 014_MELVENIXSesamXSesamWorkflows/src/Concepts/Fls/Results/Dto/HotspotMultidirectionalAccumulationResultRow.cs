/*
 * Hotspot result row that also holds an optional dominating damage sector.
 */
using MELVENIX.SesamX.SesamWorkflows.Enums;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;

public class HotspotMultidirectionalAccumulationResultRow : HotspotAccumulationResultRow
{
    public DamageSector? DamageSector { get; set; }
}
