using MELVENIX.Sesam.Vtfx.Interfaces;

namespace MELVENIX.Sesam.Vtfx.Core;

/// <summary>A case waiting to be created when the file is closed.</summary>
public class CaseDefinition(int id)
{
    public int CaseId { get; } = id;

    public int DatabaseId { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public int? DisplacementResultId { get; set; }

    public int? ScalarResultId { get; set; }

    public int? State { get; set; }

    public PartsVisibilitySetup PartsVisibilitySetup { get; set; }

    public LegendSetup LegendSetup { get; set; }
}

/// <summary>A result block appended to a case.</summary>
public record ResultsDefinition
{
    public int ResultsId { get; init; }

    public int CaseId { get; init; }

    public string Name { get; init; }
}

/// <summary>Named results, one state each, appended to a case.</summary>
public class VtfxResultSet
{
    public string Name { get; set; }

    public int CaseId { get; set; }

    public IList<IVtfxScalarState> StatesWithResults { get; set; } = [];
}

public class VtfxScalarState : IVtfxScalarState
{
    private readonly List<KeyValuePair<int, double>> elementResults = [];

    public void AppendElementResult(int elementId, double resultValue) => elementResults.Add(new(elementId, resultValue));

    public int StateId { get; set; }

    public IReadOnlyCollection<KeyValuePair<int, double>> ElementResults => elementResults;

    public int ResultCount => elementResults.Count;
}

/// <summary>A set of the model (GSETMEMB/TDSETNAM) with the written ids of its members.</summary>
internal class SetModel(int internalId, SetType type, string name, Origin origin)
{
    public int InternalId { get; } = internalId;

    public SetType Type { get; } = type;

    public string Name { get; } = name;

    public Origin Origin { get; } = origin;

    public List<int> Items { get; } = [];
}

/// <summary>Sets are the same set when they have the same set number.</summary>
internal class SetEqualityComparer : IEqualityComparer<SetModel>
{
    public bool Equals(SetModel x, SetModel y) => x?.InternalId == y?.InternalId;

    public int GetHashCode(SetModel set) => set.InternalId;
}
