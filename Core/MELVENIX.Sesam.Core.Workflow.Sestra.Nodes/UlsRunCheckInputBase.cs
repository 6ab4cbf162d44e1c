/*
 * Base for ULS run-check inputs, holding the run id, output settings and external load cases. The
 * time window comes from a time-history directive that each subclass supplies.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

public abstract class UlsRunCheckInputBase : IUlsRunCheckInput
{
    protected UlsRunCheckInputBase(string runId)
    {
        RunId = runId;
    }

    public string RunId { get; }

    public ResultOutputConfiguration ResultOutputConfiguration { get; set; }

    /// <summary>
    /// Without a directive the window is unbounded, running from double.MinValue to
    /// double.MaxValue.
    /// </summary>
    public double TimeStart => GetTimeHistoryDirective()?.TimeStart ?? double.MinValue;

    public double TimeEnd => GetTimeHistoryDirective()?.TimeEnd ?? double.MaxValue;

    public IEnumerable<StringOrNumber> LoadCasesExternal { get; set; }

    protected abstract ITimeHistoryDirective GetTimeHistoryDirective();
}
