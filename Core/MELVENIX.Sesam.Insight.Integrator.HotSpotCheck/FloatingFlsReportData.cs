/*
 * Input for the report generator: report type, damage results, description and a label that
 * defaults to "Accumulated".
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Wind.DamageResults.Floating;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck;
public record FloatingFlsReportData(FloatingFlsReportType FloatingFlsReportType,
                                                   IEnumerable<FatigueDamageResultModel> DamageResults,
                                                   string Description,
                                                   string Label = "Accumulated")
{
    /// <summary>
    /// Gets a new Guid per instance unless set in an initializer. The generator uses it to identify
    /// the result set.
    /// </summary>
    public Guid Guid { get; init; } = Guid.NewGuid();

};
