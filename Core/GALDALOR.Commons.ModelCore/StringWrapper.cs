// A path that becomes a reference when assigned; used by Reference<T> and the scripting
// environment's DeferredReference.
namespace GALDALOR.Commons.ModelCore
{
    /// <summary>A path string that converts implicitly to a deferred <see cref="Reference{T}"/>.</summary>
    public class StringWrapper
    {
        public StringWrapper(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}
