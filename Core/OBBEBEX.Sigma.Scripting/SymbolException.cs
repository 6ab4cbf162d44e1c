using System;
using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting
{
    /// <summary>
    /// Should be thrown by Goldparser element ComputeType method
    /// </summary>
    public class SymbolException : Exception
    {
        /// <param name="message">Exception string message</param>
        public SymbolException(string message) : base(message) {}
        

        /// <param name="message">Exception string</param>
        /// <param name="inner">Inner exception object</param>
        public SymbolException(string message, Exception inner) : base(message, inner) {}

    }
}
