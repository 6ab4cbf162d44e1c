using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Creates <see cref="ISnCurveSectorSelector"/> instances.
/// </summary>
public sealed class SnCurveSectorSelectorFactory : ISnCurveSectorSelectorFactory
{
    /// <inheritdoc />
    public ISnCurveSectorSelector Create(IReadOnlyList<SnCurveSectorSelection> sectors, (int, int) hotSpotModelId)
    {
        return new SnCurveSectorSelector(sectors, hotSpotModelId);
    }

    /// <inheritdoc />
    /// <remarks>
    /// Angles are taken in the unit given by each sector's start and end angle, and the End
    /// angle is always rounded up with Math.Ceiling(TransformAngle(...)). Angles in radians are
    /// converted by multiplying by 180/pi.
    /// </remarks>
    public ISnCurveSectorSelector CreateFromJson(List<SnCurveJson> sectors, (int, int) hotSpotModelId)
    {
        if (sectors == null)
            throw new ArgumentNullException(nameof(sectors));

        var selectionSectors = new List<SnCurveSectorSelection>(sectors.Count);
        foreach (SnCurveJson sector in sectors)
        {
            selectionSectors.Add(new SnCurveSectorSelection(
                sector.Institution,
                sector.Name,
                TransformAngle(sector.Start.Angle, sector.Start.Unit),
                Math.Ceiling(TransformAngle(sector.End.Angle, sector.End.Unit)))
            );
        }

        return Create(selectionSectors, hotSpotModelId);
    }

    /// <summary>
    /// Transforms an angle from the given unit to degrees. Radians are converted by
    /// multiplying by 180/pi.
    /// </summary>
    public static double TransformAngle(
        double inputAngle,
        CoreDefinitions.SesamFatigueAngleUnit inputUnit)
    {
        if (inputUnit == CoreDefinitions.SesamFatigueAngleUnit.Degree)
            return inputAngle;

        // Every unit other than Degree is treated as radians; for example pi/4 gives 45.
        return inputAngle / Math.PI * 180.0;
    }
}
