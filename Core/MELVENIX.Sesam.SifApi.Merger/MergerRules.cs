/*
 * Declares the contracts for one rule per kind of data, rule lookup by name, and how a run is
 * added.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.Merger
{
  public interface IMergerRules
  {
    ModelRule Model { get; }
    LoadRule Load { get; }
    ResultRule Result { get; }
    ResultDefinitionRule ResultDefinition { get; }

    Rule Action(string name);
    bool ToHandle(string name);
  }
  public interface IRunDefinition
  {
    Merger.RunDefinition.TypeDefinition Type { get; }
  }
}
