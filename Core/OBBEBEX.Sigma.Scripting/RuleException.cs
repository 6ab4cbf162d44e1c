using System;
using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting
{
    /// <summary>
    /// Should be thrown by Goldparser element ComputeType method
    /// </summary>
    public class RuleException : Exception
    {
        /// <summary>
        /// Two constructors mirror the standard Exception pair so an inner cause can be kept.
        /// </summary>
        public RuleException(string message) : base(message)
        {}

        public RuleException(string message, Exception inner) : base(message, inner)
        {}
    }
}
