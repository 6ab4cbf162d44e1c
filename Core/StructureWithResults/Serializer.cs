using MELVENIX.Sesam.Wind.Helpers.Core;

namespace StructureWithResults;

/// <summary>Writes a structure with its results to the structure-with-results XML file.</summary>
public static class Serializer
{
    /// <summary>False when there is no structure to write; a failing write throws.</summary>
    public static bool SerializeStructure(StructureWithResults structure, string xmlFile)
    {
        if (structure == null)
            return false;
        XmlSerialization<StructureWithResults>.Serialize(structure, xmlFile);
        return true;
    }
}
