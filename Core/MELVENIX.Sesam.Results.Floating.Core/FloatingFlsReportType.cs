using System.ComponentModel;

namespace MELVENIX.Sesam.Results.Floating.Core;

/// <summary>
/// Indicates whether a fatigue report is for hot spots or element screening.
/// </summary>
public enum FloatingFlsReportType
{
    /// <summary>Element Screening Fatigue</summary>
    [Description("Element Screening Fatigue")]
    ElementScreening,

    /// <summary>Hot Spot Plate Fatigue</summary>
    [Description("Hot Spot Plate Fatigue")]
    HotSpotPlate,

    /// <summary>Hot Spot Plate Multidirectional Fatigue</summary>
    [Description("Hot Spot Plate Multidirectional Fatigue")]
    HotSpotMultiDirectional,
}
