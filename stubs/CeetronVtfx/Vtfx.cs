// Stand-in for the VTFx file writer of the viewer SDK (Ceetron.CeetronEnvision.VTFx), written from the calls
// that 109 (MELVENIX.Sesam.Vtfx) makes. A VTFx file holds databases (a mesh with its results and states,
// stored as blocks) and cases (what the viewer shows of a database). This stand-in keeps what it is given
// and writes it, on close, as one plain JSON document; it renders nothing.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Ceetron.CeetronEnvision.VTFx;

public static class VTFxComponent
{
    private static bool initialized;

    public static bool isInitialized() => initialized;

    public static bool initialize(bool coreInitialized) => initialized = coreInitialized;
}

public sealed class FileSettings
{
    public bool Binary { get; set; }

    public string ApplicationName { get; set; }

    public string VendorName { get; set; }
}

public sealed class File
{
    private string path;

    public FileSettings Settings { get; private set; }

    public bool DemoLicence { get; } = CoreComponent.IsDemoLicence;

    public List<Database> Databases { get; } = [];

    public List<Case> Cases { get; } = [];

    public bool create(string fileName, FileSettings settings)
    {
        if (!VTFxComponent.isInitialized() || string.IsNullOrWhiteSpace(fileName))
            return false;
        path = fileName;
        Settings = settings;
        // An existing file of that name is emptied here, and it stays empty if close is never
        // called.
        System.IO.File.WriteAllText(path, "");
        return true;
    }

    /// <summary>Writes everything given to the file.</summary>
    public bool close()
    {
        if (path == null)
            return false;
        // Settings.Binary is not read; the file is always written as JSON text.
        System.IO.File.WriteAllText(path, JsonSerializer.Serialize(this, new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } }));
        path = null;
        return true;
    }
}

public sealed class Database
{
    public enum SimulationType { ST_ODRIN }

    public enum SolutionType { SOL_DYNAMIC }

    public Database(File file, string name, int id, SimulationType simulationType, SolutionType solutionType, string description)
    {
        (Name, Id, Simulation, Solution, Description) = (name, id, simulationType, solutionType, description);
        file.Databases.Add(this);
    }

    public string Name { get; }

    public int Id { get; }

    public SimulationType Simulation { get; }

    public SolutionType Solution { get; }

    public string Description { get; }

    /// <summary>The blocks, as objects so that each is written with all its data.</summary>
    public List<object> Blocks { get; } = [];

    public bool writeBlock(Block block)
    {
        // The block is kept by reference and serialized only at close, so changes made to it after
        // this call still reach the file.
        Blocks.Add(block);
        return true;
    }
}

public sealed class Case
{
    public Case(File file, string name, int caseId, int databaseId)
    {
        (Name, Id, DatabaseId) = (name, caseId, databaseId);
        file.Cases.Add(this);
    }

    public string Name { get; }

    public int Id { get; }

    public int DatabaseId { get; }

    public string Description { get; set; }

    public bool DerivedResultsDisabled { get; private set; }

    public List<PropertySet> Properties { get; private set; } = [];

    public void setDerivedResultsDisabled(bool disabled) => DerivedResultsDisabled = disabled;

    public bool setProperties(PropertySetCollection properties)
    {
        Properties = properties.Sets;
        return true;
    }
}

public abstract class Block(int id)
{
    public enum BlockType
    {
        BlockType_NODES,
        BlockType_ELEMENTS,
        BT_ELEMENT = BlockType_ELEMENTS,
        BlockType_GEOMETRY,
        BlockType_GEOMETRY_INFO,
        BlockType_CROSS_SECTIONS,
        BlockType_SET,
        BlockType_RESULT,
        BlockType_RESULT_VALUES,
        BlockType_STATE_INFO,
    }

    public string Kind => blockType().ToString();

    public int Id { get; } = id;

    public int blockId() => Id;

    public abstract BlockType blockType();
}

public sealed class NodeBlock(int id, bool withNodeIds) : Block(id)
{
    public bool WithNodeIds { get; } = withNodeIds;

    public FloatArr Coordinates { get; private set; } = [];

    public IntArr NodeIds { get; private set; } = [];

    public override BlockType blockType() => BlockType.BlockType_NODES;

    public bool setNodes(FloatArr coordinates, IntArr nodeIds)
    {
        if (coordinates.Count % 3 != 0 || (WithNodeIds && nodeIds.Count * 3 != coordinates.Count))
            return false;
        (Coordinates, NodeIds) = (coordinates, nodeIds);
        return true;
    }
}

