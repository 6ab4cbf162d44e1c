/*
 * Runs actions on a dispatcher synchronously or asynchronously, and reports whether the caller
 * already has access.
 */
using System;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IDispatcherService {
        void Invoke (Action action);

        void BeginInvoke (Action action);

        bool CheckAccess ();
    }
}
