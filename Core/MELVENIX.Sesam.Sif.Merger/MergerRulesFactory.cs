/*
 * Returns either the default rules or rules with a model rule supplied by the caller.
 */
using MELVENIX.Sesam.SifApi.Merger;

namespace MELVENIX.Sesam.Sif.Merger;

public static class MergerRulesFactory
{
    public static IMergerRules Create()
    {
        return new MergerRules();
    }

    public static IMergerRules Create(ModelRule modelRule)
    {
        return new MergerRules(modelRule);
    }
}
