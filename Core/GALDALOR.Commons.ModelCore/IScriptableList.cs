namespace GALDALOR.Commons.ModelCore
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// Defines an interface for the script able list.
    /// </summary>
    public interface IScriptableList : IRelationalContainer
    {
        /// <summary>
        /// This method builds a reverse engineering script of changes that have been
        /// done to this collection.
        /// </summary>
        /// <param name="scriptBuilder">The script builder where changes are to reversed engineered to.</param>
        /// <param name="newItems">New list of items.</param>
        /// <param name="oldItems">Old list of items.</param>
        /// <param name="newStartingIndex">Zero based new index within the list.</param>
        /// <param name="oldStartingIndex">Zero based old index within the list.</param>
        /// <returns>Returns the reverse engineered script as a string.</returns>
        string BuildCollectionChangeScript(IScriptBuilder scriptBuilder, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables);
    }
}
