/*
 * Describes how each element in the element levels of a stress extraction line attaches to the
 * axis, and writes these descriptions as text. Convert walks the levels in order and numbers them
 * as rows from 0. It takes each element's dissection from its connected-node count and its side of
 * the Y axis through GetElementDissection, and tags every element with the line's XAxisSide. An
 * element that fits no rule stops the whole conversion with an exception. ToString and ToStringUls
 * format the stored node deltas for diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using MELVENIX.Sesam.SifApi.Core;

using static MELVENIX.Sesam.Sif.CapacityModel.UlsThisModelEnums;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// UlsRowElementDefinition
/// </summary>
public readonly struct UlsRowElementDefinition
{
    /// <summary>
    /// UlsRowElementDefinition constructor
    /// </summary>
    /// <param name="elementNodeDelta"></param>
    /// <param name="rowElementDissection"></param>
    /// <param name="axisSide"></param>
    public UlsRowElementDefinition(List<Point> elementNodeDelta, UlsElementDissection rowElementDissection, UlsAxisSide axisSide)
    {
        this.ElementNodeDelta = elementNodeDelta;
        this.RowElementDissection = rowElementDissection;
        this.AxisSide = axisSide;
    }

    /// <summary>
    /// Gets the ElementNodeDelta value.
    /// </summary>
    public List<Point> ElementNodeDelta { get; }
    /// <summary>
    /// Gets the RowElementDissection value.
    /// </summary>
    public UlsElementDissection RowElementDissection { get; }
    /// <summary>
    /// Gets the AxisSide value.
    /// </summary>
    public UlsAxisSide AxisSide { get; }

    /// <summary>
    /// ToString
    /// </summary>
    /// <param name="thisOne"></param>
    /// <returns>string</returns>
    public static string ToString(UlsRowElementDefinition thisOne)
    {
        // Builds one line per node delta, then puts the dissection and the axis side on the last
        // line.
        string outputContent = string.Empty;

        foreach (var point in thisOne.ElementNodeDelta)
        {
            outputContent = $"{outputContent}{ToStringUls(point)}{Environment.NewLine}";
        }

        outputContent = $"{outputContent}RowElementDissection: {thisOne.RowElementDissection.ToString()}";
        outputContent = $"{outputContent}, AxisSide: {thisOne.AxisSide.ToString()}";

        // The node-delta text from UlsElementStressLinesData is appended directly after the axis
        // side, with no separator added here.
        outputContent = $"{outputContent}{UlsElementStressLinesData.WriteElementNodeDelta(thisOne.ElementNodeDelta)}";

        return outputContent;
    }

    /// <summary>
    /// ToString
    /// </summary>
    /// <param name="thisOne"></param>
    /// <returns></returns>
    public static string ToStringUls(Point thisOne)
    {
        // Numbers use the invariant culture, so the output does not depend on the machine's
        // locale; each field starts with three spaces.
        string outputContent = $"{string.Empty}   Id: {thisOne.Id.ToString(CultureInfo.InvariantCulture)}";
        outputContent = $"{outputContent},   DeltaX: {thisOne.X.ToString(CultureInfo.InvariantCulture)}";
        outputContent = $"{outputContent},   DeltaY: {thisOne.Y.ToString(CultureInfo.InvariantCulture)}";
        outputContent = $"{outputContent},   DeltaZ: {thisOne.Z.ToString(CultureInfo.InvariantCulture)}";
        outputContent = $"{outputContent},   Type: {thisOne.Type.ToString()}";
        return outputContent;
    }

    /// <summary>
    /// Convert
    /// </summary>
    /// <param name="stressExtractionLine"></param>
    /// <param name="elementLevels"></param>
    /// <returns></returns>
    /// <exception cref="SesamCoreUlsCapacityModelException"></exception>
    public static Dictionary<int, Dictionary<int, UlsRowElementDefinition>> Convert(UlsStressExtractionLine stressExtractionLine, List<List<UlsStressExtractionElementLevelItem>> elementLevels)
    {
        // The outer key is the row (level) index and the inner key is the element id within that
        // row.
        Dictionary<int, Dictionary<int, UlsRowElementDefinition>> rowElementDefinitions = new();

        // Every element of every level gets the same axis side, taken from the extraction line.
        UlsAxisSide axisSide = stressExtractionLine.XAxisSide;
        int rowNumber = 0;

        foreach (var level in elementLevels)
        {
            Dictionary<int, UlsRowElementDefinition> rowElementDefinition = new();

            foreach (var element in level)
            {
                UlsElementDissection rowElementDissection = GetElementDissection(element);
                // Only elements with one or two connected nodes on the left or right resolve.
                // Anything else stops the conversion, and no partial result is returned.
                if (rowElementDissection == UlsElementDissection.NotDefined)
                {
                    throw new SesamCoreUlsCapacityModelException("UlsRowElementDefinition.Convert -- Element dissection not defined.");
                }

                // Stores the element's node delta list as it is, without copying it.
                UlsRowElementDefinition elementDefinition = new(element.ElementNodeDelta, rowElementDissection, axisSide);

                // Dictionary.Add throws if the same element id appears twice within one level; the
                // same id may appear in different levels.
                rowElementDefinition.Add(element.ElementId, elementDefinition);
            }

            // Rows are numbered in list order, so the first level becomes row 0 and the second row
            // 1. An empty level still gets a row holding an empty dictionary.
            rowElementDefinitions.Add(rowNumber++, rowElementDefinition);
        }

        return rowElementDefinitions;
    }


    /// <summary>
    /// GetElementDissection
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    private static UlsElementDissection GetElementDissection(UlsStressExtractionElementLevelItem element)
    {
        // Maps the pair (connected-node count, side) to a dissection; for example, 2 connected
        // nodes on the Right give ConnectedToTheRightAt2Nodes.
        int connectedNodes = element.ElementConnectedNodes.Count;

        switch (connectedNodes)
        {
            case 1:

                switch (element.ElementSideOfTheYAxis)
                {
                    case UlsAxisSide.Left:

                        return UlsElementDissection.ConnectedToTheLeftAt1Node;

                    case UlsAxisSide.Right:

                        return UlsElementDissection.ConnectedToTheRightAt1Node;
                }

                // A side other than Left or Right, such as OnAxis, leaves the switch and yields
                // NotDefined.
                break;

            case 2:

                switch (element.ElementSideOfTheYAxis)
                {
                    case UlsAxisSide.Left:

                        return UlsElementDissection.ConnectedToTheLeftAt2Nodes;

                    case UlsAxisSide.Right:

                        return UlsElementDissection.ConnectedToTheRightAt2Nodes;
                }

                break;
        }

        // Also reached for zero connected nodes or for more than two.
        return UlsElementDissection.NotDefined;
    }
}
