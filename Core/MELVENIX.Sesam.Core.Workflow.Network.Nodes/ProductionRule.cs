namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

/// <summary>
/// Models a network node that represents a rule where input of type TIn with a true consequent clause results in an output of type TOut.
/// </summary>
public class ProductionRule<TIn, TOut> : AnalysisNetworkNode
{
    private Func<TIn, TOut>? productionFunction;

    /// <summary>
    /// Private so instances are built through Define and configured with If and Then.
    /// </summary>
    private ProductionRule() : base()
    {
        DefineFunction<TIn, TOut>(ProductionFunction);
    }

    public static ProductionRule<TIn, TOut> Define()
    {
        return new ProductionRule<TIn, TOut>();
    }

    public ProductionRule<TIn, TOut> If(Func<TIn, bool> predicate)
    {
        DefineInputCondition(predicate);
        return this;
    }

    public ProductionRule<TIn, TOut> Then(Func<TIn, TOut> production)
    {
        this.productionFunction = production;
        return this;
    }

    /// <summary>
    /// Without a Then, the rule produces default(TOut).
    /// </summary>
    private TOut ProductionFunction(TIn input)
    {
        if (productionFunction == null)
        {
            return default!;
        }
        return productionFunction(input);
    }
}
