using System.Collections.Generic;
using OBBEBEX.Sestra.API;

namespace MELVENIX.Sesam.Core.Sestra.API
{
    /// <summary>
    /// Base class for Sestra listeners that provides default implementations.
    /// Subclass this instead of implementing ISestraSummaryResultListenerN directly.
    /// </summary>
    public abstract class SestraListenerBase : ISestraSummaryResultListenerN
    {
        /// <summary>
        /// Settable and virtual so subclasses and the solver can track run state; Start only sets
        /// Started, and nothing here sets Stopped.
        /// </summary>
        public virtual bool Started { get; set; }
        public virtual bool Stopped { get; set; }

        public virtual void Start()
        {
            Started = true;
        }

        /// <summary>
        /// Every listener must handle SIF cards; this is the main data path.
        /// </summary>
        public abstract void StoreSifCard(string card_name, IReadOnlyList<int> sifRef, IReadOnlyList<double> dataValues);

        /// <summary>
        /// Abstract so each listener decides how to finish, for example checking that results were
        /// received.
        /// </summary>
        public abstract void Stop();

        // ISestraSummaryResultListenerN implementation

        public virtual void StoreResult(SummaryResultTypeN type, int id, double[] results)
        {
            // Default: no-op. Override if needed.
        }

        public virtual void SetProgramVersion(string version)
        {
            // Default: no-op. Override if needed.
        }

        public virtual void SetInputInterfaceFiles(string T_file, string L_file)
        {
            // Default: no-op. Override if needed.
        }

        public virtual void StoreMessage(int type, string message)
        {
            // Default: no-op. Override if needed.
        }

        public virtual void FlushMessage(int type)
        {
            // Default: no-op. Override if needed.
        }

        public virtual void StoreResultCaseData(int internal_result_case_number, int unit,
            int local_load_case_number, int global_load_case_number, int external_result_case_number, string load_case_name)
        {
            // Default: no-op. Override if needed.
        }

        public virtual void SetAdditionalLoadsInterfaceFile(int id, string L_file)
        {
            // Default: no-op. Override if needed.
        }
    }
}
