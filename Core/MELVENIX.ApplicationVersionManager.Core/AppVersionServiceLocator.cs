/*
 * Holds one process-wide AppVersionService, created lazily on the first read of Default under a
 * lock, so concurrent first reads build only one. The AVM_XML_FILE environment variable, when set
 * and non-empty, names the XML file the data context uses; otherwise the parameterless data
 * context is used. The setter replaces the instance, and assigning null makes the next read build
 * a fresh one.
 */
using System;
using MELVENIX.ApplicationVersionManager.Core.Log;

namespace MELVENIX.ApplicationVersionManager.Core
{
    public class AppVersionServiceLocator
    {
        private static AppVersionService _appVersionService;
        private static readonly object _lock = new object();
        #region Constant

        public const string AvmXMLFileEnvironmentVariableName = "AVM_XML_FILE";

        #endregion

        /// <summary>
        /// A public service
        /// </summary>
        public static AppVersionService Default {
            get
            {
                lock (_lock)
                {
                    if (_appVersionService == null)
            {                        
                            var xmlFilePath = Environment.GetEnvironmentVariable(AvmXMLFileEnvironmentVariableName);
                        
                            _appVersionService = new AppVersionService(string.IsNullOrEmpty(xmlFilePath) ? new XmlDataContext() : new XmlDataContext(xmlFilePath));
                                            }
                    return _appVersionService;
                    }
                }
            set
            {
                lock (_lock)
                {
                _appVersionService = value;
            }
        }
        }

        public static void InitializeLogging(string logFileName)
        {
            AppVersionLogger.InitializeLogging(logFileName);                
        }
    }
}
