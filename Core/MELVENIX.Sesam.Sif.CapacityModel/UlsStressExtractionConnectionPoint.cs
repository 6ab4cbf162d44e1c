/*
 * Groups the elements met at one connection point on a stress extraction line with that point's
 * distance from the cross-section, and formats them as text for diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// UlsStressExtractionConnectionPoint
/// </summary>
public readonly struct UlsStressExtractionConnectionPoint
{
    /// <summary>
    /// UlsStressExtractionConnectionPoint
    /// </summary>
    /// <param name="distanceFromCrossSection"></param>
    /// <param name="elementsAtPoint"></param>
    public UlsStressExtractionConnectionPoint(double distanceFromCrossSection, List<UlsElementAtPoint> elementsAtPoint)
    {
        this.DistanceFromCrossSection = distanceFromCrossSection;
        this.ElementsAtPoint = elementsAtPoint;
    }

    /// <summary>
    /// Gets the DistanceFromCrossSection value
    /// </summary>
    public double DistanceFromCrossSection { get; }
    /// <summary>
    /// Gets the ElementsAtPoint value
    /// </summary>
    public List<UlsElementAtPoint> ElementsAtPoint { get; }

    /// <summary>
    /// ToString
    /// </summary>
    /// <param name="thisOne"></param>
    /// <returns></returns>
    public static string ToString(UlsStressExtractionConnectionPoint thisOne)
    {
        string outputContent = string.Empty;

        // The distance uses the invariant culture and is written under its own label. Each
        // element's text then follows with no separator added here.
        outputContent = $"{outputContent}{Environment.NewLine}   DistanceFromCrossSectionOnAxisPoint: {thisOne.DistanceFromCrossSection.ToString(CultureInfo.InvariantCulture)}{Environment.NewLine}";

        foreach (var elementAtPoint in thisOne.ElementsAtPoint)
        {
            outputContent = $"{outputContent}{UlsElementAtPoint.ToString(elementAtPoint)}";
        }

        return outputContent;
    }
}
