using System;

namespace OBBEBEX.Sigma.ApplicationCore {
    /// <summary>
    /// Central point for recording unhandled exceptions.
    /// </summary>
    public interface IExceptionService {
        /// <summary>
        /// Traces an unhandled exception.
        /// </summary>
        /// <param name="ex">The exception to be traced.</param>
        void Trace (Exception ex);
    }
}
