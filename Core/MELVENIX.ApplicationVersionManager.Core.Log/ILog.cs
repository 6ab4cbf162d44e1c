using System;

namespace MELVENIX.ApplicationVersionManager.Core.Log
{
    /// <summary>
    /// The level calls that AppVersionLogger makes; LogImpl implements them.
    /// </summary>
    interface ILog
    {
        void Error(string message);
        void Error(string message, Exception exception);
        void Fatal(string message);
        void Fatal(string message, Exception exception);
        void Info(string message);
        void Info(string message, Exception exception);
        void Warn(string message);
        void Warn(string message, Exception exception);
    }
}
