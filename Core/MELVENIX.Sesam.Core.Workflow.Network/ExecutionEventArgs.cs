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
            // This is the ratio of completed to remaining work, not a fraction of the total: 30
            // completed with 10 remaining gives 3.0. With nothing remaining it returns 0.
            return this.RemainingWork != 0 ? (double)this.CompletedWork / this.RemainingWork : 0;
        }
    }
}
