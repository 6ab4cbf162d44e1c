/*
 * Static facade that forwards messages to one LogImpl created by InitializeLogging; until then
 * every call is dropped through the null-conditional operator. Calling InitializeLogging again
 * with a different file name replaces the logger, while the same name keeps the existing one.
 */
using MELVENIX.ApplicationVersionManager.Core.Log;

namespace MELVENIX.ApplicationVersionManager.Core
{
    internal class AppVersionLogger
    {
        #region Static Fields

        private static ILog _log;

        private static string _logFileName;

        #endregion

        #region Construtors

        static AppVersionLogger()
        {
            _logFileName = null;
            _log = null;
        }

        #endregion
        #region Initialization

        public static void InitializeLogging(string logFileName)
        {
            if (_log==null || logFileName != _logFileName)
            {
                _log = new LogImpl(logFileName);
                _logFileName = logFileName;
        }
        }

        #endregion

        #region Public Methods

        public static void LogError(string message)
        {
            _log?.Error(message);
        }

        public static void LogDebug(string message)
        {
            _log?.Info(message);
        }

        public static void LogInfo(string message)
        {
            _log?.Info(message);
        }

        public static void LogWarn(string message)
        {
            _log?.Warn(message);
        }

        #endregion
    }
}
