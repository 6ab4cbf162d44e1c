using MELVENIX.Sesam.Wind.NewDataMerger.Cards;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind;

/// <summary>
/// Base class for wind load case operators. Provides shared properties and reader/writer instances.
/// </summary>
public abstract class WindOperatorBase
{
    /// <summary>
    /// The reader and writer are static, so every operator instance shares one of each.
    /// </summary>
    protected static readonly WindLoadsReader WindLoadsReader = new();
    protected static readonly WindLoadsWriter WindLoadsWriter = new();

    public bool FoundMarineGrowthWeightLoads { get; protected set; }
    public double LastLoadCaseNumber { get; protected set; }

    protected WindOperatorBase(WindOperatorConfiguration config)
    {
        Config = config;
    }

    /// <summary>
    /// Executes the wind operator and returns load case groups for LC generation.
    /// </summary>
    /// <returns>A tuple containing a success flag, the load case groups one per line and an error message.</returns>
    public abstract (bool success, string lcGroups, string errorMessage) Execute();

    /// <summary>
    /// Set once by the constructor; derived operators read their inputs from here rather than
    /// taking parameters.
    /// </summary>
    protected WindOperatorConfiguration Config { get;  }
}
