/*
 * Convenience members: Define with a params array forwards with autoTerminate false, and Takes<T>
 * passes typeof(T). IsTerminal treats Cancelled, Failed and Completed as final, which
 * AnalysisNetwork.GetWorkProgress uses to report full progress.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network
{
    using Contracts;
    using System;
    using System.Threading.Tasks;

    public static class AnalysisNetworkExtensions
    {
        public static async Task Define(this IAnalysisNetwork analysisNetwork, params IAnalysisNetworkNode[] nodes)
        {
            await analysisNetwork.Define(nodes, autoTerminate: false);
        }

        public static bool Takes<T>(this IAnalysisNetwork analysisNetwork)
        {
            return analysisNetwork.Takes(typeof(T));
        }

        public static bool IsTerminal(this WorkStatus state)
        {
            return state == WorkStatus.Cancelled || state == WorkStatus.Failed || state == WorkStatus.Completed;
        }
    }
}
