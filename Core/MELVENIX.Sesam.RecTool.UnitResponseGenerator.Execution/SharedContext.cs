/*
 * Holds state shared between commands, with per-stage contexts that can be set after construction.
 */
using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

public record SharedContext(ResponseDatabase ResponseDatabase)
{
    public NodalLoadContext NodalLoadContext { get; set; }
    public LineLoadsContext LineLoadsContext { get; set; }
}