public sealed class ElementBlock(int id, bool withElementIds) : Block(id)
{
    /// <summary>Element shapes; the second names are the same shapes under the names of other releases.</summary>
    public enum ElementType
    {
        ET_NOT_DEFINED = 0,
        ET_LINE = 2,
        ET_LINE_3 = 3,
        ET_TRI = 31,
        ET_TRI_6 = 36,
        ET_QUAD = 41,
        ET_QUAD_8 = 48,
        ET_TET = 54,
        ET_TET_10 = 510,
        ET_PENTA = 66,
        ET_PENTA_15 = 615,
        ET_BRICK = 88,
        ET_BRICK_20 = 820,
        ElementBeam1N = ET_LINE,
        ElementBeam2N = ET_LINE_3,
        BEAMS_3 = ET_LINE_3,
        QUADS_8 = ET_QUAD_8,
        TETRAHEDRONS_10 = ET_TET_10,
        PENTAHEDRONS_15 = ET_PENTA_15,
        HEXAHEDRONS_20 = ET_BRICK_20,
    }

    public static int NodeCount(ElementType type) => type switch
    {
        ElementType.ET_LINE => 2, ElementType.ET_LINE_3 => 3, ElementType.ET_TRI => 3, ElementType.ET_TRI_6 => 6,
        ElementType.ET_QUAD => 4, ElementType.ET_QUAD_8 => 8, ElementType.ET_TET => 4, ElementType.ET_TET_10 => 10,
        ElementType.ET_PENTA => 6, ElementType.ET_PENTA_15 => 15, ElementType.ET_BRICK => 8, ElementType.ET_BRICK_20 => 20,
        _ => 0,
    };

    public sealed record ElementGroup(ElementType Type, IntArr NodeIds, IntArr ElementIds);

    public sealed record BeamSections(ElementType Type, int CrossSectionsBlockId, IntArr CrossSectionIndices, Vec3fArr Directions, Vec3fArr Offsets);

    public bool WithElementIds { get; } = withElementIds;

    public int NodeBlockId { get; private set; }

    public List<ElementGroup> Elements { get; } = [];

    public List<BeamSections> Beams { get; } = [];

    public override BlockType blockType() => BlockType.BlockType_ELEMENTS;

    public void setNodeBlockId(int nodeBlockId) => NodeBlockId = nodeBlockId;

    /// <summary>Adds elements of one shape: their node ids one element after the other, and their ids.</summary>
    public bool addElements(ElementType type, IntArr nodeIds, IntArr elementIds)
    {
        var count = NodeCount(type);
        if (count == 0 || nodeIds.Count != count * elementIds.Count)
            return false;
        Elements.Add(new ElementGroup(type, nodeIds, elementIds));
        return true;
    }

    /// <summary>The cross-section (index in the cross-sections block), direction and end offsets of each beam of one shape.</summary>
    public bool setBeamCrossSections(ElementType type, int crossSectionsBlockId, IntArr crossSectionIndices, Vec3fArr directions, Vec3fArr offsets)
    {
        var beams = Elements.Where(e => e.Type == type).Sum(e => e.ElementIds.Count);
        if (crossSectionIndices.Count != beams)
            return false;
        Beams.Add(new BeamSections(type, crossSectionsBlockId, crossSectionIndices, directions, offsets));
        return true;
    }
}

public sealed class CrossSectionsBlock(int id) : Block(id)
{
    public enum CrossSectionType
    {
        ParameterCrossSectionPipe,
        ParameterCrossSectionBox,
        ParameterCrossSectionI,
        ParameterCrossSectionWf,
        ParameterCrossSectionC,
        ParameterCrossSectionZ,
        ParameterCrossSectionJ,
        ParameterCrossSectionL,
    }

    public sealed record CrossSection(CrossSectionType Type, Dictionary<string, float> Parameters);

    public List<CrossSection> CrossSections { get; } = [];

    public override BlockType blockType() => BlockType.BlockType_CROSS_SECTIONS;

    public uint crossSectionCount() => (uint)CrossSections.Count;

    public bool addCrossSection(CrossSectionType type, StrArr parameterNames, FloatArr parameterValues)
    {
        if (parameterNames.Count != parameterValues.Count)
            return false;
        CrossSections.Add(new CrossSection(type, parameterNames.Zip(parameterValues).ToDictionary(p => p.First, p => p.Second)));
        return true;
    }
}

public sealed class GeometryBlock(uint id) : Block((int)id)
{
    public Dictionary<int, (IntArr ElementBlockIds, IntArr PartIds)> Geometries { get; } = [];

    public override BlockType blockType() => BlockType.BlockType_GEOMETRY;

