namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Message is a definition for objects that communicates updates between actors.
    /// </summary>
    public interface IMessage<T> : IMergeable<T>
    {
        /// <summary>
        /// <see langword="True"/> if the message needs to be requeue after merge.
        /// </summary>
        /// <returns><see langword="True"/> if needs to be requeue again, false otherwise.</returns>
        bool ShouldRequeue();

        /// <summary>
        /// Gets the identity object that sends this message.
        /// </summary>
        /// <returns>Defined message sender.</returns>
        object Sender();
    }
}
