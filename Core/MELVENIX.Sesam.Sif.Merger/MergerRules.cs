/*
 * Gives each SIF data type category a merge rule and decides whether a type is merged at all. The
 * default rules skip model data (UseFirst), override loads and results, and compare result
 * definitions. The second constructor uses the caller's model rule instead.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.Merger;

namespace MELVENIX.Sesam.Sif.Merger;

public class MergerRules : IMergerRules
{
    public MergerRules()
    {
        Model = new ModelRule(Rule.Setting.UseFirst);
        Load = new LoadRule(Rule.Setting.Override);
        Result = new ResultRule(Rule.Setting.Override);
        ResultDefinition = new ResultDefinitionRule(Rule.Setting.Compare);
    }

    public MergerRules(ModelRule modelRule)
    {
        Model = modelRule;
        Load = new LoadRule(Rule.Setting.Override);
        Result = new ResultRule(Rule.Setting.Override);
        ResultDefinition = new ResultDefinitionRule(Rule.Setting.Compare);
    }

    public ModelRule Model { get; }

    public LoadRule Load { get; }

    public ResultRule Result { get; }

    public ResultDefinitionRule ResultDefinition { get; }

    /// <summary>
    /// Load types are recognised only inside the model category. Any name outside the listed
    /// categories gets a new Undefined rule.
    /// </summary>
    public Rule Action(string name)
    {
        if (CoreDefinitions.IsSifModelDataType(name))
        {
            if (CoreDefinitions.IsSifMaterialDataType(name))
            {
                return Model;
            }

            if (CoreDefinitions.IsSifSectionDataType(name))
            {
                return Model;
            }

            if (CoreDefinitions.IsSifLoadDataType(name))
            {
                return Load;
            }

            return Model;
        }

        if (CoreDefinitions.IsSifResultDataType(name))
        {
            return Result;
        }

        if (CoreDefinitions.IsSifResultDefinitionDataType(name))
        {
            return ResultDefinition;
        }

        return new Rule(Rule.Setting.Undefined);
    }

    /// <summary>
    /// UseFirst and Undefined types are left out of the merge; every other setting, including Add,
    /// Override and Compare, is handled.
    /// </summary>
    public bool ToHandle(string name)
    {
        var ruleSetting = Action(name).Applied;
        return ruleSetting switch
        {
            Rule.Setting.Undefined => false,
            Rule.Setting.UseFirst => false,
            _ => true,
        };
    }
}
