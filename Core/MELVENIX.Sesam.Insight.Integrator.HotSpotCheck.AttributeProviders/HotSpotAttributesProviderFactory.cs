/*
 * Maps a floating FLS report type to the provider that formats its hot spot attributes. Plate
 * reports get the uni-directional provider, and multi-directional reports get the one that also
 * builds an S-N curve table.
 */
using System;
using System.Collections.ObjectModel;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck.AttributeProviders;

/// <summary>
/// Creates the hot spot attribute provider that matches a floating FLS report type.
/// </summary>
internal class HotSpotAttributesProviderFactory
{
    public IHotSpotAttributeProvider GetAttributeProvider(
        FloatingFlsReportType reportType,
        ReadOnlyCollection<HotSpotAttribute> hotSpotAttributes)
    {
        // Any other report type throws ArgumentOutOfRangeException, so a report type without a
        // case here cannot be given a provider.
        return reportType switch
        {
            FloatingFlsReportType.HotSpotPlate => new UniHotSpotAttributesProvider(hotSpotAttributes),
            FloatingFlsReportType.HotSpotMultiDirectional => new MultiDirHotSpotAttributesProvider(hotSpotAttributes),
            _ => throw new ArgumentOutOfRangeException(nameof(reportType), reportType, "Invalid floating FLS hotspot method.")
        };
    }
}
