using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
/// Result of evaluating both perpendicular and parallel SCF analysis runs.
/// Each direction carries an ordered list of per-sector damage results.
/// </summary>
/// <param name="PerpResults">Damage result for each perpendicular SCF sector run, in sector-table order.</param>
/// <param name="ParResults">Damage result for each parallel SCF sector run, in sector-table order.</param>
/// <param name="BestPerpAngle">Sector start angle (degrees) that maximises perpendicular damage.</param>
/// <param name="BestParAngle">Sector start angle (degrees) that maximises parallel damage.</param>
public sealed record SectorDamageAggregationResult(
    List<IFatigueDamageResult> PerpResults,
    List<IFatigueDamageResult> ParResults,
    double BestPerpAngle,
    double BestParAngle);
