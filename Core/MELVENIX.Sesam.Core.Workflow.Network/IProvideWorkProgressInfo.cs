/*
 * Contract for parts that report their current work progress.
 */
using MELVENIX.Sesam.Core.Workflow.Contracts;

namespace MELVENIX.Sesam.Core.Workflow.Network;

public interface IProvideWorkProgressInfo
{
    WorkProgressInfo GetWorkProgress();
}
