// Missing own class of this namespace, written from its callers (Reference<T>, the scripting
// environment's DeferredReference): a path that becomes a reference when assigned.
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
