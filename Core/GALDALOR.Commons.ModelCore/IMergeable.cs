namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Defines an interface for merge operation.
    /// </summary>
    public interface IMergeable<T>
    {
        /// <summary>
        /// The merge operation gets a <paramref name="other"/> object and merge to the current object.
        /// </summary>
        /// <remarks>
        /// The merge operation should not alter the <paramref name="other"/> object.
        /// Instead the current object is updated according the properties and values from the <paramref name="other"/> object.
        /// </remarks>
        void Merge(T other);
    }
}
