/*
 * Immutable containers for ULS stress results, nested from an extraction line down to its element
 * levels and then to the items in each level. Each item pairs an extracted element with its
 * transformed stresses. The structs are readonly, but they hold list references, so the lists'
 * contents can still be changed.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public readonly struct UlsStressResultElementLevel
    {
        public UlsStressResultElementLevel(List<UlsStressResultElementLevelItem> elements)
        {
            Elements = elements;
        }
        public List<UlsStressResultElementLevelItem> Elements { get; }
    }

    /// <summary>
    /// Pairs an element with the stresses computed for it after transformation.
    /// </summary>
    public readonly struct UlsStressResultElementLevelItem
    {
        public UlsStressResultElementLevelItem(UlsStressExtractionElementLevelItem element,
                                               List<IElementStressAndForce> transformedStresses)
        {
            Element = element;
            TransformedStresses = transformedStresses;
        }
        public UlsStressExtractionElementLevelItem Element { get; }
        public List<IElementStressAndForce> TransformedStresses { get; }
    }

    /// <summary>
    /// Top of the hierarchy: one extraction line together with its per-level element results.
    /// </summary>
    public readonly struct UlsStressResultExtractionLine
    {
        public UlsStressResultExtractionLine(UlsStressExtractionLine line,
                                             List<UlsStressResultElementLevel> elementLevels)
        {
            Line = line;
            ElementLevels = elementLevels;
        }
        public UlsStressExtractionLine Line { get; }
        public List<UlsStressResultElementLevel> ElementLevels { get; }
    }
}
