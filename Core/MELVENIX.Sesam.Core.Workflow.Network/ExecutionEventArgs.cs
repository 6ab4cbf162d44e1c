namespace MELVENIX.Sesam.Core.Workflow.Network
{
    using Contracts;
    using System;

    public class ExecutionEventArgs : EventArgs
    {
        public string Message { get; set; }

        public WorkStatus WorkStatus { get; set; }

        public long RemainingWork { get; set; }

        public long CompletedWork { get; set; }

        public double GetCompletedWorkFraction()
        {
            // The completed share of all work: 30 completed with 10 remaining gives 0.75, and with
            // nothing remaining it is 1. With no work at all it returns 0.
            return this.CompletedWork + this.RemainingWork != 0 ? (double)this.CompletedWork / (this.CompletedWork + this.RemainingWork) : 0;
        }
    }
}
