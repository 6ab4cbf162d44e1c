using System;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// The exception is thrown when a failure occurs while executing a
    /// script through the implementation of the IScriptingService
    /// interface.
    /// </summary>
    public class ScriptException : Exception
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="innerException">An instance of an arbitrary derived class from System.Exception.</param>
        public ScriptException(Exception innerException)
            : base(null, innerException)
        {
        }
    }
}
