using System;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Represents an exception thrown by the ElementModel.
    /// </summary>
    public class ElementModelException : Exception
    {
        public ElementModelException() { }

        public ElementModelException(string message) : base(message) { }
    }
}
