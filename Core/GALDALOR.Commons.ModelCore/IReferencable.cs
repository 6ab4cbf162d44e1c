namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// This interface defines operations that allows you to obtain references to other objects.
    /// </summary>
    public interface IReferencable<out T>
    {
        /// <summary>
        /// The type is covariant, so an IReferencable of a derived type can be used where one of
        /// its base type is expected.
        /// </summary>
        T GetReference();
    }
}
