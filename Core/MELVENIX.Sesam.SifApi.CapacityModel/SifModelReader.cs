using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
/// Per-result-point stress cycles (rainflow format).
/// </summary>
/// <param name="ResultPointNumber">The 1-based result point number.</param>
/// <param name="PrincipalStressComponent">The 1-based principal stress component.</param>
/// <param name="Cycles">The stress ranges and their cycle counts.</param>
public readonly record struct ResultPointStressRanges(
    int ResultPointNumber,
    int PrincipalStressComponent,
    IReadOnlyList<(double Range, double Cycles)> Cycles);

/// <summary>
/// Per-result-point turning-point history.
/// </summary>
/// <param name="ResultPointNumber">The 1-based result point number.</param>
/// <param name="PrincipalStressComponent">The 1-based principal stress component.</param>
/// <param name="TurningPoints">The turning-point sequence for the Rules variable-amplitude algorithm.</param>
public readonly record struct ResultPointTurningPointHistory(
    int ResultPointNumber,
    int PrincipalStressComponent,
    IReadOnlyList<double> TurningPoints);
