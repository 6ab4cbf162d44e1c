using System;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IExceptionHandler {
        /// <summary>
        /// Handles unexpected exceptions from specified action.
        /// Use it with restraint and never swallow exceptions without adequate logging.
        /// </summary>
        /// <param name="action">The action to be executed.</param>
        /// <returns>False if the handler was forced to swallow the exception.</returns>
        bool HandleException (Action action);

        /// <summary>
        /// Same as HandleException, with the file name supplied for reporting file errors.
        /// </summary>
        bool HandleFileException (string fileName, Action action);
    }
}
