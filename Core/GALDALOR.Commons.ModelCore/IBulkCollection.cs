namespace GALDALOR.Commons.ModelCore
{
    using System.Collections;

    /// <summary>
    /// Indicates that a collection object can send fast update notifications when performing bulk operations.
    /// </summary>
    public interface IBulkCollection
    {
        /// <summary>
        /// Adds and sends collection changed notification for one or more <paramref name="items"/> to the end of the collection.
        /// </summary>
        /// <param name="items">List of items to be added.</param>
        void AddRange(IList items);

        /// <summary>
        /// Adds and sends collection changed notification for one or more <paramref name="items"/> to the end of the collection starting from <paramref name="fromIndex"/> within the list.
        /// </summary>
        /// <param name="items">List of items to be added.</param>
        /// <param name="fromIndex">The starting index within the <paramref name="items"/> list.</param>
        void AddRange(IList items, int fromIndex);

        /// <summary>
        /// Adds and sends collection changed notification for one (or more) <paramref name="items"/> from the <paramref name="fromIndex"/> index within the list or clear and then fill the collection.
        /// </summary>
        /// <param name="items">List of items to be added or replaced.</param>
        /// <param name="fromIndex">The starting index within the <paramref name="items"/> list. Any existing item before <paramref name="fromIndex"/> will remain untouched.</param>
        void AddOrReplaceRange(IList items, int fromIndex);

        /// <summary>
        /// Removes and sends collection changed notification for one or more <paramref name="items"/> from the collection.
        /// </summary>
        /// <param name="items">List of items to be removed.</param>
        void RemoveRange(IList items);
    }
}
