/*
 * Records which side of the X axis a stress extraction line lies on, together with the ids of its
 * off-axis nodes, and formats both on one text line ending in a newline.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using MELVENIX.Sesam.SifApi.Graph;

using static MELVENIX.Sesam.Sif.CapacityModel.UlsThisModelEnums;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// UlsStressExtractionLine
/// </summary>
public readonly struct UlsStressExtractionLine
{
    /// <summary>
    /// UlsCrossSection
    /// </summary>
    /// <param name="xAxisSide"></param>
    /// <param name="offAxisNodes"></param>
    public UlsStressExtractionLine(UlsAxisSide xAxisSide, List<int> offAxisNodes)
    {
        this.XAxisSide = xAxisSide;
        this.OffAxisNodes = offAxisNodes;
    }

    /// <summary>
    /// Gets the XAxisSide value
    /// </summary>
    public UlsAxisSide XAxisSide { get; }
    /// <summary>
    /// Gets the OffAxisNodes value
    /// </summary>
    public List<int> OffAxisNodes { get; }

    /// <summary>
    /// ToString
    /// </summary>
    /// <param name="thisOne"></param>
    /// <returns></returns>
    public static string ToString(UlsStressExtractionLine thisOne)
    {
        string outputContent = string.Empty;

        outputContent = $"{outputContent}   StressExtractionLine: ";
        outputContent = $"{outputContent}   XAxisSide: {thisOne.XAxisSide.ToString()}";

        outputContent = $"{outputContent},   OffAxisNodes: ";
        // Nodes are separated by commas, and whether a separator follows a node depends on
        // comparing its value with the value of the last node in the list. An empty list prints
        // only the label.
        foreach (var node in thisOne.OffAxisNodes)
        {
            outputContent = $"{outputContent}{node.ToString(CultureInfo.InvariantCulture)}";
            if (node != thisOne.OffAxisNodes.Last())
            {
                outputContent = $"{outputContent}, ";
            }
        }

        // The trailing newline lets callers append the next block directly, as the levels
        // formatter does.
        outputContent = $"{outputContent}{Environment.NewLine}";

        return outputContent;
    }
}
