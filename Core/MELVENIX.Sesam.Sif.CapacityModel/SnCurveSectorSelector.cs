using System;
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Selects S-N curves from SNCURVE sectors defined by angle ranges (equation 5.11).
///
///   - The S-N curve of the effective stress is selected once, at the reference angle 0 deg
///     (WNL, Mode A_I), and applies to all result points.
///   - The boundaries for stepwise selection of the studied stress components CPi are
///     provided by <see cref="CpiSectorBoundaries"/>.
/// </summary>
public sealed class SnCurveSectorSelector : ISnCurveSectorSelector
{
    private readonly IReadOnlyList<SnCurveSectorSelection> _sectors;
    private readonly (int, int) _hotSpotModelId;
    private readonly List<string> _log = [];

    /// <summary>
    /// Creates a selector for the given SNCURVE sectors and validates them.
    /// </summary>
    /// <param name="sectors">The S-N curve sectors.</param>
    /// <param name="hotSpotModelId">Hot spot model indices, used in log messages.</param>
    /// <exception cref="ArgumentNullException">If <paramref name="sectors"/> is null.</exception>
    /// <exception cref="ArgumentException">If <paramref name="sectors"/> is empty.</exception>
    public SnCurveSectorSelector(IReadOnlyList<SnCurveSectorSelection> sectors, (int, int) hotSpotModelId)
    {
        // The null check comes first, so Count is never read on null.
        _sectors = sectors ?? throw new ArgumentNullException(nameof(sectors));
        if (sectors.Count == 0)
            throw new ArgumentException("The S-N curve sector list must not be empty.", nameof(sectors));

        _hotSpotModelId = hotSpotModelId;

        // Validation runs before EffSector is set; when invalid, EffSector stays default and must
        // not be used.
        IsValid = ValidateZeroDegreeConsistency();

        if (IsValid)
        {
            // Eq. 5.11: the effective stress sector is selected at the reference angle 0 deg
            EffSector = SelectSector(0.0, "σ_eff", 0);
            _log.Add(
                $"Eq. 5.11 S-N curve selection: σ_eff angle = {0.0.ToString("F1", CultureInfo.InvariantCulture)} deg (WNL, Mode A_I)" +
                $" => sector [{EffSector.StartAngleDeg.ToString("F1", CultureInfo.InvariantCulture)}," +
                $" {EffSector.EndAngleDeg.ToString("F1", CultureInfo.InvariantCulture)}] deg," +
                $" S-N curve = {EffSector.Institution}/{EffSector.Name} (applies to all result points)");
        }

        // Computed even when invalid, so the boundary list is always available.
        CpiSectorBoundaries = ComputeCpiSectorBoundaries();
    }

    /// <inheritdoc />
    public bool IsValid { get; }

    /// <inheritdoc />
    public SnCurveSectorSelection EffSector { get; }

    /// <inheritdoc />
    public IReadOnlyList<double> CpiSectorBoundaries { get; }

    /// <inheritdoc />
    public IReadOnlyList<string> Log => _log;

    /// <inheritdoc />
    public SnCurveSectorSelection SelectSector(double angleDeg, string componentLabel, int resultPointKey)
    {
        var candidates = new List<(SnCurveSectorSelection sector, double abs)>();
        foreach (var sector in _sectors)
        {
            // Both ends are inclusive, so an angle on a shared boundary matches both neighbouring
            // sectors.
            if (angleDeg >= sector.StartAngleDeg && angleDeg <= sector.EndAngleDeg)
            {
                var abs = (sector.StartAngleDeg + sector.EndAngleDeg) / 2.0;
                candidates.Add((sector, abs));
            }
        }

        if (candidates.Count == 0)
        {
            throw new ApplicationException(
                $"SnCurveSectorSelector.SelectSector - No S-N curve sector contains the angle {angleDeg.ToString("F1", CultureInfo.InvariantCulture)} deg " +
                $"for {componentLabel} of result point {resultPointKey} of hot spot ({_hotSpotModelId.Item1}, {_hotSpotModelId.Item2}).");
        }

        if (candidates.Count == 1)
        {
            return candidates[0].sector;
        }

        // Overlapping ranges: the midpoint with the smallest absolute value wins
        candidates.Sort((a, b) => Math.Abs(a.abs).CompareTo(Math.Abs(b.abs)));
        return candidates[0].sector;
    }

    /// <summary>
    /// Validates the zero boundary of the S-N curve angle ranges.
    /// </summary>
    /// <remarks>
    /// If exactly two ranges contain 0 deg and they have different S-N curves, the selection
    /// at the reference angle is ambiguous; an error is logged and the selector is invalid.
    /// </remarks>
    private bool ValidateZeroDegreeConsistency()
    {
        var zeroContainingSectors = new List<SnCurveSectorSelection>();
        foreach (var sector in _sectors)
        {
            if (sector.StartAngleDeg <= 0.0 && sector.EndAngleDeg >= 0.0)
            {
                zeroContainingSectors.Add(sector);
            }
        }

        // Only the case of exactly two zero-containing sectors is checked; with three or more,
        // SelectSector settles the tie by midpoint.
        if (zeroContainingSectors.Count == 2)
        {
            var first = zeroContainingSectors[0];
            var second = zeroContainingSectors[1];
            if (first.Institution != second.Institution || first.Name != second.Name)
            {
                _log.Add(
                    $"ERROR: Hot spot ({_hotSpotModelId.Item1}, {_hotSpotModelId.Item2}): " +
                    $"The two S-N curve sectors adjacent to 0 deg ({first.Institution}/{first.Name} and {second.Institution}/{second.Name}) " +
                    $"must have the same S-N curve. Stopping analysis for this hot spot.");
                _log.Add(string.Empty);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Computes the boundary list for stepwise S-N curve sector selection over the studied
    /// stress components CPi: the fixed boundaries -60, -45, 45, 60 deg plus all SNCURVE
    /// sector boundaries, without duplicates, sorted.
    /// </summary>
    private IReadOnlyList<double> ComputeCpiSectorBoundaries()
    {
        // A set removes boundaries shared by adjacent sectors and any that equal the fixed values.
        var boundarySet = new HashSet<double>();
        foreach (var sector in _sectors)
        {
            boundarySet.Add(sector.StartAngleDeg);
            boundarySet.Add(sector.EndAngleDeg);
        }
        // Fixed boundaries for CPi selection
        boundarySet.Add(-60.0);
        boundarySet.Add(-45.0);
        boundarySet.Add(45.0);
        boundarySet.Add(60.0);

        var boundaries = new List<double>(boundarySet);
        boundaries.Sort();
        return boundaries;
    }
}