    public bool setElementBlocks(int geometryIndex, IntArr elementBlockIds, IntArr partIds)
    {
        if (elementBlockIds.Count != partIds.Count)
            return false;
        Geometries[geometryIndex] = (elementBlockIds, partIds);
        return true;
    }
}

public sealed class GeometryInfoBlock(uint id) : Block((int)id)
{
    public List<(int GeometryIndex, int PartId, string Name)> Parts { get; } = [];

    public override BlockType blockType() => BlockType.BlockType_GEOMETRY_INFO;

    public void addPartInfo(int geometryIndex, int partId, Str name) => Parts.Add((geometryIndex, partId, name));
}

public sealed class SetItemGroup
{
    public int BlockId { get; set; }

    public Block.BlockType BlockType { get; set; }

    public IntArr Items { get; } = [];

    public void addItems(IntArr items) => Items.AddRange(items);
}

public sealed class SetBlock(int id, bool withItemIndices) : Block(id)
{
    public enum ItemType { SET_ELEMENTS, SET_NODAL_ELEMENTS }

    public ItemType SetItemType { get; set; }

    [JsonIgnore]
    public Str SetName { get; set; }

    public string Name => SetName;

    public int SetId { get; set; }

    public List<SetItemGroup> Groups { get; } = [];

    public override BlockType blockType() => BlockType.BlockType_SET;

    public void addItemGroup(SetItemGroup group) => Groups.Add(group);
}

public sealed class StateInfoBlock(int id) : Block(id)
{
    public enum ReferenceValueType { VALUE_ORDINAL_BASED, VALUE_TIME }

    public sealed record StateInfo(int StateId, string Name, float ReferenceValue, ReferenceValueType ReferenceType);

    public List<StateInfo> States { get; } = [];

    public override BlockType blockType() => BlockType.BlockType_STATE_INFO;

    public bool addStateInfo(int stateId, Str name, float referenceValue, ReferenceValueType referenceType)
    {
        if (States.Any(s => s.StateId == stateId))
            return false;
        States.Add(new StateInfo(stateId, name, referenceValue, referenceType));
        return true;
    }
}

public sealed class ResultBlock(int id, ResultBlock.ResultType resultType, ResultBlock.ResultMapping mapping) : Block(id)
{
    public enum ResultType { Standard, ScalarOnNodes, VectorOnNodes, DisplacementOnNodes, RelativeVector }

    public enum ResultMapping { PerNode, PerElement }

    public ResultType Type { get; } = resultType;

    public ResultMapping Mapping { get; } = mapping;

    public int ResultId { get; set; }

    [JsonIgnore]
    public Str Name { get; set; }

    public string Label => Name;

    public bool RelativeDisplacementResults { get; set; }

    public float DefaultDisplacementScaleFactor { get; private set; } = 1;

    /// <summary>Result values block ids by state id (-1: the values hold for every state).</summary>
    public List<(int ValuesBlockId, int StateId)> ValuesBlocks { get; } = [];

    public override BlockType blockType() => BlockType.BlockType_RESULT;

    public void setDefaultDisplacementScaleFactor(float factor) => DefaultDisplacementScaleFactor = factor;

    public void addResultValuesBlock(int valuesBlockId) => ValuesBlocks.Add((valuesBlockId, -1));

    public void addResultValuesBlock(int valuesBlockId, int stateId) => ValuesBlocks.Add((valuesBlockId, stateId));
}

public sealed class ResultValuesBlock(int id, ResultValuesBlock.ResultValueDimension dimension, bool withIds) : Block(id)
{
    public enum ResultValueDimension { Scalar = 1, Vector3D = 3 }

    public ResultValueDimension Dimension { get; } = dimension;

    public bool WithIds { get; } = withIds;

    public int MapToBlockId { get; private set; }

    public BlockType MapToBlockType { get; private set; }

    public FloatArr Values { get; private set; } = [];

    public IntArr Ids { get; private set; } = [];

    public override BlockType blockType() => BlockType.BlockType_RESULT_VALUES;

    public void setMapToBlockId(int blockId, BlockType blockType) => (MapToBlockId, MapToBlockType) = (blockId, blockType);

    /// <summary>The values, (int)Dimension per item, and the ids of the items they belong to.</summary>
    public bool setResultValues(FloatArr values, IntArr ids)
    {
        if (values.Count != (int)Dimension * ids.Count)
            return false;
        (Values, Ids) = (values, ids);
        return true;
    }

    public bool allocateResultValues(int count)
    {
        if (count < 0)
            return false;
        Values = new FloatArr(count * (int)Dimension);
        Ids = new IntArr(count);
        return true;
    }

    public void addResultValue1d(float value, int id)
    {
        Values.Add(value);
        Ids.Add(id);
    }
}
