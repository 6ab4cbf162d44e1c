/*
 * Defines the exceptions raised for script failures, optionally tagged with the line and column
 * where they occurred; constructors without a position leave Line and Column at zero.
 */
using System;

namespace OBBEBEX.Sigma.Scripting
{
    public class ScriptException : Exception
    {
        public ScriptException(string msg)
            : base(msg)
        {
        }

        public ScriptException(string msg, Exception innerException)
            : base(msg, innerException)
        {
        }

        public ScriptException(string msg, int line, int column)
            : base(msg)
        {
            Line = line;
            Column = column;
        }

        public ScriptException(string msg, int line, int column, Exception innerException)
            : base(msg, innerException)
        {
            Line = line;
            Column = column;
        }

        /// <summary>
        /// Private setters fix the position at construction.
        /// </summary>
        public int Line { get; private set; }
        public int Column { get; private set; }
    }

    /// <summary>
    /// Derives from Exception, not ScriptException, so a catch for ScriptException does not catch
    /// an abort.
    /// </summary>
    public class AbortScriptException : Exception
    {
        public AbortScriptException(string msg)
            : base(msg)
        {
        }

        public AbortScriptException(string msg, int line, int column)
            : base(msg)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; private set; }
        public int Column { get; private set; }
    }
}
