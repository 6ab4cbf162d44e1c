/*
 * Turns a stream of Sestra SIF cards into stored nodal displacements and per-element callbacks for
 * subclasses. Each card goes to ModelListener first, and only cards it declines are handled here.
 * An RDRESREF card is stored under its case id, and then HandleResultCase runs. The first RVNODDIS
 * card lazily creates the displacement cache through the subclass factory.
 * HandleStoredDisplacement only fires for an RVNODDIS record if its case's RDRESREF arrived
 * earlier, so card order matters.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Sestra;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Core.Sestra.API
{
    /// <summary>
    /// Common base class for Sestra listeners that read displacement results (RDRESREF + RVNODDIS stream).
    /// Handles result cases, model preservation, transform and per-element result dispatch.
    /// </summary>
    public abstract class SestraDisplacementListenerBase : SestraListenerBase, IFiniteElementModelInfo
    {
        protected SestraDisplacementListenerBase(
            List<int> externalElements,
            IEnumerable<CoreDefinitions.SesamFiniteElementType> validElementTypes,
            ISestraElementCompletion instanceCompletion,
            string workingFolder)
        {
            ModelListener = new SestraModelListener(externalElements, validElementTypes, instanceCompletion);
            InstanceCompletion = instanceCompletion;
            WorkingFolder = workingFolder;
            CaseToRdresref = new Dictionary<int, double[]>();
            FirstTimeRvnoddis = true;

            // Only SestraElementCompletionBase instances get the callback, which lets the model
            // listener apply default units once the model is complete.
            if (instanceCompletion is SestraElementCompletionBase seb)
            {
                seb.SetModelCompleteCallback(ModelListener.SetDefaultUnitsIfNotSetAlready);
            }
        }

        /// <summary>
        /// Subclass-specific result-case handling.
        /// Called after RDRESREF is stored.
        /// </summary>
        protected abstract void HandleResultCase(double[] rdresref);

        /// <summary>
        /// Called for every RVNODDIS data record after the cache is initialized and
        /// the displacement is stored. Subclasses implement completion logic here.
        /// </summary>
        protected abstract void HandleStoredDisplacement(
            int caseId,
            int nodeId,
            List<int> relatedElements,
            double[] rdresref);

        // Shared state accessible by subclasses
        protected ISestraElementCompletion InstanceCompletion { get; }
        /// <summary>
        /// Keyed by the case id from sifRef[0] of each RDRESREF card; a later card with the same id
        /// replaces the earlier array.
        /// </summary>
        protected Dictionary<int, double[]> CaseToRdresref { get; }
        protected string WorkingFolder { get; }
        /// <summary>
        /// Null until the first RVNODDIS card arrives; CleanUpFiles tolerates that through the
        /// null-conditional call.
        /// </summary>
        protected IDisplacementCache DisplacementCache { get; set; }
        protected SestraModelListener ModelListener { get; }
        /// <summary>
        /// Stays true until the first RVNODDIS card creates the cache, so it also tells
        /// ThrowIfNoResultCasesReceived whether any displacement record was seen.
        /// </summary>
        protected bool FirstTimeRvnoddis { get; set; }

        /// <summary>
        /// Total size of on-disk files written by this listener's displacement cache (bytes).
        /// </summary>
        public long GetTemporaryFileSizeBytes()
        {
            return DisplacementCache.GetTemporaryFileSizeBytes();
        }

        /// <summary>
        /// Deletes this listener's temporary on-disk files.
        /// </summary>
        public void CleanUpFiles()
        {
            DisplacementCache?.CleanUpFiles();
        }

        // IFiniteElementModelInfo

        public double LengthConversionFactor => ModelListener.GetLengthConversionFactor();

        public IDisplacementTransformer GetDisplacementTransformer()
        {
            return ModelListener.GetDisplacementTransformer();
        }

        // SestraListenerBase

        public override void StoreSifCard(
            string cardName,
            IReadOnlyList<int> sifRef,
            IReadOnlyList<double> dataValues)
        {
            // Model-definition cards consumed by ModelListener stop here, so result handling below
            // never sees them.
            if (ModelListener.StoreSifCard(cardName, sifRef, dataValues))
                return;

            if (cardName == "RDRESREF")
            {
                // Reuses the incoming list when it is already a double array instead of copying
                // it.
                var rdresref = dataValues as double[] ?? dataValues.ToArray();
                CaseToRdresref[sifRef[0]] = rdresref;
                HandleResultCase(rdresref);
            }
            else if (cardName == "RVNODDIS")
            {
                // The cache is created before the node filter below, so even a record for an
                // unmapped node clears FirstTimeRvnoddis.
                EnsureDisplacementCacheInitialized();

                var caseId = sifRef[0];
                var nodeId = sifRef[1];

                // Nodes with no related internal elements are dropped without being stored in the
                // cache.
                if (!ModelListener.GetElementInternalForNodeInternal(nodeId, out var relatedElements))
                    return;

                // The six stored components come from data positions 5 through 10 of the record.
                var disp = new[]
                {
                    dataValues[5], dataValues[6], dataValues[7],
                    dataValues[8], dataValues[9], dataValues[10]
                };

                // The final flag is true for any positive value at position 4, e.g. 1.0 gives true
                // and 0.0 gives false.
                DisplacementCache.StoreDisplacement(nodeId, caseId, disp, dataValues[4] > 0);

                // Without a prior RDRESREF for this case, the displacement stays cached but no
                // subclass completion runs.
                if (!CaseToRdresref.TryGetValue(caseId, out var rdresref))
                    return;

                HandleStoredDisplacement(caseId, nodeId, relatedElements, rdresref);
            }
        }

        IEnumerable<int> IFiniteElementModelInfo.GetBlockedElementsExternal()
        {
            return ModelListener.GetBlockedElementsExternal();
        }

        int IFiniteElementModelInfo.GetInternalNodeId(int externalNodeId)
        {
            return ModelListener.GetInternalNodeId(externalNodeId);
        }

        // Helpers for subclasses

        protected void ThrowIfNoResultCasesReceived()
        {
            // Only RVNODDIS records clear the flag; RDRESREF cards alone still lead to the error
            // below.
            if (!FirstTimeRvnoddis)
                return;

            Logger.LogError(
                "Sestra completed, but no result cases were received. Check SESTRA.MLG for details.",
                false);
            Logger.WriteLine(
                "If the analysis is a time domain dynamic analysis, please check that a load history "
                + "(in an S file, for instance) is given as input to Sestra.",
                false);
            throw new System.Exception(
                "Sestra completed, but no result cases were received. Check SESTRA.MLG for details.");
        }

        /// <summary>
        /// Overridable extension point that runs immediately after the first-time cache
        /// initialization inside <see cref="EnsureDisplacementCacheInitialized"/>.
        /// </summary>
        protected virtual void OnDisplacementCacheInitialized()
        {
        }

        private void EnsureDisplacementCacheInitialized()
        {
            if (!FirstTimeRvnoddis)
                return;

            DisplacementCache = CreateDisplacementCache();
            // The flag is cleared before the hook runs, so an override sees the cache as already
            // initialized.
            FirstTimeRvnoddis = false;
            OnDisplacementCacheInitialized();
        }

        /// <summary>
        /// Factory method for the underlying displacement cache.
        /// </summary>
        protected abstract IDisplacementCache CreateDisplacementCache();
    }
}
