/*
 * Describes a queued or running unit of work that reports its message, progress and status, and
 * can be aborted, awaited, suspended, resumed or removed from its queue.
 */
using System;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public enum ActivityStatus {
        NotStarted,
        Executing,
        Suspended,
        Completed,
        Aborted,
        Faulted
    }

    public interface IActivity {
        string Message {
            get;
        }

        double Progress {
            get;
        }

        ActivityStatus Status {
            get;
        }

        object Context {
            get;
        }

        object Owner {
            get;
        }

        void Abort ();

        void Await ();

        void Resume ();

        void Suspend ();

        void Unqueue ();
    }
}
