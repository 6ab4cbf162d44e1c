namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Defines an IUndoableObject, an object that is capable of being undone, redone..
    /// </summary>
    public interface IUndoableObject
    {
        /// <summary>
        /// Gets the undo redo service.
        /// </summary>
        /// <returns>The undo redo service.</returns>
        IUndoRedoService GetUndoRedoService();

        /// <summary>Whether changes of the property (or collection property) are recorded for undo.</summary>
        bool IsPropertyUndoable(string propertyName);
    }
}
