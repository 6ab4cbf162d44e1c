/*
 * Bundles a stress extraction line with the element levels found along it, held as lists of level
 * items. It formats the whole set as indented text for diagnostics by calling the ToString methods
 * of the line and of each item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// UlsStressExtractionLineAndElementLevels
/// </summary>
public readonly struct UlsStressExtractionLineAndElementLevels
{
    /// <summary>
    /// UlsStressExtractionLineAndElementLevels
    /// </summary>
    /// <param name="extractionLine"></param>
    /// <param name="elementLevels"></param>
    public UlsStressExtractionLineAndElementLevels(UlsStressExtractionLine extractionLine, List<List<UlsStressExtractionElementLevelItem>> elementLevels)
    {
        this.ExtractionLine = extractionLine;
        this.ElementLevels = elementLevels;
    }

    /// <summary>
    /// Gets the ExtractionLine value
    /// </summary>
    public UlsStressExtractionLine ExtractionLine { get; }
    /// <summary>
    /// Gets the ElementLevels value
    /// </summary>
    public List<List<UlsStressExtractionElementLevelItem>> ElementLevels { get; }

    /// <summary>
    /// ToString
    /// </summary>
    /// <param name="thisOne"></param>
    /// <returns></returns>
    public static string ToString(UlsStressExtractionLineAndElementLevels thisOne)
    {
        string outputContent = string.Empty;

        outputContent = $"{outputContent}   StressExtractionLineAndElementLevels: {Environment.NewLine}";

        outputContent = $"{outputContent}{UlsStressExtractionLine.ToString(thisOne.ExtractionLine)}";

        // Levels are numbered from 1 in the output, unlike the zero-based row keys that
        // UlsRowElementDefinition.Convert gives the same kind of level list.
        int elementLevelIndex = 1;
        foreach (var level in thisOne.ElementLevels)
        {
            outputContent = $"{outputContent}   Level {elementLevelIndex.ToString(CultureInfo.InvariantCulture)}: ";

            int elementIndex = 1;
            int elementCount = level.Count;
            foreach (var element in level)
            {
                outputContent = $"{outputContent}{UlsStressExtractionElementLevelItem.ToString(element)}";

                if (elementIndex < elementCount)
                {
                    // Inserts 12 spaces (36 / 3) between the items of a level, with none after the
                    // last item; for example, three items get two gaps.
                    outputContent = $"{outputContent}{string.Empty.PadRight(36 / 3)}";
                }

                elementIndex++;
            }

            elementLevelIndex++;
        }

        // No newline is added between levels here; only this single newline ends the text.
        outputContent = $"{outputContent}{Environment.NewLine}";

        return outputContent;
    }
}
