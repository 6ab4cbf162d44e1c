using Ceetron.CeetronEnvision;
using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.Vtfx.Writers;

internal partial class ElementWriter
{
    /// <summary>
    /// Writes the elements (GELMNT1) as one element block over node block 1, grouped by shape, with their
    /// external numbers as ids and their nodes in the VTF order; beams get their cross-sections (GELREF1
    /// and the section cards) in a cross-sections block. Element types without a VTF shape are skipped
    /// with a warning. Returns the written id (external number) of each internal element number.
    /// </summary>
    internal Dictionary<int, int> WriteElements(bool isSifData)
    {
        var elements = modelReader.ReadAllCards("GELMNT1").Select(c => new Gelmnt1(c.Data, isSifData)).ToList();
        var elementBlock = new ElementBlock(ElementId, true);
        elementBlock.setNodeBlockId(1);
        var crossSectionsBlock = new CrossSectionsBlock(1);
        var elementMap = new Dictionary<int, int>();

        foreach (var shape in elements.GroupBy(e => e.Eltyp.GetVtfxElementType()))
        {
            if (shape.Key == ElementBlock.ElementType.ET_NOT_DEFINED)
            {
                logger.LogWarning("Skipping elements of not supported types: {types}", string.Join(",", shape.Select(e => e.Eltyp).Distinct()));
                continue;
            }

            var nodes = new IntArr();
            var ids = new IntArr();
            foreach (var element in shape)
            {
                var shift = nodes.Count;
                nodes.AddRange(element.Nodin);
                elementMapper.MapNodes(shape.Key, nodes, shift);
                ids.Add(element.Elnox);
                elementMap[element.Elno] = element.Elnox;
            }

            if (!elementBlock.addElements(shape.Key, nodes, ids))
                throw new ApplicationException($"Error writing elements of type {shape.Key} to element block");

            if (shape.Key is ElementBlock.ElementType.ET_LINE or ElementBlock.ElementType.ET_LINE_3)
            {
                var sections = new SectionReader(modelReader, logger, isSifData)
                    .ReadSectionsForElements(shape.Select(e => e.Elno).ToList(), shape.First().Eltyp);
                var sectionWriter = new SectionWriter(crossSectionsBlock, sections, shape.Key);
                if (!elementBlock.setBeamCrossSections(shape.Key, crossSectionsBlock.blockId(), sectionWriter.Mappings, sectionWriter.Directions, sectionWriter.Eccentricities))
                    throw new ApplicationException("Error writing beam cross-sections to element block");
            }
        }

        if (crossSectionsBlock.crossSectionCount() > 0 && !databaseManager.WriteCoreBlock(crossSectionsBlock))
            throw new ApplicationException("Error saving cross-sections block to the database");
        if (!databaseManager.WriteCoreBlock(elementBlock))
            throw new ApplicationException("Error saving element block to the database");
        return elementMap;
    }
}
