/*
 * Holds the small value types that steer a merge: how a run is added and which action a rule
 * applies. Rule keeps only its four known settings and turns any other value into NoRule. The four
 * subclasses add no behaviour and only mark the kind of data a rule covers.
 */
using System;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.Merger
{
  public class RunDefinition : IRunDefinition
  {
    public RunDefinition(TypeDefinition typeDefinition) => Type = typeDefinition;
    public TypeDefinition Type { get; }
    public enum TypeDefinition
    {
      AddToPreviousRun = 1,
      AddNewRun,
    }
  }

  public class Rule
  {
    public Rule(Setting setting)
    {
      // A cast value such as (Setting)0 or (Setting)7 becomes NoRule, while aliases such as
      // Override pass because they equal Merge.
      if (setting == Setting.Add || setting == Setting.Merge || setting == Setting.Compare || setting == Setting.Disregard)
      { Applied = setting; }
      else { Applied = Setting.NoRule; }
    }

    public Setting Applied { get; }

    public enum Setting
    {
      /// <summary>
      /// Values run Add = 1, Merge = 2, Compare = 3, Disregard = 4.
      /// </summary>
      NoRule = -1, Add = 1, Merge, Compare, Disregard,
      // the names the merger (016) uses for the same settings
      UseFirst = Disregard, Override = Merge, Undefined = NoRule
    }
  }

  public class ModelRule : Rule
  {
    public ModelRule(Setting setting) : base(setting) { }
  }
  public class LoadRule : Rule
  {
    public LoadRule(Setting setting) : base(setting) { }
  }
  public class ResultRule : Rule
  {
    public ResultRule(Setting setting) : base(setting) { }
  }
  public class ResultDefinitionRule : Rule
  {
    public ResultDefinitionRule(Setting setting) : base(setting) { }
  }
}
