using System;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    /// <summary>
    /// Access to the static part of LLarge/LWave database.
    /// </summary>
    public interface IStaticDatabase: IDisposable
    {
        /// <summary>
        /// Try Fill static response on node (static response - LOADCASE 220). 
        /// If node has complex response, this fills response using response at #WAVE-DIR-0.
        /// </summary>
        /// <param name="nodeIndex"></param>
        /// <param name="staticResponse"></param>
        /// <returns></returns>
        bool TryFillStaticResponseOnNodeIndex(int nodeIndex, double[] staticResponse);

        /// <summary>
        /// Try Fill static reactions on node (ReactionForces - LOADCASE 221).
        /// If node has complex response, this fills response using response at #WAVE-DIR-0.
        /// </summary>
        /// <param name="nodeIndex"></param>
        /// <param name="staticReaction"></param>
        /// <returns></returns>
        bool TryFillStaticReactionsOnNodeIndex(int nodeIndex, double[] staticReaction);

        /// <summary>
        /// Fill static reactions (Loadcase 221) for the <i>LoadSum - Static Reaction Force</i> load vector.
        /// This output a sum of the load of all loaded nodes.
        /// If unit response data is complex, we sum the response components for all incident heding directions.
        /// </summary>
        /// <returns>See if loadcase is available</returns>
        bool TryFillStaticResponseLoadSum(double[] staticReaction);
    }
}
