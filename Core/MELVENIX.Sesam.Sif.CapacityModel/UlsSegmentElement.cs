/*
 * Pairs a stress extraction segment type with the elements found at that segment's point, and
 * formats both as indented text for diagnostics.
 */
using System;
using System.Collections.Generic;

using static MELVENIX.Sesam.Sif.CapacityModel.UlsThisModelEnums;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// UlsSegmentElement
/// </summary>
public readonly struct UlsSegmentElement
{
    /// <summary>
    /// StressExtractionSegmentType
    /// </summary>
    /// <param name="stressExtractionSegmentType"></param>
    /// <param name="elementInformation"></param>
    public UlsSegmentElement(UlsElementStressExtractionSegment stressExtractionSegmentType, List<UlsElementAtPoint> elementInformation)
    {
        this.StressExtractionSegmentType = stressExtractionSegmentType;
        this.ElementInformation = elementInformation;
    }

    /// <summary>
    /// Gets the StressExtractionSegmentType value
    /// </summary>
    public UlsElementStressExtractionSegment StressExtractionSegmentType { get; }
    /// <summary>
    /// Gets the ElementInformation value
    /// </summary>
    public List<UlsElementAtPoint> ElementInformation { get; }

    /// <summary>
    /// ToString
    /// </summary>
    /// <param name="thisOne"></param>
    /// <returns></returns>
    public static string ToString(UlsSegmentElement thisOne)
    {
        string outputContent = string.Empty;

        // The segment type and the element list header each start on a new line. The list entries
        // follow with no separator added here, so their layout comes from
        // UlsElementAtPoint.ToString.
        outputContent = $"{outputContent}{Environment.NewLine}   StressExtractionSegmentType: {thisOne.StressExtractionSegmentType.ToString()}";
        outputContent = $"{outputContent}{Environment.NewLine}   ElementInformation: {Environment.NewLine}";

        // An empty ElementInformation list leaves only the header lines.
        foreach (var elementAtPoint in thisOne.ElementInformation)
        {
            outputContent = $"{outputContent}{UlsElementAtPoint.ToString(elementAtPoint)}";
        }

        return outputContent;
    }
}
